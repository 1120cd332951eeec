/*
 * Code-behind for a window, not a user control, whose constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// UpdateMainView.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateMainView : Window
    {
        public UpdateMainView()
        {
            InitializeComponent();
        }
    }
}
