/*
 * Backs the personal-center page: on initialization it fills the profile fields from the local
 * user table, builds the fixed grade list and refreshes the subscription count, all awaited
 * together under one loading indicator. Most click handlers open another view model in a new
 * window sized from the host window width. Grade selection, avatar upload and logout write to the
 * user store, the shared AppConfigDataInfo settings and remote services. The view model subscribes
 * to the event aggregator, so ModifyUserInfoTran messages from the phone and account editors
 * update the shown mobile or nickname. Grade selection needs GradeList built first, since
 * CurrentGradeIndex indexes into it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RalletraControl.Common;
using RalletraControl.DataBase;

namespace ValdaTor.ViewModels
{
    public class PersonalCenterViewModel : ViewModelBase, IHandle<ModifyUserInfoTran>
    {
        private bool isShowMyWorks;
        /// <summary>
        /// 是否显示我的作品
        /// </summary>
        public bool IsShowMyWorks
        {
            get { return isShowMyWorks; }
            set { Set(ref isShowMyWorks, value); }
        }
        private bool isHasWordBook;
        /// <summary>
        /// 是否显示单词本
        /// </summary>
        public bool IsHasWordBook
        {
            get { return isHasWordBook; }
            set { Set(ref isHasWordBook, value); }
        }
        private string proSubscribeText;
        /// <summary>
        /// 订阅文本
        /// </summary>
        public string ProSubscribeText
        {
            get { return proSubscribeText; }
            set { Set(ref proSubscribeText, value); }
        }
        private bool isHasSubscribeManger;
        /// <summary>
        /// 是否显示订阅管理
        /// </summary>
        public bool IsHasSubscribeManger
        {
            get { return isHasSubscribeManger; }
            set { Set(ref isHasSubscribeManger, value); }
        }
        private bool isEnableVIPCenter;
        /// <summary>
        /// 是否启用VIP中心
        /// </summary>
        public bool IsEnableVIPCenter
        {
            get { return isEnableVIPCenter; }
            set { Set(ref isEnableVIPCenter, value); }
        }
        private bool isReLoadHead;
        /// <summary>
        /// 是否显示加载头像
        /// </summary>
        public bool IsReLoadHead
        {
            get { return isReLoadHead; }
            set { Set(ref isReLoadHead, value); }
        }
        private int currentGradeIndex;
        /// <summary>
        /// 当前阶段
        /// </summary>
        public int CurrentGradeIndex
        {
            get { return currentGradeIndex; }
            set { Set(ref currentGradeIndex, value); }
        }
        private BindableCollection<GradeLevelInfo> gradeList;
        /// <summary>
        /// 阶段列表
        /// </summary>
        public BindableCollection<GradeLevelInfo> GradeList
        {
            get { return gradeList; }
            set { Set(ref gradeList, value); }
        }
        private bool isShowModifyGrade;
        /// <summary>
        /// 是否显示修改阶段
        /// </summary>
        public bool IsShowModifyGrade
        {
            get { return isShowModifyGrade; }
            set { Set(ref isShowModifyGrade, value); }
        }
        private string placeGradeText;
        /// <summary>
        /// 所在阶段文本
        /// </summary>
        public string PlaceGradeText
        {
            get { return placeGradeText; }
            set { Set(ref placeGradeText, value); }
        }
        private string userMobile;
        /// <summary>
        /// 用户手机号码
        /// </summary>
        public string UserMobile
        {
            get { return userMobile; }
            set { Set(ref userMobile, value); }
        }
        private string userIsVIPText;
        /// <summary>
        /// 用户是否是VIP文本
        /// </summary>
        public string UserIsVIPText
        {
            get { return userIsVIPText; }
            set { Set(ref userIsVIPText, value); }
        }
        private string userHeadImage;
        /// <summary>
        /// 用户头像
        /// </summary>
        public string UserHeadImage
        {
            get { return userHeadImage; }
            set { Set(ref userHeadImage, value); }
        }
        private string userNickName;
        /// <summary>
        /// 用户昵称
        /// </summary>
        public string UserNickName
        {
            get { return userNickName; }
            set { Set(ref userNickName, value); }
        }
        private double promptHeight;
        /// <summary>
        /// 提示的高度
        /// </summary>
        public double PromptHeight
        {
            get { return promptHeight; }
            set { Set(ref promptHeight, value); }
        }
        public PersonalCenterViewModel()
        {
            // Registers for ModifyUserInfoTran so edits made in the child editor windows flow back
            // into UserMobile and UserNickName through HandleAsync.
            EventAggregator.SubscribeOnPublishedThread(this);
        }
        #region 点击事件
        /// <summary>
        /// 退出登录
        /// </summary>
        /// <returns></returns>
        public async Task QuitLogin()
        {
            // Any open media view is closed first, before the loading text appears and the server
            // logout begins.
            await CloseMediaView();
            LoadingOperate("正在退出");
            try
            {
                // Local state is cleared only when the server reports a successful logout; on a
                // false result the user stays signed in and sees an error notice.
                if (await UserService.ServiceInstance.QuitLogoutLogin())
                {
                    // ClearDBInfo runs before navigation because it resets the shared
                    // AppConfigDataInfo values, including UserId, and drops the user database.
                    await ClearDBInfo();
                    // Temp is deleted only when it exists, so a missing folder still lets
                    // navigation back to login run.
                    Common.DirectoryDelete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp"));
                    // Replaces the current window with a fresh PrepareViewModel, which opens on
                    // the login view.
                    await NavigationToWindow(new PrepareViewModel(), false);
                }
                else
                    NotifyInfo("退出登录错误,请稍后重试", false);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failed logout leaves this page in
                // place while the finally block still clears the loading text.
                Logger.Error(ex, $"{this}___{ex.Message}");
            }
            finally
            {
                LoadingOperate("");
            }
        }
        /// <summary>
        /// 同步数据
        /// </summary>
        /// <returns></returns>
        public async Task SyncData()
        {
            // Program sync and video-course sync run concurrently, and the completion notice is
            // shown only after the combined task has been awaited.
            await LoadingDataOperateInfo(Task.WhenAll(new List<Task>()
                                                  {
                                                    SyncProgramDataInfo(false),
                                                    SyncVideoCourseDataInfo()
                                                  }), "同步中");
            NotifyInfo("同步完成", false);
        }
        /// <summary>
        /// 我的作品
        /// </summary>
        /// <returns></returns>
        public async Task MyWorksClick()
        {
            // Opens the works page in its own window, maximized when the host window is wider than
            // 920 device-independent pixels; the other navigation handlers below follow the same
            // pattern.
            await NavigationToWindow(new OtherContentViewModel()
            {

                ShowViewModel = new SpeakingMyWorksViewModel() { IsNewWindow = true },
                IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
            }, true); ;
        }
        /// <summary>
        /// 我的单词本
        /// </summary>
        /// <returns></returns>
        public async Task WordBookClick()
        {
            await NavigationToWindow(new OtherContentViewModel()
            {
                ShowViewModel = new UserWordBookViewModel() { IsNewWindow = true },
                IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
            }, true);
        }
        /// <summary>
        /// 节目订阅管理
        /// </summary>
        /// <returns></returns>
        public async Task ProgramSubscribeManager()
        {
            await NavigationToWindow(new OtherContentViewModel()
            {
                ShowViewModel = new ZalriVik.ViewModels.ProgramSubscribeViewModel() { IsNewWindow = true },
                IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
            }, true); ;
        }
        /// <summary>
        /// 下载管理
        /// </summary>
        /// <returns></returns>
        public async Task DownloadManager()
        {
            await NavigationToWindow(new OtherContentViewModel()
            {
                ShowViewModel = new DownloadManagerViewModel() { IsNewWindow = true },
                IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
            }, true);
        }
        /// <summary>
        /// 选中的阶段
        /// </summary>
        public async Task SelectedGrade()
        {
            // CurrentGradeIndex is -1 when nothing is selected, for example when FindIndex found
            // no match; in that case the panel just closes without saving.
            if (CurrentGradeIndex > -1)
            {
                // The network check comes before any write, so when offline the local record stays
                // unchanged and the grade panel remains open because CloseGrade is skipped.
                if (!Common.CheckNetWorkConnection())
                {
                    NotifyInfo("当前网络未连接", false);
                    return;
                }
                // The remote difficulty level is set first; the local user row and
                // AppConfigDataInfo.UserGradeId are then updated from the same list entry.
                await SetStudyDifficultLevelInfo(GradeList[CurrentGradeIndex].GradeId, GradeList[CurrentGradeIndex].GradeName, true);
                var user = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
                if (user != null)
                {
                    user.UserGradeId = GradeList[CurrentGradeIndex].GradeId;
                    await UserDBContext.Instance.UpdateEntity(user);
                    AppConfigDataInfo.UserGradeId = user.UserGradeId;
                    // The label is looked up again from the saved id; SingleOrDefault requires
                    // unique GradeId values, which the fixed list in LoadStudyLevelList provides.
                    PlaceGradeText = GradeList?.SingleOrDefault(p => p.GradeId == AppConfigDataInfo.UserGradeId)?.GradeName;
                }
            }
            CloseGrade();
        }
        /// <summary>
        /// 选中
        /// </summary>
        public void SelecetedGrade()
        {
            if (CurrentGradeIndex > -1)
            {
                // Resets every icon to its unselected file, then marks only the chosen one; for
                // example "/Images/smallschoolen.png" becomes "/Images/smallschoolensel.png", and
                // the reset turns it back.
                GradeList?.ForEach(p => p.ImageUrl = p.ImageUrl.Replace("sel.png", ".png"));
                GradeList[CurrentGradeIndex].ImageUrl = GradeList[CurrentGradeIndex].ImageUrl.Replace(".png", "sel.png");
            }
        }
        /// <summary>
        /// 关闭阶段
        /// </summary>
        public void CloseGrade()
        {
            IsShowModifyGrade = false;
        }
        /// <summary>
        /// 修改阶段
        /// </summary>
        public void ModifyGrade()
        {
            IsShowModifyGrade = true;
        }
        /// <summary>
        /// 修改密码
        /// </summary>
        public async Task ModifyPassword()
        {
            await NavigationToWindow(new OtherContentViewModel()
            {
                ShowViewModel = new ModifyPasswordViewModel() { IsNewWindow = true },
                IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
            }, true);
        }
        /// <summary>
        /// 修改电话响应方法
        /// </summary>
        /// <returns></returns>
        public async Task ModifyUserMobile()
        {
            await NavigationToWindow(new OtherContentViewModel()
            {
                ShowViewModel = new ModifyPhoneViewModel() { Mobile = UserMobile, IsNewWindow = true },
                IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
            }, true);
        }
        /// <summary>
        /// 修改用户账号
        /// </summary>
        /// <returns></returns>
        public async Task ModifyUserAccount()
        {
            await NavigationToWindow(new OtherContentViewModel()
            {
                ShowViewModel = new ModifyAccountViewModel() { NickName = UserNickName, IsNewWindow = true },
                IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
            }, true);
        }
        /// <summary>
        /// 进入VIP中心
        /// </summary>
        /// <returns></returns>
        public async Task EnterVIPCenter()
        {
            await OpenVIPView();
        }
        /// <summary>
        /// 点击修改头像
        /// </summary>
        /// <returns></returns>
        public async Task ModifyUserHeadImage()
        {
            // Single-file picker limited to jpg, png and bmp; if the dialog is cancelled, nothing
            // else in this method runs.
            var ofd = new Microsoft.Win32.OpenFileDialog() { Multiselect = false };
            ofd.Title = "请选择图片";
            ofd.Filter = "图片文件(*.jpg,*.png,*.bmp)|*.jpg;*.png;*.bmp";
            if (ofd.ShowDialog() == true)
            {
                LoadingOperate("加载中");
                // The picked image is resized to 300 by 300 and the returned stream is rewound so
                // the upload reads it from the start.
                var fileStream = ImageHelper.FillImageSize(ofd.FileName, 300, 300);
                fileStream.Seek(0, SeekOrigin.Begin);
                // Pads the absolute user id to nine digits and splits it 3/2/2/2 into a path; for
                // example id 1234567 gives "001234567" and
                // "data/avatar/001/23/45/67_avatar_big.jpg".
                var useridStr = $"{Math.Abs(AppConfigDataInfo.UserId):d9}";
                var saveFile = $"data/avatar/{useridStr.Substring(0, 3)}/{useridStr.Substring(3, 2)}/{useridStr.Substring(5, 2)}/{useridStr.Substring(7, 2)}_avatar_big.jpg";
                var fileUrl = await FileService.ServiceInstance.FileUpload(1, saveFile, fileStream);
                if (!string.IsNullOrEmpty(fileUrl))
                {
                    NotifyInfo("更换头像成功", false);
                    // The image is cleared before the new URL is assigned, so the bound image is
                    // reset and reloaded even when the returned URL string equals the old one.
                    UserHeadImage = null;
                    UserHeadImage = fileUrl;
                }
                // The loading text is cleared whether or not a URL came back; an empty result
                // shows no message.
                LoadingOperate("");
            }
        }
        #endregion
        protected override Task OnInitialize()
        {
            // Feature sections are switched on up front; the three loaders below start together
            // and are awaited as one task through Task.WhenAll.
            IsEnableVIPCenter = true;
            PromptHeight = 494;
            IsHasSubscribeManger = true;
            IsHasWordBook = true;
            IsShowMyWorks = true;
            return LoadingDataOperateInfo(Task.WhenAll(new[]
            {
                LoadUserDetailInfo(),
                LoadGradeList(),
                LoadSubscribeInfo()
            }), "加载中");
        }
        /// <summary>
        /// 加载用户详细资料
        /// </summary>
        /// <returns></returns>
        private async Task LoadUserDetailInfo()
        {
            var user = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
            if (user != null)
            {
                await Task.Delay(300);
                UserHeadImage = user.UserHeadImage;
                UserNickName = user.UserName;
                // An empty stored mobile shows the unbound text; otherwise the stored value is
                // decrypted and passed to PhoneNumberEncipher with 3 and 7.
                UserMobile = string.IsNullOrEmpty(user.UserMobile) ? "未绑定" : CommonHelper.PhoneNumberEncipher(Common.DecryptString(0, user.UserMobile, false), 3, 7);
                // The VIP label comes from the shared AppConfigDataInfo flag, not from the
                // database row.
                UserIsVIPText = AppConfigDataInfo.UserIsVIP ? "VIP会员" : "普通会员";
                SetStudyLevel();
            }
        }
        /// <summary>
        /// 加载订阅信息
        /// </summary>
        /// <returns></returns>
        private async Task LoadSubscribeInfo()
        {
            // A resync runs when no date is stored or the stored date is more than one day old.
            // The date is saved as yyyy-MM-dd without a time, so it parses to midnight of that
            // day; a sync done at 15:00 is therefore repeated by any load after the following
            // midnight.
            var syncDate = await this.GetContentInfo<string>("SyncProgramDate");
            if (string.IsNullOrEmpty(syncDate) || (DateTime.Now - Convert.ToDateTime(syncDate)).TotalDays > 1)
            {
                await SyncProgramDataInfo(true);
                await this.SaveContentInfo(DateTime.Now.ToString("yyyy-MM-dd"), "SyncProgramDate");
            }
            // Counts subscribed rows in the local program table; a null result leaves the number
            // empty in the text.
            var response = await UserDBContext.Instance.GetEntityListByWhere<ProgramInfoTable>(p => p.IsSubscribe == true);
            ProSubscribeText = $"{response?.Count()}个订阅";
        }
        /// <summary>
        /// 加载学习阶段列表
        /// </summary>
        public void LoadStudyLevelList()
        {
            // The grade list is fixed in code, and GradeId values 0 to 8 equal their list
            // positions, so the index found in LoadGradeList matches the grade id.
            BindableCollection<GradeLevelInfo> list = new BindableCollection<GradeLevelInfo>();
            list.Add(new GradeLevelInfo() { GradeId = 0, GradeName = "启蒙英语", ImageUrl = "/Images/enlightenen.png" });
            list.Add(new GradeLevelInfo() { GradeId = 1, GradeName = "小学英语", ImageUrl = "/Images/smallschoolen.png" });
            list.Add(new GradeLevelInfo() { GradeId = 2, GradeName = "初中英语", ImageUrl = "/Images/middleschoolen.png" });
            list.Add(new GradeLevelInfo() { GradeId = 3, GradeName = "高中英语", ImageUrl = "/Images/highschoolen.png" });
            list.Add(new GradeLevelInfo() { GradeId = 4, GradeName = "大学初级", ImageUrl = "/Images/collegesmall.png" });
            list.Add(new GradeLevelInfo() { GradeId = 5, GradeName = "大学中级", ImageUrl = "/Images/collegemiddle.png" });
            list.Add(new GradeLevelInfo() { GradeId = 6, GradeName = "大学高级", ImageUrl = "/Images/collegehigh.png" });
            list.Add(new GradeLevelInfo() { GradeId = 7, GradeName = "留学英语", ImageUrl = "/Images/abroaden.png" });
            list.Add(new GradeLevelInfo() { GradeId = 8, GradeName = "职场英语", ImageUrl = "/Images/Joben.png" });
            GradeList = list;
        }
        /// <summary>
        /// 加载学习阶段
        /// </summary>
        private async Task LoadGradeList()
        {
            // Awaiting the delay returns control to the caller before the list is built, so
            // OnInitialize can start the other loaders concurrently.
            await Task.Delay(1);
            LoadStudyLevelList();
            PlaceGradeText = GradeList?.SingleOrDefault(p => p.GradeId == AppConfigDataInfo.UserGradeId)?.GradeName;
            // FindIndex yields -1 when the stored UserGradeId is not in the list, and
            // SelectedGrade and SelecetedGrade treat -1 as no selection.
            CurrentGradeIndex = GradeList.FindIndex(p => p.GradeId == AppConfigDataInfo.UserGradeId);
        }
        /// <summary>
        /// 设置学习阶段
        /// </summary>
        private void SetStudyLevel()
        {
        }
        /// <summary>
        /// 处理修改用户资料通知
        /// </summary>
        /// <param name="message"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task HandleAsync(ModifyUserInfoTran message, CancellationToken cancellationToken)
        {
            // Only one field changes per message: a non-empty Mobile wins, and NickName is then
            // ignored.
            if (message != null)
            {
                if (!string.IsNullOrEmpty(message.Mobile)) UserMobile = message.Mobile;
                else if (!string.IsNullOrEmpty(message.NickName)) UserNickName = message.NickName;
            }
            // Returns a short delay task as the completion the aggregator awaits.
            return Task.Delay(1);
        }
        /// <summary>
        /// 清除数据库信息
        /// </summary>
        private async Task ClearDBInfo()
        {
            // Resets run only when an app-config row exists for the current user; otherwise
            // nothing is reset and the user database is kept.
            var appConfig = await AppDBContext.Instance.GetEntityByWhere<AppConfigTable>(p => p.UserId == AppConfigDataInfo.UserId);
            if (appConfig != null)
            {
                // The stored auto-login and activation flags are turned off and saved before the
                // in-memory settings are reset.
                appConfig.IsAutoLogin = false;
                appConfig.IsActivate = false;
                await AppDBContext.Instance.UpdateEntity(appConfig);
                AppConfigDataInfo.CourseId = 0;
                AppConfigDataInfo.CourseName = string.Empty;
                AppConfigDataInfo.CourseImage = string.Empty;
                AppConfigDataInfo.DownloadDirectory = string.Empty;
                AppConfigDataInfo.ReviewEngine = IntPtr.Zero;
                AppConfigDataInfo.AudioContentFontSize = 0;
                AppConfigDataInfo.AudioContentShowType = 0;
                AppConfigDataInfo.AudioContentSpeed = 0;
                // UserId is cleared only after the query above has used it, so the lookup must
                // stay ahead of these resets.
                AppConfigDataInfo.UserId = 0;
                AppConfigDataInfo.UserName = string.Empty;
                AppConfigDataInfo.DataDecryptKey = string.Empty;
                AppConfigDataInfo.DataToken = string.Empty;
                // The user database is dropped last, after the shared settings have been cleared.
                await UserDBContext.Instance.DropDataBase();
            }
        }
    }
}
