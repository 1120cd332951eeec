/*
 * Partial view class whose constructor only loads its XAML-generated content.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace ValdaTor.Views
{
    public partial class SpeakingTestRankView
    {
        public SpeakingTestRankView()
        {
            InitializeComponent();
        }
    }
}
