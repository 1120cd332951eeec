/*
 * User control for categories; the constructor only runs InitializeComponent, and no further
 * behavior is defined in this file.
 */
using RenraVex;
using RenraVex.Tables;
using RalletraControl.Common;
using System.Windows;
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// CategoryView.xaml 的交互逻辑
    /// </summary>
    public partial class CategoryView : UserControl
    {
        public CategoryView()
        {
            InitializeComponent();
        }
    }
}
