/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    public partial class RankView : UserControl
    {
        public RankView()
        {
            InitializeComponent();
        }
    }
}
