/*
 * User control code-behind whose constructor just loads its XAML layout.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    public partial class UserWordBookView : UserControl
    {
        public UserWordBookView()
        {
            InitializeComponent();
        }
    }
}
