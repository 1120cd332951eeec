/*
 * Code-behind for the home view; it only loads the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;

namespace ValdaTor.Views
{
    /// <summary>
    /// HomeView.xaml 的交互逻辑
    /// </summary>
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            InitializeComponent();
        }
    }
}
