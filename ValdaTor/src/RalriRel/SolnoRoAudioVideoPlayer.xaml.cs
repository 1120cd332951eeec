/*
 * A WPF user control that plays audio or video through the shared MediaPlayerManager player and
 * lays itself out either for video (OperateType 0 to 2) or for the other types (3 to 6). Hosts set
 * dependency properties such as MediaPlayUrl, SentenceTimeCodeList and ContentPlayList, whose
 * change callbacks open media, seek or fill the list; the control reports back through events such
 * as NextPlayChanged and CurrentPlaySentenceChanged. On Loaded it binds its content presenter,
 * initializes the player on gdMediaPlayer and installs its Media* methods as the manager's
 * callbacks; Unloaded removes them again. SetMediaPlay decrypts a downloaded file into a Temp
 * file, reopens a stream that MediaOpening flags as encrypted through an HTTP-loaded stream, and
 * otherwise opens the URL directly. As positions arrive, senIndex follows the millisecond sentence
 * time codes, and playType decides what MediaEnded plays next.
 */
using QuaroDor;
using ValdaTor;
using ValdaTor.ViewModels;
using ValdaTor.Views;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RaldaVel.Background;
using RaldaVel.Media;
using RalletraControl.Common;
using RalletraControl.Controls;
using RalletraControl.DataBase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Unosquare.FFME.Common;

namespace RalriRel
{
    /// <summary>
    /// 音视频播放器
    /// </summary>
    public partial class SolnoRoAudioVideoPlayer : UserControl
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        public static readonly DependencyProperty OperateTypeProperty =
            DependencyProperty.Register("OperateType", typeof(int), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(-1, OnOperateTypeChanged));

        /// <summary>
        /// 预览图片地址
        /// </summary>
        public static readonly DependencyProperty PreloadImageUrlProperty =
            DependencyProperty.Register("PreloadImageUrl", typeof(string), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(null, OnPreloadImageUrlChanged));

        /// <summary>
        /// 多媒体Id
        /// </summary>
        public static readonly DependencyProperty MediaIdProperty =
            DependencyProperty.Register("MediaId", typeof(int), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(0));

        /// <summary>
        /// 多媒体名称
        /// </summary>
        public static readonly DependencyProperty MediaNameProperty =
            DependencyProperty.Register("MediaName", typeof(string), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(null));

        /// <summary>
        /// 多媒体播放地址
        /// </summary>
        public static readonly DependencyProperty MediaPlayUrlProperty =
            DependencyProperty.Register("MediaPlayUrl", typeof(string), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(null, OnMediaPlayUrlChanged));

        /// <summary>
        /// 多媒体内容
        /// </summary>
        public static readonly DependencyProperty MediaContentProperty =
            DependencyProperty.Register("MediaContent", typeof(object), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(null));

        /// <summary>
        /// 多媒体内容模板
        /// </summary>
        public static readonly DependencyProperty MediaContentTemplateProperty =
            DependencyProperty.Register("MediaContentTemplate", typeof(DataTemplate), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(null));

        /// <summary>
        /// 多媒体内容模板
        /// </summary>
        public static readonly DependencyProperty MediaContentTemplateSelectorProperty =
            DependencyProperty.Register("MediaContentTemplateSelector", typeof(DataTemplateSelector), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(null));

        /// <summary>
        /// 是否支持句子循环
        /// </summary>
        public static readonly DependencyProperty IsSupportSentenceLoopProperty =
            DependencyProperty.Register("IsSupportSentenceLoop", typeof(bool), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(false, OnSetPropertyChanged));

        /// <summary>
        /// 是否支持切换上一篇和下一篇
        /// </summary>

        public static readonly DependencyProperty IsSupportPlaySwitchProperty =
            DependencyProperty.Register("IsSupportPlaySwitch", typeof(bool), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(false, OnSetPropertyChanged));

        /// <summary>
        /// 是否支持前进与倒退按钮
        /// </summary>

        public static readonly DependencyProperty IsSupportForwardBackProperty =
            DependencyProperty.Register("IsSupportForwardBack", typeof(bool), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(false, OnSetPropertyChanged));

        /// <summary>
        /// 是否有菜单
        /// </summary>
        public static readonly DependencyProperty IsHasMenuProperty =
            DependencyProperty.Register("IsHasMenu", typeof(bool), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(false, OnSetPropertyChanged));


        /// <summary>
        /// 是否可以跟读
        /// </summary>
        public static readonly DependencyProperty IsCanFollowReadProperty =
            DependencyProperty.Register("IsCanFollowRead", typeof(bool), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(false, OnSetPropertyChanged));

        /// <summary>
        /// 多媒体句子时间轴（ms）
        /// </summary>
        public static readonly DependencyProperty SentenceTimeCodeListProperty =
            DependencyProperty.Register("SentenceTimeCodeList", typeof(IEnumerable<double>), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(null));

        /// <summary>
        /// 播放开始位置时间点
        /// </summary>
        public static readonly DependencyProperty SentenceStartPointProperty =
            DependencyProperty.Register("SentenceStartPoint", typeof(double), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(0d, OnSentenceStartPointChanged));

        /// <summary>
        /// 列表内容
        /// </summary>
        public static readonly DependencyProperty ContentPlayListProperty =
            DependencyProperty.Register("ContentPlayList", typeof(IEnumerable<PlayerListContentInfo>), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(null, OnContentPlayListChanged));

        /// <summary>
        /// 多媒体文件夹名称
        /// </summary>
        public static readonly DependencyProperty MediaAlbumNameProperty =
            DependencyProperty.Register("MediaAlbumName", typeof(string), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(null));

        /// <summary>
        /// 是否关闭播放
        /// </summary>
        public static readonly DependencyProperty IsClosePlayerProperty =
            DependencyProperty.Register("IsClosePlayer", typeof(bool), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(false, OnIsClosePlayerChanged));

        /// <summary>
        /// 停止播放
        /// </summary>
        public static readonly DependencyProperty IsStopPlayProperty =
            DependencyProperty.Register("IsStopPlay", typeof(bool), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(false, OnIsStopPlayChanged));

        /// <summary>
        /// 句子循环暂停
        /// </summary>
        public static readonly DependencyProperty IsRowingWordPauseProperty =
            DependencyProperty.Register("IsRowingWordPause", typeof(bool), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(false, OnIsRowingWordPauseChanged));

        /// <summary>
        /// 刷新媒体播放
        /// </summary>
        public static readonly DependencyProperty IsReLoadedMediaProperty =
            DependencyProperty.Register("IsReLoadedMedia", typeof(bool), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(false, OnIsReLoadedMediaChanged));

        /// <summary>
        /// True while the top and bottom bars are shown. TimeKeepingClickOp flips it after each
        /// confirmed single click, and the TimeKeepingTopBottom timer clears it when it hides the
        /// bars. The cursor timer reads it so that moving the mouse in full screen while the bars
        /// are hidden starts a click toggle that shows them again.
        /// </summary>
        private bool isShowTopBottom = true;
        /// <summary>
        /// Replaced with a new source on every Loaded and cancelled in CloseInfo, so each load of
        /// the control gets its own source.
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// The DataContext cast to ViewModelBase, taken on Loaded. It is null when the context is
        /// some other type, which is why every notice and log call goes through a null-conditional
        /// access.
        /// </summary>
        private ViewModelBase vm;
        /// <summary>
        /// Assigned in SetMediaPlay from HttpLoadStream.CreateHttpVideo when a stream has been
        /// flagged as encrypted. Before it is replaced, and again in CloseInfo, its stream is
        /// closed and the DownloadProgressChanged handler is taken off, so no old instance keeps
        /// calling into this control.
        /// </summary>
        private HttpLoadStream hv;
        /// <summary>
        /// The stream obtained from hv.GetMediaStream. It is rewound to 0 and wrapped in
        /// inputStream before the player opens it, and it is closed in CloseInfo and before a new
        /// one is loaded.
        /// </summary>
        private Stream playStream;
        /// <summary>
        /// The MediaInputStream handed to the player, built either from a decrypted Temp file or
        /// from playStream. It is set to null whenever SetMediaPlay closes the player.
        /// </summary>
        private MediaInputStream inputStream;

        /// <summary>
        /// Delays the show/hide toggle for a single click on the picture by 0.2 s. A second click
        /// cancels it before it fires.
        /// </summary>
        private DispatcherTimer clickOpTimer;
        /// <summary>
        /// Hides the top and bottom bars once it fires, then stops itself and clears this field, so
        /// the next call to TimeKeepingTopBottom creates a fresh timer.
        /// </summary>
        private DispatcherTimer contentTimer;
        /// <summary>
        /// Ticks while a video layout is active and counts ticks without mouse movement, hiding the
        /// window cursor after 10 of them.
        /// </summary>
        private DispatcherTimer cursorTimer;

        /// <summary>
        /// Set by MediaFailed. SetMediaPlay reads it only when the player is already closed: it
        /// then shows the opening state again and clears the flag.
        /// </summary>
        private bool isFail;
        /// <summary>
        /// Cleared at the start of every SetMediaPlay and set just before the control opens its own
        /// decrypted or loaded stream, so that MediaOpening does not flag that stream as encrypted
        /// again.
        /// </summary>
        private bool isCheckDecrypt;
        /// <summary>
        /// While true, MediaPositionChanged ignores incoming positions, so neither the slider nor
        /// senIndex moves. It is set during slider drags, explicit seeks from SentenceStartPoint
        /// and the opening started by MediaPlayUrl, and PlayPauseMouseLeftButtonUp clears it.
        /// </summary>
        private bool isStartMove;
        /// <summary>
        /// Sentence loop on or off. It only takes effect together with IsSupportSentenceLoop in the
        /// next/previous and end handlers, while MediaPositionChanged reads it alone. Choosing
        /// another list item turns it off.
        /// </summary>
        private bool isSentenceLoop;
        /// <summary>
        /// Index into SentenceTimeCodeList of the sentence being played. It is reset to 0 on every
        /// new open, moved by MediaPositionChanged as positions pass the next time code, and set
        /// directly by seeks and by the next/previous sentence buttons.
        /// </summary>
        private int senIndex;
        /// <summary>
        /// Play mode set by MenuModeMouseLeftButtonUp: bdModeRank gives 0, bdModeRandom 1,
        /// bdModeSingle 2 and bdModeLoop 3. Value 1 makes next/previous pick a random list item;
        /// MediaEnded replays on 2, wraps the list on 3 and otherwise advances until the last item.
        /// </summary>
        private int playType;
        /// <summary>
        /// Set when a sequential next/previous starts a switch and cleared when the player reports
        /// Play, or when the end of the list stops the switch. While it is set, further sequential
        /// switches keep the current index, and SetMediaPlay skips its 2 s wait.
        /// </summary>
        private bool isSwitch;
        /// <summary>
        /// Full-screen state, toggled by FullScreenMouseLeftButtonUp. It also decides whether the
        /// subtitle menu shows the full-screen subtitle text blocks.
        /// </summary>
        private bool isFull;
        /// <summary>
        /// Computed only when entering full screen, as whether the window is wider than 920. While
        /// true, the window keeps a zero margin after full screen is left.
        /// </summary>
        private bool isHasMagin = false;
        /// <summary>
        /// The last mouse point seen by HaveUsedTo. It is seeded when full screen starts, so the
        /// first tick does not count as movement.
        /// </summary>
        private Point mousePosition;
        /// <summary>
        /// Consecutive cursor-timer ticks without mouse movement. It resets to 0 on movement and
        /// when it reaches 10.
        /// </summary>
        private int checkCount = 0;
        /// <summary>
        /// Set by MediaOpening when the opened media carries the marker it checks for. MediaReady
        /// does not start playback while it is set, and SetMediaPlay uses it to choose the HTTP
        /// stream path.
        /// </summary>
        private bool isMediaDecry;
        /// <summary>
        /// True once the cursor timer has hidden the cursor. While set, no more idle ticks are
        /// counted, and TimeKeepingCursor(true) clears it when it restores the cursor.
        /// </summary>
        private bool isHide = false;

        /// <summary>
        /// Loaded and Unloaded can each fire many times for a control that is moved in and out of
        /// the tree. Every Loaded installs the player callbacks and event handlers again, and every
        /// Unloaded removes them.
        /// </summary>
        public SolnoRoAudioVideoPlayer()
        {
            InitializeComponent();
            Loaded += SolnoRoAudioVideoPlayerLoaded;
            Unloaded += SolnoRoAudioVideoPlayerUnloaded;
        }

        /// <summary>
        /// 刷新媒体播放
        /// </summary>
        public bool IsReLoadedMedia
        {
            get => (bool)GetValue(IsReLoadedMediaProperty);
            set => SetValue(IsReLoadedMediaProperty, value);
        }

        /// <summary>
        /// 句子循环暂停
        /// </summary>
        public bool IsRowingWordPause
        {
            get => (bool)GetValue(IsRowingWordPauseProperty);
            set => SetValue(IsRowingWordPauseProperty, value);
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        public bool IsStopPlay
        {
            get => (bool)GetValue(IsStopPlayProperty);
            set => SetValue(IsStopPlayProperty, value);
        }

        /// <summary>
        /// 是否关闭播放
        /// </summary>
        public bool IsClosePlayer
        {
            get => (bool)GetValue(IsClosePlayerProperty);
            set => SetValue(IsClosePlayerProperty, value);
        }

        /// <summary>
        /// 多媒体文件夹名称
        /// </summary>
        public string MediaAlbumName
        {
            get => (string)GetValue(MediaAlbumNameProperty);
            set => SetValue(MediaAlbumNameProperty, value);
        }

        /// <summary>
        /// 列表内容
        /// </summary>
        public IEnumerable<PlayerListContentInfo> ContentPlayList
        {
            get => (IEnumerable<PlayerListContentInfo>)GetValue(ContentPlayListProperty);
            set => SetValue(ContentPlayListProperty, value);
        }

        /// <summary>
        /// 播放时间轴
        /// </summary>
        public double SentenceStartPoint
        {
            get => (double)GetValue(SentenceStartPointProperty);
            set => SetValue(SentenceStartPointProperty, value);
        }

        /// <summary>
        /// 多媒体句子时间轴（ms）
        /// </summary>
        public IEnumerable<double> SentenceTimeCodeList
        {
            get => (IEnumerable<double>)GetValue(SentenceTimeCodeListProperty);
            set => SetValue(SentenceTimeCodeListProperty, value);
        }

        /// <summary>
        /// 是否可以跟读
        /// </summary>
        public bool IsCanFollowRead
        {
            get => (bool)GetValue(IsCanFollowReadProperty);
            set => SetValue(IsCanFollowReadProperty, value);
        }

        /// <summary>
        /// 是否有菜单
        /// </summary>
        public bool IsHasMenu
        {
            get => (bool)GetValue(IsHasMenuProperty);
            set => SetValue(IsHasMenuProperty, value);
        }

        /// <summary>
        /// 是否支持前进与倒退按钮
        /// </summary>
        public bool IsSupportForwardBack
        {
            get => (bool)GetValue(IsSupportForwardBackProperty);
            set => SetValue(IsSupportForwardBackProperty, value);
        }

        /// <summary>
        /// 是否支持切换上一篇和下一篇
        /// </summary>

        public bool IsSupportPlaySwitch
        {
            get => (bool)GetValue(IsSupportPlaySwitchProperty);
            set => SetValue(IsSupportPlaySwitchProperty, value);
        }

        /// <summary>
        /// 是否支持句子循环
        /// </summary>
        public bool IsSupportSentenceLoop
        {
            get => (bool)GetValue(IsSupportSentenceLoopProperty);
            set => SetValue(IsSupportSentenceLoopProperty, value);
        }

        /// <summary>
        /// 多媒体内容模板
        /// </summary>
        public DataTemplateSelector MediaContentTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(MediaContentTemplateSelectorProperty);
            set => SetValue(MediaContentTemplateSelectorProperty, value);
        }

        /// <summary>
        /// 多媒体内容模板
        /// </summary>
        public DataTemplate MediaContentTemplate
        {
            get => (DataTemplate)GetValue(MediaContentTemplateProperty);
            set => SetValue(MediaContentTemplateProperty, value);
        }

        /// <summary>
        /// 多媒体内容
        /// </summary>
        public object MediaContent
        {
            get => GetValue(MediaContentProperty);
            set => SetValue(MediaContentProperty, value);
        }

        /// <summary>
        /// 多媒体播放地址
        /// </summary>
        public string MediaPlayUrl
        {
            get => (string)GetValue(MediaPlayUrlProperty);
            set => SetValue(MediaPlayUrlProperty, value);
        }

        /// <summary>
        /// 多媒体名称
        /// </summary>
        public string MediaName
        {
            get => (string)GetValue(MediaNameProperty);
            set => SetValue(MediaNameProperty, value);
        }

        /// <summary>
        /// 多媒体Id
        /// </summary>
        public int MediaId
        {
            get => (int)GetValue(MediaIdProperty);
            set => SetValue(MediaIdProperty, value);
        }

        /// <summary>
        /// 预览图片地址
        /// </summary>
        public string PreloadImageUrl
        {
            get => (string)GetValue(PreloadImageUrlProperty);
            set => SetValue(PreloadImageUrlProperty, value);
        }

        /// <summary>
        /// 操作类型
        /// </summary>
        public int OperateType
        {
            get => (int)GetValue(OperateTypeProperty);
            set => SetValue(OperateTypeProperty, value);
        }

        /// <summary>
        /// 刷新媒体播放
        /// </summary>
        private static void OnIsReLoadedMediaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Acts only on a change to true. It rewinds the shared player to zero, resets the
            // sentence index and progress, tells listeners that sentence 0 is current, and
            // installs the player callbacks again, for example after FollowReadMouseLeftButtonUp
            // removed them.
            if (e.NewValue is bool b && b)
            {
                var player = d as SolnoRoAudioVideoPlayer;
                player.senIndex = 0;
                MediaPlayerManager.ManagerInstance.MediaPlayer.Position = TimeSpan.Zero;
                player.SetProgressText(TimeSpan.Zero);
                player.CurrentPlaySentenceChanged?.Invoke(player, new SolnoroBaseEventArgs { IntValue = 0 });
                player.SetMediaPlayerMethod(false);
                // Setting the property back to false inside its own callback makes a later true a
                // real value change, because WPF calls this callback only when the value changes.
                player.IsReLoadedMedia = false;
            }
        }

        /// <summary>
        /// 句子循环暂停
        /// </summary>
        private static void OnIsRowingWordPauseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Toggles play and pause through the same handler as the button, passing imgPlayPause
            // and a null event, neither of which that handler reads. The property is not reset
            // here, so another pause needs the host to set it to false and back to true.
            if (e.NewValue is bool b && b)
                (d as SolnoRoAudioVideoPlayer).PlayPauseMouseLeftButtonUp((d as SolnoRoAudioVideoPlayer).imgPlayPause, null);
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        private static async void OnIsStopPlayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Stops the shared player, rewinds it and its progress display, and shows the opening
            // state with its loading ring. As with IsRowingWordPause, the property stays true
            // until the host clears it.
            if (e.NewValue is bool b && b)
            {
                var player = d as SolnoRoAudioVideoPlayer;
                await MediaPlayerManager.ManagerInstance.MediaPlayer.Stop();
                MediaPlayerManager.ManagerInstance.MediaPlayer.Position = TimeSpan.Zero;
                player.SetProgressText(TimeSpan.Zero);
                player.SetStateInfo("Init");
            }
        }

        /// <summary>
        /// 是否关闭播放
        /// </summary>
        private static async void OnIsClosePlayerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Closing is also checked in MediaStateChanged. So a close requested while media is
            // still opening takes effect once the player reports Play.
            if (e.NewValue is bool b && b)
            {
                await (d as SolnoRoAudioVideoPlayer).CloseInfo();
            }
        }

        /// <summary>
        /// 列表内容
        /// </summary>
        private static async void OnContentPlayListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null or empty list leaves the ListView's current items as they are.
            if (e.NewValue is IEnumerable<PlayerListContentInfo> list)
            {
                if (list?.Count() > 0)
                {
                    var player = d as SolnoRoAudioVideoPlayer;
                    // The callback is async void, so the property setter returns before this 200
                    // ms wait ends and before the ListView receives the items.
                    await Task.Delay(200);
                    player.lvContentList.ItemsSource = list.ToBindableCollection();
                    // Selecting the item whose MediaId matches the current media raises
                    // ContentListSelectionChanged. That handler raises NextPlayChanged only if the
                    // item's IsPlaying is still false.
                    player.lvContentList.SelectedIndex =
                        list.FindIndex(p => p.MediaId == player.MediaId);
                }
            }
        }

        /// <summary>
        /// 播放时间轴
        /// </summary>
        private static async void OnSentenceStartPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // An explicit seek to the start of one sentence, given in milliseconds.
            if (e.NewValue is double s_point)
            {
                // 显式进度跳转播放
                var player = d as SolnoRoAudioVideoPlayer;
                // Values of -1 and below are ignored, and nothing is done before the shared player
                // exists.
                if (s_point > -1 && MediaPlayerManager.ManagerInstance.MediaPlayer != null)
                {
                    player.isStartMove = true;
                    // The point must equal a time code exactly. With codes [0, 3000, 7000], a
                    // point of 3000 gives index 1, while 3500 matches none, so no seek or event
                    // happens and isStartMove is set and cleared again at once.
                    var index = player.SentenceTimeCodeList?.FindIndex(p => p == s_point) ?? -1;
                    // Seeking to the sentence that is already current is skipped, so setting the
                    // same point twice does not restart the sentence.
                    if (index > -1 && index != player.senIndex)
                    {
                        player.senIndex = index;
                        player.CurrentPlaySentenceChanged?.Invoke(player, new SolnoroBaseEventArgs { IntValue = index });
                        MediaPlayerManager.ManagerInstance.MediaPlayer.Position = TimeSpan.FromMilliseconds(s_point);
                        // Keeps isStartMove true for 200 ms after the seek, so positions reported
                        // before the seek has settled cannot move the slider or advance senIndex.
                        await Task.Delay(200);
                    }
                    player.isStartMove = false;
                }
            }
        }

        /// <summary>
        /// 多媒体播放地址
        /// </summary>
        private static async void OnMediaPlayUrlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Null or empty URLs are ignored.
            if (e.NewValue is string url && !string.IsNullOrEmpty(url))
            {
                var player = d as SolnoRoAudioVideoPlayer;
                // The operation mask stays up until MediaStateChanged sees Play or MediaFailed
                // hides it.
                player.gdOpMask.Visibility = Visibility.Visible;
                // Blocks position updates while SetMediaPlay closes the old media and opens the
                // new one. SetMediaPlay first waits 2 s unless a list switch is in progress.
                player.isStartMove = true;
                await player.SetMediaPlay();
                player.isStartMove = false;
            }
        }

        /// <summary>
        /// 预览图片地址
        /// </summary>

        private static void OnPreloadImageUrlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null or empty value leaves the poster as it is.
            if (e.NewValue is string s && !string.IsNullOrEmpty(s))
            {
                var player = d as SolnoRoAudioVideoPlayer;
                player.gdPoster.Visibility = Visibility.Visible;
                // The value "-1" only shows the poster panel and keeps the image that is already
                // there.
                if (s != "-1")
                    player.imgPreload.Source = s;
            }
        }

        /// <summary>
        /// Shared change callback for IsSupportSentenceLoop, IsSupportForwardBack,
        /// IsSupportPlaySwitch, IsHasMenu and IsCanFollowRead. Each of these shows or collapses its
        /// controls according to the new bool, chosen by the property's registered name.
        /// </summary>
        private static void OnSetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var player = d as SolnoRoAudioVideoPlayer;
            if (!(e.NewValue is string))
            {
                if (e.NewValue is bool b)
                {
                    switch (e.Property.Name)
                    {
                        case "IsSupportSentenceLoop":
                            player.imgSentenceLoop.Visibility = b ? Visibility.Visible : Visibility.Collapsed;
                            break;
                        case "IsSupportForwardBack":
                            player.gdPrevFive.Visibility = player.gdNextFive.Visibility = b ? Visibility.Visible : Visibility.Collapsed;
                            break;
                        case "IsSupportPlaySwitch":
                            player.imgPrev.Visibility = player.imgNext.Visibility = b ? Visibility.Visible : Visibility.Collapsed;
                            break;
                        case "IsHasMenu":
                            if (b)
                            {
                                // Reads OperateType at the moment IsHasMenu changes. A value of 2
                                // shows the video menu icon and any other value the audio one, and
                                // a later OperateType change does not recompute this.
                                player.imgVideoMenu.Visibility = player.OperateType == 2 ? Visibility.Visible : Visibility.Collapsed;
                                player.imgAudioMenu.Visibility = player.OperateType != 2 ? Visibility.Visible : Visibility.Collapsed;
                            }
                            else
                                player.imgVideoMenu.Visibility = player.imgAudioMenu.Visibility = Visibility.Collapsed;
                            break;
                        case "IsCanFollowRead":
                            player.bdFollowRead.Visibility = b ? Visibility.Visible : Visibility.Collapsed;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 操作类型
        /// </summary>
        private static void OnOperateTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Rearranges the layout for the operate type, then applies the stored font, subtitle
            // and speed settings and resets the play mode to bdModeRank. Values outside 0 to 6
            // skip the layout switch but still apply the settings and show gdRoot.
            var player = d as SolnoRoAudioVideoPlayer;
            if (e.NewValue is int i)
            {
                switch (i)
                {
                    case 0:
                    case 1:
                    case 2://视频
                        // Video layout: column 1 takes 0.6 star, the content panel moves into it
                        // across three rows, the menu goes to row 1, and the full-screen button
                        // becomes visible. The remaining lines give the bars, texts and menu
                        // borders their fixed video brushes.
                        player.gdRoot.ColumnDefinitions[1].Width = new GridLength(0.6, GridUnitType.Star);
                        Grid.SetColumn(player.gdContent, 1);
                        Grid.SetRowSpan(player.gdContent, 3);
                        Grid.SetRow(player.bdMenu, 1);
                        player.gdMediaPlayer.Visibility = Visibility.Visible;
                        player.imgFullScreen.Visibility = Visibility.Visible;
                        player.gdMediaPlayer.Background = new SolidColorBrush("#FF222222".StringToHexStringToColor());
                        player.bdOpInfo.Background = new SolidColorBrush("#FF222222".StringToHexStringToColor());
                        player.bdOpInfo.CornerRadius = new CornerRadius(0, 0, 0, 8);
                        player.tbTotal.Foreground = player.tbCurrent.Foreground = new SolidColorBrush(Colors.White);
                        player.gdTopPanel.Visibility = Visibility.Visible;
                        player.pBack.Fill = new SolidColorBrush(Colors.White);
                        player.txtBack.Foreground = new SolidColorBrush(Colors.White);
                        player.btnBack.Margin = new Thickness(0, 12, 0, 0);
                        player.bdMenu.Background = new SolidColorBrush("#FF333333".StringToHexStringToColor());
                        player.pathMenuClose.Fill = new SolidColorBrush("#FFD8D8D8".StringToHexStringToColor());
                        player.tbFont.Foreground = player.tbSubtitles.Foreground = player.tbSpeed.Foreground = player.tbDir.Foreground = player.tbMode.Foreground
                            = player.tbDown.Foreground = new SolidColorBrush("#FFD8D8D8".StringToHexStringToColor());
                        player.bdCn.BorderBrush = player.bdEn.BorderBrush = player.bdCnEn.BorderBrush = player.bdNo.BorderBrush =
                            player.bdSpeed06.BorderBrush = player.bdSpeed08.BorderBrush = player.bdSpeed10.BorderBrush = player.bdSpeed14.BorderBrush =
                            player.bdModeRank.BorderBrush = player.bdModeRandom.BorderBrush = player.bdModeSingle.BorderBrush = player.bdModeLoop.BorderBrush =
                            player.bdDir.BorderBrush = player.bdDown.BorderBrush = player.bdFont16.BorderBrush = player.bdFont18.BorderBrush =
                            player.bdFont22.BorderBrush = player.bdFont24.BorderBrush = new SolidColorBrush("#FF222222".StringToHexStringToColor());
                        player.bdDir.Background = player.bdDown.Background = new SolidColorBrush("#FF222222".StringToHexStringToColor());
                        break;
                    case 3:
                    case 4:
                    case 5:
                    case 6://其他
                        // Layout for types 3 to 6: the media area collapses, the content panel
                        // spans two rows with a top margin, and the menu border spans three rows
                        // and both columns. The back button takes its brushes from the application
                        // resources instead of fixed colors.
                        Grid.SetRowSpan(player.gdContent, 2);
                        Grid.SetRowSpan(player.bdMenu, 3);
                        Grid.SetColumnSpan(player.bdMenu, 2);
                        player.gdMediaPlayer.Visibility = Visibility.Collapsed;
                        player.bdOpInfo.Visibility = Visibility.Visible;
                        player.gdContent.Margin = new Thickness(0, 8, 0, 0);
                        player.gdBack.Width = 760;
                        player.pBack.Fill = Application.Current.Resources["BackPathForeground"] as SolidColorBrush;
                        player.txtBack.Foreground = Application.Current.Resources["PrimaryTextBrush"] as SolidColorBrush;
                        player.bdMenu.Margin = new Thickness(0, 0, 10, 106);
                        // Type 3 greys out all four subtitle choices and disables them without
                        // highlighting any. Its subtitle state is not restored below either, so it
                        // stays as it is.
                        if (i == 3)
                        {
                            player.bdEn.Background = player.bdCn.Background = player.bdCnEn.Background = player.bdNo.Background = new SolidColorBrush(Colors.White);
                            player.tbEn.Foreground = player.tbCn.Foreground = player.tbCnEn.Foreground =   player.tbNo.Foreground = new SolidColorBrush("#FF9CA4AB".StringToHexStringToColor());
                            player.bdCn.IsEnabled = player.bdEn.IsEnabled = player.bdCnEn.IsEnabled = player.bdNo.IsEnabled = false;
                        }
                        else if (i == 5)
                        {
                            // Type 5 first selects English through the subtitle handler, which
                            // raises SubtitlesChanged with IntValue 1, and then disables all four
                            // choices so the selection cannot change.
                            player.MenuSubtitlesMouseLeftButtonUp(player.bdEn, null);
                            player.tbCn.Foreground = player.tbCnEn.Foreground = player.tbNo.Foreground = new SolidColorBrush("#FF9CA4AB".StringToHexStringToColor());
                            player.bdCn.IsEnabled = player.bdEn.IsEnabled = player.bdCnEn.IsEnabled = player.bdNo.IsEnabled = false;
                        }
                        else if (i == 6)
                            player.bdOpInfo.Visibility = Visibility.Collapsed;
                        break;
                }
                // Applies the stored font size through the menu handler, so FontSizeChanged is
                // raised. Any size other than 24, 22 or 16 selects 18; a stored 20, for example,
                // gives bdFont18.
                player.MenuFontMouseLeftButtonUp(
                   RenraVex.AppConfigDataInfo.AudioContentFontSize == 24 ? player.bdFont24 :
                   RenraVex.AppConfigDataInfo.AudioContentFontSize == 22 ? player.bdFont22 :
                   RenraVex.AppConfigDataInfo.AudioContentFontSize == 16 ? player.bdFont16 : player.bdFont18, null);
                // Types 3 and 5 keep the fixed subtitle state set above. All others restore it
                // from AudioContentShowType: 1 gives English, 2 Chinese, 3 none, and anything else
                // both languages.
                if (!new int[] { 3, 5 }.Contains(i))
                {
                    player.MenuSubtitlesMouseLeftButtonUp(
                       RenraVex.AppConfigDataInfo.AudioContentShowType == 1 ? player.bdEn :
                       RenraVex.AppConfigDataInfo.AudioContentShowType == 2 ? player.bdCn :
                       RenraVex.AppConfigDataInfo.AudioContentShowType == 3 ? player.bdNo : player.bdCnEn, null);
                }
                // Compares the stored speed with exact double equality. 0.6, 0.8 and 1.4 select
                // their buttons and any other value, such as 1.2, selects 1.0. The speed handler
                // does nothing but close the menu while the shared player is null.
                player.MenuSpeedMouseLeftButtonUp(
                   RenraVex.AppConfigDataInfo.AudioContentSpeed == 0.6 ? player.bdSpeed06 :
                   RenraVex.AppConfigDataInfo.AudioContentSpeed == 0.8 ? player.bdSpeed08 :
                   RenraVex.AppConfigDataInfo.AudioContentSpeed == 1.4 ? player.bdSpeed14 : player.bdSpeed10, null);
                // Every change of OperateType resets the play mode to the bdModeRank choice,
                // playType 0, as long as the shared player exists.
                player.MenuModeMouseLeftButtonUp(player.bdModeRank, null);
                // gdRoot becomes visible only here. The default OperateType is -1, so the control
                // stays hidden until a host sets a type.
                player.gdRoot.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 自动切换播放
        /// </summary>
        public event EventHandler<SolnoroBaseEventArgs> NextPlayChanged;

        /// <summary>
        /// 当前播放句子改变
        /// </summary>
        public event EventHandler<SolnoroBaseEventArgs> CurrentPlaySentenceChanged;

        /// <summary>
        /// 字体大小改变
        /// </summary>
        public event EventHandler<SolnoroBaseEventArgs> FontSizeChanged;

        /// <summary>
        /// 字幕改变
        /// </summary>
        public event EventHandler<SolnoroBaseEventArgs> SubtitlesChanged;

        /// <summary>
        /// 开启视频预览播放
        /// </summary>
        public event EventHandler PreloadPlayVideoClick;

        /// <summary>
        /// 跟读播放开始点击
        /// </summary>
        public event EventHandler FollowReadStarted;

        #region 事件

        /// <summary>
        /// 开启视频预览播放
        /// </summary>
        private void PlayVideoMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Hides the poster and clears its image before telling the host to start the video
            // preview.
            gdPoster.Visibility = Visibility.Collapsed;
            imgPreload.Source = null;
            PreloadPlayVideoClick?.Invoke(this, null);
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        private async void DownloadMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Closes any open menu and mask first.
            MaskMouseLeftButtonUp(gdOpMask, e);
            var mediaId = MediaId;
            // A stored UserAritcleTable row for this media with a DownloadStatus other than 0
            // counts as already downloaded, and only a notice is shown.
            var user = await UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(p => p.ArticleId == mediaId);
            if (user != null && user.DownloadStatus != 0)
                vm?.NotifyInfo("该文件已下载");
            else
            {
                var list = DownloadFileManager.Manager.DownloadList;
                // An item already queued with the same FileId, the media id as text, makes the
                // click do nothing more. SingleOrDefault throws if two queued items share that id.
                if (list?.SingleOrDefault(p => p.FileId == MediaId.ToString()) == null)
                {
                    // Types 3, 4 and 5 queue with DownloadType 1 into the Audio subfolder of the
                    // download directory; all others queue with DownloadType 2 into Video, the
                    // folders that SetMediaPlay later looks in.
                    DownloadFileManager.Manager.DownloadList.Add(new BackgroundFileItem
                    {
                        FileId = mediaId.ToString(),
                        DownloadUrl = MediaPlayUrl,
                        DownloadType = new[] { 3, 4, 5 }.Contains(OperateType) ? 1 : 2,
                        DownloadDirectory = Path.Combine(RenraVex.AppConfigDataInfo.DownloadDirectory, new[] { 3, 4, 5 }.Contains(OperateType) ? "Audio" : "Video"),
                    });
                    // The status is written as 1 only when a row already exists; without a row
                    // nothing is recorded in the database.
                    if (user != null)
                    {
                        user.DownloadStatus = 1;
                        await UserDBContext.Instance.UpdateEntity(user);
                    }
                    // Starts the download manager only if it is not running already, so repeated
                    // clicks do not start it twice.
                    if (!DownloadFileManager.Manager.IsStarted)
                        DownloadFileManager.Manager.PlayDownload();
                    vm?.NotifyInfo("已加入离线下载列表");
                }
                else
                    return;
            }
        }

        /// <summary>
        /// 打开列表
        /// </summary>
        private void MenuPlayListMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Closes the menu, then opens the list panel with the album name as its title.
            MaskMouseLeftButtonUp(gdOpMask, e);
            tbAlbum.Text = MediaAlbumName;
            gdDirInfo.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 模式
        /// </summary>
        private void MenuModeMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Without a shared player nothing is highlighted and playType keeps its value; the
            // menu still closes.
            if (MediaPlayerManager.ManagerInstance.MediaPlayer != null)
            {
                var fC = "#FF0099FF";
                var name = (sender as Border).Name;
                // The chosen border gets the highlight brush and white text. The others get the
                // video or the light colors according to OperateType, so the menu matches the
                // layout set in OnOperateTypeChanged.
                bdModeRank.Background = new SolidColorBrush(name == "bdModeRank" ? fC.StringToHexStringToColor() : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FF222222".StringToHexStringToColor() : Colors.White);
                bdModeRandom.Background = new SolidColorBrush(name == "bdModeRandom" ? fC.StringToHexStringToColor() : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FF222222".StringToHexStringToColor() : Colors.White);
                bdModeSingle.Background = new SolidColorBrush(name == "bdModeSingle" ? fC.StringToHexStringToColor() : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FF222222".StringToHexStringToColor() : Colors.White);
                bdModeLoop.Background = new SolidColorBrush(name == "bdModeLoop" ? fC.StringToHexStringToColor() : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FF222222".StringToHexStringToColor() : Colors.White);
                tbModeRank.Foreground = new SolidColorBrush(name == "bdModeRank" ? Colors.White : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FFD8D8D8".StringToHexStringToColor() : "#FF26292C".StringToHexStringToColor());
                tbModeRandom.Foreground = new SolidColorBrush(name == "bdModeRandom" ? Colors.White : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FFD8D8D8".StringToHexStringToColor() : "#FF26292C".StringToHexStringToColor());
                tbModeSingle.Foreground = new SolidColorBrush(name == "bdModeSingle" ? Colors.White : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FFD8D8D8".StringToHexStringToColor() : "#FF26292C".StringToHexStringToColor());
                tbModeLoop.Foreground = new SolidColorBrush(name == "bdModeLoop" ? Colors.White : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FFD8D8D8".StringToHexStringToColor() : "#FF26292C".StringToHexStringToColor());
                // Maps the chosen border to playType 0 to 3, which NextMouseLeftButtonUp,
                // PreviousMouseLeftButtonUp and MediaEnded read.
                switch (name)
                {
                    case "bdModeRank":
                        playType = 0;
                        break;
                    case "bdModeRandom":
                        playType = 1;
                        break;
                    case "bdModeSingle":
                        playType = 2;
                        break;
                    case "bdModeLoop":
                        playType = 3;
                        break;
                }
            }
            MaskMouseLeftButtonUp(gdOpMask, e);
        }

        /// <summary>
        /// 设置倍速
        /// </summary>
        private void MenuSpeedMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Like the mode menu, nothing changes without a shared player.
            if (MediaPlayerManager.ManagerInstance.MediaPlayer != null)
            {
                var fC = "#FF0099FF";
                var name = (sender as Border).Name;
                bdSpeed06.Background = new SolidColorBrush(name == "bdSpeed06" ? fC.StringToHexStringToColor() : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FF222222".StringToHexStringToColor() : Colors.White);
                bdSpeed08.Background = new SolidColorBrush(name == "bdSpeed08" ? fC.StringToHexStringToColor() : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FF222222".StringToHexStringToColor() : Colors.White);
                bdSpeed10.Background = new SolidColorBrush(name == "bdSpeed10" ? fC.StringToHexStringToColor() : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FF222222".StringToHexStringToColor() : Colors.White);
                bdSpeed14.Background = new SolidColorBrush(name == "bdSpeed14" ? fC.StringToHexStringToColor() : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FF222222".StringToHexStringToColor() : Colors.White);
                tbSpeed06.Foreground = new SolidColorBrush(name == "bdSpeed06" ? Colors.White : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FFD8D8D8".StringToHexStringToColor() : "#FF26292C".StringToHexStringToColor());
                tbSpeed08.Foreground = new SolidColorBrush(name == "bdSpeed08" ? Colors.White : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FFD8D8D8".StringToHexStringToColor() : "#FF26292C".StringToHexStringToColor());
                tbSpeed10.Foreground = new SolidColorBrush(name == "bdSpeed10" ? Colors.White : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FFD8D8D8".StringToHexStringToColor() : "#FF26292C".StringToHexStringToColor());
                tbSpeed14.Foreground = new SolidColorBrush(name == "bdSpeed14" ? Colors.White : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FFD8D8D8".StringToHexStringToColor() : "#FF26292C".StringToHexStringToColor());
                // Each case writes SpeedRatio only if it differs from the chosen value.
                switch (name)
                {
                    case "bdSpeed06":
                        if (MediaPlayerManager.ManagerInstance.MediaPlayer.SpeedRatio != 0.6)
                            MediaPlayerManager.ManagerInstance.MediaPlayer.SpeedRatio = 0.6;
                        break;

                    case "bdSpeed08":
                        if (MediaPlayerManager.ManagerInstance.MediaPlayer.SpeedRatio != 0.8)
                            MediaPlayerManager.ManagerInstance.MediaPlayer.SpeedRatio = 0.8;
                        break;

                    case "bdSpeed10":
                        if (MediaPlayerManager.ManagerInstance.MediaPlayer.SpeedRatio != 1d)
                            MediaPlayerManager.ManagerInstance.MediaPlayer.SpeedRatio = 1;
                        break;

                    case "bdSpeed14":
                        if (MediaPlayerManager.ManagerInstance.MediaPlayer.SpeedRatio != 1.4)
                            MediaPlayerManager.ManagerInstance.MediaPlayer.SpeedRatio = 1.4;
                        break;
                }
                // Stores the ratio the player now has in AudioContentSpeed, from where
                // OnOperateTypeChanged restores it next time.
                RenraVex.AppConfigDataInfo.AudioContentSpeed = MediaPlayerManager.ManagerInstance.MediaPlayer.SpeedRatio;
            }
            MaskMouseLeftButtonUp(gdOpMask, e);
        }

        /// <summary>
        /// 设置字幕
        /// </summary>
        private void MenuSubtitlesMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Unlike the speed menu, this handler does not need a player and stores nothing back
            // into AudioContentShowType.
            var fC = "#FF0099FF";
            var name = (sender as Border).Name;
            bdCn.Background = new SolidColorBrush(name == "bdCn" ? fC.StringToHexStringToColor() : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FF222222".StringToHexStringToColor() : Colors.White);
            bdEn.Background = new SolidColorBrush(name == "bdEn" ? fC.StringToHexStringToColor() : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FF222222".StringToHexStringToColor() : Colors.White);
            bdCnEn.Background = new SolidColorBrush(name == "bdCnEn" ? fC.StringToHexStringToColor() : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FF222222".StringToHexStringToColor() : Colors.White);
            bdNo.Background = new SolidColorBrush(name == "bdNo" ? fC.StringToHexStringToColor() : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FF222222".StringToHexStringToColor() : Colors.White);
            tbCn.Foreground = new SolidColorBrush(name == "bdCn" ? Colors.White : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FFD8D8D8".StringToHexStringToColor() : "#FF26292C".StringToHexStringToColor());
            tbEn.Foreground = new SolidColorBrush(name == "bdEn" ? Colors.White : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FFD8D8D8".StringToHexStringToColor() : "#FF26292C".StringToHexStringToColor());
            tbCnEn.Foreground = new SolidColorBrush(name == "bdCnEn" ? Colors.White : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FFD8D8D8".StringToHexStringToColor() : "#FF26292C".StringToHexStringToColor());
            tbNo.Foreground = new SolidColorBrush(name == "bdNo" ? Colors.White : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FFD8D8D8".StringToHexStringToColor() : "#FF26292C".StringToHexStringToColor());
            switch (name)
            {
                case "bdCn":
                    // The full-screen subtitle text blocks are switched only for OperateType 2
                    // while in full screen. Otherwise only SubtitlesChanged tells the host.
                    if (OperateType == 2 && isFull)
                    {
                        tbEnSrt.Visibility = Visibility.Collapsed;
                        tbCnSrt.Visibility = Visibility.Visible;
                    }
                    // The IntValue sent for each choice equals the AudioContentShowType value that
                    // selects it in OnOperateTypeChanged: both 0, English 1, Chinese 2, none 3.
                    // BoolValue is false only for none.
                    SubtitlesChanged?.Invoke(this, new SolnoroBaseEventArgs { BoolValue = true, IntValue = 2 });
                    break;

                case "bdCnEn":
                    if (OperateType == 2 && isFull)
                    {
                        tbEnSrt.Visibility =
                        tbCnSrt.Visibility = Visibility.Visible;
                    }
                    SubtitlesChanged?.Invoke(this, new SolnoroBaseEventArgs { BoolValue = true, IntValue = 0 });
                    break;

                case "bdEn":
                    if (OperateType == 2 && isFull)
                    {
                        tbEnSrt.Visibility = Visibility.Visible;
                        tbCnSrt.Visibility = Visibility.Collapsed;
                    }

                    SubtitlesChanged?.Invoke(this, new SolnoroBaseEventArgs { BoolValue = true, IntValue = 1 });
                    break;

                case "bdNo":
                    if (OperateType == 2 && isFull)
                    {
                        tbEnSrt.Visibility =
                        tbCnSrt.Visibility = Visibility.Collapsed;
                    }
                    SubtitlesChanged?.Invoke(this, new SolnoroBaseEventArgs { BoolValue = false, IntValue = 3 });
                    // Choosing none covers the content with gdContentMask.
                    // ContentMaskMouseLeftButtonUp removes it and switches back to both languages,
                    // and MediaStateChanged and MediaFailed also hide it.
                    gdContentMask.Visibility = Visibility.Visible;
                    break;
            }
            MaskMouseLeftButtonUp(gdOpMask, e);
        }

        /// <summary>
        /// 设置字体
        /// </summary>
        private void MenuFontMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Highlights the chosen size the same way as the other menus and reports 16, 18, 22 or
            // 24 through FontSizeChanged. The size is not stored in AudioContentFontSize here.
            var fC = "#FF0099FF";
            var name = (sender as Border).Name;
            bdFont16.Background = new SolidColorBrush(name == "bdFont16" ? fC.StringToHexStringToColor() : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FF222222".StringToHexStringToColor() : Colors.White);
            bdFont18.Background = new SolidColorBrush(name == "bdFont18" ? fC.StringToHexStringToColor() : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FF222222".StringToHexStringToColor() : Colors.White);
            bdFont22.Background = new SolidColorBrush(name == "bdFont22" ? fC.StringToHexStringToColor() : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FF222222".StringToHexStringToColor() : Colors.White);
            bdFont24.Background = new SolidColorBrush(name == "bdFont24" ? fC.StringToHexStringToColor() : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FF222222".StringToHexStringToColor() : Colors.White);
            tbFont16.Foreground = new SolidColorBrush(name == "bdFont16" ? Colors.White : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FFD8D8D8".StringToHexStringToColor() : "#FF26292C".StringToHexStringToColor());
            tbFont18.Foreground = new SolidColorBrush(name == "bdFont18" ? Colors.White : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FFD8D8D8".StringToHexStringToColor() : "#FF26292C".StringToHexStringToColor());
            tbFont22.Foreground = new SolidColorBrush(name == "bdFont22" ? Colors.White : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FFD8D8D8".StringToHexStringToColor() : "#FF26292C".StringToHexStringToColor());
            tbFont24.Foreground = new SolidColorBrush(name == "bdFont24" ? Colors.White : new[] { 0, 1, 2 }.Contains(OperateType) ? "#FFD8D8D8".StringToHexStringToColor() : "#FF26292C".StringToHexStringToColor());
            switch (name)
            {
                case "bdFont16":
                    FontSizeChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = 16 });
                    break;

                case "bdFont18":
                    FontSizeChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = 18 });
                    break;

                case "bdFont22":
                    FontSizeChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = 22 });
                    break;

                case "bdFont24":
                    FontSizeChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = 24 });
                    break;
            }
            MaskMouseLeftButtonUp(gdOpMask, e);
        }

        /// <summary>
        /// 关闭菜单
        /// </summary>
        private void MenuCloseMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // MaskMouseLeftButtonUp ignores its sender, so passing gdMenuOp only routes the close
            // through the common path.
            MaskMouseLeftButtonUp(gdMenuOp, e);
        }

        /// <summary>
        /// Marks clicks inside the menu and list panels as handled, so they do not bubble up to
        /// gdMenuOp or gdDirInfo, whose handler would close the panel.
        /// </summary>
        private void BorderMenuMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// 菜单遮罩
        /// </summary>
        private void MaskMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Closes every overlay: the menu, its border, the list panel and the operation mask.
            // The mask is collapsed unconditionally just below, so it ends up collapsed in every
            // case.
            if (gdMenuOp.Visibility == Visibility.Visible)
                gdOpMask.Visibility = Visibility.Collapsed;
            gdMenuOp.Visibility = Visibility.Collapsed;
            bdMenu.Visibility = Visibility.Collapsed;
            gdDirInfo.Visibility = Visibility.Collapsed;
            gdOpMask.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// 点击遮罩关闭字幕状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentMaskMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marked as handled so the click does not reach the controls under the mask.
            e.Handled = true;
            // Acts only when the none choice is the one shown highlighted, compared by the text
            // form of its background color. Then it removes the mask and selects both languages,
            // which raises SubtitlesChanged with IntValue 0.
            if ((bdNo.Background as SolidColorBrush).Color.ToString() == "#FF0099FF")
            {
                gdContentMask.Visibility = Visibility.Collapsed;
                MenuSubtitlesMouseLeftButtonUp(bdCnEn, e);
            }
        }

        /// <summary>
        /// 音频界面全屏（为了保证播放源的可控行）
        /// </summary>
        private void FullScreenMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Flips the full-screen state first; every step below reads the new value.
            isFull = !isFull;
            // For OperateType 2 with a CourseMediaViewModel, fills the full-screen subtitle blocks
            // from the current sentence. They are visible only in full screen and only for
            // languages that sentence marks to show.
            if (OperateType == 2 && vm is CourseMediaViewModel player)
            {
                tbEnSrt.Text = player.CurrentPlaySentence?.SentenceEnglish;
                tbCnSrt.Text = player.CurrentPlaySentence?.SentenceChinese;
                tbEnSrt.Visibility = player.CurrentPlaySentence?.IsShowEnglishTranslation == true && isFull ? Visibility.Visible : Visibility.Collapsed;
                tbCnSrt.Visibility = player.CurrentPlaySentence?.IsShowChineseTranslation == true && isFull ? Visibility.Visible : Visibility.Collapsed;
            }
            // In full screen column 1 shrinks to its content and the content panel is hidden, so
            // the video takes the room; leaving restores the 0.6 star width.
            gdRoot.ColumnDefinitions[1].Width = isFull ?
                new GridLength(1, GridUnitType.Auto) : new GridLength(0.6, GridUnitType.Star);
            gdContent.Visibility = isFull ? Visibility.Collapsed : Visibility.Visible;
            bdOpInfo.CornerRadius = isFull ? new CornerRadius(0) : new CornerRadius(0, 0, 0, 8);
            SetStateInfo(isFull ? "FullScreen" : "UnFullScreen");
            // Only an OtherContentView window whose DataContext is an OtherContentViewModel has
            // its tools, margin and window state changed; in other windows only this control's
            // layout changes.
            var window = Window.GetWindow(this) as OtherContentView;
            if (window != null)
            {
                var vm = window.DataContext as OtherContentViewModel;
                if (vm != null)
                {
                    vm.IsHideOperateTools = isFull;
                    if (isFull)
                        isHasMagin = isFull && window.ActualWidth > 920;
                    window.Margin = isFull || isHasMagin ? new Thickness(0) : new Thickness(10);

                    window.WindowState = isFull ? WindowState.Maximized : WindowState.Normal;
                }
            }
            // Stops both timers and restores the cursor on every toggle. Only when entering full
            // screen are they started again below.
            TimeKeepingTopBottom(true);
            TimeKeepingCursor(true);
            if (isFull)
            {
                // Seeds the stored mouse point, so the first cursor tick does not count as
                // movement.
                mousePosition = Common.GetMousePoint();
                TimeKeepingTopBottom();
                TimeKeepingCursor();
            }
        }

        /// <summary>
        /// 点击画面: 单击显示/隐藏操作栏, 双击全屏/退出全屏(仅视频)
        /// </summary>
        private void MediaPlayerMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the video layouts 0–2 have a picture to click; the audio layouts keep their bars.
            if (!new[] { 0, 1, 2 }.Contains(OperateType))
                return;
            if (e.ClickCount > 1)
            {
                // The single click's toggle waits 0.2 s in TimeKeepingClickOp; a second click
                // within that time cancels it, so a double click only switches full screen.
                TimeKeepingClickOp(true);
                // The full-screen button is made visible only by the video layout, so a double
                // click switches full screen only where that button is shown.
                if (imgFullScreen.Visibility == Visibility.Visible)
                    FullScreenMouseLeftButtonUp(imgFullScreen, e);
            }
            else
            {
                TimeKeepingClickOp();
            }
        }

        /// <summary>
        /// 打开菜单
        /// </summary>
        private void MenuMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Shows the menu together with the operation mask; a click on the mask closes both.
            gdMenuOp.Visibility = Visibility.Visible;
            bdMenu.Visibility = Visibility.Visible;
            gdOpMask.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 跟读
        /// </summary>
        private async void FollowReadMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Pauses through the play/pause handler if the media is playing, then waits 200 ms
            // before going on.
            if (MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState == MediaPlaybackState.Play)
            {
                PlayPauseMouseLeftButtonUp(imgPlayPause, null);
                await Task.Delay(200);
            }
            // Removes all player callbacks, so the player's position, end and state no longer
            // reach this control during follow read. They come back when IsReLoadedMedia is set to
            // true or when the control is loaded again.
            SetMediaPlayerMethod(true);
            FollowReadStarted?.Invoke(this, null);
        }

        /// <summary>
        /// 前进5秒
        /// </summary>
        private void NextFiveMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Called on the UI thread, Dispatcher.Invoke runs the lambda at once. From 12.3 s the
            // position becomes 17.3 s; at or after the natural duration it goes back to zero.
            Dispatcher.Invoke(() =>
            {
                double curPos = MediaPlayerManager.ManagerInstance.MediaPlayer.Position.TotalSeconds;
                double maxPos = MediaPlayerManager.ManagerInstance.MediaPlayer.NaturalDuration.Value.TotalSeconds;
                MediaPlayerManager.ManagerInstance.MediaPlayer.Position = curPos >= maxPos ? TimeSpan.Zero : TimeSpan.FromSeconds(curPos + 5);
            });
        }

        /// <summary>
        /// 后退5秒
        /// </summary>
        private void PreviousFiveMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Pauses, moves 5 s back (from 12 s to 7 s, or to zero when the position is at 0 or
            // before it), waits 500 ms, then plays again. The async lambda is not awaited by
            // Invoke, so the handler returns before playback resumes.
            Dispatcher.Invoke(async () =>
            {
                await MediaPlayerManager.ManagerInstance.MediaPlayer.Pause();
                double curPos = MediaPlayerManager.ManagerInstance.MediaPlayer.Position.TotalSeconds;
                MediaPlayerManager.ManagerInstance.MediaPlayer.Position = curPos <= 0 ? TimeSpan.Zero : TimeSpan.FromSeconds(curPos - 5);
                await Task.Delay(500);
                await MediaPlayerManager.ManagerInstance.MediaPlayer.Play();
            });
        }

        /// <summary>
        /// 下一句
        /// </summary>
        private async void NextMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // With sentence loop on and supported, next means the next sentence; otherwise it
            // means the next list item.
            if (IsSupportSentenceLoop && isSentenceLoop)
            {
                // At the last time code there is no next sentence and only a notice is shown. With
                // codes [0, 3000, 7000], senIndex 2 stops here.
                if (senIndex >= SentenceTimeCodeList.Count() - 1)
                {
                    vm?.NotifyInfo("没有下一句了");
                    return;
                }
                else
                {
                    // From senIndex 1 with codes [0, 3000, 7000] this moves to 2, seeks to 7000
                    // ms, waits 200 ms and plays. MediaPositionChanged then loops sentence 2
                    // because sentence loop is still on.
                    senIndex++;
                    if (senIndex > -1)
                    {
                        var next = (long)SentenceTimeCodeList.ElementAt(senIndex);
                        MediaPlayerManager.ManagerInstance.MediaPlayer.Position = TimeSpan.FromMilliseconds(next);
                        await Task.Delay(200);
                        await MediaPlayerManager.ManagerInstance.MediaPlayer.Play();
                    }
                    CurrentPlaySentenceChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = senIndex > -1 ? senIndex : SentenceTimeCodeList.Count() - 1 });
                }
            }
            else
            {
                // Finds the current media in the list by MediaId; without a list the index is -1.
                var cIndex = ContentPlayList?.FindIndex(p => p.MediaId == MediaId) ?? -1;
                // Random mode draws new indexes until one differs from the current item. With a
                // single item only a notice is shown and the index is kept, so the selection does
                // not change.
                if (playType == 1)
                {
                    if (cIndex > -1)
                    {
                        if (ContentPlayList.Count() > 1)
                        {
                            var r = new Random();
                            var n = r.Next(0, ContentPlayList.Count());
                            while (n == cIndex)
                                n = r.Next(0, ContentPlayList.Count());
                            cIndex = n;
                        }
                        else
                            vm?.NotifyInfo("没有更多,无法切换");
                    }
                }
                else if (!isSwitch)
                {
                    isSwitch = true;
                    // The end-of-list check applies only to clicks. When MediaEnded calls with a
                    // null event, it has already made sure the current item is not the last.
                    if (e != null && (cIndex <= -1 || cIndex >= ContentPlayList?.Count() - 1))
                    {
                        isSwitch = false;
                        vm?.NotifyInfo("没有下一篇了");
                        return;
                    }
                    else
                        cIndex++;
                }
                // Changing the selection starts the switch through ContentListSelectionChanged.
                // Setting the index the list already has changes nothing.
                lvContentList.SelectedIndex = cIndex;
            }
        }

        /// <summary>
        /// 上一句
        /// </summary>
        private async void PreviousMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Mirrors NextMouseLeftButtonUp: with sentence loop on it steps one sentence back,
            // otherwise one list item back.
            if (IsSupportSentenceLoop && isSentenceLoop)
            {
                // At the first sentence only a notice is shown. From senIndex 2 with codes [0,
                // 3000, 7000], the position goes to 3000 ms and sentence 1 is reported.
                if (senIndex < 1)
                {
                    vm?.NotifyInfo("没有上一句了");
                    return;
                }
                else
                {
                    senIndex--;
                    var next = (long)SentenceTimeCodeList.ElementAt(senIndex);
                    MediaPlayerManager.ManagerInstance.MediaPlayer.Position = TimeSpan.FromMilliseconds(next);
                    await Task.Delay(200);
                    await MediaPlayerManager.ManagerInstance.MediaPlayer.Play();
                    CurrentPlaySentenceChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = senIndex });
                }
            }
            else
            {
                // Random mode behaves as in NextMouseLeftButtonUp, drawing any other item and not
                // the previous one.
                var cIndex = ContentPlayList?.FindIndex(p => p.MediaId == MediaId) ?? -1;
                if (playType == 1)
                {
                    if (cIndex > -1)
                    {
                        if (ContentPlayList.Count() > 1)
                        {
                            var r = new Random();
                            var n = r.Next(0, ContentPlayList.Count());
                            while (n == cIndex)
                                n = r.Next(0, ContentPlayList.Count());
                            cIndex = n;
                        }
                        else
                            vm?.NotifyInfo("没有更多,无法切换");
                    }
                }
                else if (!isSwitch)
                {
                    isSwitch = true;
                    // A click on the first item, or with the current media not found in the list,
                    // shows a notice and clears isSwitch again. A null event skips this check.
                    if (e != null && cIndex <= 0)
                    {
                        isSwitch = false;
                        vm?.NotifyInfo("没有上一篇了");
                        return;
                    }
                    else
                        cIndex--;
                }
                lvContentList.SelectedIndex = cIndex;
            }
        }

        /// <summary>
        /// 播放/暂停
        /// </summary>
        private async void PlayPauseMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing isStartMove first lets position updates reach the slider again after any
            // drag or seek that left it set.
            isStartMove = false;
            // Playing pauses and switches the main window's play animation off.
            if (MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState == MediaPlaybackState.Play)
            {
                await MediaPlayerManager.ManagerInstance.MediaPlayer.Pause();
                SetMainStoryboard();
            }
            else if (MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState == MediaPlaybackState.Pause)
            {
                await MediaPlayerManager.ManagerInstance.MediaPlayer.Play();
                SetMainStoryboard(new[] { 3, 4, 5 }.Contains(OperateType));
            }
            else if (MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState == MediaPlaybackState.Manual
                  || MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState == MediaPlaybackState.Stop
                  || MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState == MediaPlaybackState.Close)
            {
                if (string.IsNullOrEmpty(MediaPlayUrl))
                    return;
                SetStateInfo("Init");
                gdOpMask.Visibility = Visibility.Visible;
                await SetMediaPlay(true);
                SetMainStoryboard(new[] { 3, 4, 5 }.Contains(OperateType));
            }
        }

        /// <summary>
        /// 单句循环
        /// </summary>
        private void SentenceLoopMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only the flag and its button state change here; MediaPositionChanged, MediaEnded and
            // the next/previous handlers read the flag.
            isSentenceLoop = !isSentenceLoop;
            SetStateInfo(isSentenceLoop ? "SentenceLoop" : "UnSentenceLoop");
            vm?.NotifyInfo($"单句循环已{(isSentenceLoop ? "开启" : "关闭")}");
        }

        /// <summary>
        /// 音频下载进度改变
        /// </summary>

        private void DownloadProgressChanged(object sender, int e)
        {
            Dispatcher.Invoke(() =>
            {

            });
        }

        /// <summary>
        /// 拖动进度条
        /// </summary>
        private void SliderValuePreviewMouseMove(object sender, MouseEventArgs e)
        {
            // During a drag the time label follows the slider value, which is in seconds: 83 s
            // shows "01:23".
            if (isStartMove == true)
            {
                var cur = TimeSpan.FromSeconds(sliderValue.Value);
                tbCurrent.Text = string.Format("{0:D2}:{1:D2}", cur.Minutes, cur.Seconds);
            }
        }

        /// <summary>
        /// 拖动进度条
        /// </summary>
        private async void SliderValuePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Drags start only once buffering has ended, because MediaBufferingEnded collapses
            // sliderMask. The player is paused so that it does not move the position under the
            // thumb.
            if (sliderMask.Visibility == Visibility.Collapsed)
            {
                isStartMove = true;
                await MediaPlayerManager.ManagerInstance.MediaPlayer.Pause();
            }
        }

        /// <summary>
        /// 拖动进度条结束: 跳到进度条的位置继续播放
        /// </summary>
        private async void SliderValuePreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only a drag that the down handler started (isStartMove set, player paused) seeks.
            if (!isStartMove)
                return;
            // The slider value is in seconds, the sentence time codes in milliseconds.
            var pos = TimeSpan.FromSeconds(sliderValue.Value);
            if (SentenceTimeCodeList?.Count() > 0)
            {
                // The current sentence becomes the last one starting at or before the new
                // position (the time codes are ascending).
                var index = SentenceTimeCodeList.Count(p => p <= pos.TotalMilliseconds) - 1;
                // A position before the first time code gives -1, which becomes sentence 0. With
                // codes [500, 3000] and a drop at 0.2 s, no code is at or before 200 ms, so the
                // count is 0.
                senIndex = index < 0 ? 0 : index;
                CurrentPlaySentenceChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = senIndex });
                // For OperateType 2 the full-screen subtitle blocks take the text of the sentence
                // the host now marks as current.
                if (OperateType == 2 && vm is CourseMediaViewModel player)
                {
                    tbEnSrt.Text = player.CurrentPlaySentence?.SentenceEnglish;
                    tbCnSrt.Text = player.CurrentPlaySentence?.SentenceChinese;
                }
            }
            MediaPlayerManager.ManagerInstance.MediaPlayer.Position = pos;
            await Task.Delay(200);
            // Cleared after the seek has settled, so a stale tick cannot move the slider back.
            isStartMove = false;
            await MediaPlayerManager.ManagerInstance.MediaPlayer.Play();
            SetMainStoryboard(new[] { 3, 4, 5 }.Contains(OperateType));
        }

        /// <summary>
        /// 返回
        /// </summary>
        private async void ViewBackClick(object sender, RoutedEventArgs e)
        {
            // Removes the shared player before the view model navigates back.
            MediaPlayerManager.ManagerInstance.RemovePlayer();
            await vm?.BackPage();
        }

        /// <summary>
        /// 列表切换播放
        /// </summary>
        private void ContentListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Acts only on a real selection whose item is not already playing, so setting the
            // selection to the playing item again starts nothing.
            if (sender is ListView l && l.SelectedIndex > -1 && ContentPlayList?.Count() > 0 && !ContentPlayList.ElementAtOrDefault(l.SelectedIndex).IsPlaying)
            {
                // Changing to another list item turns sentence loop off, because the old time
                // codes no longer apply.
                if (isSentenceLoop)
                {
                    isSentenceLoop = false;
                    SetStateInfo("UnSentenceLoop");
                }
                // Exactly one item is marked as playing. The host receives the new MediaId through
                // NextPlayChanged and is expected to set MediaPlayUrl, which opens it.
                ContentPlayList?.ForEach(p => p.IsPlaying = false);
                NextPlayChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = ContentPlayList.ElementAtOrDefault(l.SelectedIndex).MediaId });
                ContentPlayList.ElementAtOrDefault(l.SelectedIndex).IsPlaying = true;
            }
            // Menus and masks close after every selection change, including ignored ones.
            MaskMouseLeftButtonUp(gdOpMask, null);
        }

        /// <summary>
        /// Removing the handlers also removes the player callbacks, so an unloaded control no
        /// longer receives player events.
        /// </summary>
        private void SolnoRoAudioVideoPlayerUnloaded(object sender, RoutedEventArgs e)
        {
            RemoveControlEvent();
        }

        /// <summary>
        /// Each load creates a new cancellation source, takes the view model and binds the content
        /// presenter and the title to this control's own properties.
        /// </summary>
        private void SolnoRoAudioVideoPlayerLoaded(object sender, RoutedEventArgs e)
        {
            cts = new CancellationTokenSource();
            vm = DataContext as ViewModelBase;
            cpContent.SetBinding(ContentPresenter.ContentProperty, new Binding { Source = this, Path = new PropertyPath("MediaContent") });
            cpContent.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding { Source = this, Path = new PropertyPath("MediaContentTemplate") });
            cpContent.SetBinding(ContentPresenter.ContentTemplateSelectorProperty, new Binding { Source = this, Path = new PropertyPath("MediaContentTemplateSelector") });
            tbTopTitle.SetBinding(TextBlock.TextProperty, new Binding { Source = this, Path = new PropertyPath("MediaName") });
            // Initializes the shared player on gdMediaPlayer, then installs this control's
            // callbacks and handlers.
            MediaPlayerManager.ManagerInstance.InitlizePlayer(gdMediaPlayer);
            AddControlEvent();
            // A player that is still closed shows the opening state.
            if (MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState == MediaPlaybackState.Close)
                SetStateInfo("Init");
        }
        #endregion

        #region MediaPlay相关事件

        /// <summary>
        /// Called by the player manager, possibly off the UI thread, so the work is marshalled
        /// through the Dispatcher. Only Play and Pause are handled.
        /// </summary>
        public void MediaStateChanged(MediaPlaybackState state)
        {
            try
            {
                Dispatcher.Invoke(async () =>
                {
                    switch (state)
                    {
                        case MediaPlaybackState.Play:
                            // Reaching Play ends any pending list switch and removes the masks
                            // that opening had shown.
                            isSwitch = false;
                            gdOpMask.Visibility = gdContentMask.Visibility = Visibility.Collapsed;
                            SetStateInfo("Play");
                            // A close requested through IsClosePlayer while the media was opening
                            // takes effect now.
                            if (IsClosePlayer)
                                await CloseInfo();
                            break;

                        case MediaPlaybackState.Pause:
                            SetStateInfo("Pause");
                            break;
                    }
                });
            }
            catch (Exception e) { vm?.Logger.Error(e, $"{this}___{e.Message}"); }
        }

        /// <summary>
        /// Records the failure so that the next SetMediaPlay shows the opening state again, and
        /// tells the user why.
        /// </summary>
        public void MediaFailed()
        {
            try
            {
                isFail = true;
                // A URL ending in .swf gets a format notice; every other failure gets a network
                // notice.
                if (new[] { ".swf" }.Contains(Path.GetExtension(MediaPlayUrl)))
                    vm?.NotifyInfo("播放格式错误");
                else
                    vm?.NotifyInfo("播放错误,请检查网络链接");
                // Switches the main window's play animation off and, on the UI thread, hides the
                // masks and shows the paused state.
                SetMainStoryboard();
                Dispatcher.Invoke(() =>
                {
                    gdOpMask.Visibility = gdContentMask.Visibility = Visibility.Collapsed;
                    SetStateInfo("Pause");
                });
            }
            catch (Exception e) { vm?.Logger.Error(e, $"{this}___{e.Message}"); }
        }

        /// <summary>
        /// Decides what plays after the media ends, on the UI thread. Sentence loop replays a
        /// sentence; otherwise playType chooses between replaying, wrapping the list, advancing or
        /// stopping.
        /// </summary>
        public void MediaEnded()
        {
            try
            {
                Dispatcher.Invoke(async () =>
                {
                    SetStateInfo("Pause");
                    SetProgressText(TimeSpan.Zero);
                    if (IsSupportSentenceLoop && isSentenceLoop)
                    {
                        // MediaPositionChanged never advances past the last sentence, so looping
                        // on it runs to the end. With 5 time codes and senIndex 4, the index drops
                        // to 3 and the next-sentence handler moves it back to 4 and plays that
                        // sentence again. From senIndex 0 it becomes 3 and then 4.
                        senIndex--;
                        if (senIndex < 0)
                            senIndex = SentenceTimeCodeList.Count() - 2;
                        NextMouseLeftButtonUp(imgNextSen, null);
                    }
                    else
                    {
                        var cIndex = ContentPlayList?.FindIndex(p => p.MediaId == MediaId) ?? -1;
                        // Single mode rewinds, reports sentence 0 with BoolValue true, waits 200
                        // ms and plays the same media again.
                        if (playType == 2)
                        {
                            senIndex = 0;
                            CurrentPlaySentenceChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = 0, BoolValue = true });
                            MediaPlayerManager.ManagerInstance.MediaPlayer.Position = TimeSpan.Zero;
                            await Task.Delay(200);
                            await MediaPlayerManager.ManagerInstance.MediaPlayer.Play();
                        }
                        else if (playType == 3)
                        {
                            // Loop mode with a one-item list behaves like single mode.
                            if (ContentPlayList?.Count() == 1)
                            {
                                senIndex = 0;
                                CurrentPlaySentenceChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = 0, BoolValue = true });
                                MediaPlayerManager.ManagerInstance.MediaPlayer.Position = TimeSpan.Zero;
                                await Task.Delay(200);
                                await MediaPlayerManager.ManagerInstance.MediaPlayer.Play();
                            }
                            else
                            {
                                // At the last item the selection is set to -1 and then to 0. Going
                                // through -1 makes sure that selecting the first item is a real
                                // change.
                                if (cIndex >= ContentPlayList?.Count() - 1)
                                {
                                    lvContentList.SelectedIndex = -1;
                                    lvContentList.SelectedIndex = 0;
                                }
                                else
                                    NextMouseLeftButtonUp(imgNext, null);
                            }
                        }
                        else
                        {
                            // Order mode, and random mode too, moves on while the current item is
                            // found and is not the last. Random mode then picks a random item
                            // through NextMouseLeftButtonUp.
                            if (cIndex > -1 && cIndex < ContentPlayList?.Count() - 1)
                                NextMouseLeftButtonUp(imgNext, null);
                            else
                            {
                                // At the end of the list, or with the media not in the list,
                                // playback stops and rewinds, and the sentence, progress and main
                                // window animation are reset.
                                await MediaPlayerManager.ManagerInstance.MediaPlayer.Stop();
                                MediaPlayerManager.ManagerInstance.MediaPlayer.Position = TimeSpan.Zero;
                                senIndex = 0;
                                CurrentPlaySentenceChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = 0, BoolValue = true });
                                SetProgressText(TimeSpan.Zero);
                                SetMainStoryboard();
                                await Task.Delay(100);
                                // After 100 ms the state is checked once more; if the player has
                                // not reached Stop, it waits another 100 ms, stops again and shows
                                // the paused state.
                                if (MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState != MediaPlaybackState.Stop)
                                {
                                    await Task.Delay(100);
                                    await MediaPlayerManager.ManagerInstance.MediaPlayer.Stop();
                                    SetStateInfo("Pause");
                                }
                            }
                        }
                    }
                });
            }
            catch (Exception e) { vm?.Logger.Error(e, $"{this}___{e.Message}"); }
        }

        /// <summary>
        /// Position updates move the slider and label only while the player is playing and no drag
        /// or seek has set isStartMove.
        /// </summary>
        public void MediaPositionChanged(TimeSpan ts)
        {
            try
            {
                if (isStartMove == false && MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState == MediaPlaybackState.Play)
                {
                    SetProgressText(ts);

                    // Acts when the position passes the start of the next sentence. With codes [0,
                    // 3000, 7000], senIndex 0 and a position of 3100 ms, the check compares
                    // against 3000. At the last sentence there is no next code, so nothing
                    // happens.
                    if (SentenceTimeCodeList?.Count() > 0 && senIndex < SentenceTimeCodeList.Count() - 1 && ts.TotalMilliseconds > SentenceTimeCodeList.ElementAtOrDefault(senIndex + 1))
                    {
                        if (isSentenceLoop)
                        {
                            // Sentence loop seeks back to the start of the current sentence
                            // instead of advancing. With the same codes and senIndex 0, the
                            // position goes back to 0 ms.
                            if (senIndex > -1)
                                MediaPlayerManager.ManagerInstance.MediaPlayer.Position = TimeSpan.FromMilliseconds(SentenceTimeCodeList.ElementAt(senIndex));
                        }
                        else
                        {
                            // Otherwise the index advances by one per update; a position that
                            // jumps over several codes moves on one sentence at each following
                            // update.
                            senIndex++;
                            CurrentPlaySentenceChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = senIndex < -1 ? SentenceTimeCodeList.Count() - 1 : (senIndex < 0 ? 0 : senIndex) });
                            // For OperateType 2, the full-screen subtitle blocks follow the
                            // sentence the host now marks as current.
                            if (OperateType == 2 && vm is CourseMediaViewModel player)
                            {
                                tbEnSrt.Text = player.CurrentPlaySentence?.SentenceEnglish;
                                tbCnSrt.Text = player.CurrentPlaySentence?.SentenceChinese;
                            }
                        }
                    }
                }
            }
            catch (Exception e) { vm?.Logger.Error(e, $"{this}___{e.Message}"); }
        }

        /// <summary>
        /// Media flagged as encrypted is being closed and reopened by MediaOpening, so it is not
        /// started here.
        /// </summary>
        public async void MediaReady()
        {
            if (!isMediaDecry)
            {
                // A positive SentenceStartPoint is a start position in milliseconds, reached with
                // Seek before playing; 0 starts from the beginning.
                if (SentenceStartPoint > 0)
                    await MediaPlayerManager.ManagerInstance.MediaPlayer.Seek(TimeSpan.FromMilliseconds(SentenceStartPoint));
                await MediaPlayerManager.ManagerInstance.MediaPlayer.Play();
            }
        }

        /// <summary>
        /// Hides the loading overlay, resets its text, and lifts sliderMask so that slider drags
        /// are accepted again.
        /// </summary>
        public void MediaBufferingEnded()
        {
            Dispatcher.Invoke(() =>
            {
                gdLoading.Visibility = Visibility.Collapsed;
                tbLoading.Text = "0%";
                sliderMask.Visibility = Visibility.Collapsed;
            });
        }

        /// <summary>
        /// The loading percentage is shown only for the video layouts. A BufferingProgress of 0.457
        /// shows "45%" because the cast drops the fraction.
        /// </summary>
        public void MediaBufferingStarted()
        {
            Dispatcher.Invoke(() =>
            {
                if (new[] { 0, 1, 2 }.Contains(OperateType))
                {
                    gdLoading.Visibility = Visibility.Visible;
                    tbLoading.Text = $"{(int)(MediaPlayerManager.ManagerInstance.MediaPlayer.BufferingProgress * 100)}%";
                }
            });
        }

        /// <summary>
        /// Receives the media information as the player opens a source. It either reopens the media
        /// as a stream or sets up the duration display.
        /// </summary>
        public async void MediaOpening(MediaInfo info)
        {
            if (info != null)
            {
                // A media stream counts as encrypted when its metadata has a "kei" key, or any
                // metadata value contains that text. The check is skipped once isCheckDecrypt
                // is set, so a stream this control has just opened through its own decrypt path is
                // never flagged again, which would reopen it forever.
                isMediaDecry = !isCheckDecrypt && (info.Metadata.ContainsKey("kei") || (info.Metadata.Values.FirstOrDefault(p => p.Contains("kei")) != null));
                if (isMediaDecry)
                {
                    await MediaPlayerManager.ManagerInstance.MediaPlayer.Close();
                    // Closes the player and calls SetMediaPlay with no wait. The player is now
                    // closed and isMediaDecry is set, so unless a downloaded file exists or the
                    // URL is .m3u8, SetMediaPlay takes its HTTP stream path.
                    await Dispatcher.Invoke(() => SetMediaPlay(false, false));
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        // The slider works in seconds. The total label shows the minutes and
                        // seconds parts of the duration, so 203 s shows "03:23".
                        sliderValue.Maximum = info.Duration.TotalSeconds;
                        tbTotal.Text = string.Format("{0:D2}:{1:D2}", info.Duration.Minutes, info.Duration.Seconds);
                        // Sentence loop keeps its index across a reopen; otherwise the index
                        // starts again at 0.
                        if (!IsSupportSentenceLoop || !isSentenceLoop)
                            senIndex = 0;
                    });
                }
            }
        }
        #endregion

        /// <summary>
        /// 设置主页面动画状态
        /// </summary>
        public void SetMainStoryboard(bool isPlay = false)
        {
            // Looks for the single open window named MainContentView and sets IsPlayAudio on its
            // MainViewModel. Without such a window nothing happens, and two such windows would
            // make SingleOrDefault throw.
            var main = (Application.Current.Windows.OfType<Window>().
                SingleOrDefault(p => p.Name.EndsWith("View") && p.Name == "MainContentView"))?.DataContext as MainViewModel;
            if (main != null)
                main.IsPlayAudio = isPlay;
        }

        /// <summary>
        /// 播放动画是否已开始(之后以暂停/继续控制)
        /// </summary>
        private bool isPlayStoryboard;

        /// <summary>
        /// 设置播放器的状态显示
        /// </summary>
        /// <param name="state">Init(打开中)、Play、Pause、FullScreen、UnFullScreen、SentenceLoop、UnSentenceLoop</param>
        private void SetStateInfo(string state)
        {
            // Without a PlayStoryboard resource the animation steps are skipped; the ring and
            // tooltips still change.
            var storyboard = Resources["PlayStoryboard"] as Storyboard;
            switch (state)
            {
                case "Init":
                    // Opening: the loading ring turns round the play button until the media plays
                    // or fails, and the turning of the button starts again from 0.
                    prPlayPause.Visibility = Visibility.Visible;
                    if (isPlayStoryboard)
                    {
                        storyboard?.Stop(this);
                        isPlayStoryboard = false;
                    }
                    imgPlayPause.ToolTip = "播放";
                    break;
                case "Play":
                    // Playing: the play button turns (PlayStoryboard) as long as the media plays.
                    prPlayPause.Visibility = Visibility.Collapsed;
                    if (isPlayStoryboard)
                    {
                        storyboard?.Resume(this);
                    }
                    else
                    {
                        // Begin with isControllable true is what lets the later Pause, Resume and
                        // Stop calls with this control act on the same running animation.
                        storyboard?.Begin(this, true);
                        isPlayStoryboard = storyboard != null;
                    }
                    imgPlayPause.ToolTip = "暂停";
                    break;
                // Pausing keeps the animation where it is, so Play resumes it from there rather
                // than from the start.
                case "Pause":
                    prPlayPause.Visibility = Visibility.Collapsed;
                    if (isPlayStoryboard)
                        storyboard?.Pause(this);
                    imgPlayPause.ToolTip = "播放";
                    break;
                case "FullScreen":
                    imgFullScreen.ToolTip = "退出全屏";
                    break;
                case "UnFullScreen":
                    imgFullScreen.ToolTip = "全屏";
                    break;
                case "SentenceLoop":
                    imgSentenceLoop.Opacity = 1;
                    imgSentenceLoop.ToolTip = "单句循环:已开启";
                    break;
                case "UnSentenceLoop":
                    imgSentenceLoop.Opacity = 0.5;
                    imgSentenceLoop.ToolTip = "单句循环:已关闭";
                    break;
            }
        }

        /// <summary>
        /// Returns true and stores the new point when the mouse has moved since the last call;
        /// returns false when it is still at the same point.
        /// </summary>
        private bool HaveUsedTo()
        {
            Point currentPostion = Common.GetMousePoint();

            if (currentPostion == mousePosition)
                return false;
            else
            {
                mousePosition = currentPostion;
                return true;
            }
        }

        /// <summary>
        /// 计时
        /// </summary>
        private void TimeKeepingCursor(bool isClose = false)
        {
            // Closing stops and drops the timer and clears the hidden flag. For the video layouts
            // it also sets the window cursor back to null, its default.
            if (isClose)
            {
                cursorTimer?.Stop();
                cursorTimer = null;
                isHide = false;
                if (new[] { 0, 1, 2 }.Contains(OperateType))
                {
                    var window = Window.GetWindow(this);
                    if (window != null)
                        window.Cursor = null;
                }
            }
            else
            {
                // Only the video layouts start the timer, and only when none is running, so
                // repeated calls do not stack timers.
                if (new[] { 0, 1, 2 }.Contains(OperateType) && cursorTimer == null)
                {
                    cursorTimer = CommonHelper.CreateTimeKeeping(() =>
                    {
                        if (HaveUsedTo())
                        {
                            checkCount = 0;
                            // A mouse movement in full screen while the bars and the cursor are
                            // hidden starts the click toggle, which shows the bars again.
                            if (isFull && !isShowTopBottom && isHide)
                            {
                                TimeKeepingClickOp();
                            }
                        }
                        else if (!isHide)
                        {
                            // Idle ticks count only while the cursor is visible. On the 10th in a
                            // row the count resets and the window cursor is hidden until the mouse
                            // moves.
                            checkCount++;
                            if (checkCount == 10)
                            {
                                checkCount = 0;
                                isHide = true;
                                var window = Window.GetWindow(this);
                                if (window != null)
                                    window.Cursor = Cursors.None;
                            }
                        }
                    }, 1, false);
                }
            }
        }

        /// <summary>
        /// 计时
        /// </summary>
        private void TimeKeepingTopBottom(bool isClose = false)
        {
            // Closing stops and drops the timer; any earlier pending hide is cancelled.
            if (isClose)
            {
                contentTimer?.Stop();
                contentTimer = null;
            }
            else
            {
                if (contentTimer == null)
                {
                    // Started only if no timer runs. After 8 units of the timer's interval the
                    // bars hide, and the timer stops and clears itself, so a later call creates a
                    // new one.
                    contentTimer = CommonHelper.CreateTimeKeeping(() =>
                    {
                        isShowTopBottom = false;
                        BeginStoryBoard("HideTopBottom");
                        contentTimer?.Stop();
                        contentTimer = null;
                    }, 8);
                }
            }
        }

        /// <summary>
        /// 计时
        /// </summary>
        private void TimeKeepingClickOp(bool isClose = false)
        {
            // Closing cancels a pending single-click toggle, and with it the bar and cursor
            // timers.
            if (isClose)
            {
                clickOpTimer?.Stop();
                clickOpTimer = null;
                TimeKeepingTopBottom(true);
                TimeKeepingCursor(true);
            }
            else
            {
                if (clickOpTimer == null)
                {
                    // After 0.2 the toggle fires: it first stops its own timer and the others
                    // through the closing branch, switches the bars with a storyboard, flips
                    // isShowTopBottom, and restarts the hide and cursor timers.
                    clickOpTimer = CommonHelper.CreateTimeKeeping(() =>
                    {
                        TimeKeepingClickOp(true);
                        BeginStoryBoard(isShowTopBottom ? "HideTopBottom" : "ShowTopBottom");
                        isShowTopBottom = !isShowTopBottom;
                        TimeKeepingTopBottom();
                        TimeKeepingCursor();
                    }, 0.2);
                }
            }
        }

        /// <summary>
        /// 停止动画
        /// </summary>
        private void StopStoryBoard(string key)
        {
            (Resources[key] as Storyboard).Stop();
        }

        /// <summary>
        /// 开始动画
        /// </summary>
        private void BeginStoryBoard(string key)
        {
            (Resources[key] as Storyboard).Begin();
        }

        /// <summary>
        /// Deletes the Temp file that SetMediaPlay decrypts into: "a" plus the media id for types
        /// 3, 4 and 5, otherwise "v". File.Delete does not throw for a file that is missing, so any
        /// error logged here comes from the deletion itself.
        /// </summary>
        private void DeleteTempArticle()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", $"{ (new[] { 3, 4, 5 }.Contains(OperateType) ? "a" : "v") }{MediaId}");
            try
            {
                File.Delete(path);
            }
            catch (Exception e) { vm?.Logger.Error(e, $"{this}___{e.Message}"); }
        }

        /// <summary>
        /// 关闭信息
        /// </summary>
        private async Task CloseInfo()
        {
            // Closes the player first, then cancels the load's cancellation source. Only types 3,
            // 4 and 5 also lose their handlers and callbacks here; the video types keep them until
            // Unloaded.
            try
            {
                await MediaPlayerManager.ManagerInstance.MediaPlayer.Close();
                cts.Cancel();
                if (new[] { 3, 4, 5 }.Contains(OperateType))
                    RemoveControlEvent();
                // Closes and drops the loaded stream and shuts the HTTP loader, taking off its
                // progress handler, and switches the main window's play animation off.
                playStream?.Close();
                playStream = null;
                if (hv != null)
                {
                    hv.CloseStream();

                    hv.DownloadProgressChanged -= DownloadProgressChanged;
                }
                SetMainStoryboard();
            }
            catch (Exception e) { vm?.Logger.Error(e, $"{this}___{e.Message}"); }
        }

        /// <summary>
        /// 设置进度时间
        /// </summary>
        private void SetProgressText(TimeSpan ts)
        {
            // The slider is in seconds and the label shows the minutes and seconds parts: 83.5 s
            // shows "01:23".
            sliderValue.Value = ts.TotalSeconds;
            tbCurrent.Text = $"{ts:mm}:{ts:ss}";
        }

        /// <summary>
        /// 播放操作
        /// </summary>
        /// <returns></returns>
        private async Task SetMediaPlay(bool isRePlay = false, bool isWait = true)
        {
            // Opens MediaPlayUrl in the shared player. A downloaded copy is decrypted to a Temp
            // file and opened as a stream, media flagged as encrypted is loaded over HTTP as a
            // stream, and anything else is opened by URI. Errors are logged, not thrown.
            try
            {
                string path;
                string oPath;
                // Waits 2 s before opening unless the caller passes isWait false, as MediaOpening
                // does, or a list switch is running.
                if (isWait && !isSwitch)
                    await Task.Delay(2000);
                // Cleared so that MediaOpening checks the next source again, unless a path below
                // sets it before opening its own stream.
                isCheckDecrypt = false;
                // A player that is not closed, or a forced replay, is closed first. The sentence
                // index, progress and state are then reset, and after 1 s a garbage collection is
                // run before opening.
                if (MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState != MediaPlaybackState.Close || isRePlay)
                {
                    await MediaPlayerManager.ManagerInstance.MediaPlayer.Close();
                    inputStream = null;
                    senIndex = 0;
                    CurrentPlaySentenceChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = 0 });
                    SetProgressText(TimeSpan.Zero);
                    SetStateInfo("Init");
                    await Task.Delay(1000);
                    GC.Collect();
                }
                else
                {
                    // A player that is already closed after a failure shows the opening state
                    // again and forgets the failure.
                    if (isFail)
                    {
                        SetStateInfo("Init");
                        isFail = false;
                    }
                }
                // Nothing is opened while IsClosePlayer is set.
                if (!IsClosePlayer)
                {
                    //置播放进度条归零
                    sliderValue.Value = 0;
                    tbCurrent.Text = "00:00";
                    // An empty URL only shows a notice; the progress has already been reset to
                    // zero.
                    if (string.IsNullOrEmpty(MediaPlayUrl))
                    {
                        vm?.NotifyInfo("播放地址错误");
                        return;
                    }

                    //播放器状态指定视音频动画状态
                    if (new[] { 3, 4, 5 }.Contains(OperateType))
                        SetMainStoryboard(true);

                    // The downloaded copy is expected at DownloadDirectory/Audio/{MediaId}.mp3 for
                    // types 3, 4 and 5, and at DownloadDirectory/Video/{MediaId}.mp4 otherwise.
                    path = Path.Combine(RenraVex.AppConfigDataInfo.DownloadDirectory, new[] { 3, 4, 5 }.Contains(OperateType) ? "Audio" : "Video", $"{MediaId}{(new[] { 3, 4, 5 }.Contains(OperateType) ? ".mp3" : ".mp4")}");
                    //已下载，解密播放
                    if (File.Exists(path))
                    {
                        // Removes any earlier Temp copy, then decrypts into Temp as "a" or "v"
                        // plus the media id on a worker thread, so the UI stays responsive.
                        DeleteTempArticle();
                        oPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", $"{(new[] { 3, 4, 5 }.Contains(OperateType) ? "a" : "v")}{MediaId}");
                        await Task.Run(() => Common.DecryptFile(path, oPath));
                        // Set before opening, so that MediaOpening does not flag the control's own
                        // decrypted stream and reopen it again.
                        isCheckDecrypt = true;
                        inputStream = new MediaInputStream(oPath);
                        await MediaPlayerManager.ManagerInstance.MediaPlayer.Open(inputStream);
                    }
                    else
                    {
                        //处理m3u8，需要定时修改url,目前只能重新打开播放
                        if (!MediaPlayUrl.Contains(".m3u8"))
                        {
                            // A close requested during the awaits above stops the opening here.
                            if (IsClosePlayer)
                                return;

                            // The HTTP stream path runs only when MediaOpening has flagged the
                            // media as encrypted and the player is closed or stopped. Every other
                            // case falls through to opening the URL directly.
                            if (new[] { MediaPlaybackState.Close, MediaPlaybackState.Stop }.Contains(MediaPlayerManager.ManagerInstance.MediaPlayer.MediaState) && isMediaDecry)
                            {
                                playStream?.Close();
                                if (hv != null)
                                {
                                    hv.CloseStream();
                                    hv.DownloadProgressChanged -= DownloadProgressChanged;
                                }
                                // Any previous loader and stream are closed and the progress
                                // handler taken off before a new loader is created for the URL.
                                hv = await HttpLoadStream.CreateHttpVideo(MediaPlayUrl);
                                hv.DownloadProgressChanged += DownloadProgressChanged;
                                playStream = await hv.GetMediaStream();
                                if (playStream != null)
                                {
                                    isCheckDecrypt = true;
                                    // The loaded stream is rewound to 0 and wrapped together with
                                    // the URL. If the loader returns no stream, the code falls
                                    // through to opening the URL directly.
                                    playStream.Seek(0, SeekOrigin.Begin);
                                    inputStream = new MediaInputStream(playStream, MediaPlayUrl);
                                    await MediaPlayerManager.ManagerInstance.MediaPlayer.Open(inputStream);
                                    return;
                                }
                            }
                        }
                        // Any extension other than .mp3, .mp4, .m3u8 and .m3u, compared in lower
                        // case, is replaced with .mp3 in the URL, so "x.dat" opens as "x.mp3". A
                        // URL without an extension is opened as it is.
                        Uri url = new Uri(MediaPlayUrl, UriKind.RelativeOrAbsolute);
                        //二进制文件播放
                        if (!string.IsNullOrEmpty(Path.GetExtension(MediaPlayUrl)) && !new[] { ".mp3", ".mp4", ".m3u8", ".m3u" }.Contains(Path.GetExtension(MediaPlayUrl.ToLower())))
                            url = new Uri(MediaPlayUrl.Replace(Path.GetExtension(MediaPlayUrl), ".mp3"), UriKind.RelativeOrAbsolute);
                        await MediaPlayerManager.ManagerInstance.MediaPlayer.Open(url);
                    }
                    // Reports sentence 0 after every open on the non-closed path. A return from an
                    // earlier path skips this.
                    CurrentPlaySentenceChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = 0 });
                }
            }
            catch (Exception e) { vm?.Logger.Error(e, $"{this}___{e.Message}"); }
        }

        /// <summary>
        /// 移除控件事件
        /// </summary>
        private void RemoveControlEvent()
        {
            // Removes the player callbacks and then every handler that AddControlEvent attaches.
            // The two lists must stay in step, or handlers would stay attached or be attached
            // twice.
            SetMediaPlayerMethod(true);
            gdMediaMask.MouseLeftButtonDown -= MediaPlayerMouseLeftButtonDown;
            lvContentList.SelectionChanged -= ContentListSelectionChanged;
            btnBack.Click -= ViewBackClick;
            sliderValue.SCPreviewMouseLeftButtonDown -= SliderValuePreviewMouseLeftButtonDown;
            sliderValue.PreviewMouseLeftButtonUp -= SliderValuePreviewMouseLeftButtonUp;
            sliderValue.PreviewMouseMove -= SliderValuePreviewMouseMove;
            imgSentenceLoop.MouseLeftButtonUp -= SentenceLoopMouseLeftButtonUp;
            imgPlayPause.MouseLeftButtonUp -= PlayPauseMouseLeftButtonUp;
            imgPrev.MouseLeftButtonUp -= PreviousMouseLeftButtonUp;
            imgNext.MouseLeftButtonUp -= NextMouseLeftButtonUp;
            imgPrevSen.MouseLeftButtonUp -= PreviousMouseLeftButtonUp;
            imgNextSen.MouseLeftButtonUp -= NextMouseLeftButtonUp;
            gdPrevFive.MouseLeftButtonUp -= PreviousFiveMouseLeftButtonUp;
            gdNextFive.MouseLeftButtonUp -= NextFiveMouseLeftButtonUp;
            bdFollowRead.MouseLeftButtonUp -= FollowReadMouseLeftButtonUp;
            imgAudioMenu.MouseLeftButtonUp -= MenuMouseLeftButtonUp;
            imgVideoMenu.MouseLeftButtonUp -= MenuMouseLeftButtonUp;
            imgFullScreen.MouseLeftButtonUp -= FullScreenMouseLeftButtonUp;
            gdContentMask.MouseLeftButtonUp -= ContentMaskMouseLeftButtonUp;
            gdMenuOp.MouseLeftButtonUp -= MaskMouseLeftButtonUp;
            bdMenu.MouseLeftButtonUp -= BorderMenuMouseLeftButtonUp;
            gdMenuClose.MouseLeftButtonUp -= MenuCloseMouseLeftButtonUp;
            bdFont16.MouseLeftButtonUp -= MenuFontMouseLeftButtonUp;
            bdFont18.MouseLeftButtonUp -= MenuFontMouseLeftButtonUp;
            bdFont22.MouseLeftButtonUp -= MenuFontMouseLeftButtonUp;
            bdFont24.MouseLeftButtonUp -= MenuFontMouseLeftButtonUp;
            bdCn.MouseLeftButtonUp -= MenuSubtitlesMouseLeftButtonUp;
            bdEn.MouseLeftButtonUp -= MenuSubtitlesMouseLeftButtonUp;
            bdCnEn.MouseLeftButtonUp -= MenuSubtitlesMouseLeftButtonUp;
            bdNo.MouseLeftButtonUp -= MenuSubtitlesMouseLeftButtonUp;
            bdSpeed06.MouseLeftButtonUp -= MenuSpeedMouseLeftButtonUp;
            bdSpeed08.MouseLeftButtonUp -= MenuSpeedMouseLeftButtonUp;
            bdSpeed10.MouseLeftButtonUp -= MenuSpeedMouseLeftButtonUp;
            bdSpeed14.MouseLeftButtonUp -= MenuSpeedMouseLeftButtonUp;
            bdModeRank.MouseLeftButtonUp -= MenuModeMouseLeftButtonUp;
            bdModeRandom.MouseLeftButtonUp -= MenuModeMouseLeftButtonUp;
            bdModeSingle.MouseLeftButtonUp -= MenuModeMouseLeftButtonUp;
            bdModeLoop.MouseLeftButtonUp -= MenuModeMouseLeftButtonUp;
            bdDir.MouseLeftButtonUp -= MenuPlayListMouseLeftButtonUp;
            gdDirInfo.MouseLeftButtonUp -= MaskMouseLeftButtonUp;
            bdDirInfo.MouseLeftButtonUp -= BorderMenuMouseLeftButtonUp;
            imgDirClose.MouseLeftButtonUp -= MenuCloseMouseLeftButtonUp;
            bdDown.MouseLeftButtonUp -= DownloadMouseLeftButtonUp;
            bdPlayVideo.MouseLeftButtonUp -= PlayVideoMouseLeftButtonUp;

        }

        /// <summary>
        /// 添加控件事件
        /// </summary>
        private void AddControlEvent()
        {
            // Installs the player callbacks and then attaches the control handlers. Loaded calls
            // this on every load, and Unloaded removes the same set, so handlers do not pile up.
            SetMediaPlayerMethod(false);
            gdMediaMask.MouseLeftButtonDown += MediaPlayerMouseLeftButtonDown;
            lvContentList.SelectionChanged += ContentListSelectionChanged;
            btnBack.Click += ViewBackClick;
            sliderValue.SCPreviewMouseLeftButtonDown += SliderValuePreviewMouseLeftButtonDown;
            sliderValue.PreviewMouseLeftButtonUp += SliderValuePreviewMouseLeftButtonUp;
            sliderValue.PreviewMouseMove += SliderValuePreviewMouseMove;
            imgSentenceLoop.MouseLeftButtonUp += SentenceLoopMouseLeftButtonUp;
            imgPlayPause.MouseLeftButtonUp += PlayPauseMouseLeftButtonUp;
            imgPrev.MouseLeftButtonUp += PreviousMouseLeftButtonUp;
            imgNext.MouseLeftButtonUp += NextMouseLeftButtonUp;
            imgPrevSen.MouseLeftButtonUp += PreviousMouseLeftButtonUp;
            imgNextSen.MouseLeftButtonUp += NextMouseLeftButtonUp;
            gdPrevFive.MouseLeftButtonUp += PreviousFiveMouseLeftButtonUp;
            gdNextFive.MouseLeftButtonUp += NextFiveMouseLeftButtonUp;
            bdFollowRead.MouseLeftButtonUp += FollowReadMouseLeftButtonUp;
            imgAudioMenu.MouseLeftButtonUp += MenuMouseLeftButtonUp;
            imgVideoMenu.MouseLeftButtonUp += MenuMouseLeftButtonUp;
            imgFullScreen.MouseLeftButtonUp += FullScreenMouseLeftButtonUp;
            gdContentMask.MouseLeftButtonUp += ContentMaskMouseLeftButtonUp;
            gdMenuOp.MouseLeftButtonUp += MaskMouseLeftButtonUp;
            bdMenu.MouseLeftButtonUp += BorderMenuMouseLeftButtonUp;
            gdMenuClose.MouseLeftButtonUp += MenuCloseMouseLeftButtonUp;
            bdFont16.MouseLeftButtonUp += MenuFontMouseLeftButtonUp;
            bdFont18.MouseLeftButtonUp += MenuFontMouseLeftButtonUp;
            bdFont22.MouseLeftButtonUp += MenuFontMouseLeftButtonUp;
            bdFont24.MouseLeftButtonUp += MenuFontMouseLeftButtonUp;
            bdCn.MouseLeftButtonUp += MenuSubtitlesMouseLeftButtonUp;
            bdEn.MouseLeftButtonUp += MenuSubtitlesMouseLeftButtonUp;
            bdCnEn.MouseLeftButtonUp += MenuSubtitlesMouseLeftButtonUp;
            bdNo.MouseLeftButtonUp += MenuSubtitlesMouseLeftButtonUp;
            bdSpeed06.MouseLeftButtonUp += MenuSpeedMouseLeftButtonUp;
            bdSpeed08.MouseLeftButtonUp += MenuSpeedMouseLeftButtonUp;
            bdSpeed10.MouseLeftButtonUp += MenuSpeedMouseLeftButtonUp;
            bdSpeed14.MouseLeftButtonUp += MenuSpeedMouseLeftButtonUp;
            bdModeRank.MouseLeftButtonUp += MenuModeMouseLeftButtonUp;
            bdModeRandom.MouseLeftButtonUp += MenuModeMouseLeftButtonUp;
            bdModeSingle.MouseLeftButtonUp += MenuModeMouseLeftButtonUp;
            bdModeLoop.MouseLeftButtonUp += MenuModeMouseLeftButtonUp;
            bdDir.MouseLeftButtonUp += MenuPlayListMouseLeftButtonUp;
            gdDirInfo.MouseLeftButtonUp += MaskMouseLeftButtonUp;
            bdDirInfo.MouseLeftButtonUp += BorderMenuMouseLeftButtonUp;
            imgDirClose.MouseLeftButtonUp += MenuCloseMouseLeftButtonUp;
            bdDown.MouseLeftButtonUp += DownloadMouseLeftButtonUp;
            bdPlayVideo.MouseLeftButtonUp += PlayVideoMouseLeftButtonUp;

        }

        /// <summary>
        /// 播放器相关事件
        /// </summary>
        private void SetMediaPlayerMethod(bool isCancel)
        {
            // The manager's callbacks are assigned, not combined. Removing them sets all eight to
            // null, even if another control had installed its own.
            if (isCancel)
            {
                MediaPlayerManager.ManagerInstance.Opening = null;
                MediaPlayerManager.ManagerInstance.BufferingStarted = null;
                MediaPlayerManager.ManagerInstance.BufferingEnded = null;
                MediaPlayerManager.ManagerInstance.Ready = null;
                MediaPlayerManager.ManagerInstance.PositionChanged = null;
                MediaPlayerManager.ManagerInstance.Ended = null;
                MediaPlayerManager.ManagerInstance.Failed = null;
                MediaPlayerManager.ManagerInstance.StateChanged = null;
            }
            else
            {
                // Installing makes this control the one receiver of the shared player's opening,
                // buffering, ready, position, end, failure and state callbacks, replacing any
                // other control's methods.
                MediaPlayerManager.ManagerInstance.Opening = MediaOpening;
                MediaPlayerManager.ManagerInstance.BufferingStarted = MediaBufferingStarted;
                MediaPlayerManager.ManagerInstance.BufferingEnded = MediaBufferingEnded;
                MediaPlayerManager.ManagerInstance.Ready = MediaReady;
                MediaPlayerManager.ManagerInstance.PositionChanged = MediaPositionChanged;
                MediaPlayerManager.ManagerInstance.Ended = MediaEnded;
                MediaPlayerManager.ManagerInstance.Failed = MediaFailed;
                MediaPlayerManager.ManagerInstance.StateChanged = MediaStateChanged;
            }
        }
    }
}
