/*
 * Prepares a listening exercise: it loads a chapter's sentences and audio, plays single sentences
 * through a MediaElement, toggles slow playback and a single-sentence label, and opens the ranking
 * view. LoadSentenceList builds SentenceList with start and end points in milliseconds.
 * SentenceOperate seeks to a start point, and PlaySentenceKeepTimer polls the media position until
 * the end point, when CloseAudio stops everything. CurrentPlaySentence, the media reference and
 * pTimer are shared by these methods. MediaLoaded must supply the media before any playback or
 * CloseAudio call, because those calls use it directly.
 */
using QuaroDor;
using RenraVex;
using Newtonsoft.Json;
using RalletraControl.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ValdaTor.ViewModels
{
    public class SpeakingTestListenPrepareViewModel : ViewModelBase
    {
        #region 声明变量

        MediaElement media;
        /// <summary>
        /// Polling timer for the playing sentence; CloseAudio stops it and clears it.
        /// </summary>
        DispatcherTimer pTimer;
        double mediaPlaySpeed = 1;//1为正常速度、
        /// <summary>
        /// Set when the user picks a sentence, and cleared by MediaPositionHandle once the reported
        /// position passes that sentence's end point.
        /// </summary>
        bool isSelectSen;
        bool isShowMask;
        string slowPlayText;
        string singleSentenceText;
        string opBlurColor = "White";
        SentenceInfo currentPlaySentence;
        int currentSentenceSelectedIndex;
        Caliburn.Micro.BindableCollection<SentenceInfo> sentenceList;
        double mediaPosition;
        byte[] mediaPlayBytes;
        string mediaPlayUrl;
        bool isShowSlowPlay;
        bool isShowSingleLoop;
        string prepareTitle;
        string listItemDataTemplateStr;
        #endregion

        #region 属性变更

        /// <summary>
        /// 章节Id
        /// </summary>
        public int ChapterId { get; set; }

        /// <summary>
        /// 单元Id
        /// </summary>
        public int UnitId { get; set; }

        /// <summary>
        /// 书本Id
        /// </summary>
        public int BookId { get; set; }

        public int SpeakType { get; set; }       

        /// <summary>
        /// 显示蒙版
        /// </summary>
        public bool IsShowMask
        {
            get { return isShowMask; }
            set { Set(ref isShowMask, value); }
        }

        /// <summary>
        /// 慢速播放文本
        /// </summary>
        public string SlowPlayText
        {
            get { return slowPlayText; }
            set { Set(ref slowPlayText, value); }
        }

        /// <summary>
        /// 单句播放文本
        /// </summary>
        public string SingleSentenceText
        {
            get { return singleSentenceText; }
            set { Set(ref singleSentenceText, value); }
        }

        /// <summary>
        /// 当前播放的句子
        /// </summary>
        public SentenceInfo CurrentPlaySentence
        {
            get { return currentPlaySentence; }
            set { Set(ref currentPlaySentence, value); }
        }

        /// <summary>
        /// 当前句子选中的索引
        /// </summary>
        public int CurrentSentenceSelectedIndex
        {
            get { return currentSentenceSelectedIndex; }
            set { Set(ref currentSentenceSelectedIndex, value); }
        }

        /// <summary>
        /// 句子列表
        /// </summary>
        public Caliburn.Micro.BindableCollection<SentenceInfo> SentenceList
        {
            get { return sentenceList; }
            set { Set(ref sentenceList, value); }
        }

        /// <summary>
        /// 句子列表数据模版
        /// </summary>
        public string ListItemDataTemplateStr
        {
            get { return listItemDataTemplateStr; }
            set { Set(ref listItemDataTemplateStr, value); }
        }

        /// <summary>
        /// 媒体播放速度
        /// </summary>
        public double MediaPlaySpeed
        {
            get { return mediaPlaySpeed; }
            set { Set(ref mediaPlaySpeed, value); }
        }

        /// <summary>
        /// 媒体播放位置
        /// </summary>
        public double MediaPosition
        {
            get { return mediaPosition; }
            set { Set(ref mediaPosition, value); }
        }

        /// <summary>
        /// 录音播放数据
        /// </summary>
        public byte[] MediaPlayBytes
        {
            get { return mediaPlayBytes; }
            set { Set(ref mediaPlayBytes, value); }
        }

        /// <summary>
        /// 录音播放地址
        /// </summary>
        public string MediaPlayUrl
        {
            get { return mediaPlayUrl; }
            set { Set(ref mediaPlayUrl, value); }
        }

        /// <summary>
        /// 是否显示慢速播放
        /// </summary>
        public bool IsShowSlowPlay
        {
            get { return isShowSlowPlay; }
            set { Set(ref isShowSlowPlay, value); }
        }

        /// <summary>
        /// 是否显示单句播放
        /// </summary>
        public bool IsShowSingleLoop
        {
            get { return isShowSingleLoop; }
            set { Set(ref isShowSingleLoop, value); }
        }

        /// <summary>
        /// 听前准备标题
        /// </summary>
        public string PrepareTitle
        {
            get { return prepareTitle; }
            set { Set(ref prepareTitle, value); }
        }

        /// <summary>
        /// 模糊颜色
        /// </summary>
        public string OpBlurColor
        {
            get { return opBlurColor; }
            set { Set(ref opBlurColor, value); }
        }

        #endregion

        #region 开始检查

        public async Task StartTest()
        {
            //已经开始进入检测口语的环节，需要先停止录音
            if (SentenceList?.Count(p => p.IsMask) > 0)
            {
                NotifyInfo("请先停止录音后在进行测试", false);
                return;
            }
            // With no sentence masked, playback and the polling timer are stopped.
            CloseAudio();
            await Task.Delay(1);

        }

        #endregion

        #region 媒体播放位置处理

        /// <summary>
        /// Only positions reported with BoolValue false are checked. A null CurrentPlaySentence
        /// makes the comparison false, which leaves isSelectSen unchanged.
        /// </summary>
        public async Task MediaPositionHandle(SolnoroBaseEventArgs args)
        {
            if (args != null && !args.BoolValue)
            {
                var pos = args.DoubleValue;
                if (pos >= CurrentPlaySentence?.SentenceEndPoint && isSelectSen) { isSelectSen = false; }
            }
        }

        #endregion

        #region 选中句子

        public async Task SelectedSentence(SentenceInfo info)
        {
            isSelectSen = true;
            await SentenceOperate(info, false);
        }

        #endregion

        #region 慢速播放

        /// <summary>
        /// The notice uses the label before it flips. Trace from the initial 开启 at speed 1: the
        /// first click notifies with 开启, the label becomes 关闭 and the speed 0.6. The second click
        /// notifies with 关闭 and restores 开启 and speed 1.
        /// </summary>
        public void SlowPlayClick()
        {
            NotifyInfo($"0.6倍速播放已{SlowPlayText}", false);
            SlowPlayText = SlowPlayText == "开启" ? "关闭" : "开启";
            MediaPlaySpeed = SlowPlayText == "开启" ? 1 : 0.6;
        }

        #endregion

        #region 单句循环播放

        public void SingleSentenceLoop()
        {
            SingleSentenceText = SingleSentenceText == "开启" ? "关闭" : "开启";
        }

        #endregion

        #region 口语测评

        public async Task SpeaktingTestRank()
        {
            CloseAudio();
            // Audio is stopped first; the rank window opens maximized when the current window is
            // wider than 920.
            await NavigationToWindow(new OtherContentViewModel { ShowViewModel = new SpeakingTestRankViewModel { BookId = BookId, ChapterId = ChapterId, IsNewWindow = true }, IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920 }, true);
        }

        #endregion

        #region 媒体已加载

        public void MediaLoaded(MediaElement m)
        {
            media = m;
        }

        #endregion

        #region 返回操作

        protected override Task BackPageOperate()
        {
            CloseAudio();//注意此内容一定要放在前置，因为视频播放消失后会让当前句子选中显示异常
            return base.BackPageOperate();
        }

        #endregion

        #region 初始化

        protected override Task OnInitialize()
        {
            // The mask stays up until SentenceOperate handles the first sentence.
            IsShowMask = true;

            return LoadingDataOperateInfo(LoadSentenceList(), "加载中");
        }

        #endregion

        #region 关闭录音

        /// <summary>
        /// Stops playback fully: it pauses the media, drops the polling timer and clears
        /// MediaPlayUrl.
        /// </summary>
        public void CloseAudio()
        {
            media.Pause();
            pTimer?.Stop();
            pTimer = null;
            MediaPlayUrl = "";
            if (CurrentPlaySentence != null)
            {
                CurrentPlaySentence.IsPlay = false;
                // Setting IsPlayRecordFinished to true and then false raises both changes as a
                // pulse and leaves it false.
                CurrentPlaySentence.IsPlayRecordFinished = true;
                CurrentPlaySentence.IsPlayRecordFinished = false;
            }
        }

        #endregion

        #region 清空句子选择

        void ClearSentenceSelected()
        {
            // Resets every sentence's highlight and play flag before another sentence becomes
            // current.
            SentenceList?.ForEach(p =>
            {
                p.SelectedBackground = "Transparent";
                p.IsSelectedSentence = false;
                p.IsPlay = false;
            });
        }

        #endregion

        #region 播放指定句子时间

        /// <summary>
        /// With isPause true, it stops everything through CloseAudio. Otherwise it creates the
        /// polling timer once, passing 0.2 as its interval. Each tick stops playback when there is
        /// no current sentence or the position reaches the end point.
        /// </summary>
        void PlaySentenceKeepTimer(bool isPause = false)
        {
            if (isPause)
            {
                CloseAudio();
                pTimer?.Stop();
                pTimer = null;
            }
            else
            {
                if (pTimer == null)
                    pTimer = CommonHelper.CreateTimeKeeping(() =>
                    {
                        if (CurrentPlaySentence == null)
                        {
                            PlaySentenceKeepTimer(true);
                            return;
                        }
                        // An end point of 0 or less means play to the end of the media. Until the
                        // media reports a NaturalDuration there is nothing to compare against, so
                        // the tick waits.
                        if (CurrentPlaySentence.SentenceEndPoint <= 0 && !media.NaturalDuration.HasTimeSpan) { return; }
                        //设置了自动结束时间的以设置为准
                        var endTime = CurrentPlaySentence.SentenceEndPoint <= 0 ? media.NaturalDuration.TimeSpan.TotalMilliseconds : CurrentPlaySentence.SentenceEndPoint;
                        // Example: an end point of 7800 stops playback on the first tick at or
                        // after 7800 ms, and the last sentence, whose end is 0, stops at the
                        // media's total length.
                        if (media == null || CurrentPlaySentence == null || media.Position.TotalMilliseconds >= endTime)
                        {
                            PlaySentenceKeepTimer(true);
                        }
                    }, 0.2);
            }
        }

        #endregion

        #region 句子操作

        /// <summary>
        /// There are two paths. While the current sentence is playing and a different one is
        /// chosen, only the selection changes, plus the position for a user pick; playback and the
        /// timer keep running. Otherwise the selection is cleared, playback starts after a 200 ms
        /// pause, seeks to the start point and starts the polling timer. Any non-null sentence
        /// hides the mask.
        /// </summary>
        async Task SentenceOperate(SentenceInfo info, bool isAuto)
        {
            if (info != null)
            {
                if (CurrentPlaySentence?.IsPlay == true)
                {
                    if (info.SentenceId != CurrentPlaySentence?.SentenceId)//选择下一句
                    {
                        ClearSentenceSelected();
                        // FindIndex gives -1 when the sentence is not in SentenceList.
                        CurrentSentenceSelectedIndex = SentenceList.FindIndex(p => p.SentenceId == info.SentenceId);
                        CurrentPlaySentence = info;
                        //播放下一句
                        if (!isAuto)
                        {
                            // Writing -1 first makes the following start-point assignment differ
                            // from the stored value, even when the same position was set before.
                            MediaPosition = -1;
                            MediaPosition = info.SentenceStartPoint;
                        }
                    }
                }
                else
                {
                    ClearSentenceSelected();
                    await Task.Delay(200);
                    media.Play();
                    media.Position = TimeSpan.FromMilliseconds(info.SentenceStartPoint);
                    PlaySentenceKeepTimer(false);
                    CurrentSentenceSelectedIndex = SentenceList.FindIndex(p => p.SentenceId == info.SentenceId);
                    CurrentPlaySentence = info;
                }
                IsShowMask = false;
            }
        }

        #endregion

        #region 加载句子列表

        /// <summary>
        /// Splits the sentence on spaces, drops empty pieces and colors each English word by its
        /// score in wordList. An Overall of 60 or more gets the first color string, and a lower or
        /// missing score gets the second. Non-English words, or a null wordList, get an empty
        /// color. Null or empty text returns null.
        /// </summary>
        List<TextOperateInfo> GetTextOperateList(string sen, List<ReviewInfo.ReviewWordInfo> wordList)
        {
            if (string.IsNullOrEmpty(sen)) { return null; }
            var wList = new List<string>();
            var wArr = CommonHelper.ReplaceAssignFormatString(sen, true).Split(" ");
            if (wArr == null) { return null; }
            var result = wArr.Where(p => !string.IsNullOrEmpty(p))
                .Select((p, index) =>
                {
                    //是不是英文
                    var isEnglish = CommonHelper.ValidateEnglishLetter(p);
                    //句子中重复出现的次数，这里做一个索引
                    var repeatCount = wList.Count(w => w == p.Trim().ToLower());

                    //获取句子评分结果，若有多个重复字符需要进一步处理
                    var currentScoreArr = wordList?.Where(w => CommonHelper.ReplaceAssignFormatString(w.Word, false).Trim().ToLower() == p.Trim().ToLower())?.ToList();
                    // A word is recorded in wList only when wordList has entries for it, so
                    // repeatCount counts earlier scored occurrences and picks the matching entry
                    // by position.
                    if (currentScoreArr?.Count() > 0)
                    {
                        wList.Add(p.Trim().ToLower());
                    }   
                    var model = new TextOperateInfo { Text = p };

                    // Example: for "go go", with wordList scores of 80 then 40 for go, the first
                    // token takes entry 0 (80, first color) and the second takes entry 1 (40,
                    // second color). A missing entry compares as false, which gives the second
                    // color.
                    model.TextColor = wordList != null && isEnglish ? currentScoreArr?.ElementAtOrDefault(repeatCount)?.ScoreInfo?.Overall >= 60 ? "#FF0BA95C" : "#FFFF3300" : "";
                    return model;
                });
            // Select is lazy, so wList fills in word order during this ToList; the repeat counting
            // depends on that order.
            return result?.ToList();
        }

        async Task LoadSentenceList()
        {
            // A chapter is an article, the same content its read-along (CourseFollowReadViewModel)
            // loads. A sentence ends where the next one starts; the last plays to the end (0).
            var cDataInfo = await GetChapterDataInfo(1, ChapterId, BookId);
            if (cDataInfo == null) return;
            PrepareTitle = cDataInfo.ChapterTitle;
            MediaPlayUrl = cDataInfo.AudioPlayUrl;
            // Start times in milliseconds: SentenceStartPoint when positive, otherwise
            // SentenceStartTime converted through ConvertMinSecMilTimeString.
            var starts = cDataInfo.ContentList?.Select(p => p.SentenceStartPoint > 0 ? p.SentenceStartPoint : p.SentenceStartTime.ConvertMinSecMilTimeString().TotalMilliseconds).ToList() ?? new List<double>();
            // Example: starts of 0, 3200 and 7800 give sentences 1 to 3 with end points 3200, 7800
            // and 0. SentenceId is the 1-based position, and a null ContentList gives an empty
            // collection.
            SentenceList = cDataInfo.ContentList?.Select((p, i) => new SentenceInfo
            {
                SentenceId = i + 1,
                SentenceEnglish = p.SentenceEnglish,
                SentenceChinese = p.SentenceChinese,
                SentenceStartPoint = starts[i],
                SentenceEndPoint = i + 1 < starts.Count ? starts[i + 1] : 0,
                SelectedBackground = "Transparent"
            }).ToBindableCollection() ?? new Caliburn.Micro.BindableCollection<SentenceInfo>();
            SlowPlayText = "开启";
            SingleSentenceText = "开启";
            // Both playback options show only when at least one sentence was loaded.
            IsShowSlowPlay = IsShowSingleLoop = SentenceList.Count > 0;
        }
        #endregion
    }
}
