using System.Windows.Controls;
using SolnoRo.ZalriVikService.ViewModels;

namespace ValdaTor.Views
{
    public partial class LoginView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout; fields from the markup exist only afterwards.
        /// </summary>
        public LoginView()
        {
            InitializeComponent();
        }
    }
}
