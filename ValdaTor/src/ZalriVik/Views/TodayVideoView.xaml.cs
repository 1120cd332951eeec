/*
 * Code-behind that only builds the control's XAML layout and holds no behaviour.
 */
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// TodayVideoView.xaml 的交互逻辑
    /// </summary>
    public partial class TodayVideoView : UserControl
    {
        public TodayVideoView()
        {
            InitializeComponent();
        }
    }
}
