/*
 * Code-behind that only loads its XAML content; the constructor adds no logic.
 */
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// TodayListenView.xaml 的交互逻辑
    /// </summary>
    public partial class TodayListenView : UserControl
    {
        public TodayListenView()
        {
            InitializeComponent();
        }
    }
}
