/*
 * Code-behind whose only work is loading its XAML markup.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 课程音/视频播放
    /// </summary>
    public partial class CourseMediaView : UserControl
    {
        public CourseMediaView()
        {
            InitializeComponent();
        }
    }
}
