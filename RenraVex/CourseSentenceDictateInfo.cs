using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 听力训练中的单个听写句子
    /// </summary>
    public class CourseSentenceDictateInfo : PropertyChangedBase
    {
        /// <summary>
        /// 句子的单词列表
        /// </summary>
        private BindableCollection<SentenceDictateWordInfo> wordList;
        /// <summary>
        /// 句子的单词列表
        /// </summary>
        public BindableCollection<SentenceDictateWordInfo> WordList
        {
            get { return wordList; }
            set { Set(ref wordList, value); }
        }

        /// <summary>
        /// 需要听写的单词文本
        /// </summary>
        private string dictateWordText;
        /// <summary>
        /// 需要听写的单词文本
        /// </summary>
        public string DictateWordText
        {
            get { return dictateWordText; }
            set { Set(ref dictateWordText, value); }
        }

        /// <summary>
        /// 句子开始时间（毫秒）
        /// </summary>
        private double senStartTime;
        /// <summary>
        /// 句子开始时间（毫秒）
        /// </summary>
        public double SenStartTime
        {
            get { return senStartTime; }
            set { Set(ref senStartTime, value); }
        }

        /// <summary>
        /// 句子结束时间（毫秒），0 表示播放到音频结尾
        /// </summary>
        private double senEndTime;
        /// <summary>
        /// 句子结束时间（毫秒），0 表示播放到音频结尾
        /// </summary>
        public double SenEndTime
        {
            get { return senEndTime; }
            set { Set(ref senEndTime, value); }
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
        /// 是否已完成听写
        /// </summary>
        private bool isFinish;
        /// <summary>
        /// 是否已完成听写
        /// </summary>
        public bool IsFinish
        {
            get { return isFinish; }
            set { Set(ref isFinish, value); }
        }
    }
}
