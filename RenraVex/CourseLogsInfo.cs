using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 听写练习的本地日志（按文章保存）
    /// </summary>
    public class CourseLogsInfo
    {
        /// <summary>
        /// 日志是否已提交到服务器
        /// </summary>
        [JsonProperty("is_request_log", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsRequestLog { get; set; }

        /// <summary>
        /// 提交后获得的可可豆
        /// </summary>
        [JsonProperty("beans", NullValueHandling = NullValueHandling.Ignore)]
        public int Beans { get; set; }

        /// <summary>
        /// 听写日志内容
        /// </summary>
        [JsonProperty("log_info")]
        public CourseSentenceDictateLogInfo LogInfo { get; set; }
    }
}
