/*
 * Code-behind that only loads its XAML content; the constructor adds no behaviour.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 年级选择(登录后没有年级时)
    /// </summary>
    public partial class GradeView : UserControl
    {
        public GradeView()
        {
            InitializeComponent();
        }
    }
}
