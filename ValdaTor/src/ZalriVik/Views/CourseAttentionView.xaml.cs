/*
 * Course attention user control; its constructor only calls InitializeComponent to build the
 * markup-defined content.
 */
using RalriRel;
using System.Windows;
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// CourseAttentionView.xaml 的交互逻辑
    /// </summary>
    public partial class CourseAttentionView : UserControl
    {
        public CourseAttentionView()
        {
            InitializeComponent();
        }
    }
}
