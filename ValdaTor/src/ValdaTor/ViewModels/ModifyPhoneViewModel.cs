/*
 * Binds or changes the phone number. GetValidCode checks NewMobile, requests a code and starts a
 * 59-second countdown. SubmitInfo then sends the number, the code and the login password, and
 * IsBound tells the service whether a number already exists. The countdown state lives in timer,
 * countDownSeconds, CountDownText and IsCanSendCode; StopCountDown resets all four after a
 * successful bind and when leaving the page. On success the local user row gets the encrypted
 * number, and other views receive the masked number through ModifyUserInfoTran.
 */
using QuaroDor;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RalletraControl.DataBase;
using Caliburn.Micro;
using RalletraControl.Common;
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 绑定/更换手机号：新手机号收短信验证码（bind），再以登录密码确认
    /// </summary>
    public class ModifyPhoneViewModel : ViewModelBase
    {
        #region 声明变量

        /// <summary>
        /// 验证码倒计时
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// 倒计时秒数
        /// </summary>
        private int countDownSeconds = 59;

        #endregion

        #region 绑定属性

        /// <summary>
        /// 当前手机号（显示用，已部分隐藏；未绑定时为 "未绑定" 或空）
        /// </summary>
        private string mobile;
        public string Mobile
        {
            get => mobile;
            set => Set(ref mobile, value);
        }

        /// <summary>
        /// 新手机号
        /// </summary>
        private string newMobile;
        public string NewMobile
        {
            get => newMobile;
            set => Set(ref newMobile, value);
        }

        /// <summary>
        /// 短信验证码
        /// </summary>
        private string validCode;
        public string ValidCode
        {
            get => validCode;
            set => Set(ref validCode, value);
        }

        /// <summary>
        /// 获取验证码按钮文字
        /// </summary>
        private string countDownText = "获取验证码";
        public string CountDownText
        {
            get => countDownText;
            set => Set(ref countDownText, value);
        }

        /// <summary>
        /// 是否可以获取验证码（倒计时中不可）
        /// </summary>
        private bool isCanSendCode = true;
        public bool IsCanSendCode
        {
            get => isCanSendCode;
            set => Set(ref isCanSendCode, value);
        }

        /// <summary>
        /// 错误提示
        /// </summary>
        private string errorText;
        public string ErrorText
        {
            get => errorText;
            set => Set(ref errorText, value);
        }

        /// <summary>
        /// 是否已绑定手机（已绑定时为更换）
        /// </summary>
        public bool IsBound => !string.IsNullOrEmpty(Mobile) && Mobile != "未绑定";

        #endregion

        #region 绑定命令

        /// <summary>
        /// 获取验证码
        /// </summary>
        public async Task GetValidCode()
        {
            // Clicks during the countdown return here without sending.
            if (!IsCanSendCode)
            {
                return;
            }
            ErrorText = "";
            if (!CommonHelper.ValidateMobilePhone(NewMobile))
            {
                ErrorText = "该手机号码不正确";
                return;
            }
            // SendCodeIsSuccess always asks for a "bind" code (flag 4).
            if (await SendCodeIsSuccess(NewMobile, 4))
            {
                // The countdown starts only after a successful send, so a failed send leaves the
                // button usable.
                StartCountDown();
            }
        }

        /// <summary>
        /// 提交绑定（参数为登录密码框的内容）
        /// </summary>
        /// <param name="password">登录密码</param>
        public async Task SubmitInfo(string password)
        {
            // NewMobile is a bound property and can change after a code was sent, so it is checked
            // again here.
            ErrorText = "";
            if (!CommonHelper.ValidateMobilePhone(NewMobile))
            {
                ErrorText = "该手机号码不正确";
                return;
            }
            if (string.IsNullOrEmpty(ValidCode))
            {
                ErrorText = "请输入验证码";
                return;
            }
            if (string.IsNullOrEmpty(password))
            {
                ErrorText = "请输入登录密码";
                return;
            }
            LoadingOperate("正在提交");
            string result = null;
            try
            {
                // IsBound comes from the shown Mobile, so "未绑定" or an empty value is sent as a
                // first binding.
                result = await UserService.ServiceInstance.BindUserInfo(NewMobile, password, ValidCode, 2, IsBound);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"{this}___{ex.Message}");
            }
            LoadingOperate("");
            if (string.IsNullOrEmpty(result))
            {
                NotifyInfo("网络不稳定,稍后再试!");
                return;
            }
            NotifyInfo(result);
            if (result.Contains("成功"))
            {
                // The local user row keeps the number encrypted, as BindMobileInfo does.
                var user = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
                if (user != null)
                {
                    user.UserMobile = Common.EncryptString(0, NewMobile, false);
                    await UserDBContext.Instance.UpdateEntity(user);
                }
                // The button is reset before the page closes.
                StopCountDown();
                await EventAggregator.PublishOnUIThreadAsync(new ModifyUserInfoTran { Mobile = CommonHelper.PhoneNumberEncipher(NewMobile, 3, 7) });
                await Task.Delay(1000);
                await BackPage();
            }
            else
            {
                // A refused bind leaves the countdown running.
                ErrorText = result;
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 开始59秒倒计时
        /// </summary>
        private void StartCountDown()
        {
            // Trace: the text starts at "59s". Each tick with more than 1 left decrements first,
            // so the text runs from 58s down to 1s, and the tick after "1s" calls StopCountDown,
            // which restores "获取验证码".
            IsCanSendCode = false;
            countDownSeconds = 59;
            CountDownText = $"{countDownSeconds}s";
            // A timer is created only when none exists. StopCountDown nulls it, so each later
            // countdown gets a new timer.
            if (timer == null)
            {
                timer = CommonHelper.CreateTimeKeeping(() =>
                {
                    if (countDownSeconds <= 1)
                    {
                        StopCountDown();
                    }
                    else
                    {
                        CountDownText = $"{--countDownSeconds}s";
                    }
                }, 1);
            }
        }

        /// <summary>
        /// 结束倒计时
        /// </summary>
        private void StopCountDown()
        {
            // Works when no timer exists, as when BackPageOperate runs before any code was sent.
            timer?.Stop();
            timer = null;
            IsCanSendCode = true;
            CountDownText = "获取验证码";
        }

        protected override Task BackPageOperate()
        {
            // Stopping first keeps the DispatcherTimer from ticking on this view model after the
            // page is left.
            StopCountDown();
            return base.BackPageOperate();
        }

        #endregion
    }
}
