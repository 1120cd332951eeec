/*
 * Code-behind that only loads the control's XAML layout; the constructor adds nothing else.
 */
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// CourseVideoMoreView.xaml 的交互逻辑
    /// </summary>
    public partial class CourseVideoMoreView : UserControl
    {
        public CourseVideoMoreView()
        {
            InitializeComponent();
        }
    }
}
