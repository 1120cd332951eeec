/*
 * Code-behind that does nothing beyond loading the user control's XAML content.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 个人中心
    /// </summary>
    public partial class PersonalCenterView : UserControl
    {
        public PersonalCenterView()
        {
            InitializeComponent();
        }
    }
}
