/*
 * Code-behind for a user control that only builds its XAML content.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    public partial class UserWordDetailView : UserControl
    {
        public UserWordDetailView()
        {
            InitializeComponent();
        }
    }
}
