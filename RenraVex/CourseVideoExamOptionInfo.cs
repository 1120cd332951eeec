namespace RenraVex
{
    using Caliburn.Micro;

    /// <summary>
    /// 课程视频题目选项信息
    /// </summary>
    public class CourseVideoExamOptionInfo : PropertyChangedBase
    {
        /// <summary>
        /// 序号
        /// </summary>
        private int id;
        /// <summary>
        /// 序号
        /// </summary>
        public int Id
        {
            get { return id; }
            // Numeric order of the option within its question.
            set { Set(ref id, value); }
        }
        /// <summary>
        /// 选项
        /// </summary>
        private string optionNo;
        /// <summary>
        /// 选项
        /// </summary>
        public string OptionNo
        {
            get { return optionNo; }
            // Label of the option as shown, for example a letter, kept separate from its text.
            set { Set(ref optionNo, value); }
        }
        /// <summary>
        /// 选项内容
        /// </summary>
        private string optionText;
        /// <summary>
        /// 选项内容
        /// </summary>
        public string OptionText
        {
            get { return optionText; }
            set { Set(ref optionText, value); }
        }
        /// <summary>
        /// 是否选择了正确的选项
        /// </summary>
        private bool isSelectedRight;
        /// <summary>
        /// 是否选择了正确的选项
        /// </summary>
        public bool IsSelectedRight
        {
            get { return isSelectedRight; }
            // This and IsSelectedError are separate flags, so code that marks an answer should
            // clear the other one to avoid both being true.
            set { Set(ref isSelectedRight, value); }
        }
        /// <summary>
        /// 是否选择了错误的选项
        /// </summary>
        private bool isSelectedError;
        /// <summary>
        /// 是否选择了错误的选项
        /// </summary>
        public bool IsSelectedError
        {
            get { return isSelectedError; }
            set { Set(ref isSelectedError, value); }
        }
        /// <summary>
        /// 选项背景颜色
        /// </summary>
        private string optionBackground;
        /// <summary>
        /// 选项背景颜色
        /// </summary>
        public string OptionBackground
        {
            get { return optionBackground; }
            // Background, foreground and stroke are set per option so a selected right or wrong
            // option can be restyled without touching the others.
            set { Set(ref optionBackground, value); }
        }
        /// <summary>
        /// 选项标识丶文本颜色
        /// </summary>
        private string optionForeground;
        /// <summary>
        /// 选项标识丶文本颜色
        /// </summary>
        public string OptionForeground
        {
            get { return optionForeground; }
            set { Set(ref optionForeground, value); }
        }
        /// <summary>
        /// 选项边框粗细
        /// </summary>
        private int optionStroke;
        /// <summary>
        /// 选项边框粗细
        /// </summary>
        public int OptionStroke
        {
            get { return optionStroke; }
            // Border thickness in device-independent pixels; 0 hides the border.
            set { Set(ref optionStroke, value); }
        }
    }
}
