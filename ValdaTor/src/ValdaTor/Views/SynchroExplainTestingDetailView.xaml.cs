/*
 * Code-behind for a user control that only initializes its XAML-declared components.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    public partial class SynchroExplainTestingDetailView : UserControl
    {
        public SynchroExplainTestingDetailView()
        {
            InitializeComponent();
        }
    }
}
