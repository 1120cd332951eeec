using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 口语跟读作品详情
    /// </summary>
    public class SpeakRecordDetailInfo
    {
        /// <summary>
        /// 章节（文章）ID
        /// </summary>
        [JsonProperty("news_id", NullValueHandling = NullValueHandling.Ignore)]
        public int ChapterId { get; set; }

        /// <summary>
        /// 章节名称
        /// </summary>
        [JsonProperty("title")]
        public string ChapterName { get; set; }

        /// <summary>
        /// 用户头像
        /// </summary>
        [JsonProperty("user_ico")]
        public string UserIcon { get; set; }

        /// <summary>
        /// 播放次数
        /// </summary>
        [JsonProperty("play_num", NullValueHandling = NullValueHandling.Ignore)]
        public int PlayNum { get; set; }

        /// <summary>
        /// 点赞次数
        /// </summary>
        [JsonProperty("praise_num", NullValueHandling = NullValueHandling.Ignore)]
        public int PraiseNum { get; set; }

        /// <summary>
        /// 综合得分
        /// </summary>
        [JsonProperty("point", NullValueHandling = NullValueHandling.Ignore)]
        public int Point { get; set; }

        /// <summary>
        /// 准确度
        /// </summary>
        [JsonProperty("accuracy", NullValueHandling = NullValueHandling.Ignore)]
        public int Accuracy { get; set; }

        /// <summary>
        /// 流利度
        /// </summary>
        [JsonProperty("fluency", NullValueHandling = NullValueHandling.Ignore)]
        public int Fluency { get; set; }

        /// <summary>
        /// 完整度
        /// </summary>
        [JsonProperty("integrity", NullValueHandling = NullValueHandling.Ignore)]
        public int Integrity { get; set; }

        /// <summary>
        /// 录音地址，所有句子共用
        /// </summary>
        [JsonProperty("audio_url")]
        public string AudioUrl { get; set; }

        /// <summary>
        /// 句子列表，按开始、结束时间切分录音
        /// </summary>
        [JsonProperty("sentences")]
        public List<CourseFollowReadLogSentenceInfo> SentenceList { get; set; }
    }
}
