/*
 * Code-behind that does nothing beyond loading the user control from its XAML markup.
 */
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// ExcellentCourseCategoryView.xaml 的交互逻辑
    /// </summary>
    public partial class ExcellentCourseCategoryView : UserControl
    {
        public ExcellentCourseCategoryView()
        {
            InitializeComponent();
        }
    }
}
