using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 语文教材的出版社及其教材列表（yuwen_getcourselist）
    /// </summary>
    public class ChineseCoursePressInfo
    {
        /// <summary>
        /// 出版社名称
        /// </summary>
        [JsonProperty(PropertyName = "press_name")]
        public string PressName { get; set; }

        /// <summary>
        /// 该出版社的教材；"book_list"缺失时为 null
        /// </summary>
        [JsonProperty(PropertyName = "book_list")]
        public List<SelectedBookItemInfo> CourseList { get; set; }
    }
}
