using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 登录返回的用户信息
    /// </summary>
    public class UserLoginInfo
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        [JsonProperty("uid")]
        public int UID { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        [JsonProperty("username")]
        public string UserName { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        [JsonProperty("icon")]
        public string IconUrl { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        [JsonProperty("sinaweibo")]
        public string SinaWeibo { get; set; }

        [JsonProperty("tencentqq")]
        public string TencentQQ { get; set; }

        [JsonProperty("tencentweixin")]
        public string TencentWeiXin { get; set; }

        /// <summary>
        /// 编码的密钥
        /// </summary>
        [JsonProperty("key")]
        public string DecryptKey { get; set; }
    }
}
