using System.Windows;

namespace ValdaTor.Views
{
    /// <summary>
    /// 准备窗口: 登录、注册、找回密码与年级选择
    /// </summary>
    public partial class PrepareView : Window
    {
        public PrepareView()
        {
            InitializeComponent();
            // Windows are looked up by a name that ends in "View"
            Name = nameof(PrepareView);
        }
    }
}
