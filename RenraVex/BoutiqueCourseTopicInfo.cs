/*
 * Holds one topic entry from the home response's topic_list, pairing an ID with a display name.
 */
namespace RenraVex
{
    /// <summary>
    /// 精品课首页类型信息
    /// </summary>
    public class BoutiqueCourseTopicInfo
    {

        /// <summary>
        /// 专题ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("topic_id")]
        public int TopicId
        {
            // No null handling is set, so a JSON null for topic_id fails deserialization.
            get;
            set;
        }



        /// <summary>
        /// 专题名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("topic_name")]
        public string TopicName
        {
            get;
            set;
        }

    }
}
