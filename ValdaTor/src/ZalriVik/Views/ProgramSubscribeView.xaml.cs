/*
 * Code-behind that does nothing beyond loading the user control's markup-defined layout.
 */
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// ProgramSubscribeView.xaml 的交互逻辑
    /// </summary>
    public partial class ProgramSubscribeView : UserControl
    {
        public ProgramSubscribeView()
        {
            InitializeComponent();
        }
    }
}
