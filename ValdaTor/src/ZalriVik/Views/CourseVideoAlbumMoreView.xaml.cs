/*
 * User control for the course video album "more" list; its constructor only calls
 * InitializeComponent to build the layout.
 */
using RalriRel;
using System.Windows;
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// CourseVideoAlbumMoreView.xaml 的交互逻辑
    /// </summary>
    public partial class CourseVideoAlbumMoreView : UserControl
    {
        public CourseVideoAlbumMoreView()
        {
            InitializeComponent();
        }
    }
}
