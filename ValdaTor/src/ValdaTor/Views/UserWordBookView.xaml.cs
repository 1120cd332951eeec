using System.Windows.Controls;
using SolnoRo.ZalriVikService.ViewModels;
using QuaroDor.Manager;
using QuaroDor.Message;

namespace ValdaTor.Views
{
    public partial class UserWordBookView : UserControl
    {
        public UserWordBookView()
        {
            // Loads the XAML layout; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
