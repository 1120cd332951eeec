/*
 * Code-behind that only builds the control's XAML layout and adds no logic.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 动态空间
    /// </summary>
    public partial class DynamicPlaceView : UserControl
    {
        public DynamicPlaceView()
        {
            InitializeComponent();
        }
    }
}
