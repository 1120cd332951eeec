/*
 * Shows a finished course video alongside the user's recorded answers. Initialization loads the
 * finished log from the course service into two bindable lists, one for choice questions and one
 * for dictation sentences. The view then passes in an FFME MediaElement through PlayerLoaded,
 * which subscribes to its events and opens VideoUrl. MediaOpeningChanged checks the stream
 * metadata and may reopen the video through an HTTP stream wrapped in a MediaInputStream, and
 * MediaReadyChanged starts playback only when no such switch is pending. Position events drive the
 * progress slider and clear a highlighted question once its end time passes, while a shared
 * DispatcherTimer hides the play and pause icons.
 */
using Caliburn.Micro;
using QuaroDor;
using ZalriVik.Views;
using ValdaTor;
using ValdaTor.ViewModels;
using RenraVex;
using RaldaVel;
using RaldaVel.Media;
using RalletraControl.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Unosquare.FFME;
using Unosquare.FFME.Common;
using MediaElement = Unosquare.FFME.MediaElement;

namespace ZalriVik.ViewModels
{
    /// <summary>
    /// View model behind the finished-video page; it needs PlayerLoaded before any playback method,
    /// because those use the media field it assigns.
    /// </summary>
    public class CourseVideoFinishDetailViewModel : ViewModelBase
    {
        // 视频Log ID
        public string LogId { get; set; }
        // 视频Id
        public int VideoId { get; set; }
        // 视频播放地址
        public string VideoUrl { get; set; }
        // 视频对象
        private MediaElement media;
        // http播放对象
        private HttpLoadStream hv;
        // 播放流
        private Stream playStream;
        /// <summary>
        /// Wraps playStream for media.Open; along with the two flags below, it is set only by
        /// SetMediaPlay and MediaOpeningChanged, and CloseMedia disposes it before closing
        /// playStream.
        /// </summary>
        private MediaInputStream inputStream;
        // 是否是需要解密的
        private bool isCheckDecrypt;
        // 是否是需要切换播放的
        private bool isMediaDecry;
        // 是否进入了开始拖动
        private bool isStartMove;
        // 当前暂停播放时间点对应的题目信息
        private CourseVideoExamInfoEx currentInfo;
        // 倒计时
        private DispatcherTimer timer;
        // 是否显示重现
        private bool isShowReset;
        // 是否显示暂停
        private bool isShowPause;
        // 是否显示播放
        private bool isShowPlay;
        // 听句
        private BindableCollection<CourseVideoExamInfoEx> dictateInfoList;
        // 选择题
        private BindableCollection<CourseVideoExamInfoEx> choiceInfoList;
        // 是否显示背景图
        private bool isShowPoster;
        // 背景图路径
        private string posterImageUrl;

        /// <summary>
        /// These three icon flags are written by MediaStateChanged, MediaEndedChanged,
        /// VideoScreenClick and the hide timer; Set raises change notification for the view.
        /// </summary>
        public bool IsShowReset
        {
            get { return isShowReset; }
            set { Set(ref isShowReset, value); }
        }

        public bool IsShowPause
        {
            get { return isShowPause; }
            set { Set(ref isShowPause, value); }
        }

        public bool IsShowPlay
        {
            get { return isShowPlay; }
            set { Set(ref isShowPlay, value); }
        }

        public BindableCollection<CourseVideoExamInfoEx> DictateInfoList
        {
            get { return dictateInfoList; }
            set { Set(ref dictateInfoList, value); }
        }

        public BindableCollection<CourseVideoExamInfoEx> ChoiceInfoList
        {
            get { return choiceInfoList; }
            set { Set(ref choiceInfoList, value); }
        }

        // 视频听听听切换按钮文本
        private string viewButtonText;
        public string ViewButtonText
        {
            get { return viewButtonText; }
            set { Set(ref viewButtonText, value); }
        }

        // 视频听听听切换
        private int topicTypeSelectedIndex;
        /// <summary>
        /// Holds 0 or 1 in practice, because VideoFinisedTopic flips it and SelectedPageOp maps it
        /// to TypeString and ViewButtonText.
        /// </summary>
        public int TopicTypeSelectedIndex
        {
            get { return topicTypeSelectedIndex; }
            set { Set(ref topicTypeSelectedIndex, value); }
        }

        // 视频听听听类型
        private string typeString;
        public string TypeString
        {
            get { return typeString; }
            set { Set(ref typeString, value); }
        }

        // 播放进度文本
        private string currentTracksText;
        public string CurrentTracksText
        {
            get { return currentTracksText; }
            set { Set(ref currentTracksText, value); }
        }

        // 总进度文本
        private string totalTracksText;
        public string TotalTracksText
        {
            get { return totalTracksText; }
            set { Set(ref totalTracksText, value); }
        }

        // 当前播放进度
        private double currentTracks;
        /// <summary>
        /// Slider value in seconds; it is written by SetProgressText during playback and read back
        /// as the seek target when a drag ends, and TracksMaximum bounds it with the duration in
        /// seconds.
        /// </summary>
        public double CurrentTracks
        {
            get { return currentTracks; }
            set { Set(ref currentTracks, value); }
        }

        // 最大播放进度
        private double tracksMaximum;
        public double TracksMaximum
        {
            get { return tracksMaximum; }
            set { Set(ref tracksMaximum, value); }
        }

        public bool IsShowPoster
        {
            get { return isShowPoster; }
            set { Set(ref isShowPoster, value); }
        }

        public string PosterImageUrl
        {
            get { return posterImageUrl; }
            set { Set(ref posterImageUrl, value); }
        }

        /// <summary>
        /// 重新播放
        /// </summary>
        public async Task VideoResetClick()
        {
            // Rewinds to zero before playing, so the reset icon shown after MediaEnded restarts
            // the video from its beginning.
            await media.Seek(TimeSpan.Zero);
            await media.Play();
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public async Task VideoPauseClick()
        {
            await media.Pause();
        }

        /// <summary>
        /// 开始播放
        /// </summary>
        public async Task VideoPlayClick()
        {
            await media.Play();
        }

        /// <summary>
        /// 视频标识点击
        /// </summary>
        public  void VideoScreenClick()
        {
            // A tap counts only while playing: if the pause icon is visible it is hidden and the
            // hide timer is discarded; otherwise the icon is shown and the timer starts.
            if (media.MediaState == MediaPlaybackState.Play)
            {
                if (IsShowPause)
                {
                    IsShowPause = false;
                    timer?.Stop();
                    timer = null;
                }
                else
                {
                    IsShowPause = true;
                    KeepTimeHideIcon();
                }
            }
        }

        /// <summary>
        /// 题目选择查看
        /// </summary>
        public async Task SelectedTopicInfo(CourseVideoExamInfoEx info)
        {
            // 设置默认颜色
            if (info != null)
            {
                // Every row in both lists is set back to the default background before the chosen
                // item is highlighted, so only one row stays marked.
                ChoiceInfoList?.ForEach(p => p.ResultBackgroundText = "#FFEAEAEA");
                DictateInfoList?.ForEach(p => p.ResultBackgroundText = "#FFEAEAEA");
                // 释放当前选中的题目
                currentInfo = null;
                info.ResultBackgroundText = "#FFFFE0C9";
                // Seeks to the start of the dictation sentence or choice question, with the start
                // string converted to a TimeSpan by ConvertMinSecMilTimeString.
                media.Position = info.IsDictate ? info.SentenceInfo.Start.ConvertMinSecMilTimeString() : info.ExamInfo.Start.ConvertMinSecMilTimeString();
                // Set only after the seek; MediaPositionChanged then compares later positions with
                // this item's end time and removes the highlight when that time is reached.
                currentInfo = info;
                // If the player is not already playing, it waits 200 ms after the seek and then
                // starts playback; in the Play state the seek alone is enough.
                if (new[] { MediaPlaybackState.Pause, MediaPlaybackState.Stop, MediaPlaybackState.Manual }.Contains(media.MediaState))
                {
                    await Task.Delay(200);
                    await media.Play();
                }
            }
        }

        /// <summary>
        /// 题目加载
        /// </summary>
        public void DictateSentenceLoad(CourseVideoExamInfoEx info, TextBlock tb)
        {
            // The fill words are joined as "(w1)|(w2)" and passed to SplitString, and each
            // resulting segment becomes one Run appended to the TextBlock.
            if (info != null && tb != null)
            {
                // 处理答案
                var strList = info.SentenceInfo.ENSentence.SplitString(string.Join("|", info.SentenceInfo.FillWordList.Select(p => "(" + p.Word + ")")));
                // 设置加载显示样式
                for (int i = 0; i < strList.Count(); i++)
                {
                    // Each segment except the last gets a trailing space; for segments "I",
                    // "like", "tea" the runs read "I ", "like ", "tea".
                    Run run = new Run() { Text = $"{strList.ElementAt(i)}{(i == strList.Count() - 1 ? "" : " ")}" };
                    // A segment equal to a fill word is underlined and coloured blue when the
                    // user's word matches, red otherwise. The first matching entry in
                    // FillWordList is used.
                    var ele = info.SentenceInfo.FillWordList.FirstOrDefault(q => q.Word == strList.ElementAt(i));
                    if (ele != null)
                    {
                        // 设置下划线
                        run.TextDecorations = new TextDecorationCollection() { new TextDecoration() { Pen = new Pen(new SolidColorBrush("#FF26292C".StringToHexStringToColor()) , 2), PenOffset = 2.0 } };
                        // 设置颜色
                        run.Foreground = new SolidColorBrush((ele.Word == ele.UserWord ? "#FF0099FF" : "#FFFF3300").StringToHexStringToColor());
                    }
                    // Runs are added to the existing Inlines, which are not cleared first.
                    tb.Inlines.Add(run);
                }
            }
        }

        /// <summary>
        /// 播放完毕选择下一个页面
        /// </summary>
        public void VideoFinisedTopic()
        {
            // Flips between the two pages: 0 becomes 1, and 1 or any other value becomes 0.
            TopicTypeSelectedIndex = TopicTypeSelectedIndex == 0 ? 1 : 0;
        }

        /// <summary>
        /// 重学
        /// </summary>
        public async Task ReStudyCourse()
        {
            // 窗口
            await NavigationToWindow(new OtherContentViewModel() { 
                ShowViewModel = new CourseVideoDetailViewModel() { VideoId = VideoId , IsNewWindow = true }, IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920d }, false);
            // Runs after a new window is opened on CourseVideoDetailViewModel for the same
            // VideoId; that window is maximized when this one is wider than 920 units, and the
            // current player's streams are then released.
            await CloseMedia();
        }

        /// <summary>
        /// 查看解析
        /// </summary>
        public void SearchAnaly(CourseVideoExamInfoEx info)
        {
            if (info != null)
            {
                // Each call toggles the explanation for that item; a null item is ignored.
                info.IsShowAnswer = !info.IsShowAnswer;
            }
        }

        /// <summary>
        /// Releases the streams and the player before the base navigation, so nothing keeps playing
        /// or stays open after leaving.
        /// </summary>
        protected override async Task BackPageOperate()
        {
            await CloseMedia();
            await base.BackPageOperate();
        }

        protected override Task OnInitialize()
        {
            // 默认背景设置
            IsShowPoster = true;
            // 默认播放文本
            CurrentTracksText = TotalTracksText = "00:00";
            // 默认听句信息
            TypeString = "1";
            // 默认按钮切换
            ViewButtonText = "视频听写";
            // 实例化对象
            ChoiceInfoList = new BindableCollection<CourseVideoExamInfoEx>();
            DictateInfoList = new BindableCollection<CourseVideoExamInfoEx>();
            // Both lists are created above before the load, because LoadCourseVideoFinishInfo
            // calls AddRange on them; the load runs behind a loading indicator.
            return LoadingDataOperateInfo(LoadCourseVideoFinishInfo(), "加载中");
        }

        /// <summary>
        /// 选择一个查看方式
        /// </summary>
        public void SelectedPageOp()
        {
            // Index 0 maps to type "1" with the dictation button text, and any other index maps to
            // type "2" with the comprehension text.
            TypeString = TopicTypeSelectedIndex == 0 ? "1" : "2";
            ViewButtonText = "视频" + (TopicTypeSelectedIndex == 0 ? "听写" : "理解");
        }

        /// <summary>
        /// 重新播放
        /// </summary>
        public async Task SliderValuePreviewMouseLeftButtonUp()
        {
            // On release the flag is cleared so position events update the slider again; the
            // player then seeks to the slider value, for example 75.5 becomes 1 min 15.5 s, and
            // after 250 ms it plays.
            isStartMove = false;
            media.Position = TimeSpan.FromSeconds(CurrentTracks);
            await Task.Delay(250);
            await media.Play();
        }

        /// <summary>
        /// 拖动过程中设置
        /// </summary>
        public void SliderValuePreviewMouseMove()
        {
            if (isStartMove)
            {
                // While dragging, only the text follows the slider: 75.5 s shows "01:15". The
                // format uses just the Minutes and Seconds components, so 3700 s shows "01:40".
                var ts = TimeSpan.FromSeconds(CurrentTracks);
                CurrentTracksText = $"{ts.Minutes:D2}:{ts.Seconds:D2}";
            }
        }

        /// <summary>
        /// 按下开始暂停一下
        /// </summary>
        public async Task SliderValuePreviewMouseLeftButtonDown()
        {
            // The flag is set before pausing so MediaPositionChanged stops overwriting
            // CurrentTracks while the user drags.
            isStartMove = true;
            await media.Pause();
        }

        /// <summary>
        /// 播放器加载成功
        /// </summary>
        public async Task PlayerLoaded(MediaElement m)
        {
            // The stored reference is used by every other handler, and all events are subscribed
            // before SetMediaPlay so the first MediaOpening and MediaReady are seen.
            media = m;
            media.MediaOpening += MediaOpeningChanged;
            media.MediaReady += MediaReadyChanged;
            media.PositionChanged += MediaPositionChanged;
            media.MediaEnded += MediaEndedChanged;
            media.MediaFailed += MediaFailedChanged;
            media.MediaStateChanged += MediaStateChanged;
            // 设置视频播放
            await SetMediaPlay();
        }

        /// <summary>
        /// 状态改变
        /// </summary>
        private void MediaStateChanged(object sender, MediaStateChangedEventArgs e)
        {
            // Play shows the pause icon and starts the hide timer; Pause shows the play icon and
            // discards the timer. Other states leave the icons unchanged.
            switch (e.MediaState)
            {
                case MediaPlaybackState.Play:
                    IsShowReset = false;
                    IsShowPlay = false;
                    IsShowPause = true;
                    KeepTimeHideIcon();
                    break;
                case MediaPlaybackState.Pause:
                    IsShowPause = false;
                    IsShowPlay = true;
                    timer?.Stop();
                    timer = null;
                    break;
            }
        }

        /// <summary>
        /// 出现错误时触发
        /// </summary>
        public void MediaFailedChanged(object sender, MediaFailedEventArgs e)
        {

        }

        /// <summary>
        /// 播放完毕时触发
        /// </summary>
        public void MediaEndedChanged(object sender, EventArgs e)
        {
            try
            {
                // At the end only the reset icon stays visible, and the hide timer is discarded so
                // it cannot change the icons later.
                IsShowReset = true;
                IsShowPlay = false;
                IsShowPause = false;
                timer?.Stop();
                timer = null;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"{this}___{ex.Message}");
            }
        }

        /// <summary>
        /// 播放进度中触发
        /// </summary>
        public void MediaPositionChanged(object sender, PositionChangedEventArgs e)
        {
            if (e != null)
            {
                var tt = e.Position;
                try
                {
                    if (currentInfo != null)
                    {
                        // End time of the highlighted sentence or question, taken from
                        // SentenceInfo or ExamInfo according to IsDictate.
                        var ct = currentInfo.IsDictate ? currentInfo.SentenceInfo.End.ConvertMinSecMilTimeString() : currentInfo.ExamInfo.End.ConvertMinSecMilTimeString();
                        // Once playback reaches or passes that end, the row returns to the default
                        // background and the highlight is released, so this check runs once per
                        // selection.
                        if (e.Position.TotalMilliseconds >= ct.TotalMilliseconds)
                        {
                            currentInfo.ResultBackgroundText = "#FFEAEAEA";
                            currentInfo = null;
                        }
                    }
                    // Progress is written only while playing and not dragging, so a drag preview
                    // or the state around a seek is not overwritten.
                    if (!isStartMove && media.MediaState == MediaPlaybackState.Play)
                    {
                        SetProgressText(tt);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"{this}___{ex.Message}");
                }
            }
        }

        /// <summary>
        /// 准备播放
        /// </summary>
        public async void MediaReadyChanged(object sender, EventArgs e)
        {
            // When MediaOpeningChanged has begun switching to the stream path, this ready event is
            // skipped; the reopened media raises its own ready event, which hides the poster and
            // plays.
            if (!isMediaDecry)
            {
                IsShowPoster = false;
                await media.Play();
            }
        }

        /// <summary>
        /// 打开视频时触发
        /// </summary>
        private async void MediaOpeningChanged(object sender, MediaOpeningEventArgs e)
        {
            if (e?.Info != null)
            {
                // 判断是否需要切换为解密播放
                isMediaDecry = !isCheckDecrypt && (e.Info.Metadata.ContainsKey("kei") || e.Info.Metadata.Values.FirstOrDefault(p => p.Contains("kei")) != null);
                if (isMediaDecry)
                {
                    await SetMediaPlay();
                }
                else
                {
                    // The slider maximum is the duration in seconds; the total text uses only its
                    // Minutes and Seconds components, for example 125 s shows "02:05".
                    TracksMaximum = e.Info.Duration.TotalSeconds;
                    TotalTracksText = $"{e.Info.Duration.Minutes:D2}:{e.Info.Duration.Seconds:D2}";
                }
            }
        }

        /// <summary>
        /// 关闭视频
        /// </summary>
        private async Task CloseMedia()
        {
            // Resources are released in order: the input stream wrapper, the underlying stream,
            // the HTTP loader, then the player. Nothing is released when PlayerLoaded has not run.
            if (media != null)
            {
                inputStream?.Dispose();
                playStream?.Close();
                hv?.CloseStream();
                await media.Close();
            }
        }

        /// <summary>
        /// 开启倒计时处理
        /// </summary>
        private void KeepTimeHideIcon()
        {
            // At most one timer exists; the callback hides both icons and discards the timer, and
            // the 8 is passed to CreateTimeKeeping as given.
            if (timer == null)
            {
                timer = CommonHelper.CreateTimeKeeping(() => { IsShowPlay = false; IsShowPause = false; timer?.Stop(); timer = null; }, 8);
            }
        }

        /// <summary>
        /// 设置播放进度文本
        /// </summary>
        private void SetProgressText(TimeSpan ts)
        {
            CurrentTracks = ts.TotalSeconds;
            CurrentTracksText = $"{ts.Minutes:D2}:{ts.Seconds:D2}";
        }

        /// <summary>
        /// 播放视频
        /// </summary>
        private async Task SetMediaPlay()
        {
            try
            {
                // Any open media is closed first, followed by a 1000 ms wait and a forced
                // collection, before the new source is opened.
                if (media.MediaState != MediaPlaybackState.Close)
                {
                    await media.Close();
                    await Task.Delay(1000);
                    GC.Collect();
                }

                if (string.IsNullOrEmpty(VideoUrl))
                {
                    NotifyInfo("播放地址错误", false);
                    return;
                }

                // The stream path is taken only when the URL is not an m3u8 playlist, the player
                // is closed or stopped, and MediaOpeningChanged has set isMediaDecry; the first
                // call always takes the direct Uri branch.
                if (!VideoUrl.Contains(".m3u8") && new[] { MediaPlaybackState.Close, MediaPlaybackState.Stop }.Contains(media.MediaState) && isMediaDecry)
                {
                    // 如果直接播放不了，走另一种播放模式
                    // 实例化播放对象
                    hv = await HttpLoadStream.CreateHttpVideo(VideoUrl);
                    playStream = await hv.GetMediaStream();
                    if (playStream != null)
                    {
                        // Setting isCheckDecrypt makes the next MediaOpening skip the metadata
                        // switch, which ends the reopen cycle; if GetMediaStream returns null,
                        // nothing is opened.
                        isCheckDecrypt = true;
                        // Rewinds the stream before it is wrapped, so the demuxer reads from the
                        // first byte.
                        playStream.Seek(0, SeekOrigin.Begin);
                        inputStream = new MediaInputStream(playStream, VideoUrl);
                        await Task.Delay(100);
                        await media.Open(inputStream);
                    }
                }
                else
                {
                    var uri =  new Uri(VideoUrl, UriKind.RelativeOrAbsolute);
                    await media.Open(uri);
                }
            }
            catch (Exception ex)
            {
                // Failures during close or open are only logged; the poster and icons stay as they
                // were.
                Logger.Error(ex, $"{this}___{ex.Message}");
            }
        }

        /// <summary>
        /// 获取视频播放完毕信息
        /// </summary>
        private async Task LoadCourseVideoFinishInfo()
        {
            // Both lists stay empty when the call returns nothing or has no Data.
            var res = await DataHandle(() => CourseService.ServiceInstance.GetCourseVideoFinishedLogInfo(LogId), true);
            if (res?.Data != null)
            {
                // 选择题
                if (res.Data.ExamLogList?.Count > 0)
                {
                    // Null entries are skipped and ExamNo is 1-based over the remaining items.
                    // Option indexes 0, 1 and 2 map to A, B and C, and every later index maps to
                    // D. AnswerColor compares Choice with Answer, and ExamTotal is
                    // ExamLogList.Count.
                    ChoiceInfoList.AddRange(res.Data.ExamLogList.Where(p => p != null).Select((p, n) => new CourseVideoExamInfoEx()
                    {
                        ExamInfo = p,
                        OptionList = p.Option?.Select((o, i) => new CourseVideoExamOptionInfo() { Id = p.Id, OptionNo = i == 0 ? "A" : i == 1 ? "B" : i == 2 ? "C" : "D", OptionText = o }).ToBindableCollection(),
                        IsDictate = false,
                        UserAnswer = p.Choice,
                        AnswerColor = p.Choice == p.Answer ? "#FF0099FF" : "#FFFF0000",
                        ExamNo = n + 1,
                        ExamTotal = res.Data.ExamLogList?.Count ?? 0,
                        ResultBackgroundText = "#FFEAEAEA"
                    }));
                }
                // 听写题
                if (res.Data.SentenceLogList?.Count > 0)
                {
                    // Only sentences with at least one fill word are kept; numbering and ExamTotal
                    // use this filtered sequence, so 5 sentences with 2 lacking fill words give
                    // ExamNo 1 to 3 and a total of 3.
                    var rlist = res.Data.SentenceLogList.Where(p => p != null && p.FillWordList?.Count > 0);
                    DictateInfoList.AddRange(rlist?.Select((p, n) => new CourseVideoExamInfoEx() { SentenceInfo = p, IsDictate = true, ExamNo = n + 1, ExamTotal = rlist?.Count() ?? 0, ResultBackgroundText = "#FFEAEAEA" }));
                }
            }
        }
    }
}
