using System.Windows.Controls;
using QuaroDor.Manager;
using SolnoRo.ZalriVikService.ViewModels;
using QuaroDor.Message;
using QuaroDor.Message.MessageModel;

namespace ValdaTor.Views
{
    public partial class TestingCategoryErrorTopicView : UserControl
    {
        public TestingCategoryErrorTopicView()
        {
            // Loads the XAML layout; named elements from the markup exist only after this call.
            InitializeComponent();
        }
    }
}
