/*
 * User control for finished courses; its constructor only runs InitializeComponent to build the
 * markup layout.
 */
using RalriRel;
using System.Windows;
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// CourseFinishedView.xaml 的交互逻辑
    /// </summary>
    public partial class CourseFinishedView : UserControl
    {
        public CourseFinishedView()
        {
            InitializeComponent();
        }
    }
}
