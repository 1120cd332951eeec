/*
 * Defines one study record read through Newtonsoft.Json. The class holds no logic, and every int
 * is marked Ignore, so a null from the server leaves it at 0 while absent strings stay null.
 */
using Newtonsoft.Json;

namespace RenraVex
{
    public class CourseStudyItemInfo
    {
        /// <summary>
        /// Read from newsid, while SNewsId below reads news_id; the keys differ only by the
        /// underscore, so mixing them up fills the wrong property.
        /// </summary>
        [JsonProperty("newsid", NullValueHandling = NullValueHandling.Ignore)]
        public int CourseId
        {
            get;
            set;
        }

        [JsonProperty("title")]
        public string CourseTitle
        {
            get;
            set;
        }

        /// <summary>
        /// Kept as the server's string, so ordering or date arithmetic needs parsing first;
        /// UpdateTime is a string too.
        /// </summary>
        [JsonProperty("dateline")]
        public string StudyTime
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

        [JsonProperty("catname")]
        public string CatName
        {
            get;
            set;
        }

        [JsonProperty("classtype", NullValueHandling = NullValueHandling.Ignore)]
        public int CourseType
        {
            get;
            set;
        }

        /// <summary>
        /// There are two image fields, ImageUrl from lmpic and Thumb from thumb, and each is filled
        /// from its own key.
        /// </summary>
        [JsonProperty("lmpic")]
        public string ImageUrl
        {
            get;
            set;
        }

        [JsonProperty("download")]
        public string AudioUrl
        {
            get;
            set;
        }

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public int CourseArtType
        {
            get;
            set;
        }

        [JsonProperty("switch", NullValueHandling = NullValueHandling.Ignore)]
        public int CourseSwitch
        {
            get;
            set;
        }

        [JsonProperty("updatetime")]
        public string UpdateTime
        {
            get;
            set;
        }

        [JsonProperty("start_level", NullValueHandling = NullValueHandling.Ignore)]
        public int StartLevel
        {
            get;
            set;
        }

        [JsonProperty("shareurl")]
        public string ShareUrl
        {
            get;
            set;
        }

        [JsonProperty("peoplecount", NullValueHandling = NullValueHandling.Ignore)]
        public int FinishPeopleCount
        {
            get;
            set;
        }

        /// <summary>
        /// An int marked Ignore, so a missing or null seconds key reads as 0.
        /// </summary>
        [JsonProperty("seconds", NullValueHandling = NullValueHandling.Ignore)]
        public int FinishSeconds
        {
            get;
            set;
        }

        [JsonProperty("credit", NullValueHandling = NullValueHandling.Ignore)]
        public int Credits
        {
            get;
            set;
        }

        /// <summary>
        /// 专辑文章id
        /// </summary>
        [JsonProperty("news_id", NullValueHandling = NullValueHandling.Ignore)]
        public int SNewsId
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
    }
}
