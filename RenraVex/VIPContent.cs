using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// VIP介绍/学币介绍 接口
    /// </summary>
    public class VIPContentInfo
    {
        /// <summary>
        /// Type is an int, so the comment's words normal and banner cannot be parsed into it
        /// directly from a string.
        /// </summary>
        public VIPContentInfo()
        {
        }

        /// <summary>
        /// 类型normal常规样式banner卡片样式
        /// </summary>
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public int Type { get; set; }

        /// <summary>
        /// NormalTitle
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// SubTitle
        /// </summary>
        [JsonProperty("subtitle")]
        public string SubTitle { get; set; }

        /// <summary>
        /// NormalDesc普通样式时的说明
        /// </summary>
        [JsonProperty("des")]
        public string Description { get; set; }

        /// <summary>
        /// 按钮年卡支付
        /// </summary>
        [JsonProperty("but_title")]
        public string LinkTitle { get; set; }

        /// <summary>
        /// 按钮的链接
        /// </summary>
        [JsonProperty("but_url")]
        public string LinkUrl { get; set; }

        /// <summary>
        /// 具体的权限说明
        /// </summary>
        [JsonProperty("list")]
        public List<VIPContentItemInfo> ContentList { get; set; }

        /// <summary>
        /// 备注，因为没有对应字段需要自己赋值
        /// </summary>
        [JsonIgnore]
        public string Note { get; set; }
    }

    /// <summary>
    /// VIP介绍/学币介绍 接口  ContentItem
    /// </summary>
    public class VIPContentItemInfo
    {
        /// <summary>
        /// 标题
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// 备用字段
        /// </summary>
        [JsonProperty("subtitle")]
        public string SubTitle { get; set; }

        /// <summary>
        /// icon图标
        /// </summary>
        [JsonProperty("icon")]
        public string Icon { get; set; }

        /// <summary>
        /// 分类ID
        /// </summary>
        [JsonProperty("catid", NullValueHandling = NullValueHandling.Ignore)]
        public int CatId { get; set; }

        /// <summary>
        /// 课程类型(0-未区分，1-白话文，2-日语)
        /// </summary>
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public int Type { get; set; }

        /// <summary>
        /// 目录类型(0-未区分，1-电子课本，2-课外文化)
        /// </summary>
        [JsonProperty("dir_type", NullValueHandling = NullValueHandling.Ignore)]
        public int DirType { get; set; }

        /// <summary>
        /// 课程类型(0-未区分，1-小升初，2-中考，3-高考)
        /// </summary>
        [JsonProperty("exam_type", NullValueHandling = NullValueHandling.Ignore)]
        public int ExamType { get; set; }

        /// <summary>
        /// 科目类型(0-未区分，1-英语，2-化学，3-物理，4-数学，5-地理)
        /// </summary>
        [JsonProperty("subject_type", NullValueHandling = NullValueHandling.Ignore)]
        public int SubjectType { get; set; }

        /// <summary>
        /// 是否教材
        /// </summary>
        [JsonProperty("is_book", NullValueHandling = NullValueHandling.Ignore)]
        public int IsBook { get; set; }
    }
}
