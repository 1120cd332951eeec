/*
 * Code-behind for a user control with no logic of its own beyond construction.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 听力准备
    /// </summary>
    public partial class SpeakingTestListenPrepareView : UserControl
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public SpeakingTestListenPrepareView()
        {
            // Builds the visual tree declared in the matching XAML file.
            InitializeComponent();
        }
    }
}
