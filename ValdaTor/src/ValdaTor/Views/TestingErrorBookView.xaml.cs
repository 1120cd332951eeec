/*
 * Code-behind for a sealed user control whose constructor only builds its XAML content.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 测试错题本
    /// </summary>
    public sealed partial class TestingErrorBookView : UserControl
    {
        public TestingErrorBookView()
        {
            InitializeComponent();
        }
    }
}
