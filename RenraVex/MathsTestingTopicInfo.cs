/*
 * Holds one maths test question as Json.NET reads it: ids, knowledge point, type and weight, the
 * stem in several forms, the options, the answer and the explanations with their images. Every
 * integer property ignores a JSON null and stays 0. The string and list properties have no such
 * setting, so a null or missing key leaves them null, and code that reads them has to allow for
 * that.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 数学测试题目，键名与 ChineseTestingTopicInfo 一致；数学的 question_read 是文本
    /// </summary>
    public class MathsTestingTopicInfo
    {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "parent_qid", NullValueHandling = NullValueHandling.Ignore)]
        public int ParentQId { get; set; }

        [JsonProperty(PropertyName = "catid", NullValueHandling = NullValueHandling.Ignore)]
        public int KnowledgeId { get; set; }

        [JsonProperty(PropertyName = "knowledge_name")]
        public string KnowledgeName { get; set; }

        /// <summary>
        /// Question type code; QuestionRead's remark says that some types show QuestionRead in
        /// place of Question.
        /// </summary>
        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public int Type { get; set; }

        /// <summary>
        /// 小题数，计分时作为权重
        /// </summary>
        [JsonProperty(PropertyName = "grade", NullValueHandling = NullValueHandling.Ignore)]
        public int Grade { get; set; }

        [JsonProperty(PropertyName = "option_show_type", NullValueHandling = NullValueHandling.Ignore)]
        public int OptionShowType { get; set; }

        [JsonProperty(PropertyName = "question_desc")]
        public string QuestionDesc { get; set; }

        [JsonProperty(PropertyName = "question")]
        public string Question { get; set; }

        /// <summary>
        /// 部分题型显示这个题干而不是 Question
        /// </summary>
        [JsonProperty(PropertyName = "question_read")]
        public string QuestionRead { get; set; }

        /// <summary>
        /// Images that belong to the question stem, each a ContentImageInfo; null when the key is
        /// missing.
        /// </summary>
        [JsonProperty(PropertyName = "question_img")]
        public List<ContentImageInfo> QuestionImgList { get; set; }

        /// <summary>
        /// The options as one list, read alongside the separate option1 to option4 strings. Both
        /// forms can arrive in the same question.
        /// </summary>
        [JsonProperty(PropertyName = "option")]
        public List<string> Option { get; set; }

        /// <summary>
        /// 四个选项的原文，只用来预先转换其中的 LaTeX 公式
        /// </summary>
        [JsonProperty(PropertyName = "option1")]
        public string Option1 { get; set; }

        /// <summary>
        /// Raw text of the second option; Option1's remark applies here too.
        /// </summary>
        [JsonProperty(PropertyName = "option2")]
        public string Option2 { get; set; }

        [JsonProperty(PropertyName = "option3")]
        public string Option3 { get; set; }

        [JsonProperty(PropertyName = "option4")]
        public string Option4 { get; set; }

        /// <summary>
        /// 多空题的答案用"|"分隔
        /// </summary>
        [JsonProperty(PropertyName = "answer")]
        public string Answer { get; set; }

        [JsonProperty(PropertyName = "translate")]
        public string Translate { get; set; }

        [JsonProperty(PropertyName = "analyze")]
        public string Analyze { get; set; }

        [JsonProperty(PropertyName = "explain")]
        public string Explain { get; set; }

        /// <summary>
        /// Images for the explanation, kept apart from QuestionImgList so that the stem and the
        /// explanation can show their own pictures.
        /// </summary>
        [JsonProperty(PropertyName = "explain_img")]
        public List<ContentImageInfo> ExplainImageList { get; set; }

        [JsonProperty(PropertyName = "remark")]
        public string Remark { get; set; }

        [JsonProperty(PropertyName = "info")]
        public string Info { get; set; }
    }
}
