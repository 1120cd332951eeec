/*
 * Code-behind that only loads the control's XAML layout and adds no logic.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 修改手机号
    /// </summary>
    public partial class ModifyPhoneView : UserControl
    {
        public ModifyPhoneView()
        {
            InitializeComponent();
        }
    }
}
