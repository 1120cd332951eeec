/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    public partial class UserWordBookManagerView : UserControl
    {
        public UserWordBookManagerView()
        {
            InitializeComponent();
        }
    }
}
