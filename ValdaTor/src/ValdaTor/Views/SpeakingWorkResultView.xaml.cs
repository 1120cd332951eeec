/*
 * Loads its XAML; a size-change handler recenters gdLeft and realigns cmtControl's mask margin.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 口说作业结果
    /// </summary>
    public partial class SpeakingWorkResultView : UserControl
    {
        public SpeakingWorkResultView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 大小改变事件
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">改变参数</param>
        private void GridContentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Read before gdLeft's margin is reset below: a zero left margin gives, e.g. for width
            // 1000, (1000-760)/2 = 120; otherwise 0.
            double leftOffset = gdLeft.Margin.Left == 0 ? (e.NewSize.Width - 760) / 2 : 0;
            gdLeft.Margin = new Thickness((e.NewSize.Width - 760) / 2, 0, 0, 0);
            // The mask's left edge equals the control width minus the new width minus leftOffset.
            cmtControl.MaskMargin = new Thickness(this.cmtControl.ActualWidth - e.NewSize.Width - leftOffset, -60, 0, -54);
        }
    }
}
