/*
 * Code-behind for a user control that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    public partial class RetrievePasswordView : UserControl
    {
        public RetrievePasswordView()
        {
            InitializeComponent();
        }
    }
}
