/*
 * User control code-behind whose constructor loads the XAML layout and adds no event handling or
 * other logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ValdaTor.Views
{
    /// <summary>
    /// 同步讲解详情
    /// </summary>
    public partial class SynchroExplainTestingReportView : UserControl
    {
        public SynchroExplainTestingReportView()
        {
            InitializeComponent();
        }
    }
}
