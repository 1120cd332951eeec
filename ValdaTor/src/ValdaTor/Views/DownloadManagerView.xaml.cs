/*
 * Code-behind that does nothing beyond loading the user control's XAML-defined content.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 下载管理
    /// </summary>
    public partial class DownloadManagerView : UserControl
    {
        public DownloadManagerView()
        {
            InitializeComponent();
        }
    }
}
