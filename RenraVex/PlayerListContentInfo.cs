using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 播放器播放列表中的单项内容
    /// </summary>
    public class PlayerListContentInfo : PropertyChangedBase
    {
        /// <summary>
        /// 媒体ID
        /// </summary>
        private int mediaId;
        /// <summary>
        /// 媒体ID
        /// </summary>
        public int MediaId
        {
            get { return mediaId; }
            set { Set(ref mediaId, value); }
        }

        /// <summary>
        /// 媒体名称
        /// </summary>
        private string mediaName;
        /// <summary>
        /// 媒体名称
        /// </summary>
        public string MediaName
        {
            get { return mediaName; }
            set { Set(ref mediaName, value); }
        }

        /// <summary>
        /// 播放地址
        /// </summary>
        private string mediaPlayUrl;
        /// <summary>
        /// 播放地址
        /// </summary>
        public string MediaPlayUrl
        {
            get { return mediaPlayUrl; }
            set { Set(ref mediaPlayUrl, value); }
        }

        /// <summary>
        /// 媒体类型
        /// </summary>
        private int mediaType;
        /// <summary>
        /// 媒体类型
        /// </summary>
        public int MediaType
        {
            get { return mediaType; }
            set { Set(ref mediaType, value); }
        }

        /// <summary>
        /// 播放次数
        /// </summary>
        private int playNum;
        /// <summary>
        /// 播放次数
        /// </summary>
        public int PlayNum
        {
            get { return playNum; }
            set { Set(ref playNum, value); }
        }

        /// <summary>
        /// 是否需要付费
        /// </summary>
        private bool isWantPay;
        /// <summary>
        /// 是否需要付费
        /// </summary>
        public bool IsWantPay
        {
            get { return isWantPay; }
            set { Set(ref isWantPay, value); }
        }

        /// <summary>
        /// 是否正在播放
        /// </summary>
        private bool isPlaying;
        /// <summary>
        /// 是否正在播放
        /// </summary>
        public bool IsPlaying
        {
            get { return isPlaying; }
            // The player clears every item and then sets the chosen one, so exactly one is marked.
            set { Set(ref isPlaying, value); }
        }
    }
}
