/*
 * Code-behind for a sealed user control; its constructor just loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 阅读考试详情
    /// </summary>
    public sealed partial class ReadTestingDetailView : UserControl
    {
        public ReadTestingDetailView()
        {
            InitializeComponent();
        }
    }
}
