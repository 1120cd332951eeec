/*
 * Code-behind that does nothing beyond loading the control's XAML content.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 英语教材菜单
    /// </summary>
    public partial class ZalriVikCourseView : UserControl
    {
        public ZalriVikCourseView()
        {
            InitializeComponent();
        }
    }
}
