/*
 * Backs a membership center page. OnInitialize creates a fresh payInfo and runs LoadVIPDetailInfo
 * under a loading indicator. That load requests content for the user's grade, builds the
 * remaining-time text from the stored user row, then sets avatar, name and button label. OpenVIP
 * relies on that text to refuse renewal for lifetime members. PaySuccessOperate reruns
 * initialization, and LoadVIPPayConditionList fills payInfo's end time and prices, so it needs
 * OnInitialize to have created payInfo first. The other actions open a help page, the agreement
 * link or a course window.
 */
using RalriRel;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using System.Diagnostics;
using RalletraControl.DataBase;
using RenraVex.Tables;
using QuaroDor;

namespace ValdaTor.ViewModels
{
    public class VIPCenterViewModel : ViewModelBase
    {
        /// <summary>
        /// 订单基础信息
        /// </summary>
        private PayContentInfo payInfo;
        /// <summary>
        /// 按钮内容
        /// </summary>
        private string buttonContent;
        public string ButtonContent
        {
            get { return buttonContent; }
            set { Set(ref buttonContent, value); }
        }
        /// <summary>
        /// 会员须知
        /// </summary>
        private VIPContentInfo noticeInfo;
        public VIPContentInfo NoticeInfo
        {
            get { return noticeInfo; }
            set { Set(ref noticeInfo, value); }
        }
        /// <summary>
        /// 是否有增值服务
        /// </summary>
        private bool isHasAddInfo = false;
        public bool IsHasAddInfo
        {
            get { return isHasAddInfo; }
            set { Set(ref isHasAddInfo, value); }
        }
        /// <summary>
        /// 增值服务
        /// </summary>
        private VIPContentInfo addInfo;
        public VIPContentInfo AddInfo
        {
            get { return addInfo; }
            set { Set(ref addInfo, value); }
        }
        /// <summary>
        /// 英语同步精品课堂
        /// </summary>
        private VIPContentInfo synchroCourseInfo;
        public VIPContentInfo SynchroCourseInfo
        {
            get { return synchroCourseInfo; }
            set { Set(ref synchroCourseInfo, value); }
        }
        /// <summary>
        /// 人教版同步课程
        /// </summary>
        private VIPContentInfo pepInfo;
        public VIPContentInfo PEPInfo
        {
            get { return pepInfo; }
            set { Set(ref pepInfo, value); }
        }
        /// <summary>
        /// 北师大版同步课程
        /// </summary>
        private VIPContentInfo mathsInfo;
        public VIPContentInfo MathsInfo
        {
            get { return mathsInfo; }
            set { Set(ref mathsInfo, value); }
        }
        /// <summary>
        /// 人教版
        /// </summary>
        private VIPContentInfo chineseInfo;
        public VIPContentInfo ChineseInfo
        {
            get { return chineseInfo; }
            set { Set(ref chineseInfo, value); }
        }
        /// <summary>
        /// 人教版
        /// </summary>
        private VIPContentInfo englishInfo;
        public VIPContentInfo EnglishInfo
        {
            get { return englishInfo; }
            set { Set(ref englishInfo, value); }
        }
        /// <summary>
        /// 顶部内容
        /// </summary>
        private string topContent;
        public string TopContent
        {
            get { return topContent; }
            set { Set(ref topContent, value); }
        }
        /// <summary>
        /// 用户状态
        /// </summary>
        private string userTimeText;
        public string UserTimeText
        {
            get { return userTimeText; }
            set { Set(ref userTimeText, value); }
        }
        /// <summary>
        /// 用户头像
        /// </summary>
        private string userIcon;
        public string UserIcon
        {
            get { return userIcon; }
            set { Set(ref userIcon, value); }
        }
        /// <summary>
        /// 用户名称
        /// </summary>
        private string userName;
        public string UserName
        {
            get { return userName; }
            set { Set(ref userName, value); }
        }

        /// <summary>
        /// 开通VIP
        /// </summary>
        /// <returns></returns>
        public async Task OpenVIP()
        {
            // Matches the exact text LoadVIPDetailInfo sets when VIPTime is -1. Before that load
            // has run, UserTimeText is null and the prompt is shown.
            if (UserTimeText == "终生会员")
            {
                NotifyInfo("您已经是终生会员，无须续费", false);
                return;
            }
            await ShowOpenVIPPrompt();
        }

        /// <summary>
        /// 打开客服中心
        /// </summary>
        public void OpenCallCenter()
        {
            // Opens the help page by handing the URL to explorer.exe as its argument.
            Process.Start("explorer.exe", "https://help.example/about/kefu.html");
        }

        /// <summary>
        /// 浏览会员服务协议
        /// </summary>
        public void ViewVIPProtocol()
        {
            // When NoticeInfo is null or its link is null or empty, nothing is opened and no
            // loading text appears.
            if (!string.IsNullOrEmpty(NoticeInfo?.LinkUrl))
            {
                LoadingOperate("跳转中...");
                Process.Start("explorer.exe", NoticeInfo?.LinkUrl);
                // Process.Start returns once the process is launched, so the loading text is
                // cleared almost right away.
                LoadingOperate("");
            }
        }

        /// <summary>
        /// 选中内容
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task SelectedCourseInfo(VIPContentItemInfo info)
        {
            // A null selection is ignored.
            if (info == null) return;
            // Maps the selected item onto a program detail page: IsBook 0 gives IsDesc true, and
            // DirType 2 gives IsDouble true. For example, IsBook 1 with DirType 2 gives IsDesc
            // false and IsDouble true. The new window is maximized only when the current window is
            // wider than 920.
            await NavigationToWindow(new OtherContentViewModel()
            {
                ShowViewModel = new ProgramDetailViewModel()
                {
                    Title = "精品课程",
                    ProgramId = info.CatId,
                    ProgramType = info.Type,
                    ProgramDetailType = 2,
                    IsDesc = info.IsBook == 0,
                    IsDouble = info.DirType == 2,
                    IsNewWindow = true
                },
                IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
            }, true);
        }

        /// <summary>
        /// 支付成功后操作
        /// </summary>
        public async override void PaySuccessOperate()
        {
            // Reruns OnInitialize, which replaces payInfo and reads the time text, avatar, name
            // and button label again.
            await OnInitialize();
        }



        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        protected override Task OnInitialize()
        {
            // Each call replaces payInfo, dropping any end time and price list until
            // LoadVIPPayConditionList runs again.
            payInfo = new PayContentInfo()
            {
                PayTitle = "购买VIP会员",
            };
            // LoadVIPDetailInfo() is invoked here, so its task is already running when it is
            // handed over with the loading text.
            return LoadingDataOperateInfo(LoadVIPDetailInfo(), "加载中");
        }

        /// <summary>
        /// 获取VIP支付条件列表
        /// </summary>
        /// <returns></returns>
        public async Task LoadVIPPayConditionList()
        {
            DataResponse<UserVIPPayConditionInfo> responseInfo = await DataHandle(() =>
            {
                return UserService.ServiceInstance.GetVIPPayConditionList();
            }, true);

            // Skips everything if the response, its data or payInfo is null, so calling this
            // before OnInitialize changes nothing. A missing or empty end time becomes 0, and
            // otherwise the text goes through DateTime.Parse, which throws on text it cannot read.
            // A null price list stays null.
            if (responseInfo?.Data != null && payInfo != null)
            {
                //设置用户VIP到期时间
                payInfo.EndTime = string.IsNullOrEmpty(responseInfo.Data.UserInfo?.EndTime) ? 0 : DateTime.Parse(responseInfo.Data.UserInfo.EndTime).DateTimeToUnixTime();
                //设置金额
                payInfo.PriceList = responseInfo.Data.PriceList?.ToBindableCollection();
            }
        }

        /// <summary>
        /// 加载VIP详情info
        /// </summary>
        /// <returns></returns>
        private async Task LoadVIPDetailInfo()
        {
            List<VIPContentInfo> listInfo = (await DataHandle(() =>
            {
                // The user's grade id chooses which content list is requested.
                return UserService.ServiceInstance.GetUserVIPDetailInfo(AppConfigDataInfo.UserGradeId);
            }, true)).Data;

            //获取用户相关信息
            UserInfoTable userInfo = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
            // Without a stored row for this user id, UserTimeText keeps its previous value.
            if (userInfo != null)
            {
                double days = 0;
                // Days are worked out only for a positive VIPTime, because 0 and -1 are treated as
                // markers below.
                if (userInfo.VIPTime > 0)
                {
                    // TimeSpan.Days drops the fraction, so an expiry 2.9 days away shows 2. An
                    // expiry 1.5 days past shows -1.
                    days = (userInfo.VIPTime.UnixTimeToDataTime() - DateTime.Now).Days;
                }

                // 0 gives the not-opened text and -1 the lifetime text. Any other value uses days,
                // so a VIPTime of -5 shows 0 days because days was never computed.
                UserTimeText = userInfo.VIPTime == 0 ? "尚未开通会员" : userInfo.VIPTime == -1 ? "终生会员" : $"剩余会员天数{days}天";
            }
            await Task.Delay(300);
            // These come from app configuration, not the database row, so they are set even when
            // no row was found.
            UserIcon = AppConfigDataInfo.UserHeadImage;
            UserName = AppConfigDataInfo.UserName;
            // The label depends on UserIsVIP, not on VIPTime, so it can disagree with the time
            // text.
            ButtonContent = AppConfigDataInfo.UserIsVIP ? "续费会员" : "开通会员";
        }
    }
}
