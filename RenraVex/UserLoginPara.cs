using Newtonsoft.Json;
using System;

namespace RenraVex
{
    /// <summary>
    /// LoginAction接口请求参数
    /// </summary>
    public class UserLoginPara
    {
        /// <summary>
        /// Every field is serialized, so an unset string goes out as JSON null and an unset int
        /// goes out as 0.
        /// </summary>
        public UserLoginPara() { }

        /// <summary>
        /// 用户名
        /// </summary>
        [JsonProperty("username")]
        public string UserName { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        [JsonProperty("password")]
        public string Password { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        /// <summary>
        /// 验证码
        /// </summary>
        [JsonProperty("code")]
        public string LoginCode { get; set; }

        /// <summary>
        /// 是否是老师登录（1 是）
        /// </summary>
        [JsonProperty("is_teacher")]
        public string IsTeacher { get; set; }

        /// <summary>
        /// openid
        /// </summary>
        [JsonProperty("openid")]
        public string OpenId { get; set; }

        /// <summary>
        /// accesstoken
        /// </summary>
        [JsonProperty("accesstoken")]
        public string AccessToken { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        [JsonProperty("nickname")]
        public string NickName { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        [JsonProperty("head")]
        public string Head { get; set; }

        /// <summary>
        /// unionid
        /// </summary>
        [JsonProperty("unionid")]
        public string UnionId { get; set; }

        /// <summary>
        /// token
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// 1-微信，2-微博，3-QQ
        /// </summary>
        [JsonProperty("opentype")]
        public int OpenType { get; set; }

        /// <summary>
        /// 1-邮箱登录，2-邮箱验证码注册，3-邮箱密码注册，4-邮箱忘记密码
        /// </summary>
        [JsonProperty("type")]
        public int Type { get; set; }
    }
}
