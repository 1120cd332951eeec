// Stand-in for the program's backend: the sign-in API names, written from the client's callers
// (RaldaVel/UserService.cs: UserLogin, UserRegister, SendValidateCode, RetrievePasswordResetting;
// UserService.Account.cs: QuitLogoutLogin).

using System.Text.RegularExpressions;

namespace ValdaTor.Server
{
    /// <summary>
    /// 接口处理方法
    /// </summary>
    static partial class Handlers
    {
        #region 回复码
        const string EmptyOrMalformed = "50001";
        const string NoSuchUser = "50002";
        const string WrongPassword = "50003";
        const string WrongCode = "50004";
        const string UnknownLoginType = "50005";
        const string AlreadyRegistered = "50008";
        const string NotRegistered = "50009";
        #endregion

        #region 登录
        /// <summary>
        /// 登录: type 0 用户名(或手机号、邮箱)+密码, type 3 手机号+验证码; 字段均以 EncryptString(0, …) 编码
        /// </summary>
        [Api("login", SignIn = false)]
        static ApiReply Login(ApiRequest r)
        {
            User user;
            switch (r.Int("type"))
            {
                case 0:
                    {
                        var account = r.Secret("username");
                        var password = r.Secret("password");
                        if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(password))
                            return ApiReply.Fail(EmptyOrMalformed, "用户名和密码不能为空");
                        user = r.Store.FindByAccount(account);
                        if (user == null)
                            return ApiReply.Fail(NoSuchUser, "用户不存在");
                        if (user.Password != password)
                            return ApiReply.Fail(WrongPassword, "用户名或密码错误");
                        break;
                    }
                case 3:
                    {
                        var mobile = r.Secret("mobile");
                        user = r.Store.FindByMobile(mobile);
                        if (user == null)
                            return ApiReply.Fail(NoSuchUser, "用户不存在");
                        if (!r.Store.TakeCode(mobile, "login", r.Secret("code")))
                            return ApiReply.Fail(WrongCode, "验证码错误或已失效");
                        break;
                    }
                default:
                    return ApiReply.Fail(UnknownLoginType, "不支持的登录方式");
            }
            return SignedInReply(r.Store, user, "登录成功");
        }

        /// <summary>
        /// 快速注册: 手机号+密码+注册验证码, 成功后即登录
        /// </summary>
        [Api("customer_fastregister", SignIn = false)]
        static ApiReply FastRegister(ApiRequest r)
        {
            var mobile = r.Str("mobile");
            var password = r.Str("password");
            if (!IsMobile(mobile))
                return ApiReply.Fail(EmptyOrMalformed, "手机号码格式不正确");
            if (string.IsNullOrEmpty(password))
                return ApiReply.Fail(EmptyOrMalformed, "密码不能为空");
            if (r.Store.FindByMobile(mobile) != null)
                return ApiReply.Fail(AlreadyRegistered, "该手机号码已注册");
            if (!r.Store.TakeCode(mobile, "register", r.Str("mobilecode")))
                return ApiReply.Fail(WrongCode, "验证码错误或已失效");

            var user = r.Store.AddUser(mobile, password, mobile: mobile);
            return SignedInReply(r.Store, user, "注册成功");
        }

        /// <summary>
        /// 退出登录: 丢弃会话
        /// </summary>
        [Api("customer_logout")]
        static ApiReply Logout(ApiRequest r)
        {
            r.Store.DropSession(r.User.Uid);
            return ApiReply.Ok(msg: "退出成功");
        }

        /// <summary>
        /// 登录成功的回复: 新会话, 密钥(Data.key)与令牌(Token)以 EncryptString(0, …) 编码
        /// </summary>
        static ApiReply SignedInReply(Store store, User user, string msg)
        {
            var (key, token) = store.NewSession(user.Uid);
            return new ApiReply
            {
                Code = "200",
                Msg = msg,
                Data = user.LoginInfo(SolnoRoSecurity.Encrypt(key)),
                Token = SolnoRoSecurity.Encrypt(token)
            };
        }
        #endregion

        #region 验证码
        /// <summary>
        /// 短信验证码: flag 为用途(register, login, forget, bind, login_bind)
        /// </summary>
        [Api("customer_sendmsg", SignIn = false)]
        static ApiReply SendSms(ApiRequest r)
        {
            var mobile = r.Str("mobile");
            if (!IsMobile(mobile))
                return ApiReply.Fail(EmptyOrMalformed, "手机号码格式不正确");
            return SendCode(r.Store, mobile, r.Str("flag"), r.Store.FindByMobile(mobile) != null, "该手机号码");
        }

        /// <summary>
        /// 邮箱验证码: isnew 1 注册, 2 找回密码, 否则用途取 flag
        /// </summary>
        [Api("customer_sendemailcode", SignIn = false)]
        static ApiReply SendEmailCode(ApiRequest r)
        {
            var email = r.Str("email");
            if (string.IsNullOrEmpty(email) || !email.Contains('@'))
                return ApiReply.Fail(EmptyOrMalformed, "邮箱格式不正确");
            var flag = r.Int("isnew") switch { 1 => "register", 2 => "forget", _ => r.Str("flag") };
            return SendCode(r.Store, email, flag, r.Store.FindByEmail(email) != null, "该邮箱");
        }

        /// <summary>
        /// 注册用的码不发给已注册的号, 登录与找回用的码不发给未注册的号
        /// </summary>
        static ApiReply SendCode(Store store, string to, string flag, bool registered, string what)
        {
            if (flag == "register" && registered)
                return ApiReply.Fail(AlreadyRegistered, what + "已注册");
            if ((flag == "login" || flag == "forget") && !registered)
                return ApiReply.Fail(NotRegistered, what + "未注册");
            store.NewCode(to, flag);
            return ApiReply.Ok(msg: "发送成功");
        }
        #endregion

        #region 找回密码
        /// <summary>
        /// 找回密码: 手机号(或邮箱)+找回验证码+新密码; 成功后旧会话失效
        /// </summary>
        [Api("customer_forgetpassword", SignIn = false)]
        static ApiReply ForgetPassword(ApiRequest r)
        {
            var to = r.Str("mobile");
            var byEmail = to?.Contains('@') == true;
            var user = byEmail ? r.Store.FindByEmail(to) : r.Store.FindByMobile(to);
            if (user == null)
                return ApiReply.Fail(NotRegistered, byEmail ? "该邮箱未注册" : "该手机号码未注册");
            var password = r.Str("password");
            if (string.IsNullOrEmpty(password))
                return ApiReply.Fail(EmptyOrMalformed, "密码不能为空");
            if (!r.Store.TakeCode(to, "forget", r.Str("mobilecode")))
                return ApiReply.Fail(WrongCode, "验证码错误或已失效");

            user.Password = password;
            r.Store.DropSession(user.Uid);
            return ApiReply.Ok(msg: "密码重置成功");
        }
        #endregion

        static bool IsMobile(string mobile) => mobile != null && Regex.IsMatch(mobile, @"^1\d{10}$");
    }
}
