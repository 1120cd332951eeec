using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 错题列表的一项：错题信息加显示用的标题与日期
    /// </summary>
    public class SynchroTestingErrorBookTopicInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// Wraps a SynchroTestingErrorBookTopicInfo as a bindable list row with display values set
        /// from outside. Every setter goes through Caliburn.Micro's Set, which stores the value and
        /// raises PropertyChanged only when it differs from the current one.
        /// </summary>
        private SynchroTestingErrorBookTopicInfo errorTopicInfo;

        /// <summary>
        /// 错题信息
        /// </summary>
        public SynchroTestingErrorBookTopicInfo ErrorTopicInfo
        {
            get { return errorTopicInfo; }
            // Replacing ErrorTopicInfo raises a change for this property only. Edits inside the
            // wrapped object do not notify, because SynchroTestingErrorBookTopicInfo is a plain
            // class.
            set { Set(ref errorTopicInfo, value); }
        }

        private int topicCourse;

        /// <summary>
        /// 科目（1 英语 2 语文 3 数学）
        /// </summary>
        public int TopicCourse
        {
            get { return topicCourse; }
            set { Set(ref topicCourse, value); }
        }

        private string showTitle;

        /// <summary>
        /// 列表里显示的题目标题
        /// </summary>
        public string ShowTitle
        {
            get { return showTitle; }
            set { Set(ref showTitle, value); }
        }

        private string topicTimeText;

        /// <summary>
        /// 做错日期（yyyy-MM-dd）
        /// </summary>
        public string TopicTimeText
        {
            get { return topicTimeText; }
            // This is a plain string, so the date format is whatever the caller puts in; the
            // binding does no formatting.
            set { Set(ref topicTimeText, value); }
        }
    }
}
