/*
 * Base Caliburn.Micro conductor that screens derive from. It gathers window and view navigation,
 * notification and loading prompts, a JSON cache kept in UserDataCacheTable rows, word and course
 * sync, pronunciation caching, and payment and VIP helpers. Most UI helpers find the view model
 * that is the DataContext of the window hosting CurrentView and set bindable properties on it,
 * falling back to this instance when there is none. Service calls go through DataHandle and
 * CheckIsHandleData, which log failures, show a prompt and send a 401 to the prepare view, then
 * return an empty response instead of throwing. Initialization subscribes to the shared download
 * manager, and a closing deactivation unsubscribes. OnViewReady runs OnInitialize for the first
 * view and OnReLoaded for every later one.
 */
using Caliburn.Micro;
using QuaroDor;
using ZalriVik.ViewModels;
using ValdaTor.ViewModels;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RaldaVel.Background;
using RalriRel;
using Newtonsoft.Json;
using RalletraControl;
using RalletraControl.Common;
using RalletraControl.DataBase;
using RalletraControl.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Windows.UI.Xaml.Media;

namespace ValdaTor
{
    /// <summary>
    /// 视图基类
    /// </summary>
    public class ViewModelBase : Conductor<IScreen>.Collection.OneActive
    {
        /// <summary>
        /// 窗口管理服务【注入服务】
        /// </summary>
        public IWindowManager WindowManager => IoC.Get<IWindowManager>();

        /// <summary>
        /// 事件聚合器的引用【注入服务】
        /// </summary>
        public IEventAggregator EventAggregator => IoC.Get<IEventAggregator>();

        /// <summary>
        /// 日志类【注入服务】
        /// </summary>
        public Serilog.ILogger Logger => IoC.Get<Serilog.ILogger>();

        /// <summary>
        /// 当前视图
        /// </summary>
        public UserControl CurrentView => GetView() as UserControl;

        /// <summary>
        /// 当前窗口
        /// </summary>
        public Window CurrentWindow => GetView() as Window;

        /// <summary>
        /// 判断是否为新窗体打开
        /// </summary>
        public bool IsNewWindow { get; set; }

        /// <summary>
        /// 判断是否刷新
        /// </summary>
        public bool IsRefresh { get; set; }

        #region 全局公共参数
        /// <summary>
        /// 视图是否已经实例化
        /// </summary>
        bool isInit = false;

        /// <summary>
        /// 是否正在返回
        /// </summary>
        bool isBack = false;

        /// <summary>
        /// 滚动词条信息
        /// </summary>
        private ContentRowingWordsInfo rowingWordInfo;
        /// <summary>
        /// Assigned on the window's root view model by ShowRowingWordPrompt and
        /// SeachRowingWordInfo, not on the screen that made the request.
        /// </summary>
        public ContentRowingWordsInfo RowingWordInfo
        {
            get => rowingWordInfo;
            // Caliburn's Set raises PropertyChanged only when the new value differs from the
            // stored one, so assigning an equal value notifies nothing.
            set => Set(ref rowingWordInfo, value);
        }

        /// <summary>
        /// 是否显示设置
        /// </summary>
        private bool isShowSetting;
        /// <summary>
        /// Nothing in this class sets this flag; it is plain bindable state for derived screens and
        /// views.
        /// </summary>
        public bool IsShowSetting
        {
            get => isShowSetting;
            set => Set(ref isShowSetting, value);
        }

        /// <summary>
        /// 支付内容信息
        /// </summary>
        private PayContentInfo payInfo;
        /// <summary>
        /// Filled by ShowPayCoursePrompt and ShowOpenVIPPrompt on the hosting window's root view
        /// model, so one payment prompt is shared per window.
        /// </summary>
        public PayContentInfo PayInfo
        {
            get => payInfo;
            set => Set(ref payInfo, value);
        }

        /// <summary>
        /// VIP使用次数提示信息
        /// </summary>
        private VIPCountPromptInfo vipCountPrompt;
        /// <summary>
        /// ShowVIPCountPrompt assigns a new object on each call, so the change fires even when the
        /// counts match the previous prompt.
        /// </summary>
        public VIPCountPromptInfo VIPCountPrompt
        {
            get => vipCountPrompt;
            set => Set(ref vipCountPrompt, value);
        }

        /// <summary>
        /// 是否显示购买课程
        /// </summary>
        private bool isShowPayCourse;
        /// <summary>
        /// Plain bindable flag; no method in this class reads or writes it.
        /// </summary>
        public bool IsShowPayCourse
        {
            get => isShowPayCourse;
            set => Set(ref isShowPayCourse, value);
        }

        /// <summary>
        /// 是否显示VIP内容
        /// </summary>
        private bool isShowVIP;
        /// <summary>
        /// ShowVIPPrompt only ever sets this to true; nothing here resets it.
        /// </summary>
        public bool IsShowVIP
        {
            get => isShowVIP;
            set => Set(ref isShowVIP, value);
        }

        /// <summary>
        /// 是否隐藏操作栏
        /// </summary>
        private bool isHideOperateTools;
        /// <summary>
        /// Plain bindable flag for hiding the operation bar; this class does not change it.
        /// </summary>
        public bool IsHideOperateTools
        {
            get => isHideOperateTools;
            set => Set(ref isHideOperateTools, value);
        }

        /// <summary>
        /// 窗口是否最大化
        /// </summary>
        private bool isMaximize;
        /// <summary>
        /// Set from window width during navigation: BackPageOperate, NavigationToMediaView and
        /// OpenVIPView treat a window wider than 920 as maximized.
        /// </summary>
        public bool IsMaximize
        {
            get => isMaximize;
            set => Set(ref isMaximize, value);
        }

        /// <summary>
        /// 通知文本
        /// </summary>
        private string notifyText;
        /// <summary>
        /// NotifyInfo clears this to empty and then assigns the message, so showing the same text
        /// twice in a row still raises a change.
        /// </summary>
        public string NotifyText
        {
            get => notifyText;
            set => Set(ref notifyText, value);
        }

        /// <summary>
        /// 加载文本
        /// </summary>
        private string loadingText;
        /// <summary>
        /// A non-empty value means loading is in progress with that text; LoadingOperate() with no
        /// argument writes the empty string to end it.
        /// </summary>
        public string LoadingText
        {
            get => loadingText;
            set => Set(ref loadingText, value);
        }

        /// <summary>
        /// 是否显示关闭窗口提示
        /// </summary>
        private bool isShowCloseWindowPrompt;
        /// <summary>
        /// The default CloseWindow sets this to true instead of closing, leaving the actual close
        /// to whatever reacts to the prompt.
        /// </summary>
        public bool IsShowCloseWindowPrompt
        {
            get => isShowCloseWindowPrompt;
            set => Set(ref isShowCloseWindowPrompt, value);
        }

        #endregion

        #region 全局公共方法

        #region 窗口操作

        /// <summary>
        /// 返回页面
        /// </summary>
        public async Task BackPage()
        {
            // isBack blocks re-entry: a second BackPage while the first is still awaiting
            // BackPageOperate is ignored, not queued.
            if (!isBack)
            {
                isBack = true;
                try
                {
                    await BackPageOperate();
                }
                finally
                {
                    // Reset in finally so an exception in BackPageOperate does not leave back
                    // navigation blocked for good.
                    isBack = false;
                }
            }
        }

        /// <summary>
        /// 防止路由事件触发
        /// </summary>
        public void PreventRoute(MouseButtonEventArgs e)
        {
            // Marking the event handled stops it from bubbling further up the element tree, so
            // parent handlers such as a drag or click on the container never see it.
            e.Handled = true;
        }

        /// <summary>
        /// 窗口拖动操作
        /// </summary>
        public void WindowDragOperate()
        {
            // Only a Window view can be dragged; when the view is a UserControl, CurrentWindow is
            // null and the call does nothing.
            CurrentWindow?.DragMove();
        }

        #endregion

        #region 背单词操作

        /// <summary>
        /// 单词数据操作
        /// </summary>
        /// <param name="isSync">判断是否为立即同步</param>
        /// <returns></returns>
        public async Task<(bool IsSuccess, List<WordSyncInfo> SyncList)> WordSyncDataOperate(bool isSync)
        {
            // Pending word operations built up by SetWordOperateLog under the "WordOpLog" cache
            // key; null when nothing is cached.
            var opLog = await GetContentInfo<List<WordSyncInfo>>("WordOpLog");
            // isSync is sent as 1 or 0 through Convert.ToInt32.
            var syncResult = await UserService.ServiceInstance.WordSyncInfo(new WordOperationDataInfoPara() { OperateLogList = opLog, IsSyncWord = Convert.ToInt32(isSync) });
            // Success is only a "200" code; a null response gives (false, null). The cached log is
            // not cleared here, so callers handle it after a successful sync.
            return (syncResult?.Code == "200", syncResult?.Data?.AllWordList);
        }

        /// <summary>
        /// 设置单词变更操作日志
        /// </summary>
        /// <param name="word">变更单词</param>
        /// <param name="opType">操作类型</param>
        /// <param name="wLevel">单词等级</param>
        /// <param name="opTime">操作时间</param>
        /// <param name="wCid">单词类型Id</param>
        public async Task SetWordOperateLog(string word, int opType, int wLevel, long opTime, int wCid = 0)
        {
            // Read-modify-write of the whole "WordOpLog" list; a missing cache starts an empty
            // list.
            var wLog = await GetContentInfo<List<WordSyncInfo>>("WordOpLog");
            if (wLog == null)
            {
                wLog = new List<WordSyncInfo>();
            }
            // The log keeps at most one entry per word, which the merge rules below maintain;
            // SingleOrDefault would throw if two entries shared a word.
            var res = wLog.SingleOrDefault(p => p.Word == word);
            if (res == null)
            {
                wLog.Add(new WordSyncInfo() { Word = word, OperateStatus = opType, OperateTime = opTime, WordLevel = wLevel, WordCategoryId = wCid });
            }
            else
            {
                //判断是否为删除与添加操作,是则进行删除操作
                if ((res.OperateStatus == 0 && opType == 2) || (res.OperateStatus == 2 && opType == 0))
                {
                    // The two opposite operations cancel out. Example: "apple" is logged with
                    // status 0, then deleted with opType 2, and the entry is removed, so the next
                    // sync sends nothing for it.
                    wLog.Remove(res);
                }
                else if (res.OperateStatus == 3 && opType == 2)
                {
                    // A level or category change (status 3) followed by a delete becomes a delete;
                    // the level, category and time of the earlier change are kept.
                    res.OperateStatus = opType;
                }
                else
                {
                    // Any other pair keeps the first status and only refreshes the details.
                    // Example: an add (0) followed by a level change to 3 stays an add that now
                    // carries level 3.
                    res.WordCategoryId = wCid;
                    res.WordLevel = wLevel;
                    res.OperateTime = opTime;
                }
            }
            // The list is always written back under the same key, even when the last entry was
            // just removed and the list is empty.
            await SaveContentInfo(wLog, "WordOpLog");
        }

        /// <summary>
        /// 单词个人信息操作
        /// </summary>
        /// <param name="type">操作类型</param>
        /// <param name="wName">单词名称</param>
        /// <param name="wSpell">单词音标</param>
        /// <param name="wDesc">单词音义</param>
        /// <param name="wPUrl">发音Url</param>
        /// <param name="cId">分类Id</param>
        /// <param name="wLevel">单词等级</param>
        /// <param name="createTime">生成时间</param>
        /// <param name="isLocal">判断本地是否操作添加状态</param>
        public async Task WordInfoOperate(int type, string wName, string wSpell = "", string wDesc = "", string wPUrl = "", int cId = 0, int wLevel = 1, long createTime = 0, bool isLocal = true)
        {
            // A createTime of 0 means "now", converted with DateTimeToUnixTime(false); this value
            // becomes the row's create and operate time and the log entry's time.
            createTime = createTime == 0 ? DateTime.Now.DateTimeToUnixTime(false) : createTime;
            // The row is looked up by word name once; every branch and the final log call work
            // from this result.
            var dbItem = await UserDBContext.Instance.GetEntityByWhere<UserWordTable>(p => p.WordName == wName);
            switch (type)
            {
                case 1://单词生词添加
                    // Type 1 adds the word only when no row exists for it.
                    if (dbItem == null)
                    {
                        // cId 0 picks the category marked IsDefault, and any other value picks
                        // that category id. When neither exists, the new row gets category 0.
                        var cResult = cId == 0 ? await UserDBContext.Instance.GetEntityByWhere<UserWordCategoryTable>(p => p.IsDefault) : await UserDBContext.Instance.GetEntityByWhere<UserWordCategoryTable>(p => p.CategoryId == cId);
                        dbItem = new UserWordTable { WordName = wName, WordSpell = wSpell, WordMeaning = wDesc, PlayUrl = wPUrl, WordLevel = wLevel, CreateTime = createTime, OperateTime = createTime, CategoryId = cResult == null ? 0 : cResult.CategoryId };
                        await UserDBContext.Instance.AddEntity(dbItem, false);
                    }
                    else//判断是否为单词等级、分类操作
                    {
                        // Adding a word that already exists becomes a type 3 update. createTime is
                        // passed as 0, so the update is stamped now. With isLocal, the inner call
                        // logs status 3 and this call then logs 0 against it, which
                        // SetWordOperateLog merges by keeping 3 and refreshing the details.
                        await WordInfoOperate(3, wName, "", "", "", cId, wLevel, 0, isLocal);
                    }
                    break;
                // Deleting a word that has no local row changes nothing in the database but is
                // still logged when isLocal is set.
                case 2://单词删除
                    if (dbItem != null)
                    {
                        // The log entry for a delete takes the deleted row's last OperateTime, not
                        // the time passed in.
                        createTime = dbItem.OperateTime;
                        await UserDBContext.Instance.DeleteEntity(dbItem);
                    }
                    break;
                case 3://单词等级、分类操作
                    if (dbItem == null)
                    {
                        // A type 3 update for an unknown word falls back to a type 1 add. Type 1
                        // only recurses when the row exists and type 3 only when it is missing, so
                        // the two calls cannot bounce back and forth.
                        await WordInfoOperate(1, wName, wSpell, wDesc, wPUrl, cId, wLevel, createTime, isLocal);
                    }
                    else
                    {
                        var cResult = await UserDBContext.Instance.GetEntityByWhere<UserWordCategoryTable>(p => p.CategoryId == cId);
                        cResult = cResult ?? await UserDBContext.Instance.GetEntityByWhere<UserWordCategoryTable>(p => p.CategoryId == 0);
                        // Writes only when the category or level really changes, or when cId is
                        // not an existing category and was replaced by the fallback.
                        if (dbItem.CategoryId != cId || cResult.CategoryId != cId || dbItem.WordLevel != wLevel)
                        {
                            // A wLevel of 0 changes the category and keeps the stored level.
                            if (wLevel != 0)
                            {
                                dbItem.WordLevel = wLevel;
                            }
                            dbItem.CategoryId = cResult.CategoryId;
                            dbItem.OperateTime = createTime;
                            await UserDBContext.Instance.UpdateEntity(dbItem);
                        }
                    }
                    break;
            }
            if (isLocal)
            {
                // Type 1 is logged as status 0, while 2 and 3 are logged unchanged. The category
                // comes from dbItem: the new row for an add, the deleted row for a delete, and 0
                // when no row was found.
                await SetWordOperateLog(wName, type == 1 ? 0 : type, wLevel, createTime, dbItem == null ? 0 : dbItem.CategoryId);
            }
        }
        #endregion

        #region 其它

        #region 媒体控制

        /// <summary>
        /// 显示词汇滚动提示
        /// </summary>
        /// <param name="info">滚动词汇引用信息</param>
        public void ShowRowingWordPrompt(ContentRowingWordsInfo info)
        {
            // A null info or a screen with no view attached does nothing; otherwise the info goes
            // to the window's root view model.
            if (info != null && CurrentView != null)
            {
                var vm = Window.GetWindow(CurrentView)?.DataContext as ViewModelBase;
                if (vm != null)
                {
                    vm.RowingWordInfo = info;
                }
            }
        }

        /// <summary>
        /// 查询词汇滚动词条
        /// </summary>
        /// <param name="word">当前词条</param>
        public async Task SeachRowingWordInfo(string word)
        {
            // An empty or null word returns at once with no request and no prompt.
            if (!string.IsNullOrEmpty(word))
            {
                // DataHandle never returns null, so a failed request reaches the else branch with
                // null Data and shows whatever Msg the empty response holds.
                var res = await DataHandle(() => CourseService.ServiceInstance.GetArticleContentRowingWordsInfo(word));
                if (res?.Data != null)
                {
                    // Per-word recordings live in a "RowingWordTable" folder under the spoken test
                    // record path, created on first use.
                    var phonicsPath = Path.Combine(AppConfigDataInfo.GetSpokenTestRecordPath(), "RowingWordTable");
                    if (!Directory.Exists(phonicsPath))
                    {
                        Directory.CreateDirectory(phonicsPath);
                    }
                    //处理已评测的语音评测数据
                    var ttsRes = await GetContentInfo<ReviewInfo.ReviewResultDataInfo>($"RowingWordTable_{res.Data.Word}");
                    // The score comes from a review cached under "RowingWordTable_{word}"; with no
                    // cached review it starts from 0 before ChinaRound(0) and ToString.
                    res.Data.ScoreText = (ttsRes?.ResultInfo?.TotalScore ?? 0).ChinaRound(0).ToString();
                    // One pair per phonics item of the first reviewed word: its first phoneme and
                    // its Overall score cast to int, or ("", 0) when the item has no phonemes. The
                    // list is null when no review is cached.
                    res.Data.PhonemeList = ttsRes?.ResultInfo?.WordList[0].PhonicsList.Select(p =>
                    {
                        return p.PhonemeList?.Count > 0 ? (p.PhonemeList[0], (int)p.Overall) : ("", 0);
                    })?.ToList();
                    // Reads the British pronunciation from SoundCache or downloads it; null when
                    // offline and not cached, or when the download is empty.
                    res.Data.PlayUrl = await GetAndSaveWordPronouncePath(res.Data.Word, false);
                    // The save name is the folder, a backslash and the word, with no file
                    // extension.
                    res.Data.SaveFileName = phonicsPath + @"\" + res.Data.Word;
                    if (res.Data != null && CurrentView != null)
                    {
                        // As in ShowRowingWordPrompt, the result goes to the root view model of
                        // the hosting window.
                        var vm = Window.GetWindow(CurrentView)?.DataContext as ViewModelBase;
                        if (vm != null)
                        {
                            vm.RowingWordInfo = res.Data;
                        }
                    }
                }
                else
                {
                    NotifyInfo(res.Msg);
                }
            }
        }

        /// <summary>
        /// 关闭媒体视图
        /// </summary>
        /// <returns></returns>
        public async Task CloseMediaView()
        {
            // Looks for the one open window named "CourseMediaView"; SingleOrDefault would throw
            // if two open windows carried that name.
            var winMedia = Application.Current.Windows.OfType<Window>().SingleOrDefault(p => p.Name.EndsWith("View") && p.Name == "CourseMediaView");
            if (winMedia != null)
            {
                // The shared player is closed first, then the window is unsubscribed from the
                // aggregator, and only then is it closed.
                await MediaPlayerManager.ManagerInstance.MediaPlayer.Close();
                EventAggregator.Unsubscribe(winMedia);
                winMedia?.Close();
            }
            // The main window's IsPlayAudio is cleared whether or not a media window was found.
            var mvm = Application.Current.Windows.OfType<Window>().SingleOrDefault(p => p.Name.EndsWith("View") && p.Name == "MainContentView")?.DataContext as MainViewModel;
            if (mvm != null)
            {
                mvm.IsPlayAudio = false;
            }
        }

        /// <summary>
        /// 导航到其它视图
        /// </summary>
        /// <param name="cvm">数据</param>
        /// <returns></returns>
        public async Task NavigationToMediaView(CourseMediaViewModel cvm)
        {
            // A null view model is ignored.
            if (cvm != null)
            {
                var win = Application.Current.Windows.OfType<Window>().SingleOrDefault(p => p.Name.EndsWith("View") && p.Name == "CourseMediaView");
                var vm = (win as Window)?.DataContext as ViewModelBase;
                // The media now playing is the active item of the media window's root view model;
                // when no media window is open, this is null.
                var vcv = vm?.ActiveItem as CourseMediaViewModel;
                // A different MediaId, or no open media window, opens a new media window. The same
                // MediaId just brings the existing one forward.
                if (cvm.MediaId != vcv?.MediaId)
                {
                    if (vcv != null)
                    {
                        // Switching from one open media to another shows loading text, closes the
                        // old window and waits 2 seconds.
                        LoadingOperate("切换中");
                        await CloseMediaView();
                        await Task.Delay(2000);
                        // When both the old and the new MediaType are 3, 4 or 5, the wait grows by
                        // 2 more seconds, 4 in total, before loading ends.
                        if (new[] { 3, 4, 5 }.Contains(vcv?.MediaType ?? 0) && new[] { 3, 4, 5 }.Contains(cvm?.MediaType ?? 0))
                        {
                            await Task.Delay(2000);
                        }
                        LoadingOperate();
                    }
                    // The media view is wrapped in OtherContentViewModel and named from its id,
                    // e.g. MediaId 57 gives "Media57". It starts maximized when the calling window
                    // is wider than 920. NavigationToWindow then hides the calling window.
                    await NavigationToWindow(new OtherContentViewModel() { ShowViewModel = cvm, IsMaximize = Window.GetWindow(CurrentView)?.ActualWidth > 920, DisplayName = $"Media{cvm.MediaId}" });
                }
                else
                {
                    // For the same media, the existing media window is shown and the calling
                    // window is hidden instead of being closed.
                    var cWin = Window.GetWindow(CurrentView);
                    win?.Show();
                    cWin?.Hide();
                }
            }
        }

        #endregion

        #region 支付操作

        /// <summary>
        /// 查询订单支付是否成功
        /// </summary>
        /// <param name="orderId">订单号</param>
        /// <returns></returns>
        public async Task<bool> CheckPayIsSuccess(string orderId, PayContentInfo info)
        {
            // The order check runs for every pay type; the local VIP update below depends on info.
            var result = await UserService.ServiceInstance.GetOrderPayIsSuccess(orderId);
            if (result)
            {
                // Only the VIP pay types 2, 4 and 10 grant VIP locally. Other successful orders
                // only return true.
                if (new[] { 2, 4, 10 }.Contains(info?.PayType ?? 0))
                {
                    // The in-memory VIP flag is set even when no local user row exists.
                    AppConfigDataInfo.UserIsVIP = true;
                    var udt = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
                    if (udt != null)
                    {
                        udt.UserIsVIP = true;
                        // Months 0 stores -1. Otherwise the new end is the current EndTime plus
                        // Months, e.g. 12 months added to the old end time. SelectedTypeIndex must
                        // be a valid index into PriceList; reaching here means info is non-null,
                        // since a null info yields pay type 0.
                        udt.VIPTime = info.PriceList[info.SelectedTypeIndex].Months == 0 ? -1 : info.EndTime.UnixTimeToDataTime(false).AddMonths(info.PriceList[info.SelectedTypeIndex].Months).DateTimeToUnixTime(false);
                        await UserDBContext.Instance.UpdateEntity(udt);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 绑定用户手机信息
        /// </summary>
        /// <param name="mobile">绑定手机号</param>
        /// <param name="pwd">绑定密码</param>
        /// <param name="code">绑定验证码</param>
        public async Task<bool> BindMobileInfo(string mobile, string pwd, string code)
        {
            // Success is judged only by the reply text containing "成功"; a null reply counts as
            // failure.
            var res = await UserService.ServiceInstance.BindUserInfo(mobile, pwd, code, 2, false);
            var isSuccess = res?.Contains("成功") == true;
            if (isSuccess)
            {
                var udt = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
                if (udt != null)
                {
                    // The local row stores the mobile number encrypted with Common.EncryptString,
                    // not in plain text.
                    udt.UserMobile = Common.EncryptString(0, mobile, false);
                    await UserDBContext.Instance.UpdateEntity(udt);
                }
            }
            // A message is shown on both success and failure, with a fixed failure text when the
            // reply is empty.
            NotifyInfo(string.IsNullOrEmpty(res) ? "绑定手机号失败" : res);
            return isSuccess;
        }

        /// <summary>
        /// 查询支付二维码视图
        /// </summary>
        /// <param name="method">支付方式：ali/wx</param>
        /// <param name="info">支付内容信息</param>
        /// <returns></returns>
        public async Task<(string, string, string)> PayQrCodeView(string method, PayContentInfo info)
        {
            // Loading text is shown for the length of the request. Any method other than "ali" or
            // "wx" returns the default tuple of three nulls.
            LoadingOperate("请稍后");
            // The tuple holds the order id, the pay channel label and the payment link or QR code
            // URL, as built by AlipayOp and WeixinPayOp.
            var result = new ValueTuple<string, string, string>();
            switch (method)
            {
                case "ali":
                    result = await AlipayOp(info.PayId, info.TotalPrice, info.PayType);
                    break;
                case "wx":
                    result = await WeixinPayOp(info.PayId, info.TotalPrice, info.PayType);
                    break;
            }
            LoadingOperate();
            return result;
        }

        /// <summary>
        /// 可可豆支付: 精品课(PayType 1)购买该课程, VIP会员按选中的价格区间开通
        /// </summary>
        /// <param name="info">支付内容信息</param>
        /// <returns>是否成功与服务器的提示</returns>
        public async Task<(bool IsSuccess, string Msg)> SolnoRoBeansPayOperate(PayContentInfo info)
        {
            if (info?.PayType == 1)
            {
                // The prompt does not know the course's media type; 2 (audio) is sent as the search type.
                var res = await DataHandle(() => UserService.ServiceInstance.SolnoRoBeansPayInfo(2, new List<int> { info.PayId }));
                // res is never null because DataHandle substitutes an empty response; the bean
                // balance is updated only when the reply has an item for this product.
                var item = res.Data?.FirstOrDefault(p => p.ProductId == info.PayId);
                if (item != null)
                    AppConfigDataInfo.UserSolnoRoBeans = (int)item.SolnoRoBeans;
                // The course counts as bought only when that item's PayStatus is 1.
                return (item?.PayStatus == 1, res.Msg);
            }
            // ElementAtOrDefault gives null for an out-of-range index, and a null info
            // short-circuits the whole chain, so both end in the "choose a package" message
            // instead of an exception.
            var price = info?.PriceList?.ElementAtOrDefault(info.SelectedTypeIndex);
            if (price == null)
                return (false, "请选择会员套餐");
            var vRes = await DataHandle(() => UserService.ServiceInstance.SolnoRoBeansPayVIPInfo(price.Id));
            // A failed request returns the server message and leaves the balance and VIP state
            // unchanged.
            if (vRes.Data == null)
                return (false, vRes.Msg);
            // The balance is refreshed from the server even when PayState is not 1.
            AppConfigDataInfo.UserSolnoRoBeans = vRes.Data.SurplusPoint;
            if (vRes.Data.PayState == 1)
            {
                // The server gives the new end time; a lifetime membership is -1, as in CheckPayIsSuccess.
                AppConfigDataInfo.UserIsVIP = true;
                var udt = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
                if (udt != null)
                {
                    udt.UserIsVIP = true;
                    udt.VIPTime = vRes.Data.EndTimestamp;
                    await UserDBContext.Instance.UpdateEntity(udt);
                }
            }
            return (vRes.Data.PayState == 1, vRes.Msg);
        }

        #endregion

        #region 视频、课程操作

        /// <summary>
        /// 获取并发送验证码是否成功
        /// </summary>
        /// <param name="mobile">手机号</param>
        /// <param name="type">验证码类型</param>
        /// <returns></returns>
        public async Task<bool> SendCodeIsSuccess(string mobile, int type)
        {
            // Loading text is shown around the request, and the reply's message is always shown to
            // the user.
            LoadingOperate("发送中");
            var res = await UserService.ServiceInstance.SendValidateCode(mobile, 4);
            LoadingOperate();
            NotifyInfo(res.Item2);
            // Success is judged by the message containing "成功", the same test BindMobileInfo uses.
            return res.Item2.Contains("成功");
        }

        /// <summary>
        /// 判断用户是否绑定手机
        /// </summary>
        /// <returns></returns>
        public Task<bool> IsBindMobile()
        {
            // Passes the service result through with no loading text, prompt or error handling.
            return UserService.ServiceInstance.IsBindUserMobile();
        }

        #endregion

        #region VIP会员相关操作
        /// <summary>
        /// 显示VIP次数提示
        /// </summary>
        /// <param name="tCount">总次数</param>
        /// <param name="sCount">剩余次数</param>
        public void ShowVIPCountPrompt(int tCount, int sCount)
        {
            // With no view attached, nothing is shown.
            if (CurrentView != null)
            {
                var vm = Window.GetWindow(CurrentView)?.DataContext as ViewModelBase;
                if (vm != null)
                {
                    vm.VIPCountPrompt = new VIPCountPromptInfo() { TotalCount = tCount, SurplusCount = sCount };
                }
            }
        }

        /// <summary>
        /// 显示精品课购买
        /// </summary>
        /// <param name="info">精品课支付信息</param>
        public void ShowPayCoursePrompt(PayContentInfo info)
        {
            if (CurrentView != null)
            {
                var vm = Window.GetWindow(CurrentView)?.DataContext as ViewModelBase;
                if (vm != null)
                {
                    info.PromptHeight = info.PayType == 1 && AppConfigDataInfo.AppPartterType == 1 ? 302 : 302;
                    info.PromptHeight = 326;
                    // The caller's info is changed in place: it becomes English-only, supports
                    // beans, and gets the current bean balance copied from app config at the
                    // moment of showing.
                    info.IsOnlyEnglish = true;
                    info.IsSupportKeKebeans = true;
                    info.SolnoRoBeans = AppConfigDataInfo.UserSolnoRoBeans;
                    info.IsShowSolnoroBeans = true;
                    // Assigning PayInfo on the window's root view model shows the prompt there,
                    // whichever child screen asked for it.
                    vm.PayInfo = info;
                }
            }
        }

        /// <summary>
        /// 显示开通VIP信息
        /// </summary>
        /// <returns></returns>
        public async Task ShowOpenVIPPrompt()
        {
            if (CurrentView != null)
            {
                var vm = Window.GetWindow(CurrentView)?.DataContext as ViewModelBase;
                if (vm != null)
                {
                    // PayType 2 is one of the VIP types that CheckPayIsSuccess turns into a local
                    // VIP grant.
                    var payInfo = new PayContentInfo() { PayType = 2, ProTitle = "KeKe英语VIP会员", PromptHeight = AppConfigDataInfo.AppPartterType == 1 ? 348 : 348, IsOnlyEnglish = true, IsSupportKeKebeans = true, SolnoRoBeans = AppConfigDataInfo.UserSolnoRoBeans, IsShowSolnoroBeans = true, PayTitle = "购买VIP会员" };
                    var conRes = await DataHandle(() => UserService.ServiceInstance.GetVIPPayConditionList());
                    // When the condition request fails, the prompt is still shown, with EndTime 0
                    // and no price list; SolnoRoBeansPayOperate then answers with its "choose a
                    // package" message.
                    if (conRes?.Data != null)
                    {
                        // An empty end time becomes 0; otherwise the server text is parsed with
                        // DateTime.Parse and stored in the same Unix form that CheckPayIsSuccess
                        // adds months to.
                        payInfo.EndTime = string.IsNullOrEmpty(conRes.Data.UserInfo?.EndTime) ? 0 : DateTime.Parse(conRes.Data.UserInfo.EndTime).DateTimeToUnixTime(false);
                        // SelectedTypeIndex later picks an entry from this list in both payment
                        // paths.
                        payInfo.PriceList = conRes.Data.PriceList?.ToBindableCollection();
                    }
                    vm.PayInfo = payInfo;
                }
            }
        }

        /// <summary>
        /// 显示VIP权限
        /// </summary>
        public void ShowVIPPrompt()
        {
            if (CurrentView != null)
            {
                var vm = Window.GetWindow(CurrentView)?.DataContext as ViewModelBase;
                if (vm != null)
                {
                    // This only turns the flag on; it is never reset here.
                    vm.IsShowVIP = true;
                }
            }
        }
        #endregion

        #region 同步数据

        /// <summary>
        /// 清除视频课程同步信息
        /// </summary>
        /// <returns></returns>
        public async Task ClearSyncVideoCourseInfo()
        {
            // Local collections are the CourseTopicInfoTable rows with IsCollect set; every one of
            // them is removed by TopicId.
            var topic = await UserDBContext.Instance.GetEntityListByWhere<CourseTopicInfoTable>(p => p.IsCollect);
            if (topic != null && topic.Count() > 0)
            {
                var topicIds = topic.Select(p => p.TopicId);
                await UserDBContext.Instance.DeleteMutipleEntity<CourseTopicInfoTable, int>(topicIds);
            }
            // The stored sync time is dropped as well, so the next sync starts without it.
            await DeleteContentData("VideoCourseSyncTime");
        }

        /// <summary>
        /// 同步视频课程数据
        /// </summary>
        /// <returns></returns>
        public async Task SyncVideoCourseDataInfo()
        {
            // The pending log may be null when nothing is cached; it is sent as is.
            var logList = await GetContentInfo<List<CourseTopicSyncItemInfo>>("VideoCourseSyncLog");
            var res = await DataHandle(() => CourseService.ServiceInstance.SyncCourseVideoInfo(logList));
            // Local data is replaced only when the server returns at least one topic. An empty or
            // failed reply leaves both the collections and the log untouched.
            if (res?.Data?.Count > 0)
            {
                // Existing collections are removed before the server list is inserted, so the
                // result matches the server.
                await ClearSyncVideoCourseInfo();
                // Each topic becomes a collected row of CourseType 1, with IsVIP true only for 1
                // and CollectTime set to now.
                var dTopics = res.Data.Select(p => new CourseTopicInfoTable { TopicId = p.Id, TopicName = p.Title, TopicImg = p.Thumb, TopicLevel = p.CatId, CouseCount = p.Count, CourseType = 1, IsBook = p.IsBook, IsVIP = p.IsVIP == 1, IsCollect = true, CollectTime = DateTime.Now.DateTimeToUnixTime(true) });
                await UserDBContext.Instance.AddMultipleEntity(dTopics);
                logList?.Clear();
                // The log is deleted from the cache only after the new rows are stored.
                await DeleteContentData("VideoCourseSyncLog");
            }
        }

        /// <summary>
        /// 清除课程同步信息
        /// </summary>
        /// <returns></returns>
        public async Task ClearSyncProgramDataInfo()
        {
            // Subscribed programs are not deleted; their subscription and sort are reset so that
            // the sync below can mark them again.
            var programList = await UserDBContext.Instance.GetEntityListByWhere<ProgramInfoTable>(p => p.IsSubscribe);
            if (programList != null && programList.Count() > 0)
            {
                programList.ForEach(p =>
                {
                    p.IsSubscribe = false;
                    p.ProgramSort = 0;
                });
                await UserDBContext.Instance.UpdateMultipleEntity(programList);
            }
        }

        /// <summary>
        /// 同步课程数据
        /// </summary>
        /// <returns></returns>
        public async Task SyncProgramDataInfo(bool isAuto = true)
        {
            var logList = await GetContentInfo<List<ProgramSyncPara>>("ProgramSyncLog");
            var res = await DataHandle(() => CourseService.ServiceInstance.ProgramSyncDataOperate(logList));
            // As with video courses, nothing changes locally unless the server returns at least
            // one program.
            if (res?.Data?.Count > 0)
            {
                await ClearSyncProgramDataInfo();
                var taskList = new List<Task>();
                foreach (var item in res.Data)
                {
                    // Lookups are awaited one at a time, while the resulting inserts and updates
                    // are collected and awaited together after the loop.
                    var dbItem = await UserDBContext.Instance.GetEntityByWhere<ProgramInfoTable>(p => p.ProgramId == item.ProgramId);
                    if (dbItem == null)
                    {
                        taskList.Add(UserDBContext.Instance.AddEntity(new ProgramInfoTable()
                        {
                            ProgramId = item.ProgramId,
                            ProgramName = item.ProgramName,
                            ProgramImgUrl = item.ProgramImage,
                            ProgramType = item.ProgramType,
                            ProgramIsBook = item.IsBook,
                            ProgramSort = item.ProgramSort,
                            ProgramDirType = item.DirType,
                            ProgramPubTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                            IsSubscribe = true
                        }, false));
                    }
                    else
                    {
                        // Existing rows keep their name and image and only refresh their
                        // subscription, type, sort, book and time fields.
                        dbItem.IsSubscribe = true;
                        dbItem.ProgramType = item.ProgramType;
                        dbItem.ProgramIsBook = item.IsBook;
                        dbItem.ProgramSort = item.ProgramSort;
                        dbItem.ProgramDirType = item.DirType;
                        dbItem.ProgramPubTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        taskList.Add(UserDBContext.Instance.UpdateEntity(dbItem));
                    }
                }
                // Every insert and update must finish before the log is cleared.
                await Task.WhenAll(taskList);
                logList?.Clear();
                // Unlike the video course sync, the emptied log is saved back as an empty list; a
                // null log is skipped by SaveContentInfo.
                await SaveContentInfo(logList, "ProgramSyncLog");
            }
        }

        #endregion

        #region 学习难度设置
        /// <summary>
        /// 设置学习难度信息
        /// </summary>
        /// <param name="level"></param>
        /// <param name="name"></param>
        /// <param name="isSaveLevel"></param>
        /// <returns></returns>
        public async Task SetStudyDifficultLevelInfo(int level, string name, bool isSaveLevel = true)
        {
            // Without a network connection the method returns at once, with no prompt.
            if (Common.CheckNetWorkConnection())
            {
                LoadingOperate("设置中");
                try
                {
                    // With isSaveLevel false, only the categories for the level are reloaded; the
                    // level itself is not saved to the server.
                    if (isSaveLevel)
                    {
                        await UserService.ServiceInstance.SetStudyDifficultLevel(level, name);
                    }
                    var res = await DataHandle(() => UserService.ServiceInstance.GetStudyCategoryByLevel(level));
                    // The whole local category table is replaced only when the server returns at
                    // least one category, and each row is stamped with level.
                    if (res.Data?.CategoryList?.Count > 0)
                    {
                        await UserDBContext.Instance.DeleteAllEntity<UserStudyCategoryTable>();
                        await UserDBContext.Instance.AddMultipleEntity<UserStudyCategoryTable>(res.Data.CategoryList?.Select(p => new UserStudyCategoryTable() { CategoryId = p.CatId, CategoryName = p.CatName, IsHasChild = p.IsChild == 1, CategoryLevel = level }));
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed; finally always clears the loading text.
                    Logger.Error(ex, $"{this}___{ex.Message}");
                }
                finally
                {
                    LoadingOperate();
                }
            }
        }
        #endregion

        #region 文章、课程视频、精品课数据加载
        /// <summary>
        /// 获取章节数据信息
        /// </summary>
        /// <param name="type">内容类型</param>
        /// <param name="mId">内容Id</param>
        /// <param name="pId">子章节Id</param>
        /// <returns></returns>
        public async Task<ChapterDataInfo> GetChapterDataInfo(int type, int mId, int pId)
        {
            // Type 1 loads an article by mId and type 2 a course chapter by mId and pId. Any other
            // type returns null, as does a failed request.
            switch (type)
            {
                case 1://文章
                    var aRes = await DataHandle(() => CourseService.ServiceInstance.GetArticleContentInfo(mId));
                    return aRes?.Data;
                case 2://精品课
                    var bqRes = await DataHandle(() => CourseService.ServiceInstance.GetBoutiqueCourseDetailInfo(mId, pId));
                    return bqRes?.Data;
            }
            return null;
        }
        #endregion

        #region 单词发音相关操作
        /// <summary>
        /// 获取并保存单词发音路径
        /// </summary>
        /// <param name="word"></param>
        /// <param name="isUS"></param>
        /// <returns></returns>
        public async Task<string> GetAndSaveWordPronouncePath(string word, bool isUS)
        {
            // The path is returned only after GetAndSaveWordPronounce has produced bytes, so it
            // always points at a file that was just read or written.
            var imgBytes = await GetAndSaveWordPronounce(word, isUS);
            if (imgBytes?.Length > 0)
            {
                // The name formula must match the one in GetAndSaveWordPronounce: the word's
                // MD5EncryptString result, with "us" appended to the word first for US
                // pronunciation. So "apple" and "appleus" map to separate files.
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SoundCache", QuaroDor.Common.MD5EncryptString(word + (isUS ? "us" : "")));
            }
            return null;
        }

        /// <summary>
        /// 获取并保存单词发音
        /// </summary>
        /// <param name="word">单词名</param>
        /// <param name="isUS">判断是否为美音，默认为否</param>
        /// <returns></returns>
        public async Task<byte[]> GetAndSaveWordPronounce(string word, bool isUS)
        {
            // Cache files have no extension and sit in SoundCache under the application base
            // directory.
            var fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SoundCache", QuaroDor.Common.MD5EncryptString(word + (isUS ? "us" : "")));
            //判断本地是否已存在发音文件
            if (!File.Exists(fileName))
            {
                // When the file is not cached and the network is down, null is returned without
                // calling the service.
                if (!QuaroDor.Common.CheckNetWorkConnection())
                {
                    return null;
                }
                var res = await FileService.ServiceInstance.GetWordsVoiceFileInfo(word, isUS);
                // An empty or null download is not cached, so the next call tries again.
                if (res != null && res.Length > 0)
                {
                    if (!Directory.Exists(Path.GetDirectoryName(fileName)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    }
                    File.WriteAllBytes(fileName, res);
                    return res;
                }
                return null;
            }
            else
            {
                // A cache hit is read from disk even when offline.
                return File.ReadAllBytes(fileName);
            }
        }
        #endregion
        #region 数据转换相关
        /// <summary>
        /// 将字符串转为实体类-Json格式字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="str"></param>
        /// <param name="isDecry">判断是否解密，默认否</param>
        /// <param name="isBase64">判断是否为Base64加密，默认否</param>
        /// <returns></returns>
        public T ConvertToObject<T>(string str, bool isDecry = false, bool isBase64 = false)
        {
            // A null or empty string gives default(T) without parsing.
            if (!string.IsNullOrEmpty(str))
            {
                if (isDecry)
                {
                    // Decryption runs before Base64 decoding, the reverse of ConvertToEncryString,
                    // so the same pair of flags round-trips a value.
                    str = Common.DecryptString(0, str, true);
                }
                if (isBase64)
                {
                    str = Encoding.UTF8.GetString(Convert.FromBase64String(str));
                }
                // A failed parse throws to the caller; only empty input is handled.
                return JsonConvert.DeserializeObject<T>(str);
            }
            return default(T);
        }

        /// <summary>
        /// 将对象转为加密字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="isEncry"></param>
        /// <param name="isBase64"></param>
        /// <returns></returns>
        public string ConvertToEncryString<T>(T t, bool isEncry = false, bool isBase64 = false)
        {
            // Encoding order is JSON, then optional Base64, then optional encryption;
            // ConvertToObject undoes these in reverse.
            var str = JsonConvert.SerializeObject(t);
            if (isBase64)
            {
                str = Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
            }
            return isEncry ? Common.EncryptString(0, str, true) : str;
        }
        #endregion

        /// <summary>
        /// 回收视频内存
        /// </summary>
        /// <param name="isMedia"></param>
        public async void CollectMediaMemory(bool isMedia)
        {
            // Without isMedia, collection runs at once. With isMedia, it waits one second and
            // collects only if the shared player reports Close.
            bool isPlay = true;
            if (isMedia)
            {
                await Task.Delay(1000);
                isPlay = MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState == Unosquare.FFME.Common.MediaPlaybackState.Close;
            }
            if (isPlay)
            {
                GC.Collect();
                GC.Collect();
                GC.Collect();
            }
        }

        /// <summary>
        /// 重建对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public T ReCreateObject<T>(object obj)
        {
            try
            {
                // A deep copy made through a JSON round trip, so only members that Json.NET
                // serializes carry over. Failures are logged and give default(T).
                return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(obj));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"{this}___{ex.Message}");
            }
            return default(T);
        }

        /// <summary>
        /// 获取格式化后大小
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public string GetFormatSize(long size)
        {
            // Thresholds are 1 MiB and 1 GiB. Examples: 1536 gives "1.5KB", 5242880 gives "5MB",
            // and 512 gives "0.5KB", since anything under 1 MiB is shown in KB.
            return size < 1048576 ? Math.Round(size / 1024d, 2) + "KB" : size < 1073741824 ? Math.Round(size / 1024d / 1024d, 2) + "MB" : Math.Round(size / 1024d / 1024d / 1024d, 2) + "GB";
        }

        #endregion

        #region 数据解析

        /// <summary>
        /// 删除缓存信息
        /// </summary>
        /// <param name="cName">缓存名</param>
        /// <returns></returns>
        public async Task<bool> DeleteContentData(string cName)
        {
            // The cache name is the row's key; the result reports whether a row was deleted.
            return await UserDBContext.Instance.DeleteEntity<UserDataCacheTable, string>(cName);
        }

        /// <summary>
        /// 保存内容信息
        /// </summary>
        /// <param name="t">实体类</param>
        /// <param name="cacheName">缓存名</param>
        /// <returns></returns>
        public async Task SaveContentInfo<T>(T t, string cacheName)
        {
            // A null value is skipped, so it cannot clear an entry; DeleteContentData does that.
            if (t != null)
            {
                // The value is stored as Json.NET text in CacheContent under cacheName.
                await UserDBContext.Instance.AddEntity(new UserDataCacheTable() { CacheName = cacheName, CacheContent = JsonConvert.SerializeObject(t) }, false);
            }
        }

        /// <summary>
        /// 获取内容信息列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="predicate">条件查询</param>
        /// <returns></returns>
        public async Task<List<T>> GetContentInfo<T>(System.Linq.Expressions.Expression<Func<UserDataCacheTable, bool>> predicate)
        {
            // Each matching cache row is deserialized as one T, and no match gives an empty list,
            // never null.
            var cdt = await UserDBContext.Instance.GetEntityListByWhere(predicate);
            if (cdt != null && cdt.Count() > 0)
            {
                var list = new List<T>();
                foreach (var item in cdt)
                {
                    list.Add(JsonConvert.DeserializeObject<T>(item.CacheContent));
                }
                return list;
            }
            return new List<T>();
        }

        /// <summary>
        /// 获取内容信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cacheName">缓存名</param>
        /// <returns></returns>
        public async Task<T> GetContentInfo<T>(string cacheName)
        {
            var cdt = await UserDBContext.Instance.GetEntityByWhere<UserDataCacheTable>(p => p.CacheName == cacheName);
            // A missing row or empty content gives default(T), which for lists is null;
            // SetWordOperateLog checks for this before use.
            return !string.IsNullOrEmpty(cdt?.CacheContent) ? JsonConvert.DeserializeObject<T>(cdt.CacheContent) : default(T);
        }

        /// <summary>
        /// 判断数据是否异常
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="res">请求后数据</param>
        /// <param name="isCheckData">是否检测数据</param>
        /// <param name="isWantPrompt">是否提示</param>
        /// <returns></returns>
        public bool CheckIsHandleData<T>(DataResponse<T> res, bool isCheckData = true, bool isWantPrompt = true) where T : class, new()
        {
            if (res != null)
            {
                // A 401 sends the user to PrepareViewModel on the UI thread and closes the current
                // window (isHide false). It returns false without the network prompt.
                if (res.Code == "401")
                {
                    CrossUIThreadShow(async () => await NavigationToWindow(new PrepareViewModel(), false));
                    return false;
                }
                else if (!isCheckData || res.Data != null || !string.IsNullOrEmpty(res.Msg) || res.PageIndex > res.PageCount)
                {
                    // The response is accepted when data checking is off, when Data or Msg is
                    // present, or when PageIndex is past PageCount. Example: Data null, Msg empty,
                    // PageIndex 3, PageCount 2 counts as handled, since it is past the last page.
                    return true;
                }
            }
            if (isWantPrompt)
            {
                // A null response or an empty one gets the network prompt, unless isWantPrompt is
                // false.
                NotifyInfo("网络不给力啊,请检查网络设置");
            }
            return false;
        }

        /// <summary>
        /// 数据操作处理
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <returns></returns>
        public async Task<DataResponse<T>> DataHandle<T>(Func<Task<DataResponse<T>>> func, bool isWantPrompt = true) where T : class, new()
        {
            try
            {
                // Exceptions from the request are caught below and logged, and a prompt is shown
                // when isWantPrompt is set.
                var res = await func?.Invoke();
                if (CheckIsHandleData(res, isWantPrompt))
                {
                    return res;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"{this}___{ex.Message}");
                if (isWantPrompt)
                {
                    NotifyInfo("网络不稳定,稍后再试!");
                }
            }
            // The result is never null: rejected or failed calls get a fresh empty DataResponse,
            // so callers test Data rather than the response itself.
            return new DataResponse<T>();
        }

        #endregion

        #region 提示

        /// <summary>
        /// 显示重要信息通知
        /// </summary>
        /// <param name="content"></param>
        public void NotifyInfo(string content, bool isBack = false)
        {
            if (isBack)
            {
                // With isBack, the message goes to the last open view window other than the
                // current one and the media window, the window the user returns to.
                var curName = (CurrentWindow ?? (CurrentView != null ? Window.GetWindow(CurrentView) : null))?.Name;
                var vm = Application.Current.Windows.OfType<Window>().LastOrDefault(p => p.Name.EndsWith("View") && p.Name != curName && p.Name != "CourseMediaView")?.DataContext as ViewModelBase;
                if (vm !=null)
                {
                    vm.NotifyText = "";
                    // Clearing first makes Set see a change, so the same message shown twice still
                    // reaches the view.
                    vm.NotifyText = content;
                }
            }
            else
            {
                if (CurrentView != null)
                {
                    var vm = Window.GetWindow(CurrentView)?.DataContext as ViewModelBase;
                    if (vm != null)
                    {
                        vm.NotifyText = "";
                        vm.NotifyText = content;
                        return;
                    }
                }
                // With no hosting window view model, the text is set on this instance.
                NotifyText = "";
                NotifyText = content;
            }
        }

        #endregion

        #region 加载操作

        /// <summary>
        /// 加载数据操作
        /// </summary>
        /// <param name="action">加载操作-同步</param>
        /// <param name="loadingText">加载文本</param>
        public void LoadingDataOperateInfo(Action action, string loadingText = "加载中")
        {
            // The action runs on the calling thread between turning the loading text on and off.
            LoadingOperate(loadingText);
            action?.Invoke();
            LoadingOperate();
        }

        /// <summary>
        /// 加载数据操作
        /// </summary>
        /// <param name="task">加载操作-异步</param>
        /// <param name="loadingText">加载文本</param>
        public async Task LoadingDataOperateInfo(Task task, string loadingText = "加载中")
        {
            LoadingOperate(loadingText);
            // The task is already started by the caller; this only awaits it while the loading
            // text is shown.
            await task;
            LoadingOperate();
        }

        /// <summary>
        /// 加载状态
        /// </summary>
        /// <param name="loadingText">加载中文本</param>
        public void LoadingOperate(string loadingText = "")
        {
            // An empty loadingText ends loading. The text goes to the hosting window's root view
            // model, or to this instance when there is none.
            if (CurrentView != null)
            {
                var vm = Window.GetWindow(CurrentView)?.DataContext as ViewModelBase;
                if (vm != null)
                {
                    vm.LoadingText = loadingText;
                    return;
                }
            }
            LoadingText = loadingText;
        }
        #endregion

        #region 导航操作

        /// <summary>
        /// 删除视图
        /// </summary>
        /// <param name="vm">当前视图</param>
        /// <param name="isSubView">判断是否为当前视图子视图</param>
        /// <returns></returns>
        public async Task DeleteView(IScreen vm, bool isSubView = false)
        {
            // Screens that are not ViewModelBase are ignored.
            if (vm is ViewModelBase)
            {
                if (CurrentView != null)
                {
                    var pvm = Window.GetWindow(CurrentView)?.DataContext as ViewModelBase;
                    if (pvm != null && !isSubView)
                    {
                        // When not a sub view, whatever is active in the window's root view model
                        // is unsubscribed and closed, which may differ from the vm passed in.
                        EventAggregator.Unsubscribe(pvm.ActiveItem);
                        await pvm.DeactivateItemAsync(pvm.ActiveItem, true);
                    }
                    else
                    {
                        // As a sub view, or without a hosting root view model, vm is closed as an
                        // item of this conductor.
                        EventAggregator.Unsubscribe(vm);
                        await DeactivateItemAsync(vm, true);
                    }
                }
                else
                {
                    EventAggregator.Unsubscribe(vm);
                    await DeactivateItemAsync(vm, true);
                }
            }
        }

        /// <summary>
        /// 窗体视图导航
        /// </summary>
        /// <param name="vm">当前视图</param>
        /// <param name="isHide">隐藏当前窗口</param>
        /// <returns></returns>
        public async Task NavigationToWindow(IScreen vm, bool isHide = true)
        {
            // The window comes from CurrentWindow when this screen is itself a window, otherwise
            // from the window hosting CurrentView.
            var win = CurrentWindow ?? Window.GetWindow(CurrentView);
            if (win != null)
            {
                //先进行停止媒体播放操作[判断当前窗口是否存在默认视频播放器]
                if (win.GetFirstLogicalChildByType<SolnoRoDefaultPlayer>(true)?.FindName("gdMediaPlayer") is Grid)
                {
                    // The shared player is removed before leaving a window that hosts the default
                    // player.
                    MediaPlayerManager.ManagerInstance.RemovePlayer();
                }
                // The new window is opened before the current one is hidden or closed.
                await WindowManager.ShowWindowAsync(vm, null, null);
                if (isHide)
                {
                    win.Hide();
                }
                else
                {
                    win.Close();
                }
            }
        }

        /// <summary>
        /// 视图导航
        /// </summary>
        /// <param name="vm">当前视图</param>
        /// <param name="isSubView">判断是否为当前视图子视图</param>
        /// <returns></returns>
        public async Task NavigationToView(IScreen vm, bool isSubView = false)
        {
            if (CurrentView != null)
            {
                var pvm = Window.GetWindow(CurrentView)?.DataContext as ViewModelBase;
                if (pvm != null && !isSubView)
                {
                    // On a OneActive conductor, activating vm deactivates the previous active item
                    // without closing it.
                    await pvm.ActivateItemAsync(vm);
                }
                else
                {
                    // As a sub view, or when the view has no hosting root view model, vm becomes
                    // active in this conductor.
                    await ActivateItemAsync(vm);
                }
            }
            else
            {
                await ActivateItemAsync(vm);
            }
        }

        /// <summary>
        /// 在UI线程上执行
        /// </summary>
        /// <param name="act">指定操作</param>
        public void CrossUIThreadShow(Action act)
        {
            if (CurrentWindow != null)
            {
                // Dispatcher.Invoke runs the action synchronously on the UI thread; with no view
                // at all, the action is not run.
                CurrentWindow.Dispatcher.Invoke(act);
            }
            else if (CurrentView != null)
            {
                CurrentView.Dispatcher.Invoke(act);
            }
        }

        #endregion

        #region 菜单操作
        /// <summary>
        /// 菜单选项处理
        /// </summary>
        /// <param name="context"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public virtual Task MenuItemClick(object context, object tag)
        {
            // The default completes after 1 ms and does nothing; derived screens override it to
            // react to menu items.
            return Task.Delay(1);
        }
        #endregion

        #region VIP会员操作

        /// <summary>
        /// 开通VIP会员体验权限
        /// </summary>
        public virtual void TrialVIP()
        {

        }

        /// <summary>
        /// 跳转到VIP视图
        /// </summary>
        public virtual async Task OpenVIPView()
        {
            // Playback is closed before leaving for the VIP view.
            await MediaPlayerManager.ManagerInstance.MediaPlayer.Close();
            if (ActiveItem is ViewModelBase pvm)
            {
                if (pvm.ActiveItem is ViewModelBase cvm)
                {
                    // The refresh flag goes to the deepest of up to two active levels: the active
                    // item's own active child, otherwise the active item.
                    cvm.IsRefresh = true;
                }
                else
                {
                    pvm.IsRefresh = true;
                }
            }
            // The VIP manager opens in a new window marked IsNewWindow, so its back navigation
            // runs the restore path in BackPageOperate. Width over 920 maximizes it, and no window
            // at all counts as width 0.
            await NavigationToWindow(new OtherContentViewModel() { ShowViewModel = new VIPManagerViewModel() { IsNewWindow = true }, IsMaximize = (CurrentWindow != null ? CurrentWindow.ActualWidth : Window.GetWindow(CurrentView)?.ActualWidth ?? 0) > 920 });
        }
        #endregion

        #region 下载操作

        /// <summary>
        /// 下载完成操作
        /// </summary>
        /// <param name="item">当前文件项</param>
        /// <param name="e">文件进度</param>
        public virtual void DownloadCompleted(BackgroundFileItem item, UpDownProgressEventArgs e)
        {

        }

        /// <summary>
        /// 下载进度操作
        /// </summary>
        /// <param name="item">当前文件项</param>
        /// <param name="e">文件进度</param>
        public virtual void DownloadProgressed(BackgroundFileItem item, UpDownProgressEventArgs e)
        {

        }
        #endregion

        #region
        /// <summary>
        /// 支付成功后操作
        /// </summary>
        public virtual void PaySuccessOperate()
        {

        }
        #endregion

        #region 日志操作

        /// <summary>
        /// 设置主题任务日志
        /// </summary>
        public virtual void SetTopicLogInfo()
        {

        }
        #endregion

        #region VIP次数操作
        /// <summary>
        /// 用户VIP次数操作
        /// </summary>
        /// <param name="isTrial"></param>
        public virtual void VIPCountOperate(bool isTrial)
        {

        }
        #endregion

        #region 关闭窗口操作
        /// <summary>
        /// 关闭窗体
        /// </summary>
        public virtual void CloseWindow()
        {
            // Shows the close prompt rather than closing; overrides can change this.
            IsShowCloseWindowPrompt = true;
        }
        #endregion

        #endregion

        #region 私有方法
        /// <summary>
        /// 返回页面操作
        /// </summary>
        protected virtual async Task BackPageOperate()
        {
            //显示到上一级操作
            if (CurrentView != null)
            {
                // First path: this screen sits inside a window whose root view model conducts it.
                var vm = Window.GetWindow(CurrentView)?.DataContext as ViewModelBase;
                if (vm != null)
                {
                    var cwin = Window.GetWindow(CurrentView);
                    //先进行停止媒体播放操作[判断当前窗口是否存在默认视频播放器]
                    if (cwin.GetFirstLogicalChildByType<SolnoRoDefaultPlayer>(true)?.FindName("gdMediaPlayer") is Grid)
                    {
                        MediaPlayerManager.ManagerInstance.RemovePlayer();
                    }
                    EventAggregator.Unsubscribe(vm.ActiveItem);
                    // The window's active screen is unsubscribed and closed before any window
                    // switch.
                    await vm.DeactivateItemAsync(vm.ActiveItem, true);
                    //判断是否为新窗口进行导航的[如：播放页面]
                    if (IsNewWindow)
                    {
                        // Picks the last open view window whose root view model has an active
                        // item. From the speaking result or word detail views, any such window
                        // qualifies; otherwise it must be another window that is not the media
                        // window.
                        var swin = Application.Current.Windows.OfType<Window>().LastOrDefault(p => p.Name.EndsWith("View") && (p.DataContext as ViewModelBase).ActiveItem!=null && (cwin.Name == "SpeakingWorkResultView" || cwin.Name == "UserWordDetailView" || (p.Name != cwin.Name && p.Name != "CourseMediaView")));
                        if (swin != null)
                        {
                            var cp = swin.GetFirstLogicalChildByType<SolnoRoDefaultPlayer>(true);
                            if (cp != null)
                            {
                                // Playback in the restored window's default player is reloaded
                                // before the window is shown.
                                await cp.LoadPlayOperate();
                            }
                            //设置副视图是否最大化
                            var svm = swin.DataContext as ViewModelBase;
                            // The restored window inherits the maximized state from the closing
                            // window's width, over 920 meaning maximized.
                            svm.IsMaximize = cwin.ActualWidth > 920;
                            // OnReLoaded is called on the deepest of up to three levels: the
                            // root's active item's active child, else the root's active item, else
                            // the root itself.
                            if (svm.ActiveItem != null)
                            {
                                var avm = svm.ActiveItem as ViewModelBase;
                                if (avm.ActiveItem != null)
                                {
                                    (avm.ActiveItem as ViewModelBase).OnReLoaded();
                                }
                                else
                                {
                                    avm.OnReLoaded();
                                }
                            }
                            else
                            {
                                svm.OnReLoaded();
                            }
                            //让主窗体显示
                            swin.Activate();
                            swin.Show();
                            //关闭当前窗口
                            cwin.Close();
                        }
                    }
                    // Without IsNewWindow, the window stays open with its active screen closed.
                    return;
                }
            }
            //直接退出当前窗口
            var cwins = Application.Current.Windows.OfType<Window>().LastOrDefault(p => p.Name.EndsWith("View") && p.Name != CurrentWindow.Name);
            if (cwins != null)
            {
                EventAggregator.Unsubscribe(CurrentWindow);
                cwins.Activate();
                cwins.Show();
                CurrentWindow.Close();
            }
        }

        /// <summary>
        /// 视图是否重新Load
        /// </summary>
        protected virtual void OnReLoaded()
        {

        }

        /// <summary>
        /// Overrides put their first-time loading here; OnViewReady awaits it once.
        /// </summary>
        protected virtual Task OnInitialize()
        {
            return Task.Delay(1);
        }

        /// <summary>
        /// isInit becomes true only after OnInitialize completes; every later view-ready call runs
        /// OnReLoaded instead.
        /// </summary>
        protected override async void OnViewReady(object view)
        {
            if (isInit)
            {
                OnReLoaded();
            }
            else
            {
                await OnInitialize();
                isInit = true;
            }
        }

        protected override Task OnInitializeAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Each instance subscribes to the shared download manager's events when it
            // initializes.
            DownloadFileManager.Manager.DownloadProgressed += DownloadProgressed;
            DownloadFileManager.Manager.DownloadCompleted += DownloadCompleted;
            return base.OnInitializeAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, System.Threading.CancellationToken cancellationToken)
        {
            // Handlers are removed only on a closing deactivation, so deactivated screens that
            // stay open still receive download events.
            if (close)
            {
                DownloadFileManager.Manager.DownloadProgressed -= DownloadProgressed;
                DownloadFileManager.Manager.DownloadCompleted -= DownloadCompleted;
            }
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        #endregion

        #region 支付相关操作
        /// <summary>
        /// 微信支付操作
        /// </summary>
        /// <param name="pId">商品Id-如：课程Id等</param>
        /// <param name="price">费用</param>
        /// <param name="type">类型</param>
        /// <returns></returns>
        public async Task<(string, string, string)> WeixinPayOp(int pId, double price, int type)
        {
            string orderId = "";
            string url = "";
            // The service is called directly, not through DataHandle, so its exceptions reach the
            // caller. CheckIsHandleData still handles a 401 and the prompt.
            var res = await UserService.ServiceInstance.GetUserWeixinPayQrCode(type, pId, AppConfigDataInfo.UserId, true);
            if (CheckIsHandleData(res))
            {
                orderId = res.Data?.OrderId;
                url = res.Data?.PayQrCodeUrl;
            }
            // When the reply is rejected, the order id and URL stay empty strings rather than
            // null.
            return (orderId, "微信", url);
        }

        /// <summary>
        /// 支付宝支付操作
        /// </summary>
        /// <param name="pId">商品Id-如：课程Id等</param>
        /// <param name="price">费用</param>
        /// <param name="type">类型</param>
        /// <returns></returns>
        public async Task<(string, string, string)> AlipayOp(int pId, double price, int type)
        {
            string orderId = "";
            string url = "";
            // Goes through DataHandle, so failures are logged and prompted, and the method returns
            // empty order id and URL.
            var res = await DataHandle(() => UserService.ServiceInstance.GetUserAlipayInfo(new UserPayInfoPara() { OrderPrice = price, OrderType = type, ProductId = pId }));
            if (res?.Data != null)
            {
                orderId = res.Data.OrderId;
                url = res.Data.AliPayUrl;
            }
            return (orderId, "支付宝", url);
        }
        #endregion
    }
}
