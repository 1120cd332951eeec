using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// UserAction接口请求参数
    /// </summary>
    public class ValidateCodePara
    {

        /// <summary>
        /// IsNew is an int, so leaving it unset sends 0, which is neither of the two listed values.
        /// </summary>
        public ValidateCodePara() { }

        /// <summary>
        /// 手机号
        /// </summary>
        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        [JsonProperty("username")]
        public string UserName { get; set; }

        /// <summary>
        /// 1-是邮箱注册，2-是邮箱找回密码
        /// </summary>
        [JsonProperty("isnew")]
        public int IsNew { get; set; }


        /// <summary>
        /// 用户注册来源（YYSJ 应用商店）
        /// </summary>
        [JsonProperty("flag")]
        public string Flag { get; set; }

    }
}
