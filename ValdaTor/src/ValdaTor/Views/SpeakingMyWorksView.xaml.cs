/*
 * User control code-behind; the constructor does nothing beyond loading the XAML-declared content.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 口说作业
    /// </summary>
    public partial class SpeakingMyWorksView : UserControl
    {
        public SpeakingMyWorksView()
        {
            InitializeComponent();
        }
    }
}
