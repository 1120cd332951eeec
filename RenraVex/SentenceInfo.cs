using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 播放内容中的单个句子
    /// </summary>
    public class SentenceInfo : PropertyChangedBase
    {
        /// <summary>
        /// 句子ID
        /// </summary>
        private int sentenceId;
        /// <summary>
        /// 句子ID
        /// </summary>
        public int SentenceId
        {
            get { return sentenceId; }
            set { Set(ref sentenceId, value); }
        }

        /// <summary>
        /// 英文句子
        /// </summary>
        private string sentenceEnglish;
        /// <summary>
        /// 英文句子
        /// </summary>
        public string SentenceEnglish
        {
            get { return sentenceEnglish; }
            set { Set(ref sentenceEnglish, value); }
        }

        /// <summary>
        /// 中文句子
        /// </summary>
        private string sentenceChinese;
        /// <summary>
        /// 中文句子
        /// </summary>
        public string SentenceChinese
        {
            get { return sentenceChinese; }
            set { Set(ref sentenceChinese, value); }
        }

        /// <summary>
        /// 句子开始时间点（毫秒）
        /// </summary>
        private double sentenceStartPoint;
        /// <summary>
        /// 句子开始时间点（毫秒）
        /// </summary>
        public double SentenceStartPoint
        {
            get { return sentenceStartPoint; }
            set { Set(ref sentenceStartPoint, value); }
        }

        /// <summary>
        /// 句子结束时间点（毫秒），0 或更小表示播放到结尾
        /// </summary>
        private double sentenceEndPoint;
        /// <summary>
        /// 句子结束时间点（毫秒），0 或更小表示播放到结尾
        /// </summary>
        public double SentenceEndPoint
        {
            get { return sentenceEndPoint; }
            set { Set(ref sentenceEndPoint, value); }
        }

        /// <summary>
        /// 句子音频地址
        /// </summary>
        private string sentencePlayUrl;
        /// <summary>
        /// 句子音频地址
        /// </summary>
        public string SentencePlayUrl
        {
            get { return sentencePlayUrl; }
            set { Set(ref sentencePlayUrl, value); }
        }

        /// <summary>
        /// 句子显示类型
        /// </summary>
        private int sentenceType;
        /// <summary>
        /// 句子显示类型
        /// </summary>
        public int SentenceType
        {
            get { return sentenceType; }
            set { Set(ref sentenceType, value); }
        }

        /// <summary>
        /// 句子字体大小
        /// </summary>
        private int sentenceFontSize;
        /// <summary>
        /// 句子字体大小
        /// </summary>
        public int SentenceFontSize
        {
            get { return sentenceFontSize; }
            set { Set(ref sentenceFontSize, value); }
        }

        /// <summary>
        /// 文本样式操作列表
        /// </summary>
        private BindableCollection<TextOperateInfo> operateList;
        /// <summary>
        /// 文本样式操作列表
        /// </summary>
        public BindableCollection<TextOperateInfo> OperateList
        {
            get { return operateList; }
            set { Set(ref operateList, value); }
        }

        /// <summary>
        /// 句子图片
        /// </summary>
        private string imageUrl;
        /// <summary>
        /// 句子图片
        /// </summary>
        public string ImageUrl
        {
            get { return imageUrl; }
            set { Set(ref imageUrl, value); }
        }

        /// <summary>
        /// 是否显示图片
        /// </summary>
        private bool isShowImg;
        /// <summary>
        /// 是否显示图片
        /// </summary>
        public bool IsShowImg
        {
            get { return isShowImg; }
            set { Set(ref isShowImg, value); }
        }

        /// <summary>
        /// 是否显示英文
        /// </summary>
        private bool isShowEnglishTranslation;
        /// <summary>
        /// 是否显示英文
        /// </summary>
        public bool IsShowEnglishTranslation
        {
            get { return isShowEnglishTranslation; }
            set { Set(ref isShowEnglishTranslation, value); }
        }

        /// <summary>
        /// 是否显示中文
        /// </summary>
        private bool isShowChineseTranslation;
        /// <summary>
        /// 是否显示中文
        /// </summary>
        public bool IsShowChineseTranslation
        {
            get { return isShowChineseTranslation; }
            set { Set(ref isShowChineseTranslation, value); }
        }

        /// <summary>
        /// 是否选中句子
        /// </summary>
        private bool isSelectedSentence;
        /// <summary>
        /// 是否选中句子
        /// </summary>
        public bool IsSelectedSentence
        {
            get { return isSelectedSentence; }
            set { Set(ref isSelectedSentence, value); }
        }

        /// <summary>
        /// 选中背景色
        /// </summary>
        private string selectedBackground;
        /// <summary>
        /// 选中背景色
        /// </summary>
        public string SelectedBackground
        {
            get { return selectedBackground; }
            set { Set(ref selectedBackground, value); }
        }

        /// <summary>
        /// 是否正在播放
        /// </summary>
        private bool isPlay;
        /// <summary>
        /// 是否正在播放
        /// </summary>
        public bool IsPlay
        {
            get { return isPlay; }
            set { Set(ref isPlay, value); }
        }

        /// <summary>
        /// 录音播放完成（置 true 后立即复位，作为一次通知）
        /// </summary>
        private bool isPlayRecordFinished;
        /// <summary>
        /// 录音播放完成（置 true 后立即复位，作为一次通知）
        /// </summary>
        public bool IsPlayRecordFinished
        {
            get { return isPlayRecordFinished; }
            set { Set(ref isPlayRecordFinished, value); }
        }

        /// <summary>
        /// 是否显示录音遮罩
        /// </summary>
        private bool isMask;
        /// <summary>
        /// 是否显示录音遮罩
        /// </summary>
        public bool IsMask
        {
            get { return isMask; }
            set { Set(ref isMask, value); }
        }

        /// <summary>
        /// 跟读录音文件名（不带扩展名）
        /// </summary>
        private string recordFileName;
        /// <summary>
        /// 跟读录音文件名（不带扩展名）
        /// </summary>
        public string RecordFileName
        {
            get { return recordFileName; }
            set { Set(ref recordFileName, value); }
        }

        /// <summary>
        /// 跟读评测得分文本
        /// </summary>
        private string scoreText;
        /// <summary>
        /// 跟读评测得分文本
        /// </summary>
        public string ScoreText
        {
            get { return scoreText; }
            set { Set(ref scoreText, value); }
        }
    }
}
