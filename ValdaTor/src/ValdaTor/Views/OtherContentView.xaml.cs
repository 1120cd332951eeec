/*
 * Window code-behind that only loads its XAML; the constructor adds no logic of its own.
 */
using System.Windows;

namespace ValdaTor.Views
{
    /// <summary>
    /// 副窗口: 窗口名为显示页面的视图名(OtherContentViewModel 在显示前设置)
    /// </summary>
    public partial class OtherContentView : Window
    {
        public OtherContentView()
        {
            InitializeComponent();
        }
    }
}
