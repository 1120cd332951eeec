using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 视频专辑扩展信息（也作为收藏变化的消息）
    /// </summary>
    public class CourseTopicItemInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 专辑信息
        /// </summary>
        private CourseTopicItemInfo topicItemInfo;
        /// <summary>
        /// 专辑信息
        /// </summary>
        public CourseTopicItemInfo TopicItemInfo
        {
            get { return topicItemInfo; }
            set { Set(ref topicItemInfo, value); }
        }

        /// <summary>
        /// 是否是会员专辑
        /// </summary>
        private bool isVIP;
        /// <summary>
        /// 是否是会员专辑
        /// </summary>
        public bool IsVIP
        {
            get { return isVIP; }
            set { Set(ref isVIP, value); }
        }

        /// <summary>
        /// 文本大小
        /// </summary>
        private int fontSize;
        /// <summary>
        /// 文本大小
        /// </summary>
        public int FontSize
        {
            get { return fontSize; }
            set { Set(ref fontSize, value); }
        }

        /// <summary>
        /// 外框宽度
        /// </summary>
        private int itemWidth;
        /// <summary>
        /// 外框宽度
        /// </summary>
        public int ItemWidth
        {
            get { return itemWidth; }
            set { Set(ref itemWidth, value); }
        }

        /// <summary>
        /// 外框高度
        /// </summary>
        private int itemHeight;
        /// <summary>
        /// 外框高度
        /// </summary>
        public int ItemHeight
        {
            get { return itemHeight; }
            set { Set(ref itemHeight, value); }
        }

        /// <summary>
        /// 外边距
        /// </summary>
        private string itemMargin;
        /// <summary>
        /// 外边距
        /// </summary>
        public string ItemMargin
        {
            get { return itemMargin; }
            set { Set(ref itemMargin, value); }
        }
    }
}
