/*
 * Code-behind that only loads its XAML content; the constructor adds no logic.
 */
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// CourseVideoView.xaml 的交互逻辑
    /// </summary>
    public partial class CourseVideoView : UserControl
    {
        public CourseVideoView()
        {
            InitializeComponent();
        }
    }
}
