/*
 * Code-behind for a user control whose constructor just loads its XAML.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    public partial class SynchroExplainContentView : UserControl
    {
        public SynchroExplainContentView()
        {
            InitializeComponent();
        }
    }
}
