/*
 * Drives the login page, which covers password login, SMS-code login and quick registration. It
 * validates the active form, calls UserService, and on success copies the signed-in user's local
 * record into AppConfigDataInfo. The page-facing methods (Login, RegisterSubmit, GetLoginCode,
 * GetRegisterCode) wrap the plain SignIn, Register and SendCode methods in a loading indicator.
 * After that they either start the shared send-code countdown or move on to grade selection or the
 * main window. ErrorText is the single channel for every failure message, and setting it also
 * drives IsShowError. On initialization the page closes every other open window, so only the
 * window hosting it remains.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using RalletraControl.Common;
using RalletraControl.DataBase;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 登录页面(准备窗口的第一页): 密码登录、短信验证码登录、快速注册、找回密码;
    /// 登录后未选年级的进入年级选择, 否则打开主窗口
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        #region 声明变量

        /// <summary>
        /// 验证码倒计时
        /// </summary>
        DispatcherTimer timer;
        /// <summary>
        /// 倒计时剩余秒数
        /// </summary>
        int countDownSeconds = 59;

        /// <summary>
        /// Backing fields of the bindable properties below; in this class they are written only
        /// through Set inside their properties, so the view is notified of every change.
        /// </summary>
        bool isCodeLogin;
        bool isShowRegister;
        string userName;
        string password;
        string mobile;
        string loginCode;
        string registerMobile;
        string registerCode;
        string registerPassword;
        string errorText;
        bool isShowError;
        /// <summary>
        /// Starts true so the send-code buttons work before any countdown; StartCountDown turns it
        /// off and its timer callback turns it back on.
        /// </summary>
        bool isEnableSendCode = true;
        /// <summary>
        /// Same label the countdown restores when it finishes.
        /// </summary>
        string countDownText = "获取验证码";
        #endregion

        #region 属性变更

        /// <summary>
        /// 是否为短信验证码登录(否则为密码登录)
        /// </summary>
        public bool IsCodeLogin
        {
            get { return isCodeLogin; }
            set { Set(ref isCodeLogin, value); }
        }

        /// <summary>
        /// 是否显示注册
        /// </summary>
        public bool IsShowRegister
        {
            get { return isShowRegister; }
            set { Set(ref isShowRegister, value); }
        }

        /// <summary>
        /// 账号(用户名或手机号)
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set { Set(ref userName, value); }
        }

        /// <summary>
        /// 登录密码
        /// </summary>
        public string Password
        {
            get { return password; }
            set { Set(ref password, value); }
        }

        /// <summary>
        /// 验证码登录的手机号
        /// </summary>
        public string Mobile
        {
            get { return mobile; }
            set { Set(ref mobile, value); }
        }

        /// <summary>
        /// 登录验证码
        /// </summary>
        public string LoginCode
        {
            get { return loginCode; }
            set { Set(ref loginCode, value); }
        }

        /// <summary>
        /// 注册手机号
        /// </summary>
        public string RegisterMobile
        {
            get { return registerMobile; }
            set { Set(ref registerMobile, value); }
        }

        /// <summary>
        /// 注册验证码
        /// </summary>
        public string RegisterCode
        {
            get { return registerCode; }
            set { Set(ref registerCode, value); }
        }

        /// <summary>
        /// 注册密码
        /// </summary>
        public string RegisterPassword
        {
            get { return registerPassword; }
            set { Set(ref registerPassword, value); }
        }

        /// <summary>
        /// 错误信息(服务器返回的信息)
        /// </summary>
        public string ErrorText
        {
            get { return errorText; }
            set
            {
                Set(ref errorText, value);
                // Derived from the message, so assigning an empty string, as every action does
                // first, hides the error area, and any non-empty text shows it.
                IsShowError = !string.IsNullOrEmpty(value);
            }
        }

        /// <summary>
        /// 是否显示错误信息
        /// </summary>
        public bool IsShowError
        {
            get { return isShowError; }
            set { Set(ref isShowError, value); }
        }

        /// <summary>
        /// 是否可以获取验证码(倒计时中不可)
        /// </summary>
        public bool IsEnableSendCode
        {
            get { return isEnableSendCode; }
            set { Set(ref isEnableSendCode, value); }
        }

        /// <summary>
        /// 获取验证码按钮文本
        /// </summary>
        public string CountDownText
        {
            get { return countDownText; }
            set { Set(ref countDownText, value); }
        }

        #endregion

        #region 登录、注册(不涉及界面)

        /// <summary>
        /// 登录: 密码登录(Type 0)或手机验证码登录(Type 3), 失败时 ErrorText 为服务器的信息
        /// </summary>
        /// <returns>是否登录成功</returns>
        public async Task<bool> SignIn()
        {
            // Clears the previous message before validating, so a stale error doesn't stay on
            // screen during this attempt.
            ErrorText = "";
            UserLoginPara para;
            if (IsCodeLogin)
            {
                if (!CommonHelper.ValidateMobilePhone(Mobile))
                {
                    ErrorText = "请输入正确的手机号码";
                    return false;
                }
                if (string.IsNullOrWhiteSpace(LoginCode))
                {
                    ErrorText = "请输入验证码";
                    return false;
                }
                // Phone and code are both trimmed here; only this mode sends Type 3.
                para = new UserLoginPara { Type = 3, Mobile = Mobile.Trim(), LoginCode = LoginCode.Trim() };
            }
            else
            {
                // The account must be non-blank, but the password is only checked for empty and is
                // sent untrimmed, so spaces inside it are kept.
                if (string.IsNullOrWhiteSpace(UserName) || string.IsNullOrEmpty(Password))
                {
                    ErrorText = "请输入账号和密码";
                    return false;
                }
                para = new UserLoginPara { Type = 0, UserName = UserName.Trim(), Password = Password };
            }
            var (isSuccess, msg) = await UserService.ServiceInstance.UserLogin(para, false);
            if (!isSuccess)
            {
                // A failure without a server message falls back to a generic text.
                ErrorText = string.IsNullOrEmpty(msg) ? "登录失败,请稍后再试" : msg;
                return false;
            }
            // A successful server login still fails overall if the local user record can't be
            // read; LoadSignedInUser then sets its own ErrorText.
            return await LoadSignedInUser();
        }

        /// <summary>
        /// 发送登录验证码(flag 2)
        /// </summary>
        /// <returns>是否发送成功</returns>
        public Task<bool> SendLoginCode()
        {
            // Shares SendCode's validation with registration; only the phone field and the flag
            // differ.
            return SendCode(Mobile, 2);
        }

        /// <summary>
        /// 发送注册验证码(flag 1)
        /// </summary>
        /// <returns>是否发送成功</returns>
        public Task<bool> SendRegisterCode()
        {
            return SendCode(RegisterMobile, 1);
        }

        /// <summary>
        /// 快速注册: 手机号、验证码、密码, 成功后即为登录状态
        /// </summary>
        /// <returns>是否注册成功</returns>
        public async Task<bool> Register()
        {
            ErrorText = "";
            if (!CommonHelper.ValidateMobilePhone(RegisterMobile))
            {
                ErrorText = "请输入正确的手机号码";
                return false;
            }
            if (string.IsNullOrWhiteSpace(RegisterCode))
            {
                ErrorText = "请输入验证码";
                return false;
            }
            // Length counts characters: a five-character password such as "abc12" is rejected, six
            // passes, and the value is sent untrimmed.
            if (string.IsNullOrEmpty(RegisterPassword) || RegisterPassword.Length < 6)
            {
                ErrorText = "密码至少6位";
                return false;
            }
            var (isSuccess, msg) = await UserService.ServiceInstance.UserRegister(RegisterMobile.Trim(), RegisterCode.Trim(), RegisterPassword);
            if (!isSuccess)
            {
                ErrorText = string.IsNullOrEmpty(msg) ? "注册失败" : msg;
                return false;
            }
            // Registration goes straight into the same user loading as login, so a newly
            // registered user ends up signed in.
            return await LoadSignedInUser();
        }

        /// <summary>
        /// 登录后读取用户记录, 设置应用配置(用户、年级、会员、下载目录)
        /// </summary>
        /// <returns>是否读到用户记录</returns>
        public async Task<bool> LoadSignedInUser()
        {
            // The user id comes from ServiceReqInfo, not from the form; in this class this method
            // runs only after UserLogin or UserRegister reported success.
            var userId = ServiceReqInfo.RequestUID;
            var user = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == userId);
            // Without a local record nothing in AppConfigDataInfo is changed.
            if (user == null)
            {
                ErrorText = "读取用户信息失败";
                return false;
            }
            // The app config row may be missing; it is used only for the download path below.
            var config = await AppDBContext.Instance.GetEntityByWhere<AppConfigTable>(p => p.UserId == userId);
            AppConfigDataInfo.UserId = user.UserId;
            AppConfigDataInfo.UserName = user.UserName;
            AppConfigDataInfo.UserHeadImage = user.UserHeadImage;
            AppConfigDataInfo.UserGradeId = user.UserGradeId;
            AppConfigDataInfo.UserIsVIP = user.UserIsVIP;
            // 用户记录上选过的教材(科目菜单读它们; 没选过时为 0, 菜单会先打开教材选择)
            AppConfigDataInfo.MathsCourseId = user.MathsBookId;
            AppConfigDataInfo.MathsCourseName = user.MathsBookName;
            AppConfigDataInfo.MathsCourseImage = user.MathsBookImage;
            AppConfigDataInfo.MathsPressName = user.MathsPressName;
            AppConfigDataInfo.ChineseCourseId = user.ChineseBookId;
            AppConfigDataInfo.ChineseCourseName = user.ChineseBookName;
            AppConfigDataInfo.ChineseCourseImage = user.ChineseBookImage;
            AppConfigDataInfo.ChinesePressName = user.ChinesePressName;
            // Token and key are copied from the request info together with the user fields.
            AppConfigDataInfo.DataToken = ServiceReqInfo.RequestToken;
            AppConfigDataInfo.DataDecryptKey = ServiceReqInfo.RequestKey;
            // 下载目录: 配置中保存的路径, 没有时为用户目录下的 Download
            AppConfigDataInfo.DownloadDirectory = string.IsNullOrEmpty(config?.FileSavePath)
                ? Path.Combine(AppConfigDataInfo.BaseDirectory, $"{user.UserId}", "Download")
                : config.FileSavePath;
            return true;
        }

        /// <summary>
        /// 登录后是否需要先选择年级(用户记录中没有年级)
        /// </summary>
        public bool IsNeedSelectGrade => AppConfigDataInfo.UserGradeId == -1;

        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="phone">手机号</param>
        /// <param name="flag">1 注册, 2 登录</param>
        private async Task<bool> SendCode(string phone, int flag)
        {
            ErrorText = "";
            if (!CommonHelper.ValidateMobilePhone(phone))
            {
                ErrorText = "请输入正确的手机号码";
                return false;
            }
            // The phone is trimmed only after validation, so validation sees the raw input.
            var (code, msg) = await UserService.ServiceInstance.SendValidateCode(phone.Trim(), flag);
            // Success is judged by the code string "200"; any other value, including null, counts
            // as failure.
            if (code != "200")
            {
                ErrorText = string.IsNullOrEmpty(msg) ? "验证码发送失败" : msg;
                return false;
            }
            return true;
        }

        #endregion

        #region 页面操作

        /// <summary>
        /// 登录
        /// </summary>
        public async Task Login()
        {
            // The loading text brackets SignIn only; navigation happens after the no-argument
            // call.
            LoadingOperate("登录中");
            var isSuccess = await SignIn();
            LoadingOperate();
            if (isSuccess)
            {
                // After a failed sign-in nothing more happens beyond the ErrorText that SignIn
                // set.
                await EnterAfterSignIn();
            }
        }

        /// <summary>
        /// 获取登录验证码
        /// </summary>
        public async Task GetLoginCode()
        {
            // While a countdown runs the click is ignored; the flag is shared with
            // GetRegisterCode, so one countdown blocks both send buttons.
            if (IsEnableSendCode)
            {
                LoadingOperate("发送中");
                var isSuccess = await SendLoginCode();
                LoadingOperate();
                if (isSuccess)
                {
                    NotifyInfo("验证码已发送");
                    // The countdown starts only after the server accepted the request, so a failed
                    // send can be retried at once.
                    StartCountDown();
                }
            }
        }

        /// <summary>
        /// 获取注册验证码
        /// </summary>
        public async Task GetRegisterCode()
        {
            if (IsEnableSendCode)
            {
                LoadingOperate("发送中");
                var isSuccess = await SendRegisterCode();
                LoadingOperate();
                if (isSuccess)
                {
                    NotifyInfo("验证码已发送");
                    StartCountDown();
                }
            }
        }

        /// <summary>
        /// 注册提交
        /// </summary>
        public async Task RegisterSubmit()
        {
            LoadingOperate("注册中");
            var isSuccess = await Register();
            LoadingOperate();
            if (isSuccess)
            {
                // Same post-login routing as Login, using the user data Register just loaded.
                await EnterAfterSignIn();
            }
        }

        /// <summary>
        /// 输入密码(密码框)
        /// </summary>
        public void PasswordInput(string pwd)
        {
            // Receives the password box's text; the value is stored exactly as entered.
            Password = pwd;
        }

        /// <summary>
        /// 输入注册密码(密码框)
        /// </summary>
        public void RegisterPasswordInput(string pwd)
        {
            RegisterPassword = pwd;
        }

        /// <summary>
        /// 切换到密码登录
        /// </summary>
        public void PasswordLoginClick()
        {
            // Switching mode clears the error from the other form but keeps the values already
            // typed.
            IsCodeLogin = false;
            ErrorText = "";
        }

        /// <summary>
        /// 切换到验证码登录
        /// </summary>
        public void CodeLoginClick()
        {
            IsCodeLogin = true;
            ErrorText = "";
        }

        /// <summary>
        /// 显示注册
        /// </summary>
        public void ShowRegister()
        {
            IsShowRegister = true;
            ErrorText = "";
        }

        /// <summary>
        /// 返回登录
        /// </summary>
        public void ShowLogin()
        {
            IsShowRegister = false;
            ErrorText = "";
        }

        /// <summary>
        /// 忘记密码: 在准备窗口中打开找回密码
        /// </summary>
        public async Task ForgetPassword()
        {
            // Opens the retrieve-password page as a view in the current window rather than as a
            // separate window.
            await NavigationToView(new RetrievePasswordViewModel());
        }

        /// <summary>
        /// 登录后: 没有年级时选择年级, 否则打开主窗口(关闭准备窗口)
        /// </summary>
        private async Task EnterAfterSignIn()
        {
            // Uses the grade just copied by LoadSignedInUser, so this must run only after that
            // succeeded.
            if (IsNeedSelectGrade)
            {
                await NavigationToView(new GradeViewModel());
            }
            else
            {
                await NavigationToWindow(new MainViewModel(), false);
            }
        }

        /// <summary>
        /// 验证码倒计时
        /// </summary>
        private void StartCountDown()
        {
            IsEnableSendCode = false;
            // Reset to 59 on every start, so the label reads 59s, 58s and so on down to 1s.
            countDownSeconds = 59;
            CountDownText = $"{countDownSeconds}s";
            // A running timer is reused rather than replaced; only the counter and label are
            // reset.
            if (timer == null)
            {
                timer = CommonHelper.CreateTimeKeeping(() =>
                {
                    // Trace: a tick at 2 shows "1s"; on the next tick the counter is 1, so sending
                    // is re-enabled, the label restored, and the timer stopped and dropped so the
                    // next countdown builds a new one.
                    if (countDownSeconds <= 1)
                    {
                        IsEnableSendCode = true;
                        CountDownText = "获取验证码";
                        timer?.Stop();
                        timer = null;
                    }
                    else
                    {
                        // Pre-decrement: the field changes before formatting, so a tick at 59
                        // shows "58s".
                        CountDownText = $"{--countDownSeconds}s";
                    }
                }, 1);
            }
        }

        /// <summary>
        /// 关闭上一次登录留下的窗口(退出登录或 401 回到准备窗口时)
        /// </summary>
        private void CloseSessionWindows()
        {
            // The window hosting this page is kept; every other application window is closed.
            var current = Window.GetWindow(CurrentView);
            // ToList copies the windows first because closing one removes it from
            // Application.Current.Windows during the loop; OfType is needed because that
            // collection is not generic.
            foreach (var win in Application.Current.Windows.OfType<Window>().Where(p => p != current).ToList())
            {
                win.Close();
            }
        }

        #endregion

        #region 初始化

        protected override Task OnInitialize()
        {
            // Runs before the base initialization, so windows from the previous session are gone
            // before the page starts.
            CloseSessionWindows();
            return base.OnInitialize();
        }

        #endregion
    }
}
