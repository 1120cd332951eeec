/*
 * Code-behind for a user control; the constructor just builds its XAML content.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    public partial class ProgramDetailView : UserControl
    {
        public ProgramDetailView()
        {
            InitializeComponent();
        }
    }
}
