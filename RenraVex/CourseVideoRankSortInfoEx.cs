namespace RenraVex
{
    using Caliburn.Micro;

    /// <summary>
    /// 课程视频排名信息扩展内容
    /// </summary>
    public class CourseVideoRankSortInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 排名基础信息
        /// </summary>
        private BookRankSortInfo rankInfo;
        /// <summary>
        /// 排名基础信息
        /// </summary>
        public BookRankSortInfo RankInfo
        {
            get { return rankInfo; }
            // Wraps the basic rank record so display state can be added without altering it.
            set { Set(ref rankInfo, value); }
        }
        /// <summary>
        /// 是否是上榜数据
        /// </summary>
        private bool isOnRank;
        /// <summary>
        /// 是否是上榜数据
        /// </summary>
        public bool IsOnRank
        {
            get { return isOnRank; }
            // Separates ranked entries from entries shown without a place, such as the user's own
            // row when off the list.
            set { Set(ref isOnRank, value); }
        }
        /// <summary>
        /// 是否是显示排名背景
        /// </summary>
        private bool isShowSortBg;
        /// <summary>
        /// 是否是显示排名背景
        /// </summary>
        public bool IsShowSortBg
        {
            get { return isShowSortBg; }
            // Only some places get a background image; when this is false SortBgUrl is not shown.
            set { Set(ref isShowSortBg, value); }
        }
        /// <summary>
        /// 排名背景图片地址
        /// </summary>
        private string sortBgUrl;
        /// <summary>
        /// 排名背景图片地址
        /// </summary>
        public string SortBgUrl
        {
            get { return sortBgUrl; }
            set { Set(ref sortBgUrl, value); }
        }
        /// <summary>
        /// 排名内容
        /// </summary>
        private int sortNo;
        /// <summary>
        /// 排名内容
        /// </summary>
        public int SortNo
        {
            get { return sortNo; }
            // Rank number shown in the row, starting from 1.
            set { Set(ref sortNo, value); }
        }
        /// <summary>
        /// 是否是自己的信息
        /// </summary>
        private bool isMyInfo;
        /// <summary>
        /// 是否是自己的信息
        /// </summary>
        public bool IsMyInfo
        {
            get { return isMyInfo; }
            // Marks the current user's own row so it can get MyInfoBackground.
            set { Set(ref isMyInfo, value); }
        }
        /// <summary>
        /// 我信息的背景颜色
        /// </summary>
        private string myInfoBackground;
        /// <summary>
        /// 我信息的背景颜色
        /// </summary>
        public string MyInfoBackground
        {
            get { return myInfoBackground; }
            set { Set(ref myInfoBackground, value); }
        }
        /// <summary>
        /// 用时文本内容
        /// </summary>
        private string useTimeText;
        /// <summary>
        /// 用时文本内容
        /// </summary>
        public string UseTimeText
        {
            get { return useTimeText; }
            // Time used, already formatted as text for display.
            set { Set(ref useTimeText, value); }
        }
    }
}
