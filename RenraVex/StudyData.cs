/*
 * Describes the JSON payloads for chapter study (timed sentences, key words, explanations) and for
 * a Chinese course reading and character-test section, bound through Newtonsoft JsonProperty keys.
 * The Chinese types nest in levels keyed by "book_id", "unit_id" and "two_unit_id". A unit list
 * holds book kinds, menu entries with child items, and flat text items, while the content type
 * carries the sentences and background music for one second-level unit. The test log type reuses
 * the same three ids with "point" and adds result entries and three unattributed properties.
 */
using System;
using System.Collections.Generic;
namespace RenraVex
{
    /// <summary>
    /// 听课单句数据实体对象
    /// </summary>
    public class ChapterContentInfo
    {
        /// <summary>
        /// Each sentence gives its start twice: SentenceStartTime as text from "time" and
        /// SentenceStartPoint as a double from "millisecond". Nothing here keeps the two in step,
        /// and a null "millisecond" leaves 0.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("img")]
        public ContentImageInfo ImageInfo { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("en")]
        public string SentenceEnglish { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("cn")]
        public string SentenceChinese { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("time")]
        public string SentenceStartTime { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("millisecond", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double SentenceStartPoint { get; set; }
        /// <summary>
        /// SentenceOperate uses the same "des" key and item type as
        /// ChapterExplainInfo.ExplainOperate.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("des")]
        public System.Collections.Generic.List<ExplainOperateInfo> SentenceOperate { get; set; }
    }

    /// <summary>
    /// 听课数据重点单词
    /// </summary>
    public class ChapterContentWordInfo
    {
        /// <summary>
        /// All five fields are strings, so any absent key leaves null; Notes is read from "root".
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("word")]
        public string Word { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("spell")]
        public string Spell { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("mp3")]
        public string PlayUrl { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("mean")]
        public string Desc { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("root")]
        public string Notes { get; set; }
    }

    /// <summary>
    /// 听课数据实体对象
    /// </summary>
    public class ChapterDataInfo
    {
        /// <summary>
        /// Audio and video sources arrive as separate strings ("mp3" and "playurl") alongside
        /// "download"; which one to play is not decided in this type.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("lrc")]
        public string ArticleLrc { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("page")]
        public int ArticlePage { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("title")]
        public string ChapterTitle { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("mp3")]
        public string AudioPlayUrl { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("playurl")]
        public string VideoPlayUrl { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("download")]
        public string DownloadUrl { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("ismp4srt", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsVideo { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("type", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Type { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("switch", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ChapterSwitch { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("catid", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ProgramId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("catname")]
        public string ProgramName { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("lmpic")]
        public string ProgramImage { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("ting", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Ting { get; set; }
        /// <summary>
        /// CommentCount and ArticlePage set no NullValueHandling, so a JSON null in "commentcount"
        /// or "page" fails conversion, unlike the int fields marked Ignore around them.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("commentcount")]
        public int CommentCount { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("shareurl")]
        public string ShareUrl { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("content")]
        public System.Collections.Generic.List<RenraVex.ChapterContentInfo> ContentList { get; set; }
        /// <summary>
        /// Because ExplainList is typed as object, Newtonsoft stores an object or array under
        /// "teach" as a JObject or JArray, and a plain value keeps its primitive type. Callers must
        /// check what they received and convert it before use.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("teach")]
        public System.Object ExplainList { get; set; }
        /// <summary>
        /// ResourceType has no attribute, so it is read and written under the key "ResourceType",
        /// and a response without that key leaves it at 0.
        /// </summary>
        public int ResourceType { get; set; }
    }

    /// <summary>
    /// 章节讲解实体对象
    /// </summary>
    public class ChapterExplainInfo
    {
        /// <summary>
        /// IsGravity is an int from "gravity"; a null or missing value reads as 0.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("cn")]
        public string ExplainSentence { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("gravity", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsGravity { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("des")]
        public System.Collections.Generic.List<RenraVex.ExplainOperateInfo> ExplainOperate { get; set; }
    }

    /// <summary>
    /// 单句实体对象
    /// </summary>
    public class ChapterSentenceInfo
    {
        [Newtonsoft.Json.JsonPropertyAttribute("en")]
        public string SentenceEnglish { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("cn")]
        public string SentenceChinese { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("voice_url")]
        public string VoiceUrl { get; set; }
        /// <summary>
        /// StartTime and EndTime are ints, and a null or missing "start" or "end" reads as 0. A
        /// sentence whose start and end are both 0 therefore has a zero-length range.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("start", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int StartTime { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("end", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int EndTime { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("sentence_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int SentenceId { get; set; }
    }

    /// <summary>
    /// 小学语文背景音乐实体对象
    /// </summary>
    public class ChineseCourseMusicInfo
    {
        /// <summary>
        /// MusicId has no null handling, so a JSON null in "music_id" fails conversion.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("music_id")]
        public int MusicId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("title")]
        public string Title { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("voice")]
        public string Voice { get; set; }
    }

    /// <summary>
    /// 小学语文课本数据实体对象
    /// </summary>
    public class ChineseCourseReadContentDataInfo
    {
        /// <summary>
        /// None of these ints set NullValueHandling, so a null "book_id", "unit_id", "two_unit_id"
        /// or "pinyin_type" fails conversion. ChapterId comes from "two_unit_id", the key that
        /// ChineseCourseReadItemInfo names TwoUnitId, and UnitName comes from "title".
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("book_id")]
        public int BookId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("book_name")]
        public string BookName { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("unit_id")]
        public int UnitId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("title")]
        public string UnitName { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("two_unit_id")]
        public int ChapterId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("two_unit_name")]
        public string ChapterName { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("mp3url")]
        public string Mp3Url { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("pinyin_type")]
        public int PinYinType { get; set; }
        /// <summary>
        /// SentenceList and MusicList are declared as IList; Newtonsoft fills them with List
        /// instances, and either stays null if its key is absent.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("sentence_list")]
        public System.Collections.Generic.IList<RenraVex.ChineseCourseSentenceInfo> SentenceList { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("back_music")]
        public System.Collections.Generic.IList<RenraVex.ChineseCourseMusicInfo> MusicList { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("back_image")]
        public string BackImage { get; set; }
    }

    /// <summary>
    /// 小学语文课本单元数据实体对象
    /// </summary>
    public class ChineseCourseReadDataItemInfo
    {
        /// <summary>
        /// One menu entry: a unit title plus the "child" items beneath it, each a
        /// ChineseCourseReadItemInfo that carries its own "book_id" and "unit_id" keys.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("book_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int BookId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("unit_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int UnitId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("title")]
        public string Title { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("child")]
        public System.Collections.Generic.List<RenraVex.ChineseCourseReadItemInfo> ItemList { get; set; }
    }

    /// <summary>
    /// 小学语文课本数据实体对象
    /// </summary>
    public class ChineseCourseReadItemInfo
    {
        /// <summary>
        /// This type appears both as the children of ChineseCourseReadDataItemInfo and directly in
        /// the "text_list" of ChineseCourseReadUnitDataInfo.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("book_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int BookId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("unit_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int UnitId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("two_unit_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TwoUnitId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("two_unit_name")]
        public string TwoUnitTitle { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("pinyin_type", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PinYinType { get; set; }
    }

    /// <summary>
    /// 小学语文课本种类数据实体对象
    /// </summary>
    public class ChineseCourseKindItemInfo
    {
        /// <summary>
        /// Select and Length are ints; a null or missing "select" or "length" reads as 0.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("book_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int BookId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("book_name")]
        public string BookName { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("select", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Select { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("length", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Length { get; set; }
    }

    /// <summary>
    /// 小学语文单元数据实体对象
    /// </summary>
    public class ChineseCourseReadUnitDataInfo
    {
        /// <summary>
        /// The three lists are read regardless of ListType, and each is null when its key is
        /// absent, so code that picks one by ListType must still check it for null.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("list_type", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ListType { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("kind_list")]
        public System.Collections.Generic.IList<RenraVex.ChineseCourseKindItemInfo> CourseReadKindList { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("menu_list")]
        public System.Collections.Generic.IList<RenraVex.ChineseCourseReadDataItemInfo> DoubleDataList { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("text_list")]
        public System.Collections.Generic.List<RenraVex.ChineseCourseReadItemInfo> ItemList { get; set; }
    }

    /// <summary>
    /// 小学语文课节课实体对象
    /// </summary>
    public class ChineseCourseSentenceInfo
    {
        /// <summary>
        /// Unlike ChapterSentenceInfo, "sid", "start" and "end" have no null handling here, so a
        /// JSON null in any of them fails conversion.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("sid")]
        public int SentenceId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("cn")]
        public string Content { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("py")]
        public string PinYin { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("start")]
        public int Start { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("end")]
        public int End { get; set; }
    }

    /// <summary>
    /// 小学语文识字数据实体对象
    /// </summary>
    public class ChineseSynchroTestDataItemInfo
    {
        /// <summary>
        /// Has the same shape as ChineseCourseReadDataItemInfo, but its "child" items are
        /// ChineseSynchroTestItemInfo, which add "point".
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("book_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int BookId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("unit_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int UnitId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("title")]
        public string Title { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("child")]
        public System.Collections.Generic.List<RenraVex.ChineseSynchroTestItemInfo> ItemList { get; set; }
    }

    /// <summary>
    /// 小学语文识字同步测试出题项目实体对象
    /// </summary>
    public class ChineseSynchroTestItemInfo
    {
        [Newtonsoft.Json.JsonPropertyAttribute("book_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int BookId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("unit_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int UnitId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("two_unit_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TwoUnitId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("two_unit_name")]
        public string TwoUnitTitle { get; set; }
        /// <summary>
        /// Point reads a null as 0 here, while the same key in ChineseSynchroTestLogItemInfo has no
        /// null handling and fails on a null.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("point", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Point { get; set; }
    }

    /// <summary>
    /// 小学语文识字同步测试出题日志项目
    /// </summary>
    public class ChineseSynchroTestLogItemInfo
    {
        /// <summary>
        /// No field here sets NullValueHandling, so a JSON null in any numeric key fails
        /// conversion. WordId is a string from "hid", and Timestamp is a long from "time".
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("book_id")]
        public int BookId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("unit_id")]
        public int UnitId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("two_unit_id")]
        public int TwoUnitId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("point")]
        public int Point { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("hid")]
        public string WordId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("used_time")]
        public int UsedTime { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("time")]
        public long Timestamp { get; set; }
        /// <summary>
        /// TestResultList stays null if "test_result" is absent.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("test_result")]
        public System.Collections.Generic.List<RenraVex.ChineseSynchroTestLogTestInfo> TestResultList { get; set; }
        /// <summary>
        /// IsFinishExam, IsUpScore and ExceedPercent have no attribute, so they are written under
        /// their C# names and stay false or 0 when the JSON lacks those exact names.
        /// </summary>
        public bool IsFinishExam { get; set; }
        public bool IsUpScore { get; set; }
        public int ExceedPercent { get; set; }
    }
}
