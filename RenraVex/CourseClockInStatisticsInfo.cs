using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 打卡统计中的单个勋章信息
    /// </summary>
    public class CourseClockInStatisticsInfo : PropertyChangedBase
    {
        /// <summary>
        /// 勋章图标
        /// </summary>
        private string iconUrl;
        /// <summary>
        /// 勋章图标
        /// </summary>
        public string IconUrl
        {
            get { return iconUrl; }
            set { Set(ref iconUrl, value); }
        }

        /// <summary>
        /// 是否已获得
        /// </summary>
        private bool isReach;
        /// <summary>
        /// 是否已获得
        /// </summary>
        public bool IsReach
        {
            get { return isReach; }
            set { Set(ref isReach, value); }
        }

        /// <summary>
        /// 获得勋章需要的天数
        /// </summary>
        private int wantDays;
        /// <summary>
        /// 获得勋章需要的天数
        /// </summary>
        public int WantDays
        {
            get { return wantDays; }
            set { Set(ref wantDays, value); }
        }

        /// <summary>
        /// 已打卡天数（连续或累计）
        /// </summary>
        private int clockInDays;
        /// <summary>
        /// 已打卡天数（连续或累计）
        /// </summary>
        public int ClockInDays
        {
            get { return clockInDays; }
            // Raised by one in place after a successful clock-in, so it must notify.
            set { Set(ref clockInDays, value); }
        }
    }
}
