/*
 * Holds the JSON models for a word item and for a ranking list. ContentRowingWordsInfo mixes
 * fields bound to JSON keys with three unattributed properties, SaveFileName, ScoreText and
 * PhonemeList. These are serialized under their own names and are filled only if the JSON carries
 * those names or code sets them. PhonemeList holds value tuples, and Newtonsoft writes their
 * elements as Item1 and Item2, because the names letter and point exist only at compile time.
 * BookRankDataInfo pairs a ranked list with a single "my_sort" entry, both using BookRankSortInfo.
 */
using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// Rowing单词项目实体对象
    /// </summary>
    public class ContentRowingWordsInfo
    {
        [Newtonsoft.Json.JsonPropertyAttribute("id")]
        public int Id { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("word")]
        public string Word { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("spell")]
        public string Spell { get; set; }
        /// <summary>
        /// Spell and AmericanSpell are separate strings; nothing here falls back from one to the
        /// other when one is null.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("american_spell")]
        public string AmericanSpell { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("meaning")]
        public string Desc { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("meaning_analyse")]
        public string DescAnalyse { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("pronunciation")]
        public string PlayUrl { get; set; }

        /// <summary>
        /// 录音文件名称
        /// </summary>
        public string SaveFileName { get; set; }
        /// <summary>
        /// 评测得分文本
        /// </summary>
        public string ScoreText { get; set; }
        /// <summary>
        /// 评测音素项目
        /// </summary>
        public System.Collections.Generic.List<(string letter, int point)> PhonemeList { get; set; }
    }

    /// <summary>
    /// 排行数据返回实体对象
    /// </summary>
    public class BookRankDataInfo
    {
        /// <summary>
        /// RankList is null if "list" is absent, and MyRank is null if "my_sort" is absent, so
        /// check both before use.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("list")]
        public System.Collections.Generic.List<RenraVex.BookRankSortInfo> RankList { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("my_sort")]
        public RenraVex.BookRankSortInfo MyRank { get; set; }
    }

    /// <summary>
    /// 排行实体对象
    /// </summary>
    public class BookRankSortInfo
    {
        [Newtonsoft.Json.JsonPropertyAttribute("user_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int UserId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("user_name")]
        public string UserName { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("level", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Level { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("icon")]
        public string HeadIcon { get; set; }
        /// <summary>
        /// IsOnRank is an int from "flag", not a bool, so any number the JSON sends is kept as it
        /// is; a null or missing value reads as 0.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("flag", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsOnRank { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("point", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Score { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("used_time", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int UseTime { get; set; }
        /// <summary>
        /// RankTime is text from "time" while UseTime is an int from "used_time"; neither is
        /// derived from the other here.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("time")]
        public string RankTime { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("practice_num", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PracticeNum { get; set; }
    }
}
