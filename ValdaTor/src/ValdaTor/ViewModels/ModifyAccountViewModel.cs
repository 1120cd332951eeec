/*
 * Changes the user's nickname. SubmitInfo checks the trimmed name and sends it to UserService. On
 * a success reply it updates AppConfigDataInfo.UserName and the local user row, announces the name
 * through a ModifyUserInfoTran event, and goes back.
 */
using QuaroDor;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RalletraControl.DataBase;
using Caliburn.Micro;
using System;
using System.Threading.Tasks;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 修改昵称
    /// </summary>
    public class ModifyAccountViewModel : ViewModelBase
    {
        #region 绑定属性

        /// <summary>
        /// 昵称（打开时为当前昵称）
        /// </summary>
        private string nickName;
        public string NickName
        {
            get => nickName;
            set => Set(ref nickName, value);
        }

        #endregion

        #region 绑定命令

        /// <summary>
        /// 保存昵称
        /// </summary>
        public async Task SubmitInfo()
        {
            // Surrounding spaces are dropped, so " ab " is saved as "ab", and a name of only
            // spaces is rejected as empty.
            var name = NickName?.Trim();
            if (string.IsNullOrEmpty(name))
            {
                NotifyInfo("昵称不能为空");
                return;
            }
            if (name == AppConfigDataInfo.UserName)
            {
                NotifyInfo("昵称没有改变");
                return;
            }
            LoadingOperate("正在保存");
            string result = null;
            try
            {
                // An exception is logged and leaves result null, which is reported like an empty
                // reply.
                result = await UserService.ServiceInstance.ModifyUserName(name);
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
            // The server answers in text; success is recognised by 成功, as elsewhere in the program.
            if (result.Contains("成功"))
            {
                // The in-memory name changes first; the local row is updated only if one exists
                // for the current UserId.
                AppConfigDataInfo.UserName = name;
                var user = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
                if (user != null)
                {
                    user.UserName = name;
                    await UserDBContext.Instance.UpdateEntity(user);
                }
                await EventAggregator.PublishOnUIThreadAsync(new ModifyUserInfoTran { NickName = name });
                // The pause comes after the success notice and before leaving. A refused name
                // stays on the page with the server's text shown.
                await Task.Delay(1000);
                await BackPage();
            }
        }

        #endregion
    }
}
