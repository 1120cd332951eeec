/*
 * Drives a course audio and video playback page. Bindable properties tell the view which
 * templates, lists, tabs and controls to show, and public handlers react to player and UI events.
 * Loading goes through SetMediaInfo: it reads a stored article row by MediaId, rewrites that row
 * when fresh chapter data arrives, decodes the stored content and, depending on PageMediaType,
 * builds the sentence, explanation and word lists and picks the player template. RefreshPage
 * reruns that load directly, while NextContentPlay first switches MediaId and calls ClearInfo.
 * MediaId, PageMediaType and ProgramId must be set before loading, because every query and
 * PlayList lookup keys on them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Windows.UI.Xaml.Media;
using Caliburn.Micro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuaroDor;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RalriRel;
using RalletraControl.Common;
using RalletraControl.DataBase;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 课程 音/视频页面视图模型
    /// </summary>
    public class CourseMediaViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// 页面类型 1全课 2词汇 3语法 4习题
        /// </summary>
        public int PageMediaType { get; set; }

        /// <summary>
        /// Passed with MediaId and PageMediaType to GetChapterDataInfo when SetMediaInfo fetches
        /// chapter data.
        /// </summary>
        public int ProgramId { get; set; }

        /// <summary>
        /// Copied into a new program row only when SetMediaInfo finds no stored row for the
        /// chapter's program.
        /// </summary>
        public double ProgramPrice { get; set; }

        bool isReLoad;

        /// <summary>
        /// BackPageOperate sets this to true and then straight back to false, so bound listeners
        /// see a pulse rather than a lasting state.
        /// </summary>
        public bool IsReLoad
        {
            get => this.isReLoad;
            set => this.Set(ref this.isReLoad, value);
        }

        /// <summary>
        /// Filled by FollowReadOperate as a new list over the same SentenceInfo objects, so changes
        /// to an item show in both lists.
        /// </summary>
        List<SentenceInfo> followReadSentenceList;

        public List<SentenceInfo> FollowReadSentenceList
        {
            get => this.followReadSentenceList;
            set => this.Set(ref this.followReadSentenceList, value);
        }

        bool isStartFollowRead;

        public bool IsStartFollowRead
        {
            get => this.isStartFollowRead;
            set => this.Set(ref this.isStartFollowRead, value);
        }

        /// <summary>
        /// Starts true, and ContentSubtitlesChanged overwrites it from the event's bool value.
        /// </summary>
        bool isShowSubtitles = true;

        public bool IsShowSubtitles
        {
            get => this.isShowSubtitles;
            set => this.Set(ref this.isShowSubtitles, value);
        }
        
        bool isRowingWordDetail;

        public bool IsRowingWordDetail
        {
            get => this.isRowingWordDetail;
            set => this.Set(ref this.isRowingWordDetail, value);
        }
               
        /// <summary>
        /// 展示网络加载错误提示
        /// </summary>
        bool isShowNetErrorPrompt;

        /// <summary>
        /// 展示网络加载错误提示
        /// </summary>
        public bool IsShowNetErrorPrompt
        {
            get => this.isShowNetErrorPrompt;
            set => this.Set(ref this.isShowNetErrorPrompt, value);
        }
                
        bool isClose;

        public bool IsClose
        {
            get => this.isClose;
            set => this.Set(ref this.isClose, value);
        }

        /// <summary>
        /// Entries are matched by MediaId with SingleOrDefault, so two entries sharing a MediaId
        /// make those lookups throw; a null PlayList makes them yield null.
        /// </summary>
        BindableCollection<PlayerListContentInfo> playList;

        public BindableCollection<PlayerListContentInfo> PlayList
        {
            get => this.playList;
            set => this.Set(ref this.playList, value);
        }

        string listItemTemplateName;

        public string ListItemTemplateName
        {
            get => this.listItemTemplateName;
            set => this.Set(ref this.listItemTemplateName, value);
        }

        bool isShowMask;

        public bool IsShowMask
        {
            get => this.isShowMask;
            set => this.Set(ref this.isShowMask, value);
        }

        SentenceInfo currentPlaySentence;

        public SentenceInfo CurrentPlaySentence
        {
            get => this.currentPlaySentence;
            set => this.Set(ref this.currentPlaySentence, value);
        }

        /// <summary>
        /// SelectedSentence writes a sentence's start point here and then immediately writes -1.
        /// </summary>
        double sentenceStartPoint;

        /// <summary>
        /// 指定开始的起点
        /// </summary>
        public double SentenceStartPoint
        {
            get => this.sentenceStartPoint;
            set => this.Set(ref this.sentenceStartPoint, value);
        }

        /// <summary>
        /// Index into SentenceList; ClearInfo resets it to 0 and CurrentSentenceChanged sets it
        /// from the player.
        /// </summary>
        int currentSentenceSelectedIndex;

        public int CurrentSentenceSelectedIndex
        {
            get => this.currentSentenceSelectedIndex;
            set => this.Set(ref this.currentSentenceSelectedIndex, value);
        }

        /// <summary>
        /// Holds the start point of each sentence in list order when sentence looping is enabled,
        /// and null otherwise.
        /// </summary>
        BindableCollection<double> sentenceCodeList;

        public BindableCollection<double> SentenceCodeList
        {
            get => this.sentenceCodeList;
            set => this.Set(ref this.sentenceCodeList, value);
        }

        bool isExistsSenList;

        public bool IsExistsSenList
        {
            get => this.isExistsSenList;
            set => this.Set(ref this.isExistsSenList, value);
        }

        /// <summary>
        /// 句子列表
        /// </summary>
        BindableCollection<SentenceInfo> sentenceList;

        /// <summary>
        /// 句子列表
        /// </summary>
        public BindableCollection<SentenceInfo> SentenceList
        {
            get => this.sentenceList;
            set => this.Set(ref this.sentenceList, value);
        }

        /// <summary>
        /// 跟读切换
        /// </summary>
        bool isEnableFollowRead;

        /// <summary>
        /// 跟读切换
        /// </summary>
        public bool IsEnableFollowRead
        {
            get => this.isEnableFollowRead;
            set => this.Set(ref this.isEnableFollowRead, value);
        }

        bool isEnableMenu;

        /// <summary>
        /// 目录导航
        /// </summary>
        public bool IsEnableMenu
        {
            get => this.isEnableMenu;
            set => this.Set(ref this.isEnableMenu, value);
        }

        /// <summary>
        /// 前进与后退
        /// </summary>
        bool isEnableForwardBack;

        /// <summary>
        /// 前进与后退
        /// </summary>
        public bool IsEnableForwardBack
        {
            get => this.isEnableForwardBack;
            set => this.Set(ref this.isEnableForwardBack, value);
        }

        bool isEnablePlaySwitch;

        /// <summary>
        /// 播放切换
        /// </summary>
        public bool IsEnablePlaySwitch
        {
            get => this.isEnablePlaySwitch;
            set => this.Set(ref this.isEnablePlaySwitch, value);
        }

        bool isEnableSentenceLoop;

        /// <summary>
        /// 句子循环
        /// </summary>
        public bool IsEnableSentenceLoop
        {
            get => this.isEnableSentenceLoop;
            set => this.Set(ref this.isEnableSentenceLoop, value);
        }

        /// <summary>
        /// Resolved from the PlayList entry whose MediaId matches, or null when there is no match;
        /// ClearInfo sets it to empty.
        /// </summary>
        string playUrl;

        public string PlayUrl
        {
            get => this.playUrl;
            set => this.Set(ref this.playUrl, value);
        }

        /// <summary>
        /// 文章内容信息 or 列表是否为PPT布局
        /// </summary>
        bool isShowArticleOrPPT;

        /// <summary>
        /// 文章内容信息 or 列表是否为PPT布局
        /// </summary>
        public bool IsShowArticleOrPPT
        {
            get => this.isShowArticleOrPPT;
            set => this.Set(ref this.isShowArticleOrPPT, value);
        }

        string wordPlayUrl;

        /// <summary>
        /// 单词播放链接
        /// </summary>
        public string WordPlayUrl
        {
            get => this.wordPlayUrl;
            set => this.Set(ref this.wordPlayUrl, value);
        }

        bool isExistsWordList;

        public bool IsExistsWordList
        {
            get => this.isExistsWordList;
            set => this.Set(ref this.isExistsWordList, value);
        }

        BindableCollection<ChapterContentWordInfo> wordList;

        public BindableCollection<ChapterContentWordInfo> WordList
        {
            get => this.wordList;
            set => this.Set(ref this.wordList, value);
        }

        bool isExistsExpList;

        public bool IsExistsExpList
        {
            get => this.isExistsExpList;
            set => this.Set(ref this.isExistsExpList, value);
        }

        /// <summary>
        /// 讲解列表信息
        /// </summary>
        BindableCollection<SentenceInfo> explainList;

        /// <summary>
        /// 讲解列表信息
        /// </summary>
        public BindableCollection<SentenceInfo> ExplainList
        {
            get => this.explainList;
            set => this.Set(ref this.explainList, value);
        }

        bool isShowExplain;

        public bool IsShowExplain
        {
            get => this.isShowExplain;
            set => this.Set(ref this.isShowExplain, value);
        }

        bool isShowWord;

        public bool IsShowWord
        {
            get => this.isShowWord;
            set => this.Set(ref this.isShowWord, value);
        }

        /// <summary>
        /// Index into HeadTypeList; SelectedHeadType turns 0, 1 and 2 into the article, word and
        /// explanation panes.
        /// </summary>
        int selectedHeadIndex;

        public int SelectedHeadIndex
        {
            get => this.selectedHeadIndex;
            set => this.Set(ref this.selectedHeadIndex, value);
        }

        BindableCollection<string> headTypeList;

        public BindableCollection<string> HeadTypeList
        {
            get => this.headTypeList;
            set => this.Set(ref this.headTypeList, value);
        }

        bool isHasHeadType;

        /// <summary>
        /// 讲义、单词、讲解、是否除文章视频外存在其他类型
        /// </summary>
        public bool IsHasHeadType
        {
            get => this.isHasHeadType;
            set => this.Set(ref this.isHasHeadType, value);
        }

        string mediaTemplateName;

        public string MediaTemplateName
        {
            get => this.mediaTemplateName;
            set => this.Set(ref this.mediaTemplateName, value);
        }

        /// <summary>
        /// Starts at -1, and SetMediaInfo puts it back to -1 when page type 1 gets no content.
        /// </summary>
        int mediaType = -1;

        /// <summary>
        /// 类型 1 全1视频 2 全2视频 3 全 音频 4习题1音频 5习题2音频  6讲解视频
        /// </summary>
        public int MediaType
        {
            get => this.mediaType;
            set => this.Set(ref this.mediaType, value);
        }

        string mediaName;

        /// <summary>
        /// 媒体名称
        /// </summary>
        public string MediaName
        {
            get => this.mediaName;
            set => this.Set(ref this.mediaName, value);
        }

        /// <summary>
        /// Key for the stored article row, the chapter query, the word list request and the
        /// PlayList lookups.
        /// </summary>
        int mediaId;

        /// <summary>
        /// 媒体编号
        /// </summary>
        public int MediaId
        {
            get => this.mediaId;
            set => this.Set(ref this.mediaId, value);
        }

        string programName;

        /// <summary>
        /// 课程名字
        /// </summary>
        public string ProgramName
        {
            get => this.programName;
            set => this.Set(ref this.programName, value);
        }

        #endregion


        #region Initialization method

        /// <summary>
        /// 跟读操作
        /// </summary>
        public async Task FollowReadOperate()
        {
            // Enters follow-read mode before showing the loading prompt. The two 200 ms awaits
            // yield around the list copy, so the prompt can appear and stay up briefly.
            // SentenceList must not be null here, or Select throws.
            this.IsStartFollowRead = true;
            this.LoadingOperate("加载中");
            await Task.Delay(200);
            this.FollowReadSentenceList = this.SentenceList.Select(p => p).ToList();
            await Task.Delay(200);
            this.LoadingOperate("");
        }

        /// <summary>
        /// 播放内容 翻译模式切换
        /// </summary>
        public void ContentSubtitlesChanged(SolnoroBaseEventArgs args)
        {

            // The mode is stored globally, so later loads in SetMediaInfo apply it too. For
            // current sentences, 0 shows both languages, 1 shows English only and 2 shows Chinese
            // only. A value of 3 leaves their flags as they are and only updates the global
            // setting and IsShowSubtitles.
            AppConfigDataInfo.AudioContentShowType = args.IntValue;
            this.IsShowSubtitles = args.BoolValue;
            if (args.IntValue != 3)
            {
                this.SentenceList?.ForEach(p =>
                {
                    p.IsShowEnglishTranslation = new int[] { 0, 1 }.Contains(args.IntValue);
                    p.IsShowChineseTranslation = new int[] { 0, 2 }.Contains(args.IntValue);
                });
            }
        }

        /// <summary>
        /// 播放内容字体大小变更
        /// </summary>
        public void ContentFontSizeChanged(SolnoroBaseEventArgs args)
        {
            // The size is stored globally for later loads, but current sentences resize at once
            // only when PageMediaType is 1.
            AppConfigDataInfo.AudioContentFontSize = args.IntValue;
            switch (PageMediaType)
            {
                case 1:
                    this.SentenceList?.ForEach(p =>
                    {
                        p.SentenceFontSize = args.IntValue;
                    });
                    break;
            }
        }

        /// <summary>
        /// 列表选中句子
        /// </summary>
        public void SelectedSentence(SentenceInfo info)
        {
            if (info != null)
            {
                // Writing the start point and then -1 means a second pick of the same sentence
                // still changes the property, so the bound player sees every selection.
                this.SentenceStartPoint = info.SentenceStartPoint;
                this.SentenceStartPoint = -1;
            }
        }

        /// <summary>
        /// 句子发生改变
        /// </summary>
        public void CurrentSentenceChanged(SolnoroBaseEventArgs args)
        {
            // Negative indices are ignored. The player must send an index below
            // SentenceList.Count, because the list is indexed directly.
            if (args != null && args.IntValue > -1)
            {
                if (this.SentenceList?.Count > 0)
                {
                    this.CurrentSentenceSelectedIndex = args.IntValue;
                    this.CurrentPlaySentence = this.SentenceList[args.IntValue];
                    this.IsShowMask = args.BoolValue;
                }
            }
        }

        /// <summary>
        /// 下一内容播放
        /// </summary>
        public async Task NextContentPlay(SolnoroBaseEventArgs args)
        {
            if (args != null)
            {
                // IntValue carries the MediaId of the next item; an id that matches no PlayList
                // entry does nothing.
                var listItem = this.PlayList?.SingleOrDefault(p => p.MediaId == args.IntValue);
                if (listItem != null)
                {
                    // An item that needs payment is not loaded. Instead a pay message is
                    // published, the page is flagged closed, MediaId becomes -1, the player is
                    // removed and the page navigates back.
                    if(listItem.IsWantPay)
                    {
                        await EventAggregator.PublishOnUIThreadAsync(new ProgramMessageTran { ProgramId = this.MediaId, IsWantPay = true });
                        this.IsClose = true;
                        this.MediaId = -1;
                        MediaPlayerManager.ManagerInstance.RemovePlayer();
                        await BackPage();
                        
                    }
                    else
                    {
                        // MediaId must change before ClearInfo and SetMediaInfo run, because the
                        // load queries by it.
                        this.MediaId = listItem.MediaId;
                        this.MediaName = listItem.MediaName;
                        this.ClearInfo();
                        await this.SetMediaInfo();
                    }
                   
                }
            }
        }

        /// <summary>
        /// 刷新页面
        /// </summary>
        public async Task RefreshPage()
        {
            // Reloads with the current MediaId without calling ClearInfo, so existing lists are
            // replaced by the load rather than emptied first.
            this.IsShowNetErrorPrompt = false;
            await this.SetMediaInfo();
        }

        /// <summary>
        /// 单词喇叭点击
        /// </summary>
        public async Task ImageSoundClick(ChapterContentWordInfo info)
        {
            if (info != null)
            {
                // Clearing first makes a second click on the same word change WordPlayUrl again,
                // so the bound player gets a new value each time.
                this.WordPlayUrl = "";
                // An empty path means the pronunciation could not be obtained; the user is told
                // and nothing plays.
                string path = await this.GetAndSaveWordPronouncePath(info.Word, false);
                if (string.IsNullOrEmpty(path))
                {
                    this.NotifyInfo("获取单词读音失败,请检查网络", false);
                    return;
                }

                // The copy lands in a Temp folder under the app base directory, named after the
                // word, and an existing copy is reused. File.Copy throws if that folder does not
                // exist.
                var tempFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", info.Word + ".mp3");

                if (!File.Exists(tempFile))
                    File.Copy(path, tempFile);

                this.WordPlayUrl = tempFile;
            }
        }

        /// <summary>
        /// 文字点击
        /// </summary>
        public async Task SelectedText(SolnoroBaseEventArgs args)
        {
            if (args != null)
            {
                // StringValue holds the clicked text, and the loading prompt stays up while the
                // word lookup runs.
                this.LoadingOperate("加载中");
                await this.SeachRowingWordInfo(args.StringValue);
                this.LoadingOperate("");

            }
        }

        /// <summary>
        /// 切换标题
        /// </summary>
        public void SelectedHeadType()
        {
            // A negative index changes nothing. Indices 0 to 2 set exactly one pane flag, and any
            // index above 2 hides all three panes.
            if (SelectedHeadIndex > -1)
            {
                this.IsShowArticleOrPPT = SelectedHeadIndex == 0;
                this.IsShowWord = SelectedHeadIndex == 1;
                this.IsShowExplain = SelectedHeadIndex == 2;
            }
        }

        #endregion

        #region Override method

        /// <summary>
        /// Walks from the current view up to its window and awaits the mask prompt control's word
        /// check. If the view, window or control is missing, the check is skipped. The override is
        /// async void, so callers cannot await it.
        /// </summary>
        protected override async void OnReLoaded()
        {
            var curView = this.CurrentView?.Parent.GetParentByType<Window>();

            var checkTask = curView?.GetFirstLogicalChildByType<WindowMaskPromptControl>()?.CheckRowingWordInfo();
            if (checkTask != null)
                await checkTask;
        }

        protected override async Task BackPageOperate()
        {
            // In follow-read mode, Back only leaves that mode and pulses IsReLoad; the page stays
            // open.
            if (this.IsStartFollowRead)
            {
                this.IsStartFollowRead = false;
                this.IsReLoad = true;
                this.IsReLoad = false;
            }
            else
            {
                this.WordPlayUrl = "";
                // MediaType 0, 1 or 2 closes the page through the base navigation. Any other type
                // keeps this window alive but hidden and brings back another window.
                if (new int[] { 0, 1, 2 }.Contains(this.MediaType))
                {
                    this.IsClose = true;
                    await base.BackPageOperate();
                }
                else
                {
                    var cwin = Window.GetWindow(this.CurrentView);
                    // Takes the last window in Application.Current.Windows whose name ends with
                    // View and differs from this one. Such a window must exist, since its
                    // DataContext is used directly. It is maximized when this window is wider than
                    // 920, then shown before this one hides.
                    var win = Application.Current.Windows
                      .OfType<Window>()
                      .LastOrDefault(p => p.Name.EndsWith("View") && p.Name != cwin.Name);
                    (win.DataContext as ViewModelBase).IsMaximize = cwin.ActualWidth > 920;
                    win.Activate();
                    win.Show();
                    cwin.Hide();
                }
            }
        }

        protected override Task OnInitialize()
        {
            // Starts with the empty template, so nothing plays until SetMediaInfo picks one.
            this.MediaTemplateName = "EmptyDataTemplate";
            return base.OnInitialize();
        }

        #endregion

        #region Private method

        private void ClearInfo()
        {
            // Returns the view to the empty template and drops sentence data, the play URL and the
            // current sentence. ExplainList, WordList and HeadTypeList are not reset here;
            // SetMediaInfo replaces them.
            this.MediaTemplateName = "EmptyDataTemplate";
            this.ListItemTemplateName = null;
            this.SentenceList = null;
            this.SentenceCodeList = null;
            this.PlayUrl = "";
            this.CurrentSentenceSelectedIndex = 0;
            this.CurrentPlaySentence = null;
        }

        private async Task SetMediaInfo()
        {
            this.LoadingOperate("加载中");
            // The stored row is read before chapter data is requested. When chapter data arrives
            // it is written into that row; when it does not, the stored row, if any, is used
            // unchanged, which lets a saved article open without fresh data.
            var artInfo = await UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(p => p.ArticleId == this.MediaId);
            var cDataInfo = await this.GetChapterDataInfo(this.PageMediaType, this.MediaId, this.ProgramId);
            if (cDataInfo != null)
            {
                // For an article seen for the first time, a new article row is built and a program
                // row is added. A program row that already exists is passed to AddEntity again as
                // found.
                if (artInfo == null)
                {
                    artInfo = new UserAritcleTable
                    {
                        ArticleId = this.MediaId,
                        AritcleName = cDataInfo.ChapterTitle,
                        ArticleType = cDataInfo.Type,
                        DownloadUrl = cDataInfo.DownloadUrl,
                        ArticleLevel = PageMediaType,
                        ProgramId = cDataInfo.ProgramId,
                        LastUpdateTime = DateTime.Now.DateTimeToUnixTime(false)
                    };

                    var proInfo = await UserDBContext.Instance.GetEntityByWhere<UserProgramTable>(p => p.ProgramId == cDataInfo.ProgramId);
                    if (proInfo == null)
                    {
                        proInfo = new UserProgramTable
                        {
                            ProgramId = cDataInfo.ProgramId,
                            ProgramName = cDataInfo.ProgramName,
                            ProgramImage = cDataInfo.ProgramImage,
                            ProgramPrice = ProgramPrice
                        };
                    }
                    await UserDBContext.Instance.AddEntity(proInfo);
                }
                // ResourceType records the page type inside the stored content, and case 2 falls
                // back to it when the content's Type is 0.
                cDataInfo.ResourceType = this.PageMediaType;
                // Content is kept as the string from ConvertToEncryString and read back below with
                // ConvertToObject using the same two flags.
                artInfo.AritcleContent = this.ConvertToEncryString(cDataInfo, true, true);
                artInfo.LastUpdateTime = DateTime.Now.DateTimeToUnixTime(false);
                await UserDBContext.Instance.AddEntity(artInfo);
            }

            // Both the fresh and the offline path decode from the stored row; with no row, a null
            // content string is passed.
            var info = this.ConvertToObject<ChapterDataInfo>(artInfo?.AritcleContent, true, true);

            var playInfo = this.PlayList?.SingleOrDefault(p => p.MediaId == this.MediaId);

            switch (this.PageMediaType)
            {
                case 1:
                    this.ListItemTemplateName = "SentenceItemTemplateSelector";
                    if (info != null)
                    {
                        // Type above 4 gives 2 for Type 7 and 1 otherwise. Type 3 gives 4, Type 4
                        // gives 5, Type 1 gives 6, and any other Type up to 4 gives 3. For
                        // example, Type 7 yields 2 and the bilingual video template, while Type 3
                        // yields 4 and the audio template.
                        this.MediaType = info.Type > 4 ?
                            (info.Type == 7 ? 2 : 1) :
                            (info.Type == 3 ? 4 : info.Type == 4 ? 5 : info.Type == 1 ? 6 : 3);
                        this.MediaTemplateName = new int[] { 0, 1, 2 }.Contains(this.MediaType) ? (info.Type == 7 ? "VideoPlayBilingualDataTemplate" : "VideoPlayDataTemplate") : "AudioPlayDataTemplate";

                        // The first tab label depends on whether Type is 3 or 4, is 1, or is
                        // anything else. The word tab is always second, which matches
                        // SelectedHeadIndex 1.
                        this.HeadTypeList = new BindableCollection<string>
                        {
                            new int[] { 3, 4 }.Contains(info.Type)  ? "文章" : info.Type == 1  ? "阅读":"讲义",
                            "单词"
                        };

                        // The explanation tab is added only when ExplainList is a JSON array,
                        // which makes it index 2. Otherwise the previous ExplainList and
                        // IsExistsExpList stay as they were.
                        var explainList = (info.ExplainList as JArray)?.ToObject<List<ChapterExplainInfo>>();
                        if (explainList != null)
                        {
                            this.HeadTypeList.Add("讲解");
                            this.ExplainList = explainList.Select(p =>
                            {
                                var model = new SentenceInfo { SentenceChinese = p.ExplainSentence, SentenceType = 5 };
                                // Colors are normalized to #AARRGGBB. Empty gives a fixed default,
                                // '#123456' and '123456' both become '#FF123456', other strings
                                // starting with '#' are kept, and other strings get '#' in front.
                                model.OperateList = p.ExplainOperate?.Select(so => new TextOperateInfo
                                {
                                    StartPosition = so.StartPosition,
                                    OperateLength = so.OperateLength,
                                    TextColor = string.IsNullOrEmpty(so.TextColor) ? "#FF26292C" : so.TextColor.First()=='#' ? 
                                    (so.TextColor.Length==7 ?  so.TextColor.Replace("#","#FF") : so.TextColor) : ("#" + (so.TextColor.Length == 6 ?"FF":"")+ so.TextColor ),
                                    IsBold = so.IsBold == 1
                                }).ToBindableCollection();
                                model.SentenceFontSize = 18;
                                return model;
                            }).ToBindableCollection();
                            this.IsExistsExpList = this.ExplainList?.Count > 0;
                        }

                        // The word list is fetched only when a network connection is found.
                        // Offline, WordList and IsExistsWordList keep their previous values.
                        if (QuaroDor.Common.CheckNetWorkConnection())
                        {
                            var wordRes = await this.DataHandle(() => CourseService.ServiceInstance.GetArticleContentWordsList(this.MediaId));
                            if (wordRes != null && wordRes.Data?.Count > 0)
                                this.WordList = wordRes.Data.ToBindableCollection();
                            else
                                this.WordList = null;
                            this.IsExistsWordList = this.WordList?.Count > 0;
                        }

                        this.IsHasHeadType = true;
                        this.IsShowArticleOrPPT = true;

                        // Looping, and with it SentenceCodeList, is on only for Type 3, 4 and 7.
                        this.IsEnableSentenceLoop = new int[] { 3, 4, 7 }.Contains(info.Type);
                        this.SentenceList = info.ContentList?.Select(p =>
                        {
                            // For Type 3 and 4 sentences with no positive start point, the point
                            // is parsed from SentenceStartTime, and the result is written back
                            // into the decoded item. The fraction after the dot is left-padded to
                            // three digits, so '01:02.5' becomes '01:02.005' before parsing. A
                            // missing time gives 0.
                            if (new int[] { 3, 4 }.Contains(info.Type) && p.SentenceStartPoint <= 0)
                            {
                                if (!string.IsNullOrEmpty(p.SentenceStartTime))
                                {
                                    var times = p.SentenceStartTime.Split('.');
                                    if (times.Length > 1)
                                    {
                                        times[1] = times[1].PadLeft(3, '0');
                                        p.SentenceStartTime = string.Join(".", times);
                                    }
                                }
                                p.SentenceStartPoint = string.IsNullOrEmpty(p.SentenceStartTime) ? 0 : p.SentenceStartTime.ConvertMinSecMilTimeString().TotalMilliseconds;
                            }

                            // Font size 0 in the settings falls back to 18. SentenceType maps Type
                            // 3 to 1, Type 4 to 2 and anything else to 4. Show type 1 hides
                            // Chinese, 2 hides English, and any other value shows both.
                            return new SentenceInfo
                            {
                                SentenceEnglish = p.SentenceEnglish,
                                SentenceChinese = p.SentenceChinese,
                                SentenceStartPoint = p.SentenceStartPoint == 0 ? 0 : p.SentenceStartPoint,
                                SentenceFontSize = AppConfigDataInfo.AudioContentFontSize == 0 ? 18 : AppConfigDataInfo.AudioContentFontSize,
                                SentenceType = info.Type == 3 ? 1 : info.Type == 4 ? 2 : 4,
                                OperateList = p.SentenceOperate?.Select(so => new TextOperateInfo
                                {
                                    StartPosition = so.StartPosition,
                                    OperateLength = so.OperateLength,
                                    TextColor = string.IsNullOrEmpty(so.TextColor) ? "#FF26292C" : so.TextColor.First() == '#' ?
                                    (so.TextColor.Length == 7 ? so.TextColor.Replace("#", "#FF") : so.TextColor) : ("#" + (so.TextColor.Length == 6 ? "FF" : "") + so.TextColor),
                                    IsBold = so.IsBold == 1
                                }).ToBindableCollection(),
                                ImageUrl = p.ImageInfo?.Url,
                                IsShowImg = !string.IsNullOrEmpty(p.ImageInfo?.Url),
                                IsShowChineseTranslation = !(AppConfigDataInfo.AudioContentShowType == 1),
                                IsShowEnglishTranslation = !(AppConfigDataInfo.AudioContentShowType == 2),
                            };
                        }).ToBindableCollection();
                        this.IsExistsSenList = this.SentenceList?.Count > 0;
                        // With looping on, start points 0, 3200 and 7800 give a three-entry list
                        // in the same order as SentenceList.
                        this.SentenceCodeList = this.IsEnableSentenceLoop ? this.SentenceList?.Select(p => p.SentenceStartPoint).ToBindableCollection() : null;

                        // The first sentence becomes current before playback starts. The play URL
                        // comes from the matching PlayList entry.
                        this.CurrentPlaySentence = this.SentenceList?.Count > 0 ? this.SentenceList[0] : null;
                        this.PlayUrl = this.PlayList?.SingleOrDefault(p => p.MediaId == this.MediaId)?.MediaPlayUrl;
                    }
                    else
                    {
                        // With no content, the audio template is set, the page is flagged closed
                        // and MediaType returns to -1. After a one-second wait the network failure
                        // is reported.
                        this.MediaType = 3;
                        this.MediaTemplateName = "AudioPlayDataTemplate";
                        this.IsClose = true;
                        this.MediaType = -1;
                        await Task.Delay(1000);
                        this.NotifyInfo("网络不畅，获取内容失败", false);
                    }
                    // These flags are set whether or not content loaded. Play switching stays on
                    // when info is null and turns off only for Type 6. Follow-read needs Ting
                    // equal to 1 and Type 3, 4 or 7.
                    this.IsEnablePlaySwitch = info?.Type != 6;
                    this.IsEnableMenu = true;
                    this.IsEnableFollowRead = info?.Ting == 1 && new int[] { 3, 4, 7 }.Contains(info?.Type ?? 0);
                   
                    break;
                case 2:
                    // Case 2 decodes the same stored content again into its own variable.
                    var artVInfo = this.ConvertToObject<ChapterDataInfo>(artInfo?.AritcleContent, true, true);

                    // The type comes from the decoded content, else from the PlayList entry's
                    // MediaType, else 0. A 0 falls back to the stored ResourceType, or 3 with no
                    // content. Content saved by this page has ResourceType 2, which gives
                    // MediaType 2 and the video template.
                    var lName = artVInfo == null ? (playInfo?.MediaType ?? 0) : artVInfo.Type;
                    // Unlike case 1, only Type 3 maps to 4 here; for example, Type 4 gives 3 and
                    // Type 6 gives 1.
                    this.MediaType = lName == 0 ? (artVInfo?.ResourceType ?? 3) : lName > 4 ?
                        (lName == 7 ? 2 : 1) : (lName == 3 ? 4 : 3);

                    this.MediaTemplateName = new int[] { 0, 1, 2 }.Contains(this.MediaType) ? "VideoPlayDataTemplate" : "AudioPlayDataTemplate";
                    this.ListItemTemplateName = "SentenceItemTemplateSelector";
                    // Case 2 always shows exactly these two tabs and never adds an explanation
                    // tab.
                    this.HeadTypeList = new BindableCollection<string>
                        {
                            "讲义",
                            "单词"
                        };

                    if (QuaroDor.Common.CheckNetWorkConnection())
                    {
                        var wordRes = await this.DataHandle(() => CourseService.ServiceInstance.GetArticleContentWordsList(this.MediaId));
                        if (wordRes != null && wordRes.Data?.Count > 0)
                            this.WordList = wordRes.Data.ToBindableCollection();
                        else
                            this.WordList = null;
                        this.IsExistsWordList = this.WordList?.Count > 0;
                    }

                    this.IsHasHeadType = true;

                    // Here colors pass through without normalization, Chinese text is shown
                    // whenever it is non-empty, and the image is shown whenever ImageInfo exists,
                    // even with no URL.
                    this.SentenceList = artVInfo?.ContentList?.Select(p => new SentenceInfo
                    {
                        SentenceChinese = p.SentenceChinese,
                        IsShowChineseTranslation = !string.IsNullOrEmpty(p.SentenceChinese),
                        SentenceType = artVInfo.Type == 3 ? 1 : artVInfo.Type == 4 ? 2 : 4,
                        OperateList = p.SentenceOperate?.Select(so => new TextOperateInfo { StartPosition = so.StartPosition, OperateLength = so.OperateLength, TextColor = so.TextColor, IsBold = so.IsBold == 1 }).ToBindableCollection(),
                        SentenceFontSize = AppConfigDataInfo.AudioContentFontSize == 0 ? 18 : AppConfigDataInfo.AudioContentFontSize,
                        ImageUrl = p.ImageInfo?.Url,
                        IsShowImg = p.ImageInfo != null
                    }).ToBindableCollection();
                    this.IsExistsSenList = this.SentenceList?.Count > 0;
                    this.PlayUrl = this.PlayList?.SingleOrDefault(p => p.MediaId == this.MediaId)?.MediaPlayUrl;
                    this.IsShowArticleOrPPT = true;

                    // Types 0 to 2 get forward and back controls and lose the menu and play
                    // switching; all other types get the reverse.
                    this.IsEnablePlaySwitch = !new int[] { 0, 1, 2 }.Contains(this.MediaType);
                    this.IsEnableForwardBack = new int[] { 0, 1, 2 }.Contains(this.MediaType);
                    this.IsEnableMenu = !new int[] { 0, 1, 2 }.Contains(this.MediaType);
                    break;
            }

            // The loading prompt is cleared at the end of any load that does not throw.
            this.LoadingOperate("");
        }
        #endregion
    }
}
