/*
 * Code-behind for a user control whose constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();
        }
    }
}
