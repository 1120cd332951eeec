/*
 * Shows the user's membership status, name, head icon, SolnoRoBeans value and benefit list, loaded
 * from the user service behind a loading indicator. OnInitialize runs LoadVIPInfo, and
 * PaySuccessOperate runs the same path again so the screen reflects a completed payment. OpenVIP
 * only shows the purchase prompt.
 */
using Caliburn.Micro;
using QuaroDor;
using ValdaTor;
using ValdaTor.ViewModels;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using System;
using System.Threading.Tasks;

namespace ZalriVik.ViewModels
{
    public class VIPManagerViewModel : ViewModelBase
    {
        /// <summary>
        /// Membership end time as a Unix timestamp; 0 or less means no membership has been opened.
        /// </summary>
        private long eTime;

        private string buttonContent;

        public string ButtonContent
        {
            get => buttonContent;
            set => Set(ref buttonContent, value);
        }

        private string privilegeText;

        public string PrivilegeText
        {
            get => privilegeText;
            set => Set(ref privilegeText, value);
        }

        private BindableCollection<UserVIPDescription> vipDescList;

        public BindableCollection<UserVIPDescription> VIPDescList
        {
            get => vipDescList;
            set => Set(ref vipDescList, value);
        }

        private string expireTimeText;

        public string ExpireTimeText
        {
            get => expireTimeText;
            set => Set(ref expireTimeText, value);
        }

        private bool isVIP;

        public bool IsVIP
        {
            get => isVIP;
            set => Set(ref isVIP, value);
        }

        private string userNickName;

        public string UserNickName
        {
            get => userNickName;
            set => Set(ref userNickName, value);
        }

        private string userHeadIcon;

        public string UserHeadIcon
        {
            get => userHeadIcon;
            set => Set(ref userHeadIcon, value);
        }

        private string operateDesc;

        public string OperateDesc
        {
            get => operateDesc;
            set => Set(ref operateDesc, value);
        }

        private int solnoroBeans;

        public int SolnoRoBeans
        {
            get => solnoroBeans;
            set => Set(ref solnoroBeans, value);
        }

        /// <summary>
        /// 开通会员
        /// </summary>
        /// <returns></returns>
        public async Task OpenVIP()
        {
            await ShowOpenVIPPrompt();
        }

        /// <summary>
        /// 支付成功后重新加载会员信息
        /// </summary>
        public async override void PaySuccessOperate()
        {
            // Reloads every shown value through the same path as initialization.
            await OnInitialize();
        }

        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadVIPInfo(), "加载中");
        }

        /// <summary>
        /// 加载VIP信息
        /// </summary>
        /// <returns></returns>
        private async Task LoadVIPInfo()
        {
            var data = await DataHandle(() => UserService.ServiceInstance.GetVIPInfo(), true);
            // A null response leaves every property at its previous value.
            if (data?.Data != null)
            {
                // SolnoRoBeans comes from the app-wide config, not from this response.
                SolnoRoBeans = AppConfigDataInfo.UserSolnoRoBeans;
                UserNickName = data.Data.UserName;
                UserHeadIcon = data.Data.HeadIcon;
                // The service reports membership as an integer, and only 1 counts as VIP.
                IsVIP = data.Data.IsVIP == 1;
                eTime = data.Data.EndTime;
                // A positive end time is shown as a yyyy-MM-dd date; otherwise a fixed
                // not-yet-opened text is shown.
                ExpireTimeText = eTime > 0 ? $"有效期至：{eTime.UnixTimeToDataTime(false):yyyy-MM-dd}" : "尚未开通";
                VIPDescList = data.Data.VIPDescription?.ToBindableCollection();
                // The button text follows AppConfigDataInfo.UserIsVIP rather than the IsVIP value
                // just read, giving renewal text for members and opening text otherwise.
                ButtonContent = AppConfigDataInfo.UserIsVIP ? "续费会员" : "开通会员";
            }
        }
    }
}
