/*
 * Records the outcome of a sentence dictation run after a course: the course and article, points,
 * time taken, word totals and per-sentence details. Each integer member tolerates a JSON null by
 * keeping 0, so an absent score and a real 0 look the same.
 */
using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 课程完成后的句子听写信息日志
    /// </summary>
    public class CourseSentenceDictateLogInfo
    {

        /// <summary>
        /// Bound to catid, the course key named CatId or CategoryId in other classes.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("catid",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int CourseId
        {
            get;
            set;
        }

        /// <summary>
        /// 课程文章ID
        /// </summary>
        [Newtonsoft.Json.JsonProperty("newsid",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int CourseArticleId
        {
            get;
            set;
        }

        /// <summary>
        /// 课程文章类型，1是
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int CourseType
        {
            get;
            set;
        }

        /// <summary>
        /// 积分
        /// </summary>
        [Newtonsoft.Json.JsonProperty("point",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int SentenceScore
        {
            get;
            set;
        }

        /// <summary>
        /// 用时长度
        /// </summary>
        [Newtonsoft.Json.JsonProperty("seconds",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int SentenceSeconds
        {
            get;
            set;
        }

        /// <summary>
        /// 总单词数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("total_word_num",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int SentenceWordNum
        {
            // The class only stores this count and SentenceWordCorrectNum. It computes no ratio,
            // and nothing stops the correct count from exceeding the total.
            get;
            set;
        }

        /// <summary>
        /// 正确数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("total_correct",
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int SentenceWordCorrectNum
        {
            get;
            set;
        }

        /// <summary>
        /// 句子列表详情
        /// </summary>
        [Newtonsoft.Json.JsonProperty("sentenceinfoes")]
        public List<CourseSentenceDictateLogItemInfo> SentenceList
        {
            // Holds CourseSentenceDictateLogItemInfo elements, and the list is null when
            // sentenceinfoes is missing.
            get;
            set;
        }


    }
}
