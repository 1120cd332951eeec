/*
 * Code-behind that only builds the control from its XAML and adds no behaviour.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 语文教材菜单
    /// </summary>
    public partial class SolnoRoChineseCourseView : UserControl
    {
        public SolnoRoChineseCourseView()
        {
            InitializeComponent();
        }
    }
}
