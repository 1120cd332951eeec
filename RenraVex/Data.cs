/*
 * Defines the JSON shapes that Newtonsoft.Json uses for program details, list and search requests,
 * program ordering, study categories and difficulty levels, point purchases and VIP status. Each
 * JsonProperty attribute binds a C# property to a short lower-case key. Several keys recur across
 * types under different property names; for example "catid" becomes CatId, ProgramId, Catids or
 * ProductId. Renaming a property leaves the wire format unchanged, but changing a key must be
 * matched wherever that key is shared. Properties without an attribute are read and written under
 * their own C# names.
 */
namespace RenraVex
{
    /// <summary>
    /// 节目数据详情实体对象
    /// </summary>
    public class ProgramDataInfo
    {
        /// <summary>
        /// Numeric fields marked NullValueHandling.Ignore skip a JSON null when reading and keep 0,
        /// so {"ting":null} leaves Ting at 0. When writing, the setting changes nothing, because an
        /// int or double is never null.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("channel")]
        public string ProgramTitle { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("lmname")]
        public string ProgramCategoryName { get; set; }
        /// <summary>
        /// The video, picture and "book" flags are strings, so callers compare text rather than
        /// numbers; a JSON number such as 1 is read in as "1".
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("video")]
        public string IsVideoProgram { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("is_picture")]
        public string IsPicture { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("ting", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Ting { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("book")]
        public string IsBank { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("rank", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Rank { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("url")]
        public string ProgramShareHost { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("lmpic")]
        public string ProgramImgUrl { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("videothumb")]
        public string VideoThumbUrl { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("intro")]
        public string ProgramDesc { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("guanzhu", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int SubscribeNum { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("num", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ArticleNum { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("total", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ArticleTotalNum { get; set; }
        /// <summary>
        /// Hits and both prices are doubles, so fractional values from the JSON are kept; the other
        /// counters here are ints.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("hits", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double Hits { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("rowcount", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int RowCount { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("price", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double ProgramPrice { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("playcost", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double ProgramScorePrice { get; set; }
        /// <summary>
        /// Entries under "list" become DefaultArticleItemInfoRes objects. If the key is absent,
        /// ArticleList stays null rather than empty, so check it before iterating.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("list")]
        public System.Collections.Generic.List<RenraVex.DefaultArticleItemInfoRes> ArticleList { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("start_level", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int StartLevel { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("peoplecount", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int FinishPeopleCount { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("credit", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Credits { get; set; }
    }

    /// <summary>
    /// 数据列表请求接口参数对象
    /// </summary>
    public class ProgramDataItemPara
    {
        /// <summary>
        /// Only CatId and Flag are bound to lower-case keys; PageIndex, PageSize and Sort are
        /// written as "PageIndex", "PageSize" and "Sort". With the initializers, new
        /// ProgramDataItemPara { CatId = 5 } serializes as
        /// {"catid":5,"flag":1,"PageIndex":0,"PageSize":20,"Sort":null}.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("catid")]
        public int CatId { get; set; }
        /// <summary>
        /// Flag starts at 1 and PageSize at 20 whenever a caller leaves them unset, and JSON that
        /// omits them keeps these values on reading.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("flag")]
        public int Flag { get; set; } = 1;
        public int PageIndex { get; set; }
        public int PageSize { get; set; } = 20;
        public string Sort { get; set; }
    }

    /// <summary>
    /// 节目单个实体对象
    /// </summary>
    public class ProgramSyncItemInfo
    {
        /// <summary>
        /// Only "dir_type" tolerates a null here and stays 0. A JSON null in "catid", "type",
        /// "num", "row_num", "gid" or "is_book" fails conversion.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("catid")]
        public int ProgramId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("catname")]
        public string ProgramName { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("lmpic")]
        public string ProgramImage { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("type")]
        public int ProgramType { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("num")]
        public int ArticleNum { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("row_num")]
        public int ProgramSort { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("is_book")]
        public bool IsBook { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("gid")]
        public int ProgramGroupId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("dir_type", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int DirType { get; set; }
    }

    /// <summary>
    /// 节目排序参数对象
    /// </summary>
    public class ProgramSyncPara
    {
        /// <summary>
        /// Carries the "catid", "row_num" and "gid" keys of ProgramSyncItemInfo plus "status". For
        /// example, ProgramId 12, ProgramSort 3, ProgramGroupId 0 and ProgramOpStatus 1 serialize
        /// as {"catid":12,"row_num":3,"gid":0,"status":1}.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("catid")]
        public int ProgramId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("row_num")]
        public int ProgramSort { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("gid")]
        public int ProgramGroupId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("status")]
        public int ProgramOpStatus { get; set; }
    }

    /// <summary>
    /// 搜索关键词参数请求对象
    /// </summary>
    public class SearchDataPara
    {
        /// <summary>
        /// KeyWord, Filter, PageIndex and PageSize have no attribute and keep their C# names as
        /// keys. Unlike ProgramDataItemPara, no defaults are set, so PageSize and Flag serialize as
        /// 0 unless a caller assigns them.
        /// </summary>
        public string KeyWord { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("searchtype")]
        public int SearchType { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("catid")]
        public int Catids { get; set; }
        public int Filter { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("flag")]
        public int Flag { get; set; }
    }

    /// <summary>
    /// 搜索关键词接口返回数据
    /// </summary>
    public class SearchDataRes
    {
        /// <summary>
        /// The three result lists are read independently; if the response omits one of these keys,
        /// that list stays null while the others may be filled.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("articlelist")]
        public System.Collections.Generic.List<RenraVex.DefaultArticleItemInfoRes> ArticleList { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("categorylist")]
        public System.Collections.Generic.List<RenraVex.CategoryArticleItemInfoRes> ProgramList { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("classlist")]
        public System.Collections.Generic.List<RenraVex.BoutiqueCourseItemInfo> CourseList { get; set; }
    }

    /// <summary>
    /// 学习中心数据实体对象
    /// </summary>
    public class StudyCategoryItemInfo
    {
        /// <summary>
        /// IsShow and IsChild are ints rather than bools, so they keep whatever number the JSON
        /// sends, and a null or missing value reads as 0.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("catid", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int CatId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("catname")]
        public string CatName { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("count", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Count { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("is_show", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsShow { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("is_child", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsChild { get; set; }
    }

    /// <summary>
    /// 难度数据实体对象
    /// </summary>
    public class StudyDifficultyRes
    {
        [Newtonsoft.Json.JsonPropertyAttribute("level")]
        public int Level { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("name")]
        public string Name { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("description")]
        public string Desc { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("list")]
        public System.Collections.Generic.IList<RenraVex.StudyCategoryItemInfo> CategoryList { get; set; }
    }

    /// <summary>
    /// 积分购买项目请求结果对象
    /// </summary>
    public class UserSolnoRoBeansDataInfo
    {
        /// <summary>
        /// Here "catid" maps to ProductId, the same key that other types read as CatId or
        /// ProgramId.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("catid", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ProductId { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("status", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PayStatus { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("total_point", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double SolnoRoBeans { get; set; }
    }

    /// <summary>
    /// 用户VIP描述信息
    /// </summary>
    public class UserVIPDescription
    {
        [Newtonsoft.Json.JsonPropertyAttribute("id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Id { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("title")]
        public string Title { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("ico")]
        public string Icon { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("summary")]
        public string Summary { get; set; }
    }

    /// <summary>
    /// 用户VIP实体对象
    /// </summary>
    public class UserVIPInfo
    {
        [Newtonsoft.Json.JsonPropertyAttribute("username")]
        public string UserName { get; set; }
        /// <summary>
        /// This balance is an int, unlike the double in UserSolnoRoBeansDataInfo, so a fractional
        /// "totalpoint" fails conversion.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("totalpoint", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TotalPoint { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("icon")]
        public string HeadIcon { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("is_vip", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsVIP { get; set; }
        /// <summary>
        /// EndTime is a long from "end_time"; UserVIPSolnoRoInfo reads the same key as
        /// EndTimestamp.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("end_time", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long EndTime { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("vip_description")]
        public System.Collections.Generic.List<RenraVex.UserVIPDescription> VIPDescription { get; set; }
    }

    public class UserVIPSolnoRoInfo
    {
        /// <summary>
        /// None of these fields set NullValueHandling, so a JSON null in "status", "total_point" or
        /// "end_time" fails conversion instead of leaving 0; a missing key still leaves the
        /// default.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("status")]
        public int PayState { get; set; }
        /// <summary>
        /// "total_point" is an int here but a double in UserSolnoRoBeansDataInfo, so a fractional
        /// value converts only in the latter.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("total_point")]
        public int SurplusPoint { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("end_time")]
        public long EndTimestamp { get; set; }
        /// <summary>
        /// EndDate is text from "end_date" kept beside EndTimestamp; nothing here derives one from
        /// the other.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("end_date")]
        public string EndDate { get; set; }
    }
}
