/*
 * Derives a set of WPF controls from built-in ones; most only add dependency properties for styles
 * and templates to bind to, and a few add behaviour. The slider raises its own direct routed event
 * on every left press before the base Slider handles it. The image takes a URL string and shows
 * PosterSource until the download completes. The loading line ties visibility and animation to
 * IsRunning, and the wave bar copies WaveFill into Foreground. The controls share no state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RalletraControl.Controls
{
    #region 按钮与输入框
    /// <summary>
    /// 按钮
    /// </summary>
    public class SCButton : Button
    {
    }

    /// <summary>
    /// 输入框
    /// </summary>
    public class SCTextBox : TextBox
    {
    }
    #endregion

    #region 滑块
    /// <summary>
    /// 滑块图标大小
    /// </summary>
    public enum IconSize
    {
        Size0,
        Size1,
        Size2
    }

    /// <summary>
    /// 滑块: 按下滑块任意处时先发出 SCPreviewMouseLeftButtonDown
    /// </summary>
    public class SCSlider : Slider
    {
        /// <summary>
        /// Direct routing means only handlers attached to this slider receive the event; it neither
        /// tunnels nor bubbles through ancestors.
        /// </summary>
        public static readonly RoutedEvent SCPreviewMouseLeftButtonDownEvent = EventManager.RegisterRoutedEvent(
            nameof(SCPreviewMouseLeftButtonDown), RoutingStrategy.Direct, typeof(MouseButtonEventHandler), typeof(SCSlider));

        /// <summary>
        /// IconSize defaults to Size0; TextMargin and TextWidth have no metadata, so they default
        /// to a zero Thickness and 0.0.
        /// </summary>
        public static readonly DependencyProperty IconSizeProperty = DependencyProperty.Register(nameof(IconSize), typeof(IconSize), typeof(SCSlider), new PropertyMetadata(IconSize.Size0));
        public static readonly DependencyProperty TextMarginProperty = DependencyProperty.Register(nameof(TextMargin), typeof(Thickness), typeof(SCSlider));
        public static readonly DependencyProperty TextWidthProperty = DependencyProperty.Register(nameof(TextWidth), typeof(double), typeof(SCSlider));

        /// <summary>
        /// A CLR wrapper so XAML and code can attach handlers with +=; they are stored in the
        /// element's routed-event handler store.
        /// </summary>
        public event MouseButtonEventHandler SCPreviewMouseLeftButtonDown
        {
            add { AddHandler(SCPreviewMouseLeftButtonDownEvent, value); }
            remove { RemoveHandler(SCPreviewMouseLeftButtonDownEvent, value); }
        }

        public IconSize IconSize { get => (IconSize)GetValue(IconSizeProperty); set => SetValue(IconSizeProperty, value); }

        public Thickness TextMargin { get => (Thickness)GetValue(TextMarginProperty); set => SetValue(TextMarginProperty, value); }

        public double TextWidth { get => (double)GetValue(TextWidthProperty); set => SetValue(TextWidthProperty, value); }

        /// <summary>
        /// Runs when the tunnelling preview press reaches the slider, wherever it lands on it
        /// (thumb or track). A new args object is raised because e already carries its own
        /// RoutedEvent; it reuses the same device, timestamp and button. Marking the new args
        /// handled does not affect e. The base call comes after, so listeners see the press before
        /// Slider's own handling.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton) { RoutedEvent = SCPreviewMouseLeftButtonDownEvent, Source = this });
            base.OnPreviewMouseLeftButtonDown(e);
        }
    }
    #endregion

    #region 图片
    /// <summary>
    /// 网络图片: 载入前显示 PosterSource
    /// </summary>
    public class SCImage : Image
    {
        /// <summary>
        /// A PosterSource change only refreshes the display while url is null; once any Source has
        /// been assigned (even ""), a new poster is not shown until Source is set again.
        /// </summary>
        public static readonly DependencyProperty PosterSourceProperty = DependencyProperty.Register(nameof(PosterSource), typeof(ImageSource), typeof(SCImage),
            new PropertyMetadata(null, (d, e) => { if (((SCImage)d).url == null) ((SCImage)d).ShowImage(null); }));

        /// <summary>
        /// The last string assigned through Source; download callbacks compare against it to drop
        /// stale results.
        /// </summary>
        private string url;

        public ImageSource PosterSource { get => (ImageSource)GetValue(PosterSourceProperty); set => SetValue(PosterSourceProperty, value); }

        /// <summary>
        /// 图片地址
        /// </summary>
        public new string Source
        {
            get => url;
            // url is stored before ShowImage so that any pending completion handler already sees
            // the newest value.
            set { url = value; ShowImage(value); }
        }

        /// <summary>
        /// Example: Source = A and then B while A is still downloading. When A completes, url == B,
        /// so A is ignored; only B's completion replaces the poster.
        /// </summary>
        private void ShowImage(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                base.Source = PosterSource;
                return;
            }
            // RelativeOrAbsolute accepts both URLs and relative paths; a string that is not a
            // valid URI throws UriFormatException out of the Source setter.
            var image = new BitmapImage(new Uri(value, UriKind.RelativeOrAbsolute));
            base.Source = PosterSource ?? image;
            // When nothing is downloading (local or already-available image), the image is
            // assigned immediately; otherwise the poster (or the still-loading image when there is
            // no poster) stays until DownloadCompleted. No handler here reacts to a failed
            // download, so the poster then remains.
            if (image.IsDownloading)
                image.DownloadCompleted += (s, e) => { if (url == value) base.Source = image; };
            else
                base.Source = image;
        }
    }
    #endregion

    #region 加载
    /// <summary>
    /// 线形加载动画
    /// </summary>
    public class SCLoadingLine : ProgressBar
    {
        /// <summary>
        /// The callback runs only on change, not for the default false, so a new instance keeps
        /// ProgressBar's own visibility and determinate mode until IsRunning is first set true.
        /// </summary>
        public static readonly DependencyProperty IsRunningProperty = DependencyProperty.Register(nameof(IsRunning), typeof(bool), typeof(SCLoadingLine),
            new PropertyMetadata(false, (d, e) => { ((SCLoadingLine)d).IsIndeterminate = (bool)e.NewValue; ((SCLoadingLine)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed; }));

        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
    }

    /// <summary>
    /// 圆形加载动画
    /// </summary>
    public class SCLoadingCircle : ProgressBar
    {
        public static readonly DependencyProperty IsRefreshLaterProperty = DependencyProperty.Register(nameof(IsRefreshLater), typeof(bool), typeof(SCLoadingCircle));

        public SCLoadingCircle()
        {
            // Set in the constructor as a local value, which outranks style setters, so the circle
            // animates from creation.
            IsIndeterminate = true;
        }

        /// <summary>
        /// 显示后再开始动画
        /// </summary>
        public bool IsRefreshLater { get => (bool)GetValue(IsRefreshLaterProperty); set => SetValue(IsRefreshLaterProperty, value); }
    }

    /// <summary>
    /// 波浪进度
    /// </summary>
    public class SCWaveProgressBar : ProgressBar
    {
        /// <summary>
        /// Each WaveFill change is copied into Foreground. The default null never triggers the
        /// callback, so Foreground comes from the style until WaveFill is set, and a later direct
        /// Foreground change lasts until WaveFill changes again.
        /// </summary>
        public static readonly DependencyProperty WaveFillProperty = DependencyProperty.Register(nameof(WaveFill), typeof(Brush), typeof(SCWaveProgressBar),
            new PropertyMetadata(null, (d, e) => ((SCWaveProgressBar)d).Foreground = (Brush)e.NewValue));

        public Brush WaveFill { get => (Brush)GetValue(WaveFillProperty); set => SetValue(WaveFillProperty, value); }
    }
    #endregion

    #region 列表
    /// <summary>
    /// 列表: 项的图标与文本布局
    /// </summary>
    public class SCListView : ListView
    {
        /// <summary>
        /// These properties have no callbacks and default to zero values; they exist only for
        /// templates. This IconSize is a System.Windows.Size, unlike SCSlider's enum property of
        /// the same name.
        /// </summary>
        public static readonly DependencyProperty IconMarginProperty = DependencyProperty.Register(nameof(IconMargin), typeof(Thickness), typeof(SCListView));
        public static readonly DependencyProperty IconSizeProperty = DependencyProperty.Register(nameof(IconSize), typeof(Size), typeof(SCListView));
        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register(nameof(ItemHeight), typeof(double), typeof(SCListView));
        public static readonly DependencyProperty TextMarginProperty = DependencyProperty.Register(nameof(TextMargin), typeof(Thickness), typeof(SCListView));
        public static readonly DependencyProperty TextWidthProperty = DependencyProperty.Register(nameof(TextWidth), typeof(double), typeof(SCListView));

        public Thickness IconMargin { get => (Thickness)GetValue(IconMarginProperty); set => SetValue(IconMarginProperty, value); }

        public Size IconSize { get => (Size)GetValue(IconSizeProperty); set => SetValue(IconSizeProperty, value); }

        public double ItemHeight { get => (double)GetValue(ItemHeightProperty); set => SetValue(ItemHeightProperty, value); }

        public Thickness TextMargin { get => (Thickness)GetValue(TextMarginProperty); set => SetValue(TextMarginProperty, value); }

        public double TextWidth { get => (double)GetValue(TextWidthProperty); set => SetValue(TextWidthProperty, value); }
    }

    /// <summary>
    /// 换行排列的面板
    /// </summary>
    public class VirtualizingWrapPanel : WrapPanel
    {
    }
    #endregion
}
