using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using SolnoRo.ZalriVikService.ViewModels;
using QuaroDor.Message;

namespace ValdaTor.Views
{
    /// <summary>
    /// 同步讲解详情
    /// </summary>
    public partial class SynchroExplainTestingReportView : UserControl
    {
        public SynchroExplainTestingReportView()
        {
            // Loads the XAML layout; named elements from the markup stay null until this call has
            // run.
            InitializeComponent();
        }
    }
}
