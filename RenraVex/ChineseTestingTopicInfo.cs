/*
 * Describes one Chinese test question as received in JSON, with ids tying it to a book, unit,
 * paper and knowledge point, plus text, picture, options, answer, analysis, nested read entries
 * and detail entries. Every int property carries NullValueHandling.Ignore, so a JSON null leaves
 * it at 0 rather than failing; the string and list properties lack it and simply take null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    public class ChineseTestingTopicInfo
    {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "book_id", NullValueHandling = NullValueHandling.Ignore)]
        public int BookId { get; set; }

        /// <summary>
        /// ChapterId is read from two_unit_id, not from a key named after chapters.
        /// </summary>
        [JsonProperty(PropertyName = "two_unit_id", NullValueHandling = NullValueHandling.Ignore)]
        public int ChapterId { get; set; }

        [JsonProperty(PropertyName = "nid", NullValueHandling = NullValueHandling.Ignore)]
        public int NId { get; set; }

        [JsonProperty(PropertyName = "paper_id", NullValueHandling = NullValueHandling.Ignore)]
        public int PaperId { get; set; }

        [JsonProperty(PropertyName = "catid", NullValueHandling = NullValueHandling.Ignore)]
        public int KnowledgeId { get; set; }

        [JsonProperty(PropertyName = "knowledge_name")]
        public string KnowledgeName { get; set; }

        /// <summary>
        /// ParentQId comes from parent_qid; with Ignore, a missing or null value reads as 0, which
        /// looks the same as an explicit 0.
        /// </summary>
        [JsonProperty(PropertyName = "parent_qid", NullValueHandling = NullValueHandling.Ignore)]
        public int ParentQId { get; set; }

        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public int Type { get; set; }

        [JsonProperty(PropertyName = "grade", NullValueHandling = NullValueHandling.Ignore)]
        public int Grade { get; set; }

        [JsonProperty(PropertyName = "question_desc")]
        public string QuestionDesc { get; set; }

        [JsonProperty(PropertyName = "question_read")]
        public List<ChapterExplainInfo> QuestionRead { get; set; }

        [JsonProperty(PropertyName = "question")]
        public string Question { get; set; }

        [JsonProperty(PropertyName = "picture")]
        public string Picture { get; set; }

        /// <summary>
        /// Option takes the choices as a list of strings while Answer is a single string; nothing
        /// in this class links the two.
        /// </summary>
        [JsonProperty(PropertyName = "option")]
        public List<string> Option { get; set; }

        [JsonProperty(PropertyName = "answer")]
        public string Answer { get; set; }

        [JsonProperty(PropertyName = "analyze")]
        public string Analyze { get; set; }

        /// <summary>
        /// DetailList is filled from question_detail with ChineseTestingTopicDetailInfo items.
        /// </summary>
        [JsonProperty(PropertyName = "question_detail")]
        public List<ChineseTestingTopicDetailInfo> DetailList { get; set; }

        [JsonProperty(PropertyName = "ligature_type", NullValueHandling = NullValueHandling.Ignore)]
        public int LigatureType { get; set; }

        [JsonProperty(PropertyName = "info")]
        public string Info { get; set; }
    }
}
