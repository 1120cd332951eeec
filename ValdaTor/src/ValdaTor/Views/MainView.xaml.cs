using System.Windows;

namespace ValdaTor.Views
{
    /// <summary>
    /// 主窗口(窗口名 MainContentView): 首页
    /// </summary>
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
