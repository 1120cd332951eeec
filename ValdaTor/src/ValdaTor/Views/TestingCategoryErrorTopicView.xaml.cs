/*
 * Code-behind for a user control that just loads its XAML content.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    public partial class TestingCategoryErrorTopicView : UserControl
    {
        public TestingCategoryErrorTopicView()
        {
            InitializeComponent();
        }
    }
}
