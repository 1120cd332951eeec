namespace RenraVex
{
    using Caliburn.Micro;

    /// <summary>
    /// 课程视频列表单项扩展信息
    /// </summary>
    public class CourseVideoItemInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 课程内容
        /// </summary>
        private CourseVideoItemInfo itemInfo;
        /// <summary>
        /// 课程内容
        /// </summary>
        public CourseVideoItemInfo ItemInfo
        {
            get { return itemInfo; }
            // Wraps the course item so layout and state values can change per item without
            // altering the item itself.
            set { Set(ref itemInfo, value); }
        }
        /// <summary>
        /// 章节等级内容
        /// </summary>
        private string levelText;
        /// <summary>
        /// 章节等级内容
        /// </summary>
        public string LevelText
        {
            get { return levelText; }
            // Display text for the chapter level, already formatted for the view.
            set { Set(ref levelText, value); }
        }
        /// <summary>
        /// 是否是会员课程
        /// </summary>
        private bool isVIP;
        /// <summary>
        /// 是否是会员课程
        /// </summary>
        public bool IsVIP
        {
            get { return isVIP; }
            // Marks a members-only course; the view uses it to show the VIP badge or restrict
            // access.
            set { Set(ref isVIP, value); }
        }
        /// <summary>
        /// 是否已完成
        /// </summary>
        private bool isFinished;
        /// <summary>
        /// 是否已完成
        /// </summary>
        public bool IsFinished
        {
            get { return isFinished; }
            set { Set(ref isFinished, value); }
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
            // Font sizes and frame sizes are set per item so the list can scale items, for example
            // to fit a narrower window.
            set { Set(ref fontSize, value); }
        }
        /// <summary>
        /// 原始内容文本大小
        /// </summary>
        private int sourceFontSize;
        /// <summary>
        /// 原始内容文本大小
        /// </summary>
        public int SourceFontSize
        {
            get { return sourceFontSize; }
            // Font size for the source text line, separate from the main title size.
            set { Set(ref sourceFontSize, value); }
        }
        /// <summary>
        /// 时间文本大小
        /// </summary>
        private int timeFontSize;
        /// <summary>
        /// 时间文本大小
        /// </summary>
        public int TimeFontSize
        {
            get { return timeFontSize; }
            set { Set(ref timeFontSize, value); }
        }
        /// <summary>
        /// 已完成图片宽度
        /// </summary>
        private int finishImageWidth;
        /// <summary>
        /// 已完成图片宽度
        /// </summary>
        public int FinishImageWidth
        {
            get { return finishImageWidth; }
            // Width of the finished mark image, scaled with the item.
            set { Set(ref finishImageWidth, value); }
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
            // Frame width and height are integers in device-independent pixels.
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
            // A string so it can be bound as a Thickness in XAML, for example "0,0,10,10".
            set { Set(ref itemMargin, value); }
        }
    }
}
