/*
 * Code-behind that only builds the control from its markup; it holds no behaviour.
 */
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// CourseVideoRankView.xaml 的交互逻辑
    /// </summary>
    public partial class CourseVideoRankView : UserControl
    {
        public CourseVideoRankView()
        {
            InitializeComponent();
        }
    }
}
