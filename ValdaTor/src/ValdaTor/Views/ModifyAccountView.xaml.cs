/*
 * Code-behind that only loads its XAML content; the constructor adds no behaviour.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 修改昵称
    /// </summary>
    public partial class ModifyAccountView : UserControl
    {
        public ModifyAccountView()
        {
            InitializeComponent();
        }
    }
}
