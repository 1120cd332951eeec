using QuaroDor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ReviewInfo
{
    /// <summary>
    /// 语音评测接口入参
    /// </summary>
    public class ReviewParameter
    {
        /// <summary>
        /// APP 信息
        /// </summary>
        [JsonProperty("app")]
        public ReviewAPPInfo AppInfo { get; set; }

        /// <summary>
        /// 音频参数
        /// </summary>
        [JsonProperty("audio")]
        public ReviewAudioInfo AudioInfo { get; set; }

        /// <summary>
        /// 请求设置
        /// </summary>
        [JsonProperty("request")]
        public ReviewRequestInfo RequestInfo { get; set; }

        /// <summary>
        /// 核心服务提供类型: local-本地	cloud-云端
        /// </summary>
        [JsonProperty("coreProvideType")]
        public string CoreType { get; set; } = "cloud";
    }

    /// <summary>
    /// APP 传入用户信息
    /// </summary>
    public class ReviewAPPInfo
    {
        /// <summary>
        /// 用户id
        /// </summary>
        [JsonProperty("userId")]
        public string UserId { get; set; }
    }

    /// <summary>
    /// 音频参数
    /// </summary>
    public class ReviewAudioInfo
    {
        /// <summary>
        /// speex  (16k,8bit编码)
        /// wav  (16k,16bit编码)
        /// </summary>
        [JsonProperty("audioType")]
        public string AudioType { get; set; } = "wav";

        /// <summary>
        /// 声道数	1
        /// </summary>
        [JsonProperty("channel")]
        public int Channel { get; set; } = 1;

        /// <summary>
        /// 采样深度	2
        /// </summary>
        [JsonProperty("sampleBytes")]
        public int SampleBytes { get; set; } = 2;

        /// <summary>
        /// 采样率	16000
        /// </summary>
        [JsonProperty("sampleRate")]
        public int SampleRate { get; set; } = 16000;
    }

    /// <summary>
    /// 请求设置
    /// </summary>
    public class ReviewRequestInfo
    {
        /// <summary>
        /// interval 返回值监听模式。只在 coreType 为 sent.eval 和 word.eval 模式时生效。
        /// 0: 原结果返回模式，整段测评或整个单词测评完成后，返回最终结果。
        /// 1: 实时监听模式，整段测评或单词测评过程中会定时返回中间结果，配合事件监听器使用。
        /// </summary>
        [JsonProperty("getParam")]
        public int GetParam { get; set; }

        /// <summary>
        /// 测评类型
        /// <list type="logo">
        /// <item>
        /// <term>zh.cn.word.eval</term>
        /// <description>-> 中文单词测评</description></item>
        /// <item>
        /// <term>zh.cn.sent.repeat</term>
        /// <description>-> 中文句子复读机问答</description></item>
        /// <item>
        /// <term>zh.cn.sent.highlight</term>
        /// <description>-> 中文句子高亮</description></item>
        /// <item>
        /// <term>zh.cn.pass.highlight</term>
        /// <description>-> 中文段落高亮</description></item>
        /// <item>
        /// <term>en.us.word.eval</term>
        /// <description>-> 英文单词测评</description></item>
        /// <item>
        /// <term>en.us.sent.eval</term>
        /// <description>-> 英文句子测评</description></item>
        /// <item>
        /// <term>en.us.stress.score</term>
        /// <description>-> 英文句子意群划分</description></item>
        /// <item>
        /// <term>en.us.pass.eval</term>
        /// <description>-> 英文段落测评</description></item>
        /// <item>
        /// <term>en.us.stress.score</term>
        /// <description>-> 英文段落意群划分</description></item></list>     
        /// </summary>
        [JsonProperty("coreType")]
        public string CoreType { get; set; }

        /// <summary>
        /// 测评原文：
        /// <list type="bullet">
        /// <item>
        /// <term>正确示例：这是一个句子。</term>
        /// <description></description>
        /// </item>
        /// <item>
        /// <term>正确示例：This is a sentence.</term>
        /// <description></description>
        /// </item>
        /// <item>
        /// <term>错误示例：<speak>这是一个句子。</speak></term>
        /// <description></description>
        /// </item>
        /// </list>   
        ///
        /// 对于highlight核心模式，增加的SSML
        /// <list type="bullet">
        /// <item>
        /// <term>测试文本可通过SSML增加标注文本中关键单词，如主语、核心内容等：</term>
        /// <description></description>
        /// </item>
        /// <item>
        /// <term>正确示例：我<phoneme alphabet="ipa" ph="wǒ">I</phoneme> is <phoneme alphabet="ipa" ph="hǎo">good</phoneme>两个单词强调。</term>
        /// <description></description>
        /// </item>
        /// <item>
        /// <term>错误示例：我<phoneme alphabet="ipa" ph="test">test2</phoneme>测评。</term>
        /// <description></description>
        /// </item>
        /// </list> 
        /// </summary>
        [JsonProperty("refText")]
        public string RefText { get; set; }

        /// <summary>
        /// 音素级输出控制
        /// 可选值：0 | 1
        /// 0：关闭
        /// 1：开启
        /// </summary>
        [JsonProperty("phoneme_output")]
        public int PhonemeOutPut { get; set; }

        [JsonProperty("precision")]
        public double Precision { get; set; } = 0.4;
    }
}
