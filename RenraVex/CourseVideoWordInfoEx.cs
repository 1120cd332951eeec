namespace RenraVex
{
    using Caliburn.Micro;

    using RaldaVel;

    using Newtonsoft.Json;


    /// <summary>
    /// 课程视频单词再相信息扩展
    /// </summary>
    public class CourseVideoWordInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 单词信息
        /// </summary>
        private CourseVideoWordInfo wordInfo;
        /// <summary>
        /// 单词信息
        /// </summary>
        public CourseVideoWordInfo WordInfo
        {
            get { return wordInfo; }
            // Wraps the word so playback state can change without altering the word record.
            set { Set(ref wordInfo, value); }
        }
        /// <summary>
        /// 是否是开始播放
        /// </summary>
        private bool isStartPlay;
        /// <summary>
        /// 是否是开始播放
        /// </summary>
        public bool IsStartPlay
        {
            get { return isStartPlay; }
            // True while this word's clip is playing; PlayBackground and PlayProgress follow it.
            set { Set(ref isStartPlay, value); }
        }
        /// <summary>
        /// 播放背景
        /// </summary>
        private string playBackground;
        /// <summary>
        /// 播放背景
        /// </summary>
        public string PlayBackground
        {
            get { return playBackground; }
            set { Set(ref playBackground, value); }
        }
        /// <summary>
        /// 播放进度
        /// </summary>
        private double playProgress;
        /// <summary>
        /// 播放进度
        /// </summary>
        public double PlayProgress
        {
            get { return playProgress; }
            // Progress of the current playback, to be kept within the range the bound progress
            // control uses.
            set { Set(ref playProgress, value); }
        }
        /// <summary>
        /// 移动单词开始时间
        /// </summary>
        private string wordStratTime;
        /// <summary>
        /// 移动单词开始时间
        /// </summary>
        public string WordStratTime
        {
            get { return wordStratTime; }
            // Start time as display text; StartTime holds the numeric value.
            set { Set(ref wordStratTime, value); }
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        private double startTime;
        /// <summary>
        /// 开始时间
        /// </summary>
        public double StartTime
        {
            get { return startTime; }
            // StartTime and EndTime bound the clip in seconds of the video; EndTime is expected to
            // be no less than StartTime.
            set { Set(ref startTime, value); }
        }
        /// <summary>
        /// 结束时间
        /// </summary>
        private double endTime;
        /// <summary>
        /// 结束时间
        /// </summary>
        public double EndTime
        {
            get { return endTime; }
            set { Set(ref endTime, value); }
        }
        /// <summary>
        /// 真实开始时间
        /// </summary>
        public double RealStartTime { get; set; }
        /// <summary>
        /// 真实结束时间
        /// </summary>
        public double RealEndTime { get; set; }
    }
}
