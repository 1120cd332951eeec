/*
 * Describes one choice inside a course filter group.
 */
namespace RenraVex
{
    /// <summary>
    /// 课程筛选条件
    /// </summary>
    public class CourseFilterTypeInfo
    {
        /// <summary>
        /// 请求栏目列表的ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("operation_value",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int OpType
        {
            // Named OpType but bound to operation_value. A null or absent value reads 0.
            get;
            set;
        }

        /// <summary>
        /// 筛选对应的标题
        /// </summary>
        [Newtonsoft.Json.JsonProperty("title")]
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// 筛选条件ID，请求栏目列表的ID，值为：0=全部
        /// </summary>
        public int FilterTypeId
        {
            // Has no JsonProperty, so it is filled only from a key matching its own name and
            // otherwise stays 0, which the summary treats as all.
            get;
            set;
        }

    }
}
