using System.Windows.Controls;
using SolnoRo.ZalriVikService.ViewModels;
using QuaroDor.Message;
using QuaroDor.Message.MessageModel;

namespace ValdaTor.Views
{
    public sealed partial class SynchroTestPracticeRankView : UserControl
    {
        public SynchroTestPracticeRankView()
        {
            // Loads the XAML layout; keep any setup of named elements after it.
            InitializeComponent();
        }
    }
}
