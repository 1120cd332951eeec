/*
 * Code-behind that only loads this view's XAML markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 选择语文教材
    /// </summary>
    public partial class ChineseCourseSelectionView : UserControl
    {
        public ChineseCourseSelectionView()
        {
            InitializeComponent();
        }
    }
}
