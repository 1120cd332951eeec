/*
 * Plays one course video in a shared player held by MediaPlayerManager and exposes dependency
 * properties that a host view sets to load a URL, seek to sentences, run a quiz mode, stop or save
 * the stream. On each load the control binds its title and subtitle text blocks and registers its
 * opening, ready, position, ended, failed and state callbacks with the manager. MediaOpening reads
 * the metadata; flagged media is reopened through an HTTP-loaded stream in SetMediaPlay, and other
 * media is started by MediaReady. Position updates move the slider and advance senIndex, which the
 * previous and next buttons and sentence-point changes also set through SetPlaySentence. Three
 * dispatcher timers hide the controls, the bars and the cursor after idle time, and ReTimeKeeping
 * restarts them after each user action.
 */
using QuaroDor;
using ValdaTor;
using RenraVex;
using RaldaVel.Media;
using RalletraControl.Common;
using RalletraControl.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace RalriRel
{
    /// <summary>
    /// CourseVideoPlayer.xaml 的交互逻辑
    /// </summary>
    public partial class CourseVideoPlayer : UserControl
    {
        /// <summary>
        /// Taken from DataContext on every Loaded. Every use is null-conditional. It is cast to
        /// CourseVideoDetailViewModel wherever sentence, subtitle or load callbacks are needed.
        /// </summary>
        private ViewModelBase vm;
        public static readonly DependencyProperty VideoTitleProperty = DependencyProperty.Register("VideoTitle", typeof(string), typeof(CourseVideoPlayer), new PropertyMetadata(null));
        /// <summary>
        /// A non-empty value goes to imgPreload, except the value "-1", which leaves the current
        /// poster in place.
        /// </summary>
        public static readonly DependencyProperty PosterImageProperty = DependencyProperty.Register("PosterImage", typeof(string), typeof(CourseVideoPlayer), new PropertyMetadata(null, OnPosterImageChanged));
        /// <summary>
        /// Any non-empty new URL starts SetMediaPlay at once, so a host only has to set this
        /// property to load a video.
        /// </summary>
        public static readonly DependencyProperty PlayUrlProperty = DependencyProperty.Register("PlayUrl", typeof(string), typeof(CourseVideoPlayer), new PropertyMetadata(null, OnPlayUrlChanged));
        #region Test
        /// <summary>
        /// Sentence start times in milliseconds, one entry per sentence. They are compared with
        /// Position.TotalMilliseconds, and senIndex is an index into this list.
        /// </summary>
        public static readonly DependencyProperty SentenceTimeCodeListProperty = DependencyProperty.Register("SentenceTimeCodeList", typeof(IEnumerable<double>), typeof(CourseVideoPlayer), new PropertyMetadata(null));
        /// <summary>
        /// The callback seeks only when the value actually changes, as WPF dependency properties
        /// work. Setting the same start point twice does not seek again.
        /// </summary>
        public static readonly DependencyProperty SentenceStartPointProperty = DependencyProperty.Register("SentenceStartPoint", typeof(double), typeof(CourseVideoPlayer), new PropertyMetadata(0.0, OnSentenceStartPointChanged));
        /// <summary>
        /// Also in milliseconds. When IsSentencePause is set, MediaPositionChanged pauses once the
        /// position passes this point. Any value of -1 or lower turns that check off.
        /// </summary>
        public static readonly DependencyProperty SentenceEndPointProperty = DependencyProperty.Register("SentenceEndPoint", typeof(double), typeof(CourseVideoPlayer), new PropertyMetadata(0.0));
        public static readonly DependencyProperty IsSentencePauseProperty = DependencyProperty.Register("IsSentencePause", typeof(bool), typeof(CourseVideoPlayer), new PropertyMetadata(false));
        public static readonly DependencyProperty IsTestProperty = DependencyProperty.Register("IsTest", typeof(bool), typeof(CourseVideoPlayer), new PropertyMetadata(false, OnIsTestChanged));
        public static readonly DependencyProperty EnglishSubtitleProperty = DependencyProperty.Register("EnglishSubtitle", typeof(string), typeof(CourseVideoPlayer), new PropertyMetadata(null));
        /// <summary>
        /// Only the change to true starts playback. A host has to set the property back to false
        /// before it can trigger playback again.
        /// </summary>
        public static readonly DependencyProperty IsAnswerStartPlayProperty = DependencyProperty.Register("IsAnswerStartPlay", typeof(bool), typeof(CourseVideoPlayer), new PropertyMetadata(false, OnIsAnswerStartPlayChanged));
        /// <summary>
        /// Like IsAnswerStartPlay, this acts only on the change to true. It pauses playback and
        /// rewinds to zero.
        /// </summary>
        public static readonly DependencyProperty IsQuitTestProperty = DependencyProperty.Register("IsQuitTest", typeof(bool), typeof(CourseVideoPlayer), new PropertyMetadata(false, OnIsQuitTestChanged));
        #endregion
        public static readonly DependencyProperty SentenceEnglishProperty = DependencyProperty.Register("SentenceEnglish", typeof(string), typeof(CourseVideoPlayer), new PropertyMetadata(null));
        public static readonly DependencyProperty SentenceChineseProperty = DependencyProperty.Register("SentenceChinese", typeof(string), typeof(CourseVideoPlayer), new PropertyMetadata(null));
        public static readonly DependencyProperty IsFullTextViewProperty = DependencyProperty.Register("IsFullTextView", typeof(bool), typeof(CourseVideoPlayer), new PropertyMetadata(false, OnIsFullTextViewChanged));
        public static readonly DependencyProperty IsStopPlayProperty = DependencyProperty.Register("IsStopPlay", typeof(bool), typeof(CourseVideoPlayer), new PropertyMetadata(false, OnIsStopPlayChanged));
        /// <summary>
        /// On the change to true, the current playStream is written under the Temp folder; see
        /// OnIsTempSaveChanged.
        /// </summary>
        public static readonly DependencyProperty IsTempSaveProperty = DependencyProperty.Register("IsTempSave", typeof(bool), typeof(CourseVideoPlayer), new PropertyMetadata(false, OnIsTempSaveChanged));

        /// <summary>
        /// Set by SetMediaPlay once it has opened the stream. After that, MediaOpening no longer
        /// flags the media, so the reopened stream goes on to MediaReady instead of being reopened
        /// again.
        /// </summary>
        bool isCheckDecrypt;//是否检查过加密视频
        /// <summary>
        /// Set by MediaOpening. While it is true, MediaReady does nothing and SetMediaPlay takes
        /// the stream path. PlayResetMouseLeftButtonUp clears it together with isCheckDecrypt.
        /// </summary>
        bool isMediaDecry;
        /// <summary>
        /// The HTTP loader, the stream it returns and the wrapper the player reads from. CloseInfo
        /// releases all three.
        /// </summary>
        private HttpLoadStream hv;
        private Stream playStream;
        private MediaInputStream inputStream;
        /// <summary>
        /// Recorded when full screen begins, from the window width, and used when full screen ends.
        /// </summary>
        private bool isHasMagin;
        private bool isFull;
        /// <summary>
        /// Each timer field is null when that timer is not running. The TimeKeeping methods create
        /// a timer only while its field is null and set the field back to null when they stop it.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer clickOpTimer;
        private System.Windows.Threading.DispatcherTimer contentTimer;
        System.Windows.Threading.DispatcherTimer cursorTimer;
        bool isHide;
        /// <summary>
        /// The last mouse point seen by the cursor timer. HaveUsedTo compares it with the current
        /// point and updates it.
        /// </summary>
        Point mousePosition;
        /// <summary>
        /// Counts cursor-timer ticks without mouse movement. The cursor is hidden when it reaches
        /// 10.
        /// </summary>
        int checkCount;
        /// <summary>
        /// While true, MediaPositionChanged ignores updates. This keeps slider drags and sentence
        /// seeks from being overwritten or from moving senIndex.
        /// </summary>
        private bool isStartMove;
        private bool handlersHooked;
        /// <summary>
        /// Index of the current sentence in SentenceTimeCodeList. The previous and next buttons
        /// require it to be above -1.
        /// </summary>
        int senIndex;
        /// <summary>
        /// The Close state shows the error overlay only once the video has been ready.
        /// </summary>
        bool isReady;//视频是否准备就绪了
        /// <summary>
        /// Set by MediaEnded. The reset button then rewinds the stopped player instead of reopening
        /// the media.
        /// </summary>
        bool isPlayFinished;//视频已经播放完成了

        public CourseVideoPlayer()
        {
            InitializeComponent();
            // Loaded runs on every load, so it is where the shared manager's callbacks are pointed
            // back at this control.
            this.Loaded += CourseVideoPlayerLoaded;
            this.Unloaded += CourseVideoPlayerUnloaded;
        }

        public bool IsTempSave
        {
            get { return (bool)GetValue(IsTempSaveProperty); }
            set { SetValue(IsTempSaveProperty, value); }
        }

        public bool IsStopPlay
        {
            get { return (bool)GetValue(IsStopPlayProperty); }
            set { SetValue(IsStopPlayProperty, value); }
        }

        public bool IsFullTextView
        {
            get { return (bool)GetValue(IsFullTextViewProperty); }
            set { SetValue(IsFullTextViewProperty, value); }
        }

        public string SentenceChinese
        {
            get { return (string)GetValue(SentenceChineseProperty); }
            set { SetValue(SentenceChineseProperty, value); }
        }

        public string SentenceEnglish
        {
            get { return (string)GetValue(SentenceEnglishProperty); }
            set { SetValue(SentenceEnglishProperty, value); }
        }

        public bool IsQuitTest
        {
            get { return (bool)GetValue(IsQuitTestProperty); }
            set { SetValue(IsQuitTestProperty, value); }
        }

        public bool IsAnswerStartPlay
        {
            get { return (bool)GetValue(IsAnswerStartPlayProperty); }
            set { SetValue(IsAnswerStartPlayProperty, value); }
        }

        public string EnglishSubtitle
        {
            get { return (string)GetValue(EnglishSubtitleProperty); }
            set { SetValue(EnglishSubtitleProperty, value); }
        }

        public bool IsTest
        {
            get { return (bool)GetValue(IsTestProperty); }
            set { SetValue(IsTestProperty, value); }
        }

        public bool IsSentencePause
        {
            get { return (bool)GetValue(IsSentencePauseProperty); }
            set { SetValue(IsSentencePauseProperty, value); }
        }

        public double SentenceEndPoint
        {
            get { return (double)GetValue(SentenceEndPointProperty); }
            set { SetValue(SentenceEndPointProperty, value); }
        }

        public double SentenceStartPoint
        {
            get { return (double)GetValue(SentenceStartPointProperty); }
            set { SetValue(SentenceStartPointProperty, value); }
        }

        public IEnumerable<double> SentenceTimeCodeList
        {
            get { return (IEnumerable<double>)GetValue(SentenceTimeCodeListProperty); }
            set { SetValue(SentenceTimeCodeListProperty, value); }
        }

        public string PlayUrl
        {
            get { return (string)GetValue(PlayUrlProperty); }
            set { SetValue(PlayUrlProperty, value); }
        }

        public string PosterImage
        {
            get { return (string)GetValue(PosterImageProperty); }
            set { SetValue(PosterImageProperty, value); }
        }

        public string VideoTitle
        {
            get { return (string)GetValue(VideoTitleProperty); }
            set { SetValue(VideoTitleProperty, value); }
        }

        private static async void OnIsTempSaveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The output name comes from the URL's file name without its extension. For example,
            // ".../lesson1.m3u8" gives Temp\tcvlesson1 under the application base directory.
            // Nothing is written when that file already exists.
            if (e.NewValue is bool newBool && newBool)
            {
                CourseVideoPlayer con = d as CourseVideoPlayer;
                string fileName = Path.GetFileNameWithoutExtension(con.PlayUrl);
                var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", "tcv" + fileName);
                if (!File.Exists(dir))
                {
                    await CommonHelper.SaveStreamToFile(con.playStream, dir);
                }
            }
        }

        private static async void OnIsStopPlayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Stops the player, waits 200 ms, then resets the progress text and the position to
            // zero. Only the change to true acts.
            if (e.NewValue is bool newBool && newBool)
            {
                var ctol = d as CourseVideoPlayer;
                await QuaroDor.MediaPlayerManager.ManagerInstance.MediaPlayer.Stop();
                await System.Threading.Tasks.Task.Delay(200);
                ctol.SetProgressText(TimeSpan.Zero);
                QuaroDor.MediaPlayerManager.ManagerInstance.MediaPlayer.Position = TimeSpan.FromMilliseconds(0.0);
            }
        }

        private static void OnIsFullTextViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool newBool)
            {
                // For either true or false, the subtitle mode is set back to 1 (both lines) and
                // the matching srtf1 image is shown. The toggle button is visible only in the
                // full-text view.
                CourseVideoPlayer ctol = d as CourseVideoPlayer;
                ctol.imgSrt.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/srtf1.png"));
                ctol.imgSrt.Visibility = (newBool ? Visibility.Visible : Visibility.Collapsed);
                ctol.fullSrt = 1;
                
            }
        }

        private static async void OnIsQuitTestChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool newBool && newBool)
            {
                // Pauses through the same handler as the pause button, so bdTestPlay is shown
                // again in quiz mode.
                CourseVideoPlayer ctol = (d as CourseVideoPlayer);
                ctol.PauseMouseLeftButtonUp(ctol, null);
                // ConfigureAwait(true) keeps the continuation on the UI thread, which the slider
                // and text block updates require.
                await System.Threading.Tasks.Task.Delay(250).ConfigureAwait(true);
                ctol.SetProgressText(TimeSpan.Zero);
                QuaroDor.MediaPlayerManager.ManagerInstance.MediaPlayer.Position = TimeSpan.FromMilliseconds(0.0);
            }
        }

        private static async void OnIsAnswerStartPlayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool newBool && newBool)
            {
                CourseVideoPlayer ctol = (d as CourseVideoPlayer);
                // The 250 ms wait comes before the play handler. That handler replays the sentence
                // from SentenceStartPoint when the position has passed SentenceEndPoint.
                await System.Threading.Tasks.Task.Delay(250);
                ctol.PlayMouseLeftButtonUp(ctol, null);
            }
        }

        private static void OnIsTestChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Quiz mode hides the content controls, the bottom bar and the reset button, and shows
            // the quiz bottom panel and the bdTestPlay button. Turning it off reverses each of
            // these.
            if (e.NewValue is bool newBool)
            {
                (d as CourseVideoPlayer).gdContentOp.Visibility = (newBool ? Visibility.Collapsed : Visibility.Visible);
                CourseVideoPlayer ctol = d as CourseVideoPlayer;
                ctol.gdBottomPanel.Visibility = (newBool ? Visibility.Collapsed : Visibility.Visible);
                ctol.gdTopicBottomPanel.Visibility = (newBool ? Visibility.Visible : Visibility.Collapsed);
                ctol.gdReset.Visibility = (newBool ? Visibility.Collapsed : Visibility.Visible);
                ctol.bdTestPlay.Visibility = (newBool ? Visibility.Visible : Visibility.Collapsed);
            }

        }
        #region 句子开始/结束
        private static async void OnSentenceStartPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CourseVideoPlayer ctol = d as CourseVideoPlayer;
            if (e.NewValue is double sPoint)
            {
                // Values of -1 or lower are ignored, and so is a change made while the manager has
                // no player.
                if (sPoint > -1.0 && QuaroDor.MediaPlayerManager.ManagerInstance.MediaPlayer != null)
                {
                   ctol.gdPlayError.Visibility = Visibility.Collapsed;
                    // In quiz mode the player pauses first, then seeks directly to
                    // SentenceStartPoint through index -1. SetPlaySentence does not auto-play in
                    // quiz mode, so the quiz play button starts the sentence.
                    if (ctol.IsTest)
                    {
                        ctol.PauseMouseLeftButtonUp(ctol, null);
                        await System.Threading.Tasks.Task.Delay(200);
                        await ctol.SetPlaySentence(-1);
                    }
                    else
                    {
                        // The start point is looked up in the time-code list. For example, list
                        // {0, 4200, 9100} with start 4200 gives index 1, so SetPlaySentence(1)
                        // seeks there and sets senIndex. With no list the index is -1, which seeks
                        // to SentenceStartPoint.
                        var indexO= ctol.SentenceTimeCodeList?.FindIndex((double p) => p == sPoint);
                        var index = indexO??-1;
                        await ctol.SetPlaySentence(index);
                    }
                }
            }
        }
        #endregion

        private static void OnPlayUrlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewValue?.ToString()))
            {
                (d as CourseVideoPlayer)?.SetMediaPlay();
            }
        }

        private static void OnPosterImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is string poster && !string.IsNullOrEmpty(poster))
            {
                var vp = d as CourseVideoPlayer;
                if (poster != "-1")
                {
                    vp.imgPreload.Source = poster;
                }
            }
        }

        public event EventHandler<RenraVex.SolnoroBaseEventArgs> FullScreenChanged;

        public event EventHandler<RenraVex.SolnoroBaseEventArgs> PlaySentencePosition;
        #region 内部
        #region
        private void TopicSlowMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Toggles between 0.7 and 1. The image path gets an "n" infix when the speed returns
            // to normal. Unlike the main slow button, this quiz-panel button does not restart the
            // idle timers.
            var isSlow = MediaPlayerManager.ManagerInstance.MediaPlayer.SpeedRatio < 1;
            MediaPlayerManager.ManagerInstance.MediaPlayer.SpeedRatio = isSlow ? 1 : 0.7;
            imgTopicSlow.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri($"pack://application:,,,/Images/coursetopicvideo{(isSlow ? "n" : "")}slow.png", UriKind.RelativeOrAbsolute));
            vm?.NotifyInfo($"已{((isSlow ? "关闭" : "开启"))}慢速播放模式", false);
        }

        /// <summary>
        /// Clears the decrypt flags and isReady and shows the poster and spinner, so the next
        /// opening is checked from scratch.
        /// </summary>
        private async void PlayResetMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gdPlayError.Visibility = Visibility.Collapsed;
            scLoading.IsRunning = true;
            gdPoster.Visibility = Visibility.Visible;
            isCheckDecrypt = false;
             isMediaDecry = false;
            isReady = false;
            // After a finished video, the player is only rewound and MediaReady is called
            // directly, which plays from zero without reopening. In every other state the media is
            // closed and reopened.
            if (MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState == Unosquare.FFME.Common.MediaPlaybackState.Stop && isPlayFinished)
            {
                MediaPlayerManager.ManagerInstance.MediaPlayer.Position = TimeSpan.Zero;
                await Task.Delay(200);
                senIndex = 0;
                MediaReady();
                isPlayFinished = false;
            }
            else
            {
                await CloseInfo();
                await SetMediaPlay();
            }
        }

        private async void PrevSentenceMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Needs a non-empty time-code list and a valid senIndex. At index 0 a notice is shown
            // and nothing seeks.
            if (SentenceTimeCodeList?.Count() > 0 && senIndex > -1)
            {
                if (senIndex < 1)
                {
                    vm?.NotifyInfo("已经是第一句了", false);
                }
                else
                {
                    // The index is decremented before the seek. For example, senIndex 2 seeks to
                    // the time code at index 1. The view model then gets operation code 1 here and
                    // code 2 in the next-sentence handler.
                    await SetPlaySentence(--senIndex);
                    var sc = vm as ZalriVik.ViewModels.CourseVideoDetailViewModel;
                    sc?.SentenceOperate(1);
                }
                ReTimeKeeping();
            }
        }

        private async void NextSentenceMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (SentenceTimeCodeList?.Count() > 0 && senIndex > -1)
            {
                // With five time codes the last index is 4. Once senIndex reaches 4, a notice is
                // shown instead of seeking.
                if (senIndex >= SentenceTimeCodeList.Count() - 1)
                {
                    vm?.NotifyInfo("已经是最后一句了", false);
                }
                else
                {
                    await SetPlaySentence(++senIndex);
                    var sc = vm as ZalriVik.ViewModels.CourseVideoDetailViewModel;
                    sc?.SentenceOperate(2);
                }
                ReTimeKeeping();
            }
        }

        private async void PauseMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // In quiz mode the bdTestPlay button is shown again, because MediaStateChanged hides
            // it only on Play. Otherwise the idle timers restart.
            await MediaPlayerManager.ManagerInstance.MediaPlayer.Pause();
            if (IsTest)
            {
                bdTestPlay.Visibility = Visibility.Visible;
            }
            else
            {
                ReTimeKeeping();
            }
        }

        private async void PlayMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsTest)
            {
                // In quiz mode, a position at or past the sentence end is moved back to the start
                // before Play. For example, start 4200, end 9100 and position 9150 seeks to 4200,
                // waits 200 ms and replays that one sentence.
                if (MediaPlayerManager.ManagerInstance.MediaPlayer.Position.TotalMilliseconds >= SentenceEndPoint)
                {
                    MediaPlayerManager.ManagerInstance.MediaPlayer.Position = TimeSpan.FromMilliseconds(SentenceStartPoint);
                    await Task.Delay(200);
                }
                bdTestPlay.Visibility = Visibility.Collapsed;
            }
            else
            {
                ReTimeKeeping();
            }
            await MediaPlayerManager.ManagerInstance.MediaPlayer.Play();
        }
        #endregion

        /// <summary>
        /// Subtitle mode, cycled 1 to 4 by the subtitle button. It starts at 0.
        /// </summary>
        private int fullSrt;
        private void SrtMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Cycles 0→1→2→3→4→1. The value picks the image srtf1 to srtf4 and is passed to the
            // view model.
            fullSrt = fullSrt + 1;
            fullSrt = fullSrt > 4 ? 1 : fullSrt;
            imgSrt.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri($"pack://application:,,,/Images/srtf{fullSrt}.png"));
            if (isFull)
            {
                // The full-screen text blocks change only while in full screen. Mode 1 shows both
                // lines, 2 English only, 3 Chinese only and 4 neither.
                tbFullEnSrt.Visibility = new int[] { 1, 2 }.Contains(fullSrt) ? Visibility.Visible : Visibility.Collapsed;
                tbFullCnSrt.Visibility = new int[] { 1, 3 }.Contains(fullSrt) ? Visibility.Visible : Visibility.Collapsed;
            }
            if (vm is ZalriVik.ViewModels.CourseVideoDetailViewModel c)
            {
                c.SentenceSrtOperate(fullSrt);
            }
            ReTimeKeeping();
        }

        private void SlowMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Same toggle as the quiz slow button, but it uses the coursevideo images and restarts
            // the idle timers.
            var isSlow = MediaPlayerManager.ManagerInstance.MediaPlayer.SpeedRatio < 1;
            MediaPlayerManager.ManagerInstance.MediaPlayer.SpeedRatio = isSlow ? 1 : 0.7;
            imgSlow.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri($"pack://application:,,,/Images/coursevideo{(isSlow ? "n" : "")}slow.png", UriKind.RelativeOrAbsolute));
            vm?.NotifyInfo($"已{((isSlow ? "关闭" : "开启"))}慢速播放模式", false);
            ReTimeKeeping();
        }

        /// <summary>
        /// 全屏/退出全屏
        /// </summary>
        private void FullScreenMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isFull = !isFull;
            // The full-screen subtitles follow the subtitle mode (0 or 1 both lines, 2 English,
            // 3 Chinese, 4 none) and are not shown in quiz mode; outside full screen they are
            // hidden.
            tbFullEnSrt.Visibility = isFull && !IsTest && new int[] { 0, 1, 2 }.Contains(fullSrt) ? Visibility.Visible : Visibility.Collapsed;
            tbFullCnSrt.Visibility = isFull && !IsTest && new int[] { 0, 1, 3 }.Contains(fullSrt) ? Visibility.Visible : Visibility.Collapsed;
            // Leaving full screen brings back the bars that the full-screen timer may have hidden.
            if (!isFull && !IsTest && gdTopPanel.Visibility == Visibility.Collapsed)
            {
                BeginStoryBoard("ShowTopBottom");
            }
            // The host view (CourseVideoDetailViewModel.FullScreenOperate) widens the video.
            FullScreenChanged?.Invoke(this, new SolnoroBaseEventArgs { BoolValue = isFull });
            // The window changes apply only when the control is hosted in an OtherContentView
            // whose DataContext is an OtherContentViewModel. Otherwise only the event and the
            // timers respond.
            var window = Window.GetWindow(this) as ValdaTor.Views.OtherContentView;
            if (window != null)
            {
                var wvm = window.DataContext as ValdaTor.ViewModels.OtherContentViewModel;
                if (wvm != null)
                {
                    wvm.IsHideOperateTools = isFull;
                    // A window that was already wide when full screen began keeps no margin
                    // after it ends.
                    if (isFull)
                        isHasMagin = window.ActualWidth > 920;
                    // For example, entering full screen at width 1000 sets isHasMagin, so the
                    // window has margin 0 after full screen ends. At width 800 it gets back a
                    // margin of 10.
                    window.Margin = isFull || isHasMagin ? new Thickness(0) : new Thickness(10);
                    window.WindowState = isFull ? WindowState.Maximized : WindowState.Normal;
                }
            }
            // The mouse position is taken now, so the cursor timer counts idle time from the
            // switch; both timers restart.
            mousePosition = QuaroDor.Common.GetMousePoint();
            ReTimeKeeping();
        }

        /// <summary>
        /// 点击画面: 单击显示/隐藏操作按钮, 双击全屏/退出全屏
        /// </summary>
        private void MediaPlayerMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Quiz mode has its own play button and no bars to show.
            if (IsTest)
                return;
            if (e.ClickCount > 1)
            {
                // The single click's toggle waits 0.2 s in TimeKeepingClickOp; a second click
                // within that time cancels it, so a double click only switches full screen.
                TimeKeepingClickOp(true);
                FullScreenMouseLeftButtonUp(imgFullScreen, e);
            }
            else
            {
                TimeKeepingClickOp(false);
            }
        }

        private async void SliderValuePreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clears the drag flag first so position updates resume. It then waits, seeks to the
            // slider value in seconds, waits again and plays, so playback resumes even when it was
            // paused before the drag.
            isStartMove = false;
            await Task.Delay(200);
            QuaroDor.MediaPlayerManager.ManagerInstance.MediaPlayer.Position = TimeSpan.FromSeconds(sliderValue.Value);
            await Task.Delay(200);
            await MediaPlayerManager.ManagerInstance.MediaPlayer.Play();
            ReTimeKeeping();
        }

        private void SliderValuePreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Only during a drag: the current-time text previews the slider value. For example,
            // 125.4 s shows as "02:05".
            if (isStartMove)
            {
                TimeSpan ts = TimeSpan.FromSeconds(sliderValue.Value);
                tbCurrent.Text = $"{ts.Minutes:D2}:{ts.Seconds:D2}";
            }
        }

        private async void SliderValuePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A drag starts only while sliderMask is collapsed. Starting one pauses playback, and
            // MediaPositionChanged stops moving the slider until release.
            if ( sliderMask.Visibility == Visibility.Collapsed)
            {
                isStartMove = true;
                await MediaPlayerManager.ManagerInstance.MediaPlayer.Pause();
            }
        }

        private async void ViewBackClick(object sender, RoutedEventArgs e)
        {
            // Outside quiz mode and the full-text view, the media and streams are closed and the
            // player is removed from the manager before navigating back. In those two modes the
            // player is left in place.
            if (!IsTest && !IsFullTextView)
            {
                await CloseInfo();
                MediaPlayerManager.ManagerInstance.RemovePlayer();
            }
            await vm?.BackPage();
        }

        private void CourseVideoPlayerUnloaded(object sender, RoutedEventArgs e)
        {
        }

        private void CourseVideoPlayerLoaded(object sender, RoutedEventArgs e)
        {
            // The view model is read again on every load, so a new DataContext is picked up when
            // the control is reloaded.
            vm = this.DataContext as ViewModelBase;

            tbTopTitle.SetBinding(TextBlock.TextProperty, new Binding { Source = this, Path = new PropertyPath("VideoTitle") });
            tbEnSrt.SetBinding(TextBlock.TextProperty, new Binding { Source = this, Path = new PropertyPath("EnglishSubtitle") });
            tbFullEnSrt.SetBinding(TextBlock.TextProperty, new Binding { Source = this, Path = new PropertyPath("SentenceEnglish") });
            tbFullCnSrt.SetBinding(TextBlock.TextProperty, new Binding { Source = this, Path = new PropertyPath("SentenceChinese") });
            // The shared player is placed in gdMediaPlayer, and each callback below is replaced.
            // The latest loaded control therefore receives all player events.
            MediaPlayerManager.ManagerInstance.InitlizePlayer(gdMediaPlayer);
            MediaPlayerManager.ManagerInstance.Opening = MediaOpening;
            MediaPlayerManager.ManagerInstance.Ready = MediaReady;
            MediaPlayerManager.ManagerInstance.PositionChanged = MediaPositionChanged;
            MediaPlayerManager.ManagerInstance.Ended = MediaEnded;
            MediaPlayerManager.ManagerInstance.Failed = MediaFailed;
            MediaPlayerManager.ManagerInstance.StateChanged = MediaStateChanged;
            // The control's own handlers are hooked on the first load only.
            if (handlersHooked)
                return;
            handlersHooked = true;
            this.btnBack.Click += ViewBackClick;
            this.gdMediaPlayer.MouseLeftButtonDown += MediaPlayerMouseLeftButtonDown;
            this.sliderValue.SCPreviewMouseLeftButtonDown += SliderValuePreviewMouseLeftButtonDown;
            this.sliderValue.PreviewMouseLeftButtonUp += SliderValuePreviewMouseLeftButtonUp;
            this.sliderValue.PreviewMouseMove += SliderValuePreviewMouseMove;
            imgFullScreen.MouseLeftButtonUp += FullScreenMouseLeftButtonUp;
            imgSlow.MouseLeftButtonUp += SlowMouseLeftButtonUp;
            bdPlay.MouseLeftButtonUp += PlayMouseLeftButtonUp;
            bdPause.MouseLeftButtonUp += PauseMouseLeftButtonUp;
            bdNext.MouseLeftButtonUp += NextSentenceMouseLeftButtonUp;
            bdPrev.MouseLeftButtonUp += PrevSentenceMouseLeftButtonUp;
            gdReset.MouseLeftButtonUp += PlayResetMouseLeftButtonUp;
            imgTopicSlow.MouseLeftButtonUp += TopicSlowMouseLeftButtonUp;
            bdTestPlay.MouseLeftButtonUp += PlayMouseLeftButtonUp;
            imgSrt.MouseLeftButtonUp += SrtMouseLeftButtonUp;
        }
        /// <summary>
        /// Runs its updates through Dispatcher.Invoke so the button and overlay changes happen on
        /// the UI thread. Exceptions are logged, not rethrown.
        /// </summary>
        public void MediaStateChanged(Unosquare.FFME.Common.MediaPlaybackState state)
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    switch (state)
                    {
                        case Unosquare.FFME.Common.MediaPlaybackState.Play:
                            bdPlay.Visibility = Visibility.Collapsed;
                            bdPause.Visibility = Visibility.Visible;
                            bdTestPlay.Visibility = Visibility.Collapsed;
                            break;
                        case Unosquare.FFME.Common.MediaPlaybackState.Pause:
                            bdPause.Visibility = Visibility.Collapsed;
                            bdPlay.Visibility = Visibility.Visible;
                            break;
                        case Unosquare.FFME.Common.MediaPlaybackState.Close:
                            // A Close before the video was ready is ignored, so the close done by
                            // SetMediaPlay before opening does not show an error.
                            if (isReady)
                            {
                                gdPlayError.Visibility = Visibility.Visible;
                                if (vm is ZalriVik.ViewModels.CourseVideoDetailViewModel cc)
                                {
                                    cc.MediaPlayLoadInfo(false);
                                }
                            }
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                vm?.Logger.Error(ex, $"{this.ToString()}___{ex.Message}");
            }
        }

        public void MediaFailed()
        {
            try
            {
                // Only the extension ".swf" gets the format message. Every other failure shows the
                // network message. After that the error overlay is shown and the poster and
                // spinner are hidden.
                if (new string[] { ".swf" }.Contains(Path.GetExtension(PlayUrl)))
                {
                    vm?.NotifyInfo("播放格式错误", false);
                }
                else
                {
                    vm?.NotifyInfo("播放错误,请检查网络链接", false);
                }
                this.Dispatcher.Invoke(() =>
                {
                    gdPlayError.Visibility = Visibility.Visible;
                    gdPoster.Visibility = Visibility.Collapsed;
                    scLoading.IsRunning = false;
                });
            }
            catch (Exception ex)
            {
                vm?.Logger.Error(ex, $"{this.ToString()}___{ex.Message}");
            }
        }


        public void MediaEnded()
        {
            try
            {
                // isPlayFinished is set so the reset button takes its rewind path. The view
                // model's finish handler is awaited inside the dispatcher callback.
                this.Dispatcher.Invoke(async () =>
                {
                    isPlayFinished = true;
                    gdPlayError.Visibility = Visibility.Visible;
                    if (vm is ZalriVik.ViewModels.CourseVideoDetailViewModel c)
                    {
                       await c.MediaPlayFinised();
                    }
                });
            }
            catch (Exception ex)
            {
                vm?.Logger.Error(ex, $"{this.ToString()}___{ex.Message}");
            }
        }

        public void MediaPositionChanged(TimeSpan ts)
        {
            try
            {
                // Updates are ignored during a drag or seek and when the player is not in the Play
                // state.
                if (!isStartMove && MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState == Unosquare.FFME.Common.MediaPlaybackState.Play)
                {
                    this.SetProgressText(ts);
                    // The sentence-end check takes priority. When it fires, senIndex does not move
                    // on that update.
                    if (SentenceEndPoint > -1.0 && ts.TotalMilliseconds > SentenceEndPoint && IsSentencePause)
                    {
                        PauseMouseLeftButtonUp(this, null);
                    }
                    else if (!IsTest && (SentenceTimeCodeList?.Count() > 0) && senIndex < SentenceTimeCodeList.Count() - 1 && ts.TotalMilliseconds > SentenceTimeCodeList.ElementAtOrDefault(senIndex +1))
                    {
                        // With sentence pause on, playback stops at the boundary; senIndex moves
                        // to the next sentence either way, so Play continues from there.
                        if (IsSentencePause)
                        {
                            PauseMouseLeftButtonUp(this, null);
                        }
                        senIndex++;
                    }
                    // Raised for every handled update with the position in milliseconds, after the
                    // slider and senIndex have been updated.
                    PlaySentencePosition?.Invoke(this, new SolnoroBaseEventArgs { DoubleValue = ts.TotalMilliseconds });
                }
            }
            catch (Exception ex)
            {
                vm?.Logger.Error(ex, $"{this.ToString()}___{ex.Message}");
            }
        }

        public async void MediaReady()
        {
            // While the media is flagged for the stream path, readiness is ignored, because
            // SetMediaPlay is about to reopen it.
            if (!isMediaDecry)
            {
                isReady = true;
                gdPlayError.Visibility = Visibility.Collapsed;
                gdPoster.Visibility = Visibility.Collapsed;
                scLoading.IsRunning = false;
                await QuaroDor.MediaPlayerManager.ManagerInstance.MediaPlayer.Play();
                if (vm is ZalriVik.ViewModels.CourseVideoDetailViewModel cc)
                {
                    cc.MediaPlayLoadInfo(true);
                }
            
            }

        }

        public async void MediaOpening(Unosquare.FFME.Common.MediaInfo info)
        {
            if (info != null)
            {
                // The media is flagged only before the first check. It is flagged when the
                // metadata has the key "kei" or any metadata value contains "kei".
                isMediaDecry =!isCheckDecrypt&& (info.Metadata.ContainsKey("kei") || (info.Metadata.Values.FirstOrDefault((string p) => p.Contains("kei"))) != null);
                if (isMediaDecry)
                {
                    // Dispatcher.Invoke returns the Task from SetMediaPlay, so the reopen is
                    // awaited on the UI thread.
                    await this.Dispatcher.Invoke(()=>SetMediaPlay());
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                   {
                       // The slider maximum is in seconds, matching SetProgressText and the
                       // slider-drag seek.
                       sliderValue.Maximum = info.Duration.TotalSeconds;
                       tbTotal.Text = string.Format("{0:D2}:{1:D2}", info.Duration.Minutes, info.Duration.Seconds);
                   });
                }
            }
        }


        private async Task SetPlaySentence(int index)
        {
            // Holding isStartMove during the seek and the 200 ms wait keeps MediaPositionChanged
            // from moving the slider or senIndex before the new position settles.
            isStartMove = true;
            if (index > -1)
            {
                senIndex = index;
                // ElementAtOrDefault gives 0 for an index past the end, so such an index seeks to
                // the start of the video.
                MediaPlayerManager.ManagerInstance.MediaPlayer.Position = TimeSpan.FromMilliseconds(SentenceTimeCodeList.ElementAtOrDefault(senIndex));
                await Task.Delay(200);
                // Outside quiz mode, a paused, stopped or manual player is started after the seek.
                // A playing player simply continues from the new position.
                if (!IsTest && new[] { Unosquare.FFME.Common.MediaPlaybackState.Pause, Unosquare.FFME.Common.MediaPlaybackState.Stop, Unosquare.FFME.Common.MediaPlaybackState.Manual }.Contains(MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState))
                {
                    PlayMouseLeftButtonUp(this, null);
                }
            }
            else if (SentenceStartPoint > -1.0)
            {
                MediaPlayerManager.ManagerInstance.MediaPlayer.Position = TimeSpan.FromMilliseconds(SentenceStartPoint);
                await Task.Delay(200);
                if (!IsTest && new[] { Unosquare.FFME.Common.MediaPlaybackState.Pause, Unosquare.FFME.Common.MediaPlaybackState.Stop, Unosquare.FFME.Common.MediaPlaybackState.Manual }.Contains(MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState))
                {
                    PlayMouseLeftButtonUp(this, null);
                }
            }
            isStartMove = false;
        }
        #region
        /// <summary>
        /// 重新计时
        /// </summary>
        private void ReTimeKeeping()
        {
            // Both timers are stopped and then recreated, so their idle counts start again from
            // this action. The cursor timer is recreated only in full screen.
            TimeKeepingCursor(true);
            TimeKeepingTopBottom(true);
            TimeKeepingTopBottom(false);
            TimeKeepingCursor(false);
        }

        bool HaveUsedTo()
        {
            // Returns true when the mouse has moved since the last call and stores the new point.
            // The first tick after ReTimeKeeping compares against the point stored at the last
            // full-screen switch or the last check.
            var point = QuaroDor.Common.GetMousePoint();
            if (point == mousePosition)
            {
                return false;
            }
            mousePosition = point;
            return true;
        }

        private void TimeKeepingCursor(bool isClose = false)
        {
            if (isClose)
            {
                // Closing makes the cursor visible again and clears isHide, whatever state the
                // timer was in.
                cursorTimer?.Stop();
                cursorTimer = null;
                isHide = false;
                var p = Window.GetWindow(this);
                if (p != null)
                {
                    p.Cursor = null;
                }
                return;
            }
            else if (cursorTimer == null && isFull)
            {
                // Runs only in full screen, with interval 1. Movement resets the count and, when
                // the bars and cursor are hidden, brings them back through TimeKeepingClickOp. Ten
                // ticks in a row without movement hide the window cursor.
                cursorTimer = CommonHelper.CreateTimeKeeping(() =>
                     {
                         if (HaveUsedTo())
                         {
                             checkCount = 0;
                             if (isFull && gdTopPanel.Visibility == Visibility.Collapsed && isHide)
                             {
                                 TimeKeepingClickOp(false);
                             }
                         }
                         else
                         {
                             if (!isHide)
                             {
                                 checkCount++;
                                 if (checkCount == 10)
                                 {
                                     checkCount = 0;
                                     isHide = true;
                                     var p = Window.GetWindow(this);
                                     if (p != null)
                                     {
                                         p.Cursor = System.Windows.Input.Cursors.None;
                                     }
                                 }
                             }
                         }
                     }, 1);
            }
        }

        private void TimeKeepingTopBottom(bool isClose = false)
        {
            if (isClose)
            {
                contentTimer?.Stop();
                contentTimer = null;
                return;
            }
            else if (contentTimer == null)
            {
                // Fires once after 8: it hides the content controls, and in full screen also the
                // top and bottom bars, then stops and clears itself. A later ReTimeKeeping starts
                // a fresh one.
                contentTimer = CommonHelper.CreateTimeKeeping(() =>
                {
                    BeginStoryBoard("HideContent");
                    if (isFull)
                    {
                        BeginStoryBoard("HideTopBottom");
                    }
                    contentTimer?.Stop();
                    contentTimer = null;
                }, 8, true);
            }
        }

        private void TimeKeepingClickOp(bool isClose = false)
        {
            // Closing a pending click also stops the content and cursor timers, so no hide runs
            // while the click is still being decided.
            if (isClose)
            {
                clickOpTimer?.Stop();
                clickOpTimer = null;
                TimeKeepingTopBottom(true);
                TimeKeepingCursor(true);
                return;
            }
            else if (clickOpTimer == null)
            {
                // One pending click at a time. After 0.2 it toggles the content controls, and in
                // full screen the bars, by their current visibility, then restarts the idle
                // timers.
                clickOpTimer = CommonHelper.CreateTimeKeeping(() =>
                  {
                      TimeKeepingClickOp(true);
                      BeginStoryBoard((gdContentOp.Visibility == Visibility.Collapsed ? "ShowContent" : "HideContent"));
                      if (isFull)
                      {
                          BeginStoryBoard((gdTopPanel.Visibility == Visibility.Collapsed ? "ShowTopBottom" : "HideTopBottom"));
                      }
                      TimeKeepingTopBottom(false);
                      TimeKeepingCursor(false);
                  }, 0.2, true);
            }
        }
        private void StopStoryBoard(string key)
        {
            (Resources[key] as Storyboard).Stop();
        }

        /// <summary>
        /// Storyboards are looked up by key in this control's Resources.
        /// </summary>
        private void BeginStoryBoard(string key)
        {
            (Resources[key] as Storyboard).Begin();
        }
        #endregion
        #endregion
        #region 公共方法
        /// <summary>
        /// The player is closed before the streams are released. Any exception is logged and the
        /// method returns normally.
        /// </summary>
        private async Task CloseInfo()
        {
            try
            {
                await QuaroDor.MediaPlayerManager.ManagerInstance.MediaPlayer.Close();
                playStream?.Close();
                playStream = null;
                inputStream?.Dispose();
                inputStream = null;
                hv?.CloseStream();
            }
            catch (Exception ex)
            {
                vm?.Logger.Error(ex, $"{this.ToString()}___{ex.Message}");
            }
        }

        private void SetProgressText(TimeSpan ts)
        {
            // The slider value is in seconds. The text uses only the minutes and seconds
            // components, so 125.4 s shows as "02:05".
            sliderValue.Value = ts.TotalSeconds;
            tbCurrent.Text = $"{ts.Minutes:D2}:{ts.Seconds:D2}";
        }

        private async Task SetMediaPlay()
        {
            try
            {
                // When the player is not playing, it is closed and given 1 s, plus a garbage
                // collection, before the next open.
                if (QuaroDor.MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState != Unosquare.FFME.Common.MediaPlaybackState.Play)
                {
                    await QuaroDor.MediaPlayerManager.ManagerInstance.MediaPlayer.Close();
                    await Task.Delay(1000);
                    System.GC.Collect();
                }
                if (string.IsNullOrEmpty(PlayUrl))
                {
                    vm?.NotifyInfo("播放地址错误", false);
                }
                else
                {
                    // The stream path needs three things: a URL containing ".m3u8", a Stop or
                    // Close state, and media flagged by MediaOpening. Every other case opens the
                    // URL directly, and MediaOpening then checks that opening.
                    if (PlayUrl.Contains(".m3u8") && new Unosquare.FFME.Common.MediaPlaybackState[] { Unosquare.FFME.Common.MediaPlaybackState.Stop, Unosquare.FFME.Common.MediaPlaybackState.Close }.Contains(QuaroDor.MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState) && isMediaDecry)
                    {
                        hv = await HttpLoadStream.CreateHttpVideo(PlayUrl);
                        playStream = await hv.GetMediaStream();
                        if (playStream != null)
                        {
                            // Marking the check done means MediaOpening will not flag the reopened
                            // stream, so MediaReady starts playback. The stream is rewound to 0 so
                            // the player reads it from the beginning.
                            isCheckDecrypt = true;
                            playStream.Seek(0, SeekOrigin.Begin);
                            inputStream = new MediaInputStream(playStream, PlayUrl);
                            await Task.Delay(100);
                            await QuaroDor.MediaPlayerManager.ManagerInstance.MediaPlayer.Open(inputStream);
                        }
                    }
                    else
                    {
                        Uri uri = new Uri(PlayUrl, UriKind.RelativeOrAbsolute);
                        await QuaroDor.MediaPlayerManager.ManagerInstance.MediaPlayer.Open(uri);
                    }
                }
            }
            catch (Exception ex)
            {
                vm?.Logger.Error(ex, $"{this.ToString()}___{ex.Message}");
            }
        }
        #endregion
    }
}
