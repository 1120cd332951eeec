/*
 * Course audio "more" user control whose constructor only builds its markup-defined content via
 * InitializeComponent.
 */
using RalriRel;
using System.Windows;
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// CourseAudioMoreView.xaml 的交互逻辑
    /// </summary>
    public partial class CourseAudioMoreView : UserControl
    {
        public CourseAudioMoreView()
        {
            InitializeComponent();
        }
    }
}
