/*
 * Holds process-wide request settings as static properties: service addresses read once from a
 * JSON file beside the program, and the caller identity that ServiceBase and FileService send as
 * uid, key and token headers.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace RaldaVel
{
    /// <summary>
    /// 服务请求信息: 地址读自程序目录下的 ValdaTor.settings.json, 身份在登录后设置
    /// </summary>
    public static class ServiceReqInfo
    {
        /// <summary>
        /// Runs before the first use of any member. If the file exists but is not valid JSON, Parse
        /// throws, and every later access fails with TypeInitializationException.
        /// </summary>
        static ServiceReqInfo()
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValdaTor.settings.json");
            // A missing file yields an empty object, so every address below is null. Value<string>
            // also returns null for any key absent from the file.
            var settings = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
            ApiUrl = settings.Value<string>(nameof(ApiUrl));
            PlayAudioHost = settings.Value<string>(nameof(PlayAudioHost));
            DownAudioHost = settings.Value<string>(nameof(DownAudioHost));
            ENPronunciationUrl = settings.Value<string>(nameof(ENPronunciationUrl));
            USPronunciationUrl = settings.Value<string>(nameof(USPronunciationUrl));
            HotSearchKeywordsUrl = settings.Value<string>(nameof(HotSearchKeywordsUrl));
            SpeechScoreUrl = settings.Value<string>(nameof(SpeechScoreUrl));
            PayOrderUrl = settings.Value<string>(nameof(PayOrderUrl));
            FileUploadUrl = settings.Value<string>(nameof(FileUploadUrl));
        }

        #region 身份
        /// <summary>
        /// Zero until set; it is sent through ToString as the uid header.
        /// </summary>
        public static int RequestUID { get; set; }

        public static string RequestKey { get; set; }

        public static string RequestToken { get; set; }
        #endregion

        #region 地址
        /// <summary>
        /// 接口地址, 接口名接在其后
        /// </summary>
        public static string ApiUrl { get; set; }

        public static string PlayAudioHost { get; set; }

        public static string DownAudioHost { get; set; }

        public static string ENPronunciationUrl { get; set; }

        public static string USPronunciationUrl { get; set; }

        public static string HotSearchKeywordsUrl { get; set; }

        /// <summary>
        /// 语音评测地址
        /// </summary>
        public static string SpeechScoreUrl { get; set; }

        /// <summary>
        /// 支付订单地址
        /// </summary>
        public static string PayOrderUrl { get; set; }

        /// <summary>
        /// 文件上传地址
        /// </summary>
        public static string FileUploadUrl { get; set; }
        #endregion
    }
}
