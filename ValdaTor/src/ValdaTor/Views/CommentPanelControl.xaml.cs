/*
 * A comment panel overlaid on a page, with its state held in four dependency properties set by the
 * host. Turning IsOpen to true builds or reuses a CommentViewModel for the current CommentId and
 * CommentType and makes the panel visible. The close button and a click on the mask collapse it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using ValdaTor.ViewModels;

namespace ValdaTor.Views
{
    /// <summary>
    /// 页面内的评论面板：IsOpen 变为 true 时打开，内容为 CommentViewModel 的评论视图；
    /// 遮罩覆盖面板左侧（MaskMargin 由宿主视图按窗口大小调整）
    /// </summary>
    public partial class CommentPanelControl : UserControl
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(CommentPanelControl), new PropertyMetadata(false, OnIsOpenChanged));

        public static readonly DependencyProperty CommentIdProperty =
            DependencyProperty.Register(nameof(CommentId), typeof(object), typeof(CommentPanelControl), new PropertyMetadata(null));

        public static readonly DependencyProperty CommentTypeProperty =
            DependencyProperty.Register(nameof(CommentType), typeof(int), typeof(CommentPanelControl), new PropertyMetadata(0));

        public static readonly DependencyProperty MaskMarginProperty =
            DependencyProperty.Register(nameof(MaskMargin), typeof(Thickness), typeof(CommentPanelControl), new PropertyMetadata(new Thickness(0)));

        public CommentPanelControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 是否打开（视图模型以 true 再 false 的脉冲打开）
        /// </summary>
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

        /// <summary>
        /// 评论对象ID
        /// </summary>
        public object CommentId { get => GetValue(CommentIdProperty); set => SetValue(CommentIdProperty, value); }

        /// <summary>
        /// 评论类型
        /// </summary>
        public int CommentType { get => (int)GetValue(CommentTypeProperty); set => SetValue(CommentTypeProperty, value); }

        /// <summary>
        /// 遮罩外边距
        /// </summary>
        public Thickness MaskMargin { get => (Thickness)GetValue(MaskMarginProperty); set => SetValue(MaskMarginProperty, value); }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // WPF calls this only when the value actually changes, so a second open needs IsOpen
            // set back to false first, hence the pulse. False itself does nothing, and closing
            // never resets IsOpen.
            if (e.NewValue is bool b && b)
            {
                ((CommentPanelControl)d).Open();
            }
        }

        /// <summary>
        /// 打开面板，评论对象改变时重新建立评论视图模型
        /// </summary>
        private void Open()
        {
            // Equals compares the boxed CommentId by value, so the same id of a value type reuses
            // the existing model. A different id or type, or no model yet, gets a fresh one.
            if (!(View.GetModel(ccComment) is CommentViewModel vm) || !Equals(vm.CommentId, CommentId) || vm.CommentType != CommentType)
            {
                View.SetModel(ccComment, new CommentViewModel
                {
                    CommentId = CommentId,
                    CommentType = CommentType,
                    CommentTitle = "评论",
                    WatermarkText = "说点什么吧......"
                });
            }
            Visibility = Visibility.Visible;
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }

        private void MaskMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the left button on the mask closes the panel just as the close button
            // does.
            Visibility = Visibility.Collapsed;
        }
    }
}
