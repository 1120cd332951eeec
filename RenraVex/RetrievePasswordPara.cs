/*
 * Newtonsoft.Json serializes this class into the password-reset request body, writing each
 * property under the lower-case key in its attribute. Because Flag is a string, the mode goes out
 * as a JSON string such as "2", not as a number.
 */
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 找回密码请求参数
    /// </summary>
    public class RetrievePasswordPara
    {
        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        [JsonProperty("mobilecode")]
        public string MobileCode { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        /// <summary>
        /// 找回方式(2 手机)
        /// </summary>
        [JsonProperty("flag")]
        public string Flag { get; set; }
    }
}
