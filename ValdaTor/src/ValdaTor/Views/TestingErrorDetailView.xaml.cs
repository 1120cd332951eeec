/*
 * WPF user control code-behind; all of its layout and content come from the paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// Interaction logic for TestingErrorDetailView.xaml
    /// </summary>
    public partial class TestingErrorDetailView : UserControl
    {
        public TestingErrorDetailView()
        {
            // Loads the XAML-defined visual tree; if this call is removed, the control renders
            // empty.
            InitializeComponent();
        }

    }
}
