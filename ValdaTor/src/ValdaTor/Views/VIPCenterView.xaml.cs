using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// VIP界面
    /// </summary>
    public partial class VIPCenterView : UserControl
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public VIPCenterView()
        {
            // Loads the XAML layout; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
