/*
 * Plays MediaPlayUrl in a shared FFME player that MediaPlayerManager hands out, by placing it in
 * gdMediaPlayer and pointing the manager's callbacks at this control. LoadPlayOperate runs on
 * Loaded, on a URL change once loaded, and on a click when the player is elsewhere or closed. It
 * opens the media, and MediaReady then seeks to lastPosition and starts playback. Player callbacks
 * are marshalled to the UI thread with Dispatcher.InvokeAsync. They keep lastPosition, the
 * progress slider and the time text current, and isStartMove stops position updates from moving
 * the slider while the user drags it. Unloaded clears the callbacks only if the player is still
 * inside this control.
 */
using QuaroDor;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Unosquare.FFME.Common;

namespace RalriRel
{
    /// <summary>
    /// 默认视频播放器: 把共用播放器(MediaPlayerManager)放进 gdMediaPlayer 播放 MediaPlayUrl, 点击画面暂停/继续, 拖动进度.
    /// </summary>
    /// <remarks>
    /// 打开别的窗口时 ViewModelBase 在窗口中找到它并移除共用播放器; 返回时调用 LoadPlayOperate 从原来的位置接着播放.
    /// </remarks>
    public partial class SolnoRoDefaultPlayer : UserControl
    {
        #region 字段
        /// <summary>
        /// 上次播放到的位置(重新载入时从这里接着播)
        /// </summary>
        private TimeSpan lastPosition = TimeSpan.Zero;
        /// <summary>
        /// 是否正在拖动进度条
        /// </summary>
        private bool isStartMove;
        /// <summary>
        /// 播放器当前打开的地址
        /// </summary>
        private string openedUrl;
        #endregion

        #region 构造
        public SolnoRoDefaultPlayer()
        {
            InitializeComponent();
            Loaded += SolnoRoDefaultPlayerLoaded;
            Unloaded += SolnoRoDefaultPlayerUnloaded;
            // Both the video area and the play overlay toggle between play and pause.
            gdMediaPlayer.MouseLeftButtonUp += PlayPauseMouseLeftButtonUp;
            bdPlay.MouseLeftButtonUp += PlayPauseMouseLeftButtonUp;
            // Preview (tunnelling) events reach this control before the slider's own handling, so
            // the drag flag is set at the start of the press.
            sliderValue.PreviewMouseLeftButtonDown += SliderValuePreviewMouseLeftButtonDown;
            sliderValue.PreviewMouseLeftButtonUp += SliderValuePreviewMouseLeftButtonUp;
        }
        #endregion

        #region 依赖属性
        /// <summary>
        /// 播放地址(网址或本地文件)
        /// </summary>
        public string MediaPlayUrl
        {
            get { return (string)GetValue(MediaPlayUrlProperty); }
            set { SetValue(MediaPlayUrlProperty, value); }
        }

        public static readonly DependencyProperty MediaPlayUrlProperty =
            DependencyProperty.Register("MediaPlayUrl", typeof(string), typeof(SolnoRoDefaultPlayer), new PropertyMetadata(null, OnMediaPlayUrlChanged));

        /// <summary>
        /// 打开后是否自动播放
        /// </summary>
        public bool IsAutoPlay
        {
            get { return (bool)GetValue(IsAutoPlayProperty); }
            set { SetValue(IsAutoPlayProperty, value); }
        }

        /// <summary>
        /// The default is true, so media plays as soon as it is ready unless the host turns this
        /// off.
        /// </summary>
        public static readonly DependencyProperty IsAutoPlayProperty =
            DependencyProperty.Register("IsAutoPlay", typeof(bool), typeof(SolnoRoDefaultPlayer), new PropertyMetadata(true));

        static async void OnMediaPlayUrlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var player = d as SolnoRoDefaultPlayer;
            // 换了地址从头播放; 未载入时由 Loaded 打开
            player.lastPosition = TimeSpan.Zero;
            // Before the control is loaded, SolnoRoDefaultPlayerLoaded opens the new address
            // instead.
            if (player.IsLoaded)
            {
                await player.LoadPlayOperate();
            }
        }
        #endregion

        #region 播放
        /// <summary>
        /// 载入播放: 把共用播放器放进本控件, 接管它的回调, 打开 MediaPlayUrl 并从上次的位置播放
        /// </summary>
        public async Task LoadPlayOperate()
        {
            var manager = MediaPlayerManager.ManagerInstance;
            manager.InitlizePlayer(gdMediaPlayer);
            // Callbacks are assigned, not added, so only the control that loaded last receives
            // player events; callbacks this control does not use are cleared, so handlers set by
            // another control stop firing.
            manager.Opening = null;
            manager.Ready = MediaReady;
            manager.PositionChanged = MediaPositionChanged;
            manager.Ended = MediaEnded;
            manager.Failed = MediaFailed;
            manager.StateChanged = MediaStateChanged;
            manager.BufferingStarted = null;
            manager.BufferingEnded = null;
            // This hides any error text left by an earlier MediaFailed.
            tbState.Visibility = Visibility.Collapsed;

            // With no address, any open media is closed and the play button is shown.
            if (string.IsNullOrEmpty(MediaPlayUrl))
            {
                if (manager.MediaPlayer.MediaState != MediaPlaybackState.Close)
                    await manager.MediaPlayer.Close();
                openedUrl = null;
                SetPlayState(false);
                return;
            }
            // 同一地址仍打开着(未被移除): 只接着播放
            if (openedUrl == MediaPlayUrl && manager.MediaPlayer.MediaState != MediaPlaybackState.Close)
            {
                // If IsAutoPlay is false, the media is left in whatever state it was in.
                if (IsAutoPlay)
                    await manager.MediaPlayer.Play();
                return;
            }
            // openedUrl is recorded before Open; MediaFailed clears it again, so a later load
            // reopens the address instead of only resuming.
            openedUrl = MediaPlayUrl;
            if (manager.MediaPlayer.MediaState != MediaPlaybackState.Close)
                await manager.MediaPlayer.Close();
            // Playback starts in MediaReady, not here.
            await manager.MediaPlayer.Open(ToUri(MediaPlayUrl));
        }

        /// <summary>
        /// 地址转 Uri: 绝对地址照用, 相对路径按本地文件
        /// </summary>
        private static Uri ToUri(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri : new Uri(Path.GetFullPath(url));
        }

        /// <summary>
        /// 媒体可播放: 回到上次的位置, 自动播放
        /// </summary>
        private void MediaReady()
        {
            Dispatcher.InvokeAsync(async () =>
            {
                var mp = MediaPlayerManager.ManagerInstance.MediaPlayer;
                // The maximum is at least 1, so the slider has a range even when the duration is
                // unknown or zero.
                sliderValue.Maximum = Math.Max(1, mp.NaturalDuration?.TotalSeconds ?? 1);
                // A zero lastPosition means start from the beginning, so no seek is needed.
                if (lastPosition > TimeSpan.Zero)
                    await mp.Seek(lastPosition);
                if (IsAutoPlay)
                    await mp.Play();
                else
                    SetPlayState(false);
            });
        }

        private void MediaPositionChanged(TimeSpan position)
        {
            Dispatcher.InvokeAsync(() =>
            {
                // Closing the player (RemovePlayer when another window opens) reports position 0;
                // that must not overwrite the place to resume from. Going back to the start is
                // recorded by MediaEnded and the slider instead.
                if (position > TimeSpan.Zero)
                    lastPosition = position;
                // An unknown duration counts as zero and shows as 00:00.
                var duration = MediaPlayerManager.ManagerInstance.MediaPlayer.NaturalDuration ?? TimeSpan.Zero;
                // While the user drags, the slider is left alone, but the time text still updates.
                if (!isStartMove)
                {
                    if (duration.TotalSeconds > 0)
                        sliderValue.Maximum = duration.TotalSeconds;
                    // The value is clamped so a position reported past the duration cannot exceed
                    // the maximum.
                    sliderValue.Value = Math.Min(sliderValue.Maximum, position.TotalSeconds);
                }
                tbTime.Text = $"{FormatTime(position)}/{FormatTime(duration)}";
            });
        }

        private void MediaEnded()
        {
            Dispatcher.InvokeAsync(() =>
            {
                // 播完后再点播放从头开始
                lastPosition = TimeSpan.Zero;
                SetPlayState(false);
            });
        }

        private void MediaFailed()
        {
            Dispatcher.InvokeAsync(() =>
            {
                // Clearing openedUrl makes the next LoadPlayOperate reopen the address.
                openedUrl = null;
                tbState.Text = "播放错误,请检查网络链接";
                tbState.Visibility = Visibility.Visible;
                SetPlayState(false);
            });
        }

        private void MediaStateChanged(MediaPlaybackState state)
        {
            // Only the Play state hides the play button; every other state shows it.
            Dispatcher.InvokeAsync(() => SetPlayState(state == MediaPlaybackState.Play));
        }

        /// <summary>
        /// 播放时隐藏播放按钮, 其余状态显示
        /// </summary>
        private void SetPlayState(bool isPlaying)
        {
            bdPlay.Visibility = isPlaying ? Visibility.Collapsed : Visibility.Visible;
        }

        private static string FormatTime(TimeSpan time)
        {
            // Example: 75 seconds gives "01:15", and 3725 seconds gives "1:02:05".
            return time.TotalHours >= 1 ? time.ToString(@"h\:mm\:ss") : time.ToString(@"mm\:ss");
        }
        #endregion

        #region 界面事件
        private async void SolnoRoDefaultPlayerLoaded(object sender, RoutedEventArgs e)
        {
            await LoadPlayOperate();
        }

        private void SolnoRoDefaultPlayerUnloaded(object sender, RoutedEventArgs e)
        {
            // 只取消仍指向本控件的回调, 别的控件已接管的不动
            var manager = MediaPlayerManager.ManagerInstance;
            // The Parent check tells whether another control has taken the shared player since;
            // its callbacks must not be cleared.
            if (manager.MediaPlayer.Parent == gdMediaPlayer)
            {
                manager.Ready = null;
                manager.PositionChanged = null;
                manager.Ended = null;
                manager.Failed = null;
                manager.StateChanged = null;
            }
        }

        /// <summary>
        /// 点击画面或播放按钮: 播放/暂停
        /// </summary>
        private async void PlayPauseMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            var mp = MediaPlayerManager.ManagerInstance.MediaPlayer;
            // When another control holds the player or no media is open, the media is reloaded
            // here. MediaReady starts playback only when IsAutoPlay is true, so the click plays it
            // explicitly otherwise.
            if (mp.Parent != gdMediaPlayer || mp.MediaState == MediaPlaybackState.Close)
            {
                await LoadPlayOperate();
                if (!IsAutoPlay)
                    await mp.Play();
            }
            else if (mp.MediaState == MediaPlaybackState.Play)
            {
                await mp.Pause();
            }
            else
            {
                // After the end, play starts again from the beginning.
                if (mp.NaturalDuration is TimeSpan duration && mp.Position >= duration)
                    await mp.Seek(TimeSpan.Zero);
                await mp.Play();
            }
        }

        private void SliderValuePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Set on press so MediaPositionChanged stops overwriting the slider during the drag.
            isStartMove = true;
        }

        /// <summary>
        /// 拖动结束: 跳到进度条的位置
        /// </summary>
        private async void SliderValuePreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The flag is cleared first so position updates move the slider again.
            isStartMove = false;
            var mp = MediaPlayerManager.ManagerInstance.MediaPlayer;
            // Seek only when this control holds the player and media is open; otherwise only the
            // slider keeps the dragged value.
            if (mp.Parent == gdMediaPlayer && mp.MediaState != MediaPlaybackState.Close)
            {
                // Storing the dragged point means a later reload resumes from there.
                lastPosition = TimeSpan.FromSeconds(sliderValue.Value);
                await mp.Seek(lastPosition);
            }
        }
        #endregion
    }
}
