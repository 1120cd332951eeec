/*
 * Code-behind that only loads its markup-defined layout; the constructor holds no logic.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 数学教材菜单
    /// </summary>
    public partial class SolnoRoMathsCourseView : UserControl
    {
        public SolnoRoMathsCourseView()
        {
            InitializeComponent();
        }
    }
}
