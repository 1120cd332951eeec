using System.Windows;
using System.Windows.Media.Animation;
using SolnoRo.ZalriVikService.ViewModels;
using QuaroDor.Message;
using QuaroDor.Message.MessageModel;

namespace ValdaTor.Views
{
    public partial class SpeakingTestRankView
    {
        /// <summary>
        /// Loads the XAML layout, which also supplies this partial class's base type.
        /// </summary>
        public SpeakingTestRankView()
        {
            InitializeComponent();
        }
    }
}
