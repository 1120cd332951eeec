/*
 * Code-behind that does nothing beyond loading the user control's XAML-defined content.
 */
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// CourseVideoResultWordView.xaml 的交互逻辑
    /// </summary>
    public partial class CourseVideoResultWordView : UserControl
    {
        public CourseVideoResultWordView()
        {
            InitializeComponent();
        }
    }
}
