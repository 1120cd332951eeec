/*
 * Groups maths textbooks under one publisher as Json.NET reads them from the press_name and
 * book_list keys; each book becomes a MathsCourseInfo.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 数学教材的出版社列表项（math_getcourselist）：出版社及其教材
    /// </summary>
    public class MathsCoursePressInfo
    {
        [JsonProperty(PropertyName = "press_name")]
        public string PressName { get; set; }

        /// <summary>
        /// 该出版社的教材；"book_list"缺失时为 null
        /// </summary>
        [JsonProperty(PropertyName = "book_list")]
        public List<MathsCourseInfo> CourseList { get; set; }
    }
}
