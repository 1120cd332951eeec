using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ReviewInfo
{
    public class HivoiceVoiceReviewDataInfo
    {
        /// <summary>
        /// 创建日期-时间戳
        /// </summary>
        [JsonProperty("CreateTime", NullValueHandling = NullValueHandling.Ignore)]
        public long CreateTime { get; set; }

        /// <summary>
        /// 区域
        /// </summary>
        [JsonProperty("Area")]
        public string Area { get; set; }
        /// <summary>
        /// 会话id
        /// </summary>
        [JsonProperty("SessionId")]
        public string SessionId { get; set; }

        /// <summary>
        /// 测评结果信息
        /// </summary>
        [JsonProperty("EngineResult")]
        public HivoiceReviewResultInfo ResultInfo { get; set; }
    }

    /// <summary>
    /// 测评结果信息
    /// </summary>
    public class HivoiceReviewResultInfo
    {
        /// <summary>
        /// 测评模式类型
        /// </summary>
        [JsonProperty("EvalType")]
        public string EvalType { get; set; }

        /// <summary>
        /// 每行测评语句信息
        /// </summary>
        [JsonProperty("lines")]
        public List<HivoiceSentenceInfo> SentenceList { get; set; }

        /// <summary>
        /// 整段测评总分数
        /// </summary>
        [JsonProperty("score", NullValueHandling = NullValueHandling.Ignore)]
        public double Score { get; set; }

        /// <summary>
        /// 版本号
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }
    }

    /// <summary>
    /// 一个句子信息
    /// </summary>
    public class HivoiceSentenceInfo
    {
        /// <summary>
        /// 起始时间
        /// </summary>
        [JsonProperty("begin", NullValueHandling = NullValueHandling.Ignore)]
        public double Begin { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [JsonProperty("end", NullValueHandling = NullValueHandling.Ignore)]
        public double End { get; set; }

        /// <summary>
        /// 流畅度分数[0,7]
        /// <list type="bullet">
        /// <item>
        /// <term>单词模式下</term>
        /// <description>无效;</description></item>
        /// <item>
        /// <term>句子/段落模式下</term>
        /// <description>有效</description></item>
        /// </list>     
        /// </summary>
        [JsonProperty("fluency", NullValueHandling = NullValueHandling.Ignore)]
        public double Fluency { get; set; }

        /// <summary>
        /// 完整度分数[0,7]
        /// <list type="bullet">
        /// <item>
        /// <term>单词模式下</term>
        /// <description>无效;</description></item>
        /// <item>
        /// <term>句子/段落模式下</term>
        /// <description> 表示朗读文本出现漏读、朗读文本中出现的与朗读文本无关的单词数量 起：问题个数越少，得分越高。
        /// 说明：该得分由各个等级下的概率加权求和得到。
        /// 每个等级对应的概率范围维数为8，依次表示0/7，1/7，···，7/7的概率。
        /// 服务器条件允许情况下，每个概率值采用浮点数精确到小数点后6位；
        /// 所有概率之和必然为1，即每次请求后，返回的数组元素之和必然为1。</description></item>
        /// </list>     
        /// </summary>
        [JsonProperty("integrity", NullValueHandling = NullValueHandling.Ignore)]
        public double Integrity { get; set; }

        /// <summary>
        /// 发音准确度分数[0,7]
        /// <list type="bullet">
        /// <item>
        /// <term>单词模式下</term>
        /// <description>表示单词读音的标准程度，单词发音越接近纯正(如纯正美式发音或英音发音，请注意发音正确程度与目标文本规定的口音如美音还是英音要求区分开来)，得分越高；</description></item>
        /// <item>
        /// <term>句子/段落模式下</term>
        /// <description>准确程度是句中每个单词发音准确度的加权平均。</description></item>
        /// </list>     
        /// </summary>
        [JsonProperty("pronunciation", NullValueHandling = NullValueHandling.Ignore)]
        public double Pronunciation { get; set; }

        /// <summary>
        /// 语句内容
        /// </summary>
        [JsonProperty("sample")]
        public string Sample { get; set; }

        /// <summary>
        /// 句子总分
        /// </summary>
        [JsonProperty("score", NullValueHandling = NullValueHandling.Ignore)]
        public double Score { get; set; }

        /// <summary>
        /// 用户输入
        /// </summary>
        [JsonProperty("usertext")]
        public string UserText { get; set; }

        /// <summary>
        /// 每个单词信息
        /// </summary>
        [JsonProperty("words")]
        public List<HivoiceWordItemInfo> WordList { get; set; }
    }

    /// <summary>
    /// 单词Item信息
    /// </summary>
    public class HivoiceWordItemInfo
    {
        /// <summary>
        /// 起始时间
        /// </summary>
        [JsonProperty("begin", NullValueHandling = NullValueHandling.Ignore)]
        public double Begin { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [JsonProperty("end", NullValueHandling = NullValueHandling.Ignore)]
        public double End { get; set; }

        /// <summary>
        /// 发音准确度得分[0,7]
        /// <list type="bullet">
        /// <item>
        /// <term>单词模式下</term>
        /// <description> 表示单词读音的标准程度，单词发音越接近纯正(如纯正美式发音或英音发音，请注意发音正确程度与目标文本规定的口音如美音还是英音要求区分开来)，得分越高。</description></item>
        /// <item>
        /// <term>句子 / 段落模式下</term>
        /// <description> 句中最差5个单词发音准确度( word pronunciation 总分的最小值)必选的返回值之一。
        /// 说明：该得分由各个等级下的概率加权求和得到。
        /// 每个等级对应的概率范围维数为8，依次表示0/7，1/7，···，7/7的概率。
        /// 服务器条件允许情况下，每个概率值采用浮点数精确到小数点后6位；
        /// 所有概率之和必然为1，即每次请求后，返回的数组元素之和必然为1。</description></item>
        /// </list>     
        /// </summary>
        [JsonProperty("score", NullValueHandling = NullValueHandling.Ignore)]
        public double Score { get; set; }

        /// <summary>
        /// 单词
        /// </summary>
        [JsonProperty("text")]
        public string Text { get; set; }

        /// <summary>
        /// 1-标准词;9-单词拼写错误(后面 score 属性返回 0，其余属性为空)
        /// </summary>
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public int Type { get; set; }

        /// <summary>
        /// 音量，[0,1]
        /// </summary>
        [JsonProperty("volume", NullValueHandling = NullValueHandling.Ignore)]
        public double Volume { get; set; }

        /// <summary>
        /// 重音 (1=重读；2=次重读；3=弱读)
        /// </summary>
        [JsonProperty("StressOfWord", NullValueHandling = NullValueHandling.Ignore)]
        public int StressOfWord { get; set; }

        /// <summary>
        /// 发音
        /// </summary>
        [JsonProperty("phonetic")]
        public string Phonetic { get; set; }
    }
}
