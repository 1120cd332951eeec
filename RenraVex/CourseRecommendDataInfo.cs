/*
 * Groups one recommendation block: a type, a channel value, and three lists of videos, topics and
 * courses to resume. Each list is null when its key is absent, and Type reads 0 when null.
 */
using System;
using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 推荐课程信息
    /// </summary>
    public class CourseRecommendDataInfo
    {
        /// <summary>
        /// 类型
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Type
        {
            get;
            set;
        }

        /// <summary>
        /// 栏目ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("channel")]
        public string Channel
        {
            // Summarised as a column ID but typed string, so a numeric channel value arrives as
            // text such as "12".
            get;
            set;
        }

        /// <summary>
        /// 课程视频
        /// </summary>
        [Newtonsoft.Json.JsonProperty("menu_list")]
        public List<CourseVideoItemInfo> VideoList
        {
            get;
            set;
        }

        /// <summary>
        /// 主题信息
        /// </summary>  
        [Newtonsoft.Json.JsonProperty("topic_list")]
        public List<CourseTopicItemInfo> TopicList
        {
            get;
            set;
        }

        /// <summary>
        /// 继续听信息
        /// </summary>  
        [Newtonsoft.Json.JsonProperty("recommend_list")]
        public List<CourseListenItemInfo> ListenList
        {
            get;
            set;
        }

    }
}
