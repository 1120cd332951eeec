/*
 * Code-behind that only loads the control's XAML content; no logic lives in it.
 */
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// ExcellentCourseView.xaml 的交互逻辑
    /// </summary>
    public partial class ExcellentCourseView : UserControl
    {
        public ExcellentCourseView()
        {
            InitializeComponent();
        }
    }
}
