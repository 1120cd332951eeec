/*
 * Hosts the home screen: a left menu whose selection flags drive highlighting, and a content area
 * filled through NavigationToView with a new child view model per menu click or per
 * HomeMessageTran message. On initialization it shows a loading overlay while it refreshes the
 * local user's VIP state, bean balance and review engine and opens the recommendation page, both
 * at once. Child screens go back by publishing a Back message, which drops the active item and
 * shows the last one left in Items. The menu click methods clear all selection flags first, so at
 * most one menu entry is highlighted.
 */
using Caliburn.Micro;
using ZalriVik.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Shell;

using RalletraControl;
using RalletraControl.DataBase;
using RalletraControl.Dialog;

using QuaroDor;

using RenraVex;
using RenraVex.Tables;
using RaldaVel;


namespace ValdaTor.ViewModels
{
    /// <summary>
    /// Home screen view model; it receives HomeMessageTran through the event aggregator so child
    /// pages can request navigation without a reference to it.
    /// </summary>
    public class HomeViewModel : ViewModelBase,
        IHandle<HomeMessageTran>
    {
        #region -----属性-----

        private bool isReLoadHead;
        public bool IsReLoadHead
        {
            set
            {
                Set(ref isReLoadHead, value);
            }
            get
            {
                return isReLoadHead;
            }
        }

        /// <summary>
        /// Set only by the IsPlayAudioStoryboard message, from the flag carried in that message.
        /// </summary>
        private bool isPlayAudio;
        public bool IsPlayAudio
        {
            set
            {
                Set(ref isPlayAudio, value);
            }
            get
            {
                return isPlayAudio;
            }
        }

        /// <summary>
        /// The four menu selection flags below are reset together by ClearMenuSelected before each
        /// click handler sets its own.
        /// </summary>
        private bool isSelectedProgramCategory;
        public bool IsSelectedProgramCategory 
        {
            set
            {
                Set(ref isSelectedProgramCategory, value);
            }
            get
            {
                return isSelectedProgramCategory;
            }
        }

        private bool isSelectedExcellentCourse;
        public bool IsSelectedExcellentCourse
        {
            set
            {
                Set(ref isSelectedExcellentCourse, value);
            }
            get
            {
                return isSelectedExcellentCourse;
            }
        }

        private bool isSeletcedProgramRecommend;
        public bool IsSeletcedProgramRecommend
        {
            set
            {
                Set(ref isSeletcedProgramRecommend, value);
            }
            get
            {
                return isSeletcedProgramRecommend;
            }
        }

        private bool isSelectedUser;
        public bool IsSelectedUser
        {
            set
            {
                Set(ref isSelectedUser, value);
            }
            get
            {
                return isSelectedUser;
            }
        }

        private string  userHeadImage;
        public string UserHeadImage 
        {
            get
            {
                return userHeadImage;
            }
            set
            {
                Set(ref userHeadImage, value);
            }
        }

        /// <summary>
        /// Starts as "0" and is not changed anywhere in this class.
        /// </summary>
        private string logoMargin = "0";
        public string LogoMargin
        {
            get { return logoMargin; }
            set { Set(ref logoMargin, value); }
        }

        private double logoWidth;
        public double LogoWidth
        {
            get { return logoWidth; }
            set { Set(ref logoWidth, value); }
        }

        private bool isShowOverlordMenu;
        public bool IsShowOverlordMenu
        {
            set
            {
                Set(ref isShowOverlordMenu, value);
            }
            get
            {
                return isShowOverlordMenu;
            }
        }

        private bool isShowBabyMenu;
        public bool IsShowBabyMenu
        {
            set
            {
                Set(ref isShowBabyMenu, value);
            }
            get
            {
                return isShowBabyMenu;
            }
        }
        #endregion

        public HomeViewModel()
        {
            // Handlers run on the thread that publishes the message, not marshalled to the UI
            // thread.
            base.EventAggregator.SubscribeOnPublishedThread(this);
        }

        

        /// <summary>
        /// Brings back an already open media window and hides the window that holds this view; with
        /// no such window it only shows a notice.
        /// </summary>
        public void EnterCurrentPlayAudio()
        {
            // Media plays in its own window, named CourseMediaView (see NavigationToMediaView).
            var win = Application.Current.Windows.OfType<Window>().SingleOrDefault(p => p.Name.EndsWith("View") && p.Name == "CourseMediaView");

            if (win is not null)
            {
                win.Show();
                Window.GetWindow(CurrentView)?.Hide();
                return;
            }

            NotifyInfo("当前没有播放文章哦！~");
        }

        #region -----事件处理-----

        /// <summary>
        /// 个人中心菜单点击
        /// </summary>
        /// <returns></returns>
        public async Task PersonalCenterClick()
        {
            ClearMenuSelected();
            IsSelectedUser = true;

            await NavigationToView(new PersonalCenterViewModel());
        }

       

        /// <summary>
        /// 节目类目
        /// </summary>
        /// <returns></returns>
        public async Task ProgramCategoryClick()
        {
            ClearMenuSelected();
            IsSelectedProgramCategory = true;
            await NavigationToView(new CategoryViewModel());
        }

        /// <summary>
        /// 优秀课程
        /// </summary>
        /// <returns></returns>
        public async Task ExcellentCourseClick()
        {
            ClearMenuSelected();
            IsSelectedExcellentCourse = true;

            await NavigationToView(new CourseViewModel());
        }

        /// <summary>
        /// 节目推荐
        /// </summary>
        /// <returns></returns>
        public async Task ProgramRecommendClick()
        {
            ClearMenuSelected();
            IsSeletcedProgramRecommend = true;

            await NavigationToView(new HomeRecommendViewModel());
        }
        #endregion

        #region -----重写-----
        /// <summary>
        /// The loading overlay stays up until both tasks finish; if either throws, Task.WhenAll
        /// rethrows and the closing LoadingOperate call is not reached.
        /// </summary>
        protected override async Task OnInitialize()
        {
            UserHeadImage = AppConfigDataInfo.UserHeadImage;
            // Fixed logo width applied each time the home screen initializes.
            LogoWidth = 160;
            IsShowBabyMenu = true;

            LoadingOperate("加载中");

            await Task.WhenAll(
                new List<Task> 
                {
                    LoadBaseData(),
                    ProgramRecommendClick()
                });

            LoadingOperate();
        }
        #endregion

        #region -----事件处理-----
        /// <summary>
        /// Maps each message type to one navigation or state change; unlisted types are ignored.
        /// </summary>
        public async Task HandleAsync(HomeMessageTran message, CancellationToken cancellationToken)
        {
            switch (message.MessageType)
            {
                case HomeMessageType.Back:
                    // ViewBack is synchronous and does not await the navigation it starts.
                    ViewBack();
                    break;
                case HomeMessageType.ProgramSubscribe:
                    await NavigationToView(new ProgramSubscribeViewModel());
                    break;
                case HomeMessageType.IsPlayAudioStoryboard:
                    IsPlayAudio = message.IsPlayAudio;
                    break;
                case HomeMessageType.ModifyNickName:
                    // The current nickname and phone travel in the message so the edit pages open
                    // prefilled.
                    await NavigationToView(new ModifyAccountViewModel { NickName = message.NickName });
                    break;
                case HomeMessageType.ModifyMobile:
                    await NavigationToView(new ModifyPhoneViewModel { Mobile = message.Phone });
                    break;
                case HomeMessageType.ModifyPassword:
                    await NavigationToView(new ModifyPasswordViewModel());
                    break;
                case HomeMessageType.DownloadManger:
                    await NavigationToView(new DownloadManagerViewModel());
                    break;

                default:
                    break;
            }
        }
        #endregion

        #region -----私有处理-----
        /// <summary>
        /// Only ViewModelBase instances are unsubscribed and removed; any other IScreen stays in
        /// Items.
        /// </summary>
        private void DeleteView(IScreen vm)
        {
            if (vm is ViewModelBase)
            {
                EventAggregator.Unsubscribe(vm);
                Items.Remove(vm);
            }
        }

        private void ViewBack()
        {
            // The active page is removed before navigating, so LastOrDefault picks the page below
            // it; with nothing left, null is passed to NavigationToView.
            DeleteView(ActiveItem);
            NavigationToView(Items.LastOrDefault());
        }

        private void ClearMenuSelected()
        {
            IsSelectedUser = false;
            IsSeletcedProgramRecommend = false;
            IsSelectedExcellentCourse = false;
            IsSelectedProgramCategory = false;
        }
        #endregion

        #region -----加载数据-----
        /// <summary>
        /// Does nothing when the local database has no row for the configured UserId, so VIP state,
        /// beans, the Temp folder and the engine are all left unset.
        /// </summary>
        private async Task LoadBaseData()
        {
            UserInfoTable userInfo = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>
                (p => p.UserId == AppConfigDataInfo.UserId);

            if (userInfo is not null)
            {
                var vipInfo = await DataHandle(() => RaldaVel.UserService.ServiceInstance.CheckIsVIP(), true);

                // The stored VIP fields are overwritten only when the service returns data;
                // otherwise the values already in the database are used below.
                if (vipInfo?.Data is not null)
                {
                    // VIP only when is_vip reads exactly 1, e.g. is_vip 0 or a missing key gives
                    // false.
                    userInfo.UserIsVIP = vipInfo == null ? false : vipInfo.Data?["is_vip"]?.ToObject<int?>() == 1;

                    // A missing end_time is stored as 0.
                    userInfo.VIPTime = vipInfo?.Data?["end_time"]?.ToObject<long>() ?? 0;
                    await UserDBContext.Instance.UpdateEntity(userInfo);
                }

                // Copied after the possible update, so the global flag matches the database row
                // either way.
                AppConfigDataInfo.UserIsVIP = userInfo.UserIsVIP;

                AppConfigDataInfo.UserSolnoRoBeans = await UserService.ServiceInstance.GetUserSolnoRoBeans();

                string tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");

                // CreateDirectory would also succeed on an existing folder; the check just skips
                // the call.
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                AppConfigDataInfo.ReviewEngine = Common.CreateEngine();
            }
        }
        #endregion
    }
}
