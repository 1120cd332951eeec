/*
 * Drives a password-reset form: the user enters a phone number, requests an SMS code, then types
 * the code and the new password twice before submitting. The input handlers keep the error flags
 * and FinishOpacity up to date. A FinishOpacity of exactly 1 also serves as the enable flag that
 * SubmitInfo checks. GetValidCode sends the code and starts a countdown on the shared timer field.
 * While the countdown runs, IsEnableMobile is false, so no second request or timer can start.
 * OnInitialize sets the starting button text and opacities.
 */
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using RalletraControl.Controls;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ValdaTor.ViewModels
{
    public class RetrievePasswordViewModel : ViewModelBase
    {
        #region 声明变量

        /// <summary>
        /// Countdown timer. It is non-null only while a countdown runs, because the tick that
        /// finishes the countdown stops it and clears this field.
        /// </summary>
        DispatcherTimer timer;
        bool isShowVerifyPwdError;
        bool isShowPasswordError;
        bool isShowCodeError;
        string mobileErrorText;
        bool isShowMobileError;
        double keepTimeOpacity;
        /// <summary>
        /// FinishOpacity only ever holds 0.5 or 1 in this class; only 1 lets SubmitInfo proceed.
        /// </summary>
        double finishOpacity;
        bool isEnableMobile;
        string countDownText;
        bool isCanSendCode;
        string verifyPassword;
        string password;
        string validCode;
        string mobile;
        /// <summary>
        /// Seconds left in the countdown; it is reset to 59 when the countdown ends, so every send
        /// starts from the same value.
        /// </summary>
        int countDownSenconds = 59;
        #endregion

        #region 属性变更

        /// <summary>
        /// 显示确认密码错误信息
        /// </summary>
        public bool IsShowVerifyPwdError
        {
            get { return isShowVerifyPwdError; }
            set { Set(ref isShowVerifyPwdError, value); }
        }

        /// <summary>
        /// 显示密码错误信息
        /// </summary>
        public bool IsShowPasswordError
        {
            get { return isShowPasswordError; }
            set { Set(ref isShowPasswordError, value); }
        }

        /// <summary>
        /// 是否显示验证码错误信息
        /// </summary>
        public bool IsShowCodeError
        {
            get { return isShowCodeError; }
            set { Set(ref isShowCodeError, value); }
        }

        /// <summary>
        /// 电话号码错误信息
        /// </summary>
        public string MobileErrorText
        {
            get { return mobileErrorText; }
            set { Set(ref mobileErrorText, value); }
        }

        /// <summary>
        /// 显示电话错误信息
        /// </summary>
        public bool IsShowMobileError
        {
            get { return isShowMobileError; }
            set { Set(ref isShowMobileError, value); }
        }

        /// <summary>
        /// 倒计时透明度
        /// </summary>
        public double KeepTimeOpacity
        {
            get { return keepTimeOpacity; }
            set { Set(ref keepTimeOpacity, value); }
        }

        /// <summary>
        /// 完成按钮透明度
        /// </summary>
        public double FinishOpacity
        {
            get { return finishOpacity; }
            set { Set(ref finishOpacity, value); }
        }

        /// <summary>
        /// 是否启用获取验证码按钮
        /// </summary>
        public bool IsEnableMobile
        {
            get { return isEnableMobile; }
            set { Set(ref isEnableMobile, value); }
        }

        /// <summary>
        /// 倒计时
        /// </summary>
        public string CountDownText
        {
            get { return countDownText; }
            set { Set(ref countDownText, value); }
        }

        /// <summary>
        /// 是否可以发送验证码
        /// </summary>
        public bool IsCanSendCode
        {
            get { return isCanSendCode; }
            set { Set(ref isCanSendCode, value); }
        }

        /// <summary>
        /// 确认密码
        /// </summary>
        public string VerifyPassword
        {
            get { return verifyPassword; }
            set { Set(ref verifyPassword, value); }
        }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get { return password; }
            set { Set(ref password, value); }
        }

        /// <summary>
        /// 验证码
        /// </summary>
        public string ValidCode
        {
            get { return validCode; }
            set { Set(ref validCode, value); }
        }

        /// <summary>
        /// 手机号码
        /// </summary>
        public string Mobile
        {
            get { return mobile; }
            set { Set(ref mobile, value); }
        }

        #endregion

        #region 提交信息

        /// <summary>
        /// Runs only when the form is complete (FinishOpacity 1). A password mismatch shows the
        /// confirm error and sends nothing. The reply is read as text: one mentioning 验证码 marks the
        /// code as wrong. One containing 成功 is shown, and after a one-second pause the page goes
        /// back. Any other reply leaves the form unchanged.
        /// </summary>
        public async Task SubmitInfo()
        {
            if (FinishOpacity == 1)
            {
                IsShowVerifyPwdError = Password != VerifyPassword;
                if (IsShowVerifyPwdError) { return; }

                var result = await UserService.ServiceInstance.RetrievePasswordResetting(new RetrievePasswordPara
                {
                    Password = Password,
                    Mobile = Mobile,
                    MobileCode = ValidCode,
                    Flag = "2"
                });
                if (result.Contains("验证码"))
                {
                    IsShowCodeError = true;
                }
                else if (result.Contains("成功"))
                {
                    NotifyInfo(result, false);
                    await Task.Delay(1000);
                    await BackPageOperate();
                }
            }
        }

        #endregion

        #region 获取手机验证码

        /// <summary>
        /// Does nothing while IsEnableMobile is false, which holds for the whole countdown after a
        /// successful send. The number is checked locally before sending. Reply code 50009 is shown
        /// beside the field with the unregistered-number text, and every other reply text is shown
        /// as a notification.
        /// </summary>
        public async Task GetValidCode()
        {
            if (IsEnableMobile)
            {
                IsShowMobileError = false;
                if (!CommonHelper.ValidateMobilePhone(Mobile))
                {
                    MobileErrorText = "该手机号码不正确";
                    IsShowMobileError = true;
                    return;
                }

                // The loading indicator covers only the request and is cleared before the reply is
                // examined.
                LoadingOperate("发送中");
                var result = await UserService.ServiceInstance.SendValidateCode(Mobile, 3);
                LoadingOperate("");

                if (result.Item1 == "50009")
                {
                    MobileErrorText = "该手机号码未注册";
                    IsShowMobileError = true;
                    return;
                }

                NotifyInfo(result.Item2, false);
                if (result.Item2.Contains("成功"))
                {
                    // Example: the label shows 59s now. Each tick decrements first, giving 58s,
                    // 57s … 1s, and the tick after 1s restores the button, so it stays disabled
                    // for 59 ticks.
                    IsEnableMobile = false;
                    KeepTimeOpacity = 0.5;
                    CountDownText = $"{countDownSenconds}s";
                    // Only one timer exists at a time. The final tick stops it and sets the field
                    // to null, so the next successful send builds a new one.
                    if (timer == null)
                        timer = CommonHelper.CreateTimeKeeping(() =>
                        {
                            if (countDownSenconds <= 1)
                            {
                                IsEnableMobile = true;
                                KeepTimeOpacity = 1;
                                CountDownText = "获取验证码";
                                countDownSenconds = 59;
                                timer?.Stop();
                                timer = null;
                            }
                            else
                            {
                                CountDownText = $"{--countDownSenconds}s";
                            }
                        }, 1);
                }
            }
        }

        #endregion

        #region 两次密码输入

        public void VerifyPasswordChanged()
        {
            IsShowVerifyPwdError = false;

            // The same rule as in the other handlers. The value is 1 only when the code is
            // non-empty, both passwords have at least 6 characters and the phone text has at least
            // 11 (IsCanSendCode); otherwise it is 0.5.
            FinishOpacity = !string.IsNullOrEmpty(ValidCode) && !string.IsNullOrEmpty(Password) && Password.Length >= 6 && !string.IsNullOrEmpty(VerifyPassword) && VerifyPassword.Length >= 6 && IsCanSendCode ? 1 : 0.5;
        }

        #endregion

        #region 密码输入

        public void PasswordChanged()
        {
            // Example: a 5-character password shows the error, and 6 characters hides it.
            IsShowPasswordError = Password.Length < 6;

            FinishOpacity = !string.IsNullOrEmpty(Password) && Password.Length >= 6 && !string.IsNullOrEmpty(ValidCode) && !string.IsNullOrEmpty(VerifyPassword) && VerifyPassword.Length >= 6 && IsCanSendCode ? 1 : 0.5;
        }

        #endregion

        #region 验证码输入

        public void ValidCodeChanged(TextChangedEventArgs e)
        {
            // Reads the code from the SCTextBox that raised the event rather than from ValidCode;
            // events from any other source are ignored.
            if ((e?.Source is SCTextBox textBox))
            {
                IsShowCodeError = false;

                FinishOpacity = !string.IsNullOrEmpty(textBox.Text) && !string.IsNullOrEmpty(Password) && Password.Length >= 6 && !string.IsNullOrEmpty(VerifyPassword) && VerifyPassword.Length >= 6 && IsCanSendCode ? 1 : 0.5;
            }
        }

        #endregion

        #region 手机号输入

        public void PhoneChanged(TextChangedEventArgs e)
        {
            if ((e?.Source is SCTextBox textBox))
            {
                IsShowMobileError = false;

                // Only the length is checked here (11 or more); the format check happens in
                // GetValidCode. FinishOpacity is not recomputed here, so a phone change takes
                // effect on the next code or password edit.
                IsCanSendCode = textBox.Text.Length >= 11;
            }
        }

        #endregion

        #region 初始化

        /// <summary>
        /// Starting state: the code button is enabled with its label, submit is dimmed to 0.5, and
        /// the countdown is at full opacity.
        /// </summary>
        protected override Task OnInitialize()
        {
            CountDownText = "获取验证码";
            IsEnableMobile = true;
            FinishOpacity = 0.5;
            KeepTimeOpacity = 1;

            return base.OnInitialize();
        }

        #endregion
    }
}
