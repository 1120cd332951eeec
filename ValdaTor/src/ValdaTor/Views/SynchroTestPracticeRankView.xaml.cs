/*
 * Sealed user control code-behind; the constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    public sealed partial class SynchroTestPracticeRankView : UserControl
    {
        public SynchroTestPracticeRankView()
        {
            InitializeComponent();
        }
    }
}
