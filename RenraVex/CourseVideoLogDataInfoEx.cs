/*
 * Wraps a CourseVideoLogDataInfo and three progress flags for one course video in a bindable
 * object. All four properties are marked [JsonProperty], so Newtonsoft.Json writes and reads them
 * as local log data. Each setter goes through Caliburn.Micro's Set, which raises PropertyChanged
 * only when the value really changes.
 */
namespace RenraVex
{
    using Caliburn.Micro;
    using Newtonsoft.Json;

    /// <summary>
    /// 课程视频本地日志数据扩展信息
    /// </summary>
    public class CourseVideoLogDataInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 日志信息
        /// </summary>
        private CourseVideoLogDataInfo logInfo;
        /// <summary>
        /// 日志信息
        /// </summary>
        [JsonProperty]
        public CourseVideoLogDataInfo LogInfo
        {
            get { return logInfo; }
            // Replacing LogInfo notifies bindings of the new reference; edits inside the existing
            // object raise no notification from this wrapper.
            set { Set(ref logInfo, value); }
        }
        /// <summary>
        /// 是否展示过题目
        /// </summary>
        private bool isTopicted;
        /// <summary>
        /// 是否展示过题目
        /// </summary>
        [JsonProperty]
        public bool IsTopicted
        {
            get { return isTopicted; }
            set { Set(ref isTopicted, value); }
        }
        /// <summary>
        /// 是否已经完成所有题目
        /// </summary>
        private bool isFinishedAllTopic;
        /// <summary>
        /// 是否已经完成所有题目
        /// </summary>
        [JsonProperty]
        public bool IsFinishedAllTopic
        {
            get { return isFinishedAllTopic; }
            set { Set(ref isFinishedAllTopic, value); }
        }
        /// <summary>
        /// 是否已经请求远程完成数据
        /// </summary>
        private bool isRequest;
        /// <summary>
        /// 是否已经请求远程完成数据
        /// </summary>
        [JsonProperty]
        public bool IsRequest
        {
            get { return isRequest; }
            // IsRequest is serialized with the other flags, so its value survives a save and
            // reload.
            set { Set(ref isRequest, value); }
        }
    }
}
