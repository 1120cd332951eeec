/*
 * Newtonsoft.Json reads one test set from the response; exam_list deserializes into
 * MathsTestingTopicInfo items and stays null when the key is missing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 同步讲解课后测试的一套题；调用方只用第一套
    /// </summary>
    public class SynchroExplainTestingTopicDataInfo
    {
        [JsonProperty(PropertyName = "exam_list")]
        public List<MathsTestingTopicInfo> ExamList { get; set; }
    }
}
