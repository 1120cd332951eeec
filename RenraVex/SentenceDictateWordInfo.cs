namespace RenraVex
{
    using Caliburn.Micro;

    /// <summary>
    /// 听写句子单词信息
    /// </summary>
    public class SentenceDictateWordInfo : PropertyChangedBase
    {
        /// <summary>
        /// 单词序号
        /// </summary>
        private int wordNo;
        /// <summary>
        /// 单词序号
        /// </summary>
        public int WordNo
        {
            get { return wordNo; }
            // Order of the word in the dictated sentence.
            set { Set(ref wordNo, value); }
        }
        /// <summary>
        /// 單詞内容
        /// </summary>
        private string word;
        /// <summary>
        /// 單詞内容
        /// </summary>
        public string Word
        {
            get { return word; }
            set { Set(ref word, value); }
        }
        /// <summary>
        /// 中文內容
        /// </summary>
        private string cnWord;
        /// <summary>
        /// 中文內容
        /// </summary>
        public string CNWord
        {
            get { return cnWord; }
            set { Set(ref cnWord, value); }
        }
        /// <summary>
        /// 单词是否正确
        /// </summary>
        private bool wordIsRight;
        /// <summary>
        /// 单词是否正确
        /// </summary>
        public bool WordIsRight
        {
            get { return wordIsRight; }
            // Set after the input is checked against Word.
            set { Set(ref wordIsRight, value); }
        }
        /// <summary>
        /// 是否是校对听写
        /// </summary>
        private bool isSenDictate;
        /// <summary>
        /// 是否是校对听写
        /// </summary>
        public bool IsSenDictate
        {
            get { return isSenDictate; }
            set { Set(ref isSenDictate, value); }
        }
        /// <summary>
        /// 是否显示提醒
        /// </summary>
        private bool isUseWordPrompt;
        /// <summary>
        /// 是否显示提醒
        /// </summary>
        public bool IsUseWordPrompt
        {
            get { return isUseWordPrompt; }
            // When set, a prompt is shown for the word.
            set { Set(ref isUseWordPrompt, value); }
        }
        /// <summary>
        /// 输入输入内容
        /// </summary>
        private string inputText;
        /// <summary>
        /// 输入输入内容
        /// </summary>
        public string InputText
        {
            get { return inputText; }
            set { Set(ref inputText, value); }
        }
        /// <summary>
        /// 是否显示错误提示面板
        /// </summary>
        private bool isShowErrPanel;
        /// <summary>
        /// 是否显示错误提示面板
        /// </summary>
        public bool IsShowErrPanel
        {
            get { return isShowErrPanel; }
            set { Set(ref isShowErrPanel, value); }
        }
        /// <summary>
        /// 错误面板提示内容
        /// </summary>
        private string errPromptText;
        /// <summary>
        /// 错误面板提示内容
        /// </summary>
        public string ErrPromptText
        {
            get { return errPromptText; }
            set { Set(ref errPromptText, value); }
        }
        /// <summary>
        /// 错误次数 - 错误自动提示
        /// </summary>
        private int errCount;
        /// <summary>
        /// 错误次数 - 错误自动提示
        /// </summary>
        public int ErrCount
        {
            get { return errCount; }
            // Counts wrong inputs for this word; once it grows, the view can give the prompt
            // automatically.
            set { Set(ref errCount, value); }
        }
        /// <summary>
        /// 测试提示文本
        /// </summary>
        private string testPromptText;
        /// <summary>
        /// 测试提示文本
        /// </summary>
        public string TestPromptText
        {
            get { return testPromptText; }
            set { Set(ref testPromptText, value); }
        }
        /// <summary>
        /// 正确后的单词显示,默认0，输对了值是1
        /// </summary>
        private int rightOpacity;
        /// <summary>
        /// 正确后的单词显示,默认0，输对了值是1
        /// </summary>
        public int RightOpacity
        {
            get { return rightOpacity; }
            // Only 0 or 1 are used: the correct word stays hidden until it is entered right.
            set { Set(ref rightOpacity, value); }
        }

    }
}
