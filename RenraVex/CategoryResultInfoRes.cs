/*
 * Defines the Newtonsoft.Json shapes for course topics and videos from the server.
 * CourseTopicDetailInfo wraps a list of CourseVideoItemInfo entries with topic details, and
 * CourseVideoFinisedDataInfo wraps a list of CourseVideoFinisedItemInfo entries with a total.
 * CourseTopicItemInfo, CourseTopicSyncItemInfo and CourseVideoCategoryInfo are flat records.
 * Numeric fields marked Ignore read back as 0 when the server sends null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// VideoNum comes from the count key and is not derived from VideoList, so it can differ from
    /// the list's length, for example a count of 40 alongside a list of 20 items.
    /// </summary>
    public class CourseTopicDetailInfo
    {
        [JsonProperty("list")]
        public List<CourseVideoItemInfo> VideoList
        {
            get;
            set;
        }

        [JsonProperty("count", NullValueHandling = NullValueHandling.Ignore)]
        public int VideoNum
        {
            get;
            set;
        }

        [JsonProperty("hits", NullValueHandling = NullValueHandling.Ignore)]
        public int Hits
        {
            get;
            set;
        }

        [JsonProperty("catname")]
        public string CatName
        {
            get;
            set;
        }

        [JsonProperty("title")]
        public string Title
        {
            get;
            set;
        }

        [JsonProperty("thumb")]
        public string Thumb
        {
            get;
            set;
        }

        [JsonProperty("intro")]
        public string IntroDesc
        {
            get;
            set;
        }

        /// <summary>
        /// 是否有权限使用本课
        /// </summary>
        [JsonProperty("is_vip", NullValueHandling = NullValueHandling.Ignore)]
        public int IsVIP
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One topic in a list; IsBook, Count and IsVIP are ints marked Ignore, so a null reads as 0.
    /// </summary>
    public class CourseTopicItemInfo
    {
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id
        {
            get;
            set;
        }

        [JsonProperty("catid", NullValueHandling = NullValueHandling.Ignore)]
        public int CatId
        {
            get;
            set;
        }

        [JsonProperty("title")]
        public string Title
        {
            get;
            set;
        }

        [JsonProperty("thumb")]
        public string Thumb
        {
            get;
            set;
        }

        [JsonProperty("is_book", NullValueHandling = NullValueHandling.Ignore)]
        public int IsBook
        {
            get;
            set;
        }

        [JsonProperty("count", NullValueHandling = NullValueHandling.Ignore)]
        public int Count
        {
            get;
            set;
        }

        [JsonProperty("is_vip", NullValueHandling = NullValueHandling.Ignore)]
        public int IsVIP
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Pairs a topicid with a status. Neither is marked Ignore, so both are written on
    /// serialization even when 0, and a JSON null in either is not skipped.
    /// </summary>
    public class CourseTopicSyncItemInfo
    {
        [JsonProperty("topicid")]
        public int TopicId
        {
            get;
            set;
        }

        [JsonProperty("status")]
        public int OperateStatus
        {
            get;
            set;
        }
    }

    public class CourseVideoCategoryInfo
    {
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id
        {
            get;
            set;
        }

        [JsonProperty("catname")]
        public string TypeName
        {
            get;
            set;
        }

        [JsonProperty("icon")]
        public string Icon
        {
            get;
            set;
        }
    }

    public class CourseVideoFinisedDataInfo
    {
        /// <summary>
        /// Null when list is absent; Total is read separately from total and is not the list's
        /// count.
        /// </summary>
        [JsonProperty("list")]
        public List<CourseVideoFinisedItemInfo> FinishedList
        {
            get;
            set;
        }

        [JsonProperty("total", NullValueHandling = NullValueHandling.Ignore)]
        public int Total
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One finished video. Dateline and LogId are strings, and Score reads point as an int, whereas
    /// CourseVideoLogDataInfo keeps point as a double.
    /// </summary>
    public class CourseVideoFinisedItemInfo
    {
        [JsonProperty("dateline")]
        public string Dateline
        {
            get;
            set;
        }

        [JsonProperty("point", NullValueHandling = NullValueHandling.Ignore)]
        public int Score
        {
            get;
            set;
        }

        [JsonProperty("video_id", NullValueHandling = NullValueHandling.Ignore)]
        public int VideoId
        {
            get;
            set;
        }

        [JsonProperty("log_id")]
        public string LogId
        {
            get;
            set;
        }

        [JsonProperty("title")]
        public string Title
        {
            get;
            set;
        }

        [JsonProperty("mp4url")]
        public string Mp4Url
        {
            get;
            set;
        }

        [JsonProperty("thumb")]
        public string Thumb
        {
            get;
            set;
        }

        [JsonProperty("num", NullValueHandling = NullValueHandling.Ignore)]
        public int StudyNum
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One video in a topic listing; it carries the topicid key that CourseTopicSyncItemInfo also
    /// uses.
    /// </summary>
    public class CourseVideoItemInfo
    {
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// Named MP4Url here and Mp4Url on CourseVideoDetailInfo and CourseVideoFinisedItemInfo,
        /// but all three read from mp4url.
        /// </summary>
        [JsonProperty("mp4url")]
        public string MP4Url
        {
            get;
            set;
        }

        [JsonProperty("title")]
        public string Title
        {
            get;
            set;
        }

        [JsonProperty("catid", NullValueHandling = NullValueHandling.Ignore)]
        public int CatId
        {
            get;
            set;
        }

        [JsonProperty("level", NullValueHandling = NullValueHandling.Ignore)]
        public int Level
        {
            get;
            set;
        }

        /// <summary>
        /// The length key is kept as a string, as Duration is on CourseVideoDetailInfo.
        /// </summary>
        [JsonProperty("length")]
        public string Length
        {
            get;
            set;
        }

        [JsonProperty("thumb")]
        public string Thumb
        {
            get;
            set;
        }

        [JsonProperty("source")]
        public string Source
        {
            get;
            set;
        }

        [JsonProperty("topicid", NullValueHandling = NullValueHandling.Ignore)]
        public int TopicId
        {
            get;
            set;
        }

        [JsonProperty("is_vip", NullValueHandling = NullValueHandling.Ignore)]
        public int IsVIP
        {
            get;
            set;
        }
    }
}
