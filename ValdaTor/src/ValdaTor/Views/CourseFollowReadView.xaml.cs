/*
 * Code-behind with no logic; InitializeComponent loads the markup.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 课程跟读
    /// </summary>
    public partial class CourseFollowReadView : UserControl
    {
        public CourseFollowReadView()
        {
            InitializeComponent();
        }
    }
}
