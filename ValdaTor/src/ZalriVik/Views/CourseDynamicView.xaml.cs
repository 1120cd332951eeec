/*
 * Course dynamic user control whose constructor only calls InitializeComponent to build its
 * markup-defined content.
 */
using RenraVex;
using RalriRel;
using System.Windows;
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// CourseDynamicView.xaml 的交互逻辑
    /// </summary>
    public partial class CourseDynamicView : UserControl
    {
        public CourseDynamicView()
        {
            InitializeComponent();
        }
    }
}
