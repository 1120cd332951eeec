/*
 * Code-behind whose constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 评论
    /// </summary>
    public partial class CommentView : UserControl
    {
        public CommentView()
        {
            InitializeComponent();
        }
    }
}
