/*
 * Code-behind that only builds the control from its XAML; any behaviour lives elsewhere.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 数学同步讲解（基础或拔高）
    /// </summary>
    public partial class MathsSynchroExplainUnitView : UserControl
    {
        public MathsSynchroExplainUnitView()
        {
            InitializeComponent();
        }
    }
}
