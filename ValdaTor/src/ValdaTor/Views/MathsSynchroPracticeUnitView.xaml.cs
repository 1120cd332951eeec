/*
 * Code-behind that only loads the control's XAML layout and adds no logic.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 数学单元练习
    /// </summary>
    public partial class MathsSynchroPracticeUnitView : UserControl
    {
        public MathsSynchroPracticeUnitView()
        {
            InitializeComponent();
        }
    }
}
