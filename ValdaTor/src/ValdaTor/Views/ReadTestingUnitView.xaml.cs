/*
 * Sealed user control code-behind whose constructor only builds its content from XAML through
 * InitializeComponent, adding no further logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ValdaTor.Views
{
    /// <summary>
    /// 阅读考试详情
    /// </summary>
    public sealed partial class ReadTestingUnitView : UserControl
    {
        public ReadTestingUnitView()
        {
            InitializeComponent();
        }
    }
}
