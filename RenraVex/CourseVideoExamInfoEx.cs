namespace RenraVex
{
    using Caliburn.Micro;

    /// <summary>
    /// 课程视频题目信息扩展
    /// </summary>
    public class CourseVideoExamInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 题目信息
        /// </summary>
        private CourseVideoExamInfo examInfo;
        /// <summary>
        /// 题目信息
        /// </summary>
        public CourseVideoExamInfo ExamInfo
        {
            // Set raises PropertyChanged only when the new value differs from the current one, so
            // assigning the same exam again does not refresh bound views.
            get { return examInfo; }
            set { Set(ref examInfo, value); }
        }
        /// <summary>
        /// 选项列表
        /// </summary>
        private BindableCollection<CourseVideoExamOptionInfo> optionList;
        /// <summary>
        /// 选项列表
        /// </summary>
        public BindableCollection<CourseVideoExamOptionInfo> OptionList
        {
            get { return optionList; }
            // Replacing the whole collection notifies the binding; adding or removing items
            // notifies through the BindableCollection itself, not through this property.
            set { Set(ref optionList, value); }
        }
        /// <summary>
        /// 用户选择的答案
        /// </summary>
        private string userAnswer;
        /// <summary>
        /// 用户选择的答案
        /// </summary>
        public string UserAnswer
        {
            get { return userAnswer; }
            // Holds the chosen answer as text, so it must compare with the exam's answer in the
            // same form (for example an option letter) for checking to work.
            set { Set(ref userAnswer, value); }
        }
        /// <summary>
        /// 题目答案颜色
        /// </summary>
        private string answerColor;
        /// <summary>
        /// 题目答案颜色
        /// </summary>
        public string AnswerColor
        {
            get { return answerColor; }
            // Kept as a string so XAML can bind it directly as a brush or color value; it must be
            // a value the view's converter accepts.
            set { Set(ref answerColor, value); }
        }
        /// <summary>
        /// 是否显示答案
        /// </summary>
        private bool isShowAnswer;
        /// <summary>
        /// 是否显示答案
        /// </summary>
        public bool IsShowAnswer
        {
            get { return isShowAnswer; }
            // Toggling this only changes what is shown; the answer data itself stays the same.
            set { Set(ref isShowAnswer, value); }
        }
        /// <summary>
        /// 句子信息
        /// </summary>
        private CourseVideoSentenceInfo sentenceInfo;
        /// <summary>
        /// 句子信息
        /// </summary>
        public CourseVideoSentenceInfo SentenceInfo
        {
            get { return sentenceInfo; }
            // The sentence that the fill-word and dictation steps of this item work on.
            set { Set(ref sentenceInfo, value); }
        }
        /// <summary>
        /// 填词内容
        /// </summary>
        private string fillWordText;
        /// <summary>
        /// 填词内容
        /// </summary>
        public string FillWordText
        {
            get { return fillWordText; }
            // English text shown in the fill-word step, paired with the Chinese text below.
            set { Set(ref fillWordText, value); }
        }
        /// <summary>
        /// 填词中文内容
        /// </summary>
        private string fillWordCNText;
        /// <summary>
        /// 填词中文内容
        /// </summary>
        public string FillWordCNText
        {
            get { return fillWordCNText; }
            set { Set(ref fillWordCNText, value); }
        }
        /// <summary>
        /// 听写句子单词信息
        /// </summary>
        private BindableCollection<SentenceDictateWordInfo> wordList;
        /// <summary>
        /// 听写句子单词信息
        /// </summary>
        public BindableCollection<SentenceDictateWordInfo> WordList
        {
            get { return wordList; }
            // One entry per word of the dictated sentence, in sentence order, which WordNo
            // records.
            set { Set(ref wordList, value); }
        }
        /// <summary>
        /// 是否开始听写
        /// </summary>
        private bool isDictate;
        /// <summary>
        /// 是否开始听写
        /// </summary>
        public bool IsDictate
        {
            get { return isDictate; }
            // Dictation state flags below are independent booleans, so the view model that drives
            // them must keep them consistent, for example not showing next-topic and redo at once
            // when that is unwanted.
            set { Set(ref isDictate, value); }
        }
        /// <summary>
        /// 是否显示下一题
        /// </summary>
        private bool isShowNextTopic;
        /// <summary>
        /// 是否显示下一题
        /// </summary>
        public bool IsShowNextTopic
        {
            get { return isShowNextTopic; }
            set { Set(ref isShowNextTopic, value); }
        }
        /// <summary>
        /// 是否显示重做按钮
        /// </summary>
        private bool isShowReDictate;
        /// <summary>
        /// 是否显示重做按钮
        /// </summary>
        public bool IsShowReDictate
        {
            get { return isShowReDictate; }
            set { Set(ref isShowReDictate, value); }
        }
        /// <summary>
        /// 是否是重做听写
        /// </summary>
        private bool isReDictate;
        /// <summary>
        /// 是否是重做听写
        /// </summary>
        public bool IsReDictate
        {
            get { return isReDictate; }
            // Marks a second pass over the same dictation, as opposed to the first attempt.
            set { Set(ref isReDictate, value); }
        }
        /// <summary>
        /// 是否答题关
        /// </summary>
        private bool isAnswerTopic;
        /// <summary>
        /// 是否答题关
        /// </summary>
        public bool IsAnswerTopic
        {
            get { return isAnswerTopic; }
            // Distinguishes the answer-question stage from the dictation stage within the same
            // item.
            set { Set(ref isAnswerTopic, value); }
        }
        /// <summary>
        /// 错误次数内容
        /// </summary>
        private string errorCountText;
        /// <summary>
        /// 错误次数内容
        /// </summary>
        public string ErrorCountText
        {
            get { return errorCountText; }
            // Preformatted for display; the count itself is kept elsewhere, for example in each
            // word's ErrCount.
            set { Set(ref errorCountText, value); }
        }
        /// <summary>
        /// 听写进度比例
        /// </summary>
        private string reDictateWidthPer;
        /// <summary>
        /// 听写进度比例
        /// </summary>
        public string ReDictateWidthPer
        {
            get { return reDictateWidthPer; }
            // A string rather than a number so it can be bound as a width or percentage value in
            // XAML.
            set { Set(ref reDictateWidthPer, value); }
        }
        /// <summary>
        /// 听写操作内容
        /// </summary>
        private string dictateOpText;
        /// <summary>
        /// 听写操作内容
        /// </summary>
        public string DictateOpText
        {
            get { return dictateOpText; }
            set { Set(ref dictateOpText, value); }
        }
        /// <summary>
        /// 测验题NO内容
        /// </summary>
        private int examNo;
        /// <summary>
        /// 测验题NO内容
        /// </summary>
        public int ExamNo
        {
            get { return examNo; }
            // Position of this exam in the run, shown together with ExamTotal, for example 3 of
            // 10.
            set { Set(ref examNo, value); }
        }
        /// <summary>
        /// 测验题总数内容
        /// </summary>
        private int examTotal;
        /// <summary>
        /// 测验题总数内容
        /// </summary>
        public int ExamTotal
        {
            get { return examTotal; }
            // Total number of exams in the run; ExamNo is expected to stay within 1 to this value.
            set { Set(ref examTotal, value); }
        }
        /// <summary>
        /// 是否是显示统计数据
        /// </summary>
        private bool isShowStatistic;
        /// <summary>
        /// 是否是显示统计数据
        /// </summary>
        public bool IsShowStatistic
        {
            get { return isShowStatistic; }
            // When set, the view shows the summary statistics instead of a single question.
            set { Set(ref isShowStatistic, value); }
        }
        /// <summary>
        /// 题目头部内容
        /// </summary>
        private string topicHeadText;
        /// <summary>
        /// 题目头部内容
        /// </summary>
        public string TopicHeadText
        {
            get { return topicHeadText; }
            set { Set(ref topicHeadText, value); }
        }
        /// <summary>
        /// 结果展示背景图片
        /// </summary>
        private string resultBackgroundText;
        /// <summary>
        /// 结果展示背景图片
        /// </summary>
        public string ResultBackgroundText
        {
            get { return resultBackgroundText; }
            // Holds an image path or address for the result screen background, bound as a string.
            set { Set(ref resultBackgroundText, value); }
        }
    }
}
