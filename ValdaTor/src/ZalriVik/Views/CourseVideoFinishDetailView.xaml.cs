/*
 * Code-behind that only builds the user control from its XAML; no logic is added here.
 */
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// CourseVideoFinishDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class CourseVideoFinishDetailView : UserControl
    {
        public CourseVideoFinishDetailView()
        {
            InitializeComponent();
        }
    }
}
