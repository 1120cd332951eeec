using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ReviewInfo
{
    #region Action:ReviewResult
    public class ReviewResultDataInfo
    {
       [JsonProperty("applicationId")]
       public string ApplicationId { get; set; }

        [JsonProperty("tokenId")]
        public string TokenId { get; set; }

        [JsonProperty("recordId")]
        public string RecordId { get; set; }

        [JsonProperty("refText")]
        public string RefText { get; set; }

        /// <summary>
        /// 0:中间结果
        /// 1:最终结果
        /// 2:异常断开结果
        /// </summary>
        [JsonProperty("eof")]
        public int EOF { get; set; }

        [JsonProperty("result")]
        public ReviewResultInfo ResultInfo { get; set; }

        [JsonProperty("dtLastResponse")]
        public string DTLastResponse { get; set; }
    }

    public class ReviewResultInfo
    {
        /// <summary>
        /// 综合得分[0,100]
        /// </summary>
        [JsonProperty("overall", NullValueHandling = NullValueHandling.Ignore)]
        public double TotalScore { get; set; }

        /// <summary>
        /// 句子各单词的评测数据
        /// </summary>
        [JsonProperty("words")]
        public List<ReviewWordInfo> WordList { get; set; }

        /// <summary>
        /// 流畅度[0,100]
        /// 单词模式下为0
        /// 句子/段落模式下为流畅度
        /// </summary>
        [JsonProperty("fluency", NullValueHandling = NullValueHandling.Ignore)]
        public double Fluency { get; set; }

        /// <summary>
        /// 录音时长ms
        /// 单词模式下为0
        /// </summary>
        [JsonProperty("duration", NullValueHandling = NullValueHandling.Ignore)]
        public double Duration { get; set; }

        /// <summary>
        /// 末尾语气词
        /// </summary>
        [JsonProperty("rear_tone")]
        public string RearTone { get; set; }

        /// <summary>
        /// 语速 [60,300] 字/min
        /// 单词模式下为0
        /// </summary>
        [JsonProperty("speed", NullValueHandling = NullValueHandling.Ignore)]
        public int Speed { get; set; }

        /// <summary>
        /// 警告信息
        /// -10001 音频解码失败
        /// -10002 VAD未检测到声音
        /// -10003 语音重复
        /// </summary>
        [JsonProperty("warning")]
        public List<ReviewWarningInfo> WarningList { get; set; }

        /// <summary>
        /// 完整度[0,100]
        /// 单词模式下为发音准确度
        /// </summary>
        [JsonProperty("integrity", NullValueHandling = NullValueHandling.Ignore)]
        public double Integrity { get; set; }

        /// <summary>
        /// 发音准确度[0,100]
        /// </summary>
        [JsonProperty("pronunciation", NullValueHandling = NullValueHandling.Ignore)]
        public double Pronunciation { get; set; }

        /// <summary>
        /// 节奏
        /// </summary>
        [JsonProperty("rhythm", NullValueHandling = NullValueHandling.Ignore)]
        public double Rhythm { get; set; }

        /// <summary>
        /// 内核版本号
        /// </summary>
        [JsonProperty("kernel_version")]
        public string KernelVersion { get; set; }

        /// <summary>
        /// 资源版本号
        /// </summary>
        [JsonProperty("resource_version")]
        public string ResourceVersion { get; set; }
    }

    public class ReviewWordInfo
    {
        /// <summary>
        /// 测评词/字
        /// </summary>
        [JsonProperty("word")]
        public string Word { get; set; }

        /// <summary>
        /// 字符类型
        /// </summary>
        [JsonProperty("charType", NullValueHandling = NullValueHandling.Ignore)]
        public int CharType { get; set; }

        /// <summary>
        /// 每个词/字的评测维度得分
        /// </summary>
        [JsonProperty("scores")]
        public ReviewWordScoreInfo ScoreInfo { get; set; }

        /// <summary>
        /// 每个词/字的开始和结束时间戳
        /// </summary>
        [JsonProperty("span")]
        public ReviewWordSpan SpanInfo { get; set; }

        /// <summary>
        /// 音素评测数据
        /// </summary>
        [JsonProperty("phonics")]
        public List<ReviewWordPhonicsInfo> PhonicsList { get; set; }
    }

    public class ReviewWordScoreInfo
    {
        /// <summary>
        /// 重音得分
        /// </summary>
        [JsonProperty("prominence", NullValueHandling = NullValueHandling.Ignore)]
        public double Prominence { get; set; }

        /// <summary>
        /// 综合得分
        /// </summary>
        [JsonProperty("overall", NullValueHandling = NullValueHandling.Ignore)]
        public double Overall { get; set; }

        /// <summary>
        /// 发音准确度
        /// </summary>
        [JsonProperty("pronunciation", NullValueHandling = NullValueHandling.Ignore)]
        public double Pronunciation { get; set; }
    }

    public class ReviewWordPhonicsInfo
    {
        /// <summary>
        /// 测评返回的结果对应音素的发音准确度得分
        /// </summary>
        [JsonProperty("overall", NullValueHandling = NullValueHandling.Ignore)]
        public double Overall { get; set; }

        /// <summary>
        /// 单个测评音素的字符名
        /// </summary>
        [JsonProperty("spell")]
        public string Spell { get; set; }

        /// <summary>
        /// 返回的结果对应的音素，该字段一般返回一个音素，但也有可能返回由空格分开的多个音素，
        /// 如“a o“中间有一个空格，表示两个音素连读造成不标准发音时会出现返回两个音素的情况。
        /// </summary>
        [JsonProperty("phoneme")]
        public List<string> PhonemeList { get; set; }
    }

    public class ReviewWordSpan
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        [JsonProperty("start", NullValueHandling = NullValueHandling.Ignore)]
        public int StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [JsonProperty("end", NullValueHandling = NullValueHandling.Ignore)]
        public int EndTime { get; set; }
    }

    public class ReviewWarningInfo
    {
        /// <summary>
        /// 警告信息
        /// <list type="bullet">
        /// <item>
        /// <term>-10001	音频解码失败</term>
        /// <description></description>
        /// </item>
        /// <item>
        /// <term>-10002	VAD未检测到声音</term>
        /// <description></description>
        /// </item>
        /// <item>
        /// <term>-10003	语音重复</term>
        /// <description></description>
        /// </item>
        /// <item>
        /// <term>-10004	静音或噪音</term>
        /// <description></description>
        /// </item>
        /// </list>
        /// </summary>
        [JsonProperty("code", NullValueHandling = NullValueHandling.Ignore)]
        public double Code { get; set; }

        /// <summary>
        /// 信息说明
        /// <list type="bullet">
        /// <item>
        /// <term>audio decoding error	音频解码失败</term>
        /// <description></description>
        /// </item>
        /// <item>
        /// <term>vad decoding error	VAD未检测到声音</term>
        /// <description></description>
        /// </item>
        /// <item>
        /// <term>repeat reciting	语音重复</term>
        /// <description></description>
        /// </item>
        /// <item>
        /// <term>mute reciting	静音或噪音</term>
        /// <description></description>
        /// </item>
        /// </list>
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }
    }

    #endregion
}
