/*
 * Holds one filter group of a course list: a title and the set of choices from the content array.
 */
using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 课程筛选信息
    /// </summary>
    public class CourseFilterDataInfo
    {
        /// <summary>
        /// 类型 1-等级 2-排序 3-筛选
        /// </summary>
        [Newtonsoft.Json.JsonProperty("operation_type",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int OpType
        {
            // Bound to operation_type, while each CourseFilterTypeInfo maps its own OpType to
            // operation_value. Reads 0 when absent or null.
            get;
            set;
        }

        /// <summary>
        /// 标题
        /// </summary>
        [Newtonsoft.Json.JsonProperty("title")]
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// 内容列表
        /// </summary>
        [Newtonsoft.Json.JsonProperty("content")]
        public List<CourseFilterTypeInfo> FilterTypeList
        {
            get;
            set;
        }

    }
}
