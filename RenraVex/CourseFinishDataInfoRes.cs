/*
 * Wraps the response after finishing a course: the mystudylog summary object and the list of
 * studied articles. Either stays null when its key is missing.
 */
using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 课程完成的相关数据
    /// </summary>
    public class CourseFinishDataInfoRes
    {
        /// <summary>
        /// 数据关系类型
        /// </summary>
        [Newtonsoft.Json.JsonProperty("mystudylog")]
        public CourseFinishDataStudyInfo StudyInfo
        {
            get;
            set;
        }

        /// <summary>
        /// 课程文章列表信息
        /// </summary>
        [Newtonsoft.Json.JsonProperty("list")]
        public List<CourseStudyItemInfo> StudyList
        {
            get;
            set;
        }

    }
}
