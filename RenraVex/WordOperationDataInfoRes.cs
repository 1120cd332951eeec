/*
 * JSON response from the word sync upload. It carries the operation_logs and words arrays, each as
 * a list of WordSyncInfo.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 上传同步单词信息 返回 
    /// </summary>
    public class WordOperationDataInfoRes
    {
        public WordOperationDataInfoRes()
        {
        }

        [JsonProperty("operation_logs")]
        public List<WordSyncInfo> OperateLogList { get; set; }

        /// <summary>
        /// Uses the same WordSyncInfo shape as the logs, read from the words key.
        /// </summary>
        [JsonProperty("words")]
        public List<WordSyncInfo> AllWordList { get; set; }
    }
}
