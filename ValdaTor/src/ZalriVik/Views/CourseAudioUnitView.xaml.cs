/*
 * User control for course audio units; its constructor only calls InitializeComponent to build the
 * markup layout.
 */
using RalriRel;
using System.Windows;
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// CourseAudioUnitView.xaml 的交互逻辑
    /// </summary>
    public partial class CourseAudioUnitView : UserControl
    {
        public CourseAudioUnitView()
        {
            InitializeComponent();
        }
    }
}
