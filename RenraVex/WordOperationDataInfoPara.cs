using Newtonsoft.Json;
using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 上传同步单词信息
    /// </summary>
    public class WordOperationDataInfoPara
    {
        /// <summary>
        /// The same shape is used when pushing local word operations to the server.
        /// </summary>
        public WordOperationDataInfoPara()
        {
        }

        /// <summary>
        /// 操作记录信息
        /// </summary>
        [JsonProperty("operation_logs")]
        public List<WordSyncInfo> OperateLogList { get; set; }

        /// <summary>
        /// 是否强制从服务器同步所有记录（1 是；0 否；默认 0）
        /// </summary>
        [JsonProperty("is_sync")]
        public int IsSyncWord { get; set; }

        /// <summary>
        /// 设备码
        /// </summary>
        [JsonProperty("app_num")]
        public string DeviceNum { get; set; }
    }
}
