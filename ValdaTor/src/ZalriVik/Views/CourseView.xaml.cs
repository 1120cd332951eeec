/*
 * Code-behind that only builds the control's XAML layout and adds no behaviour.
 */
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// CourseView.xaml 的交互逻辑
    /// </summary>
    public partial class CourseView : UserControl
    {
        public CourseView()
        {
            InitializeComponent();
        }
    }
}
