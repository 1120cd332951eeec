/*
 * User control code-behind whose single constructor loads the content declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 口语考试详情
    /// </summary>
    public partial class SpeakingTestUnitView : UserControl
    {
        public SpeakingTestUnitView()
        {
            InitializeComponent();
        }
    }
}
