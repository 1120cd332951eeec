/*
 * Code-behind that does nothing beyond loading the user control's markup-defined content.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 选择数学教材
    /// </summary>
    public partial class MathsCourseSelectionView : UserControl
    {
        public MathsCourseSelectionView()
        {
            InitializeComponent();
        }
    }
}
