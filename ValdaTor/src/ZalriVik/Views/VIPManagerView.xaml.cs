/*
 * Code-behind that does nothing beyond loading the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// VIPManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class VIPManagerView : UserControl
    {
        public VIPManagerView()
        {
            InitializeComponent();
        }
    }
}
