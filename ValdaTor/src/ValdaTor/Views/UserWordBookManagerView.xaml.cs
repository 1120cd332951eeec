using System.Windows.Controls;
using SolnoRo.ZalriVikService.ViewModels;

namespace ValdaTor.Views
{
    public partial class UserWordBookManagerView : UserControl
    {
        public UserWordBookManagerView()
        {
            // Loads the XAML layout; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
