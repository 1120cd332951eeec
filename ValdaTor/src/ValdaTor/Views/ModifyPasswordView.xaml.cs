/*
 * Code-behind that does nothing beyond building the control from its markup.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 修改密码
    /// </summary>
    public partial class ModifyPasswordView : UserControl
    {
        public ModifyPasswordView()
        {
            InitializeComponent();
        }
    }
}
