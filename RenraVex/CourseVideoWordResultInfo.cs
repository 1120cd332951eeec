namespace RenraVex
{
    using Caliburn.Micro;

    /// <summary>
    /// 课程视频单词再相信息扩展
    /// </summary>
    public class CourseVideoWordResultInfo : PropertyChangedBase
    {
        /// <summary>
        /// 单词内容
        /// </summary>
        private string word;
        /// <summary>
        /// 单词内容
        /// </summary>
        public string Word
        {
            get { return word; }
            // Result entry for one word after a test, with its sentence for context.
            set { Set(ref word, value); }
        }
        /// <summary>
        /// 单词的意思
        /// </summary>
        private string meaning;
        /// <summary>
        /// 单词的意思
        /// </summary>
        public string Meaning
        {
            get { return meaning; }
            set { Set(ref meaning, value); }
        }
        /// <summary>
        /// 单词的拼读
        /// </summary>
        private string spell;
        /// <summary>
        /// 单词的拼读
        /// </summary>
        public string Spell
        {
            get { return spell; }
            set { Set(ref spell, value); }
        }
        /// <summary>
        /// 单词的音标
        /// </summary>
        private string amcSpell;
        /// <summary>
        /// 单词的音标
        /// </summary>
        public string AmcSpell
        {
            get { return amcSpell; }
            set { Set(ref amcSpell, value); }
        }
        /// <summary>
        /// 是否是错误
        /// </summary>
        private bool isError;
        /// <summary>
        /// 是否是错误
        /// </summary>
        public bool IsError
        {
            get { return isError; }
            // Marks a word answered wrongly, so the result view can highlight it.
            set { Set(ref isError, value); }
        }
        /// <summary>
        /// 句子标识
        /// </summary>
        private int sentenceId;
        /// <summary>
        /// 句子标识
        /// </summary>
        public int SentenceId
        {
            get { return sentenceId; }
            // Links the word to its sentence; Start and End give that sentence's time span in the
            // video.
            set { Set(ref sentenceId, value); }
        }
        /// <summary>
        /// 开始时间点
        /// </summary>
        private double start;
        /// <summary>
        /// 开始时间点
        /// </summary>
        public double Start
        {
            get { return start; }
            set { Set(ref start, value); }
        }
        /// <summary>
        /// 结束时间点
        /// </summary>
        private double end;
        /// <summary>
        /// 结束时间点
        /// </summary>
        public double End
        {
            get { return end; }
            // End is expected to be no less than Start.
            set { Set(ref end, value); }
        }
        /// <summary>
        /// 英文句子
        /// </summary>
        private string sentenceEn;
        /// <summary>
        /// 英文句子
        /// </summary>
        public string SentenceEn
        {
            get { return sentenceEn; }
            set { Set(ref sentenceEn, value); }
        }
        /// <summary>
        /// 中文釋義
        /// </summary>
        private string sentenceCn;
        /// <summary>
        /// 中文釋義
        /// </summary>
        public string SentenceCn
        {
            get { return sentenceCn; }
            set { Set(ref sentenceCn, value); }
        }
        /// <summary>
        /// 是否可以加入単词本
        /// </summary>
        private bool isCanAddBook;
        /// <summary>
        /// 是否可以加入単词本
        /// </summary>
        public bool IsCanAddBook
        {
            get { return isCanAddBook; }
            // False when the word cannot be added to the word book, for example because it is
            // already there.
            set { Set(ref isCanAddBook, value); }
        }
    }
}
