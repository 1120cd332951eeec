/*
 * Owns a single FFME MediaElement, created on first use, and moves it between Grid hosts as
 * screens take turns with it. Its media events are forwarded to settable delegate properties, so a
 * control takes over notifications simply by assigning them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Unosquare.FFME.Common;
using MediaElement = Unosquare.FFME.MediaElement;

namespace QuaroDor
{
    /// <summary>
    /// 媒体播放管理: 全程序共用一个播放器, 由当前的播放控件放进自己的容器并接收其回调
    /// </summary>
    /// <remarks>
    /// 每个回调只保存一个委托(以 = 赋值, null 为取消), 所以只有最后设置回调的控件收到播放器的事件.
    /// </remarks>
    public class MediaPlayerManager
    {
        #region 构造函数
        private MediaPlayerManager()
        {
            MediaPlayer = new MediaElement();
            // Each handler reads its property when the event fires, so reassigning or clearing a
            // callback takes effect without changing the MediaElement's subscriptions.
            MediaPlayer.MediaOpening += (s, e) => Opening?.Invoke(e.Info);
            MediaPlayer.MediaReady += (s, e) => Ready?.Invoke();
            MediaPlayer.PositionChanged += (s, e) => PositionChanged?.Invoke(e.Position);
            MediaPlayer.MediaEnded += (s, e) => Ended?.Invoke();
            MediaPlayer.MediaFailed += (s, e) => Failed?.Invoke();
            MediaPlayer.MediaStateChanged += (s, e) => StateChanged?.Invoke(e.MediaState);
            MediaPlayer.BufferingStarted += (s, e) => BufferingStarted?.Invoke();
            MediaPlayer.BufferingEnded += (s, e) => BufferingEnded?.Invoke();
        }
        #endregion

        #region 单例
        /// <summary>
        /// Lazy defers creating the MediaElement until first access, and in its default mode
        /// creates it only once even when threads race.
        /// </summary>
        private static readonly Lazy<MediaPlayerManager> instance = new Lazy<MediaPlayerManager>(() => new MediaPlayerManager());

        /// <summary>
        /// 管理单例(第一次取用时创建播放器, 须在界面线程)
        /// </summary>
        public static MediaPlayerManager ManagerInstance => instance.Value;
        #endregion

        #region 播放器
        /// <summary>
        /// 共用的播放器
        /// </summary>
        public MediaElement MediaPlayer { get; }

        /// <summary>
        /// 把播放器放进容器(从原来的容器中移出), 放在最底层, 容器中的其它元素显示在其上
        /// </summary>
        /// <param name="host">容器</param>
        public void InitlizePlayer(Grid host)
        {
            if (host == null)
                return;
            // A player already in this host is left where it is instead of being moved to the
            // bottom.
            if (MediaPlayer.Parent == host)
                return;
            DetachPlayer();
            // Index 0 puts the player first among the Grid's children, so later children render
            // above it.
            host.Children.Insert(0, MediaPlayer);
        }

        /// <summary>
        /// 移除播放器: 关闭正在播放的媒体并从容器中移出(回调保留, 由各控件自行取消)
        /// </summary>
        public void RemovePlayer()
        {
            // Close is requested only when the media is not already closed. The returned value is
            // discarded, so detaching does not wait for the close to finish.
            if (MediaPlayer.MediaState != MediaPlaybackState.Close)
                _ = MediaPlayer.Close();
            DetachPlayer();
        }

        /// <summary>
        /// 从当前的父元素中移出
        /// </summary>
        private void DetachPlayer()
        {
            // Panel, ContentControl and Decorator parents are handled. For the last two, the
            // content is cleared only if it is the player itself; any other parent, or none,
            // leaves things as they are.
            switch (MediaPlayer.Parent)
            {
                case Panel panel:
                    panel.Children.Remove(MediaPlayer);
                    break;
                case ContentControl content when content.Content == MediaPlayer:
                    content.Content = null;
                    break;
                case Decorator decorator when decorator.Child == MediaPlayer:
                    decorator.Child = null;
                    break;
            }
        }
        #endregion

        #region 回调
        /// <summary>
        /// 媒体打开中(媒体信息)
        /// </summary>
        public Action<MediaInfo> Opening { get; set; }

        /// <summary>
        /// 媒体已可播放
        /// </summary>
        public Action Ready { get; set; }

        /// <summary>
        /// 播放位置改变
        /// </summary>
        public Action<TimeSpan> PositionChanged { get; set; }

        /// <summary>
        /// 播放结束
        /// </summary>
        public Action Ended { get; set; }

        /// <summary>
        /// 打开或播放失败
        /// </summary>
        public Action Failed { get; set; }

        /// <summary>
        /// 播放状态改变
        /// </summary>
        public Action<MediaPlaybackState> StateChanged { get; set; }

        /// <summary>
        /// 开始缓冲
        /// </summary>
        public Action BufferingStarted { get; set; }

        /// <summary>
        /// 缓冲结束
        /// </summary>
        public Action BufferingEnded { get; set; }
        #endregion
    }
}
