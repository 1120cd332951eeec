/*
 * Newtonsoft.Json fills this class from a course-detail response that carries the course header
 * plus one page of lessons. Lessons in "list" go to ContentList as CourseContentItemInfo items,
 * and grouped lessons in "menu_list" go to DoubleContentList as CourseContentDataInfo groups.
 * Whichever key is absent leaves its list null, so a reader has to check both before use. Numeric
 * keys marked NullValueHandling.Ignore stay 0 on a JSON null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 精品/同步课程详情：课程信息加一页课时，单列表放在"list"，分组列表放在"menu_list"
    /// </summary>
    public class SyncLessonDetailDataInfo
    {
        /// <summary>
        /// Properties here follow the raw JSON key names (catname, videothumb, intro) instead of
        /// the Program* names that ResourceDataInfo uses.
        /// </summary>
        [JsonProperty(PropertyName = "catname")]
        public string CatName { get; set; }

        [JsonProperty(PropertyName = "videothumb")]
        public string Videothumb { get; set; }

        [JsonProperty(PropertyName = "intro")]
        public string Intro { get; set; }

        /// <summary>
        /// 价格（元）与可可豆价格
        /// </summary>
        [JsonProperty(PropertyName = "price", NullValueHandling = NullValueHandling.Ignore)]
        public double Price { get; set; }

        /// <summary>
        /// PlayCost is a double like Price, so both prices keep fractional values.
        /// </summary>
        [JsonProperty(PropertyName = "playcost", NullValueHandling = NullValueHandling.Ignore)]
        public double PlayCost { get; set; }

        /// <summary>
        /// 已更新期数与预计总期数
        /// </summary>
        [JsonProperty(PropertyName = "num", NullValueHandling = NullValueHandling.Ignore)]
        public int Num { get; set; }

        /// <summary>
        /// A null total and a missing total both leave Total at 0, so 0 cannot tell the two cases
        /// apart.
        /// </summary>
        [JsonProperty(PropertyName = "total", NullValueHandling = NullValueHandling.Ignore)]
        public int Total { get; set; }

        /// <summary>
        /// 是否完结，整数标志，1 为完结
        /// </summary>
        [JsonProperty(PropertyName = "is_finish", NullValueHandling = NullValueHandling.Ignore)]
        public int IsFinish { get; set; }

        /// <summary>
        /// Hits is an int here, unlike the double Hits of ResourceDataInfo.
        /// </summary>
        [JsonProperty(PropertyName = "hits", NullValueHandling = NullValueHandling.Ignore)]
        public int Hits { get; set; }

        /// <summary>
        /// 是否带课后测试，1 为有
        /// </summary>
        [JsonProperty(PropertyName = "exam_type", NullValueHandling = NullValueHandling.Ignore)]
        public int ExamType { get; set; }

        /// <summary>
        /// 单列表课时
        /// </summary>
        [JsonProperty(PropertyName = "list")]
        public List<CourseContentItemInfo> ContentList { get; set; }

        /// <summary>
        /// 按分组的课时
        /// </summary>
        [JsonProperty(PropertyName = "menu_list")]
        public List<CourseContentDataInfo> DoubleContentList { get; set; }
    }
}
