/*
 * Changes the login password. SubmitInfo runs CheckPassword on the three entries and sends the old
 * and new passwords to UserService; a reply containing 成功 goes back after a one-second pause.
 * Validation errors and refused changes go to ErrorText, while an exception or an empty reply
 * gives a network notice.
 */
using RaldaVel;
using System;
using System.Threading.Tasks;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 修改登录密码：输入旧密码与两次新密码（至少6位）
    /// </summary>
    public class ModifyPasswordViewModel : ViewModelBase
    {
        #region 绑定属性

        /// <summary>
        /// 错误提示
        /// </summary>
        private string errorText;
        public string ErrorText
        {
            get => errorText;
            set => Set(ref errorText, value);
        }

        #endregion

        #region 绑定命令

        /// <summary>
        /// 提交修改（参数为三个密码框的内容）
        /// </summary>
        /// <param name="oldPassword">当前密码</param>
        /// <param name="newPassword">新密码</param>
        /// <param name="verifyPassword">确认新密码</param>
        public async Task SubmitInfo(string oldPassword, string newPassword, string verifyPassword)
        {
            // ErrorText is replaced on every submit, so input that passes sets it to null and
            // clears the previous message.
            ErrorText = CheckPassword(oldPassword, newPassword, verifyPassword);
            if (!string.IsNullOrEmpty(ErrorText))
            {
                return;
            }
            LoadingOperate("正在提交");
            string result = null;
            try
            {
                // An exception is logged and leaves result null.
                result = await UserService.ServiceInstance.ModifyUserPassword(oldPassword, newPassword);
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
            // A refused change (e.g. a wrong current password) shows the server's message and
            // stays on the page.
            if (result.Contains("成功"))
            {
                NotifyInfo(result);
                await Task.Delay(1000);
                await BackPage();
            }
            else
            {
                ErrorText = result;
                NotifyInfo(result);
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 检查输入，返回错误提示，没有错误时为空
        /// </summary>
        public static string CheckPassword(string oldPassword, string newPassword, string verifyPassword)
        {
            // Checks run in order and the first failure is returned: old "abc", new "12345" and
            // verify "12" give the length message, not the mismatch one. Length counts characters,
            // so six characters is the shortest accepted.
            if (string.IsNullOrEmpty(oldPassword))
            {
                return "请输入当前密码";
            }
            if (string.IsNullOrEmpty(newPassword) || newPassword.Length < 6)
            {
                return "新密码至少6位";
            }
            if (newPassword != verifyPassword)
            {
                return "两次输入的新密码不一致";
            }
            if (newPassword == oldPassword)
            {
                return "新密码不能与当前密码相同";
            }
            return null;
        }

        #endregion
    }
}
