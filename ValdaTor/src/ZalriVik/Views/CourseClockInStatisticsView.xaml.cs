/*
 * User control for course clock-in statistics; the constructor only calls InitializeComponent, and
 * no further logic is defined in this file.
 */
using RenraVex;
using RenraVex.Tables;
using RalriRel;
using System.Windows;
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// CourseClockInStatisticsView.xaml 的交互逻辑
    /// </summary>
    public partial class CourseClockInStatisticsView : UserControl
    {
        public CourseClockInStatisticsView()
        {
            InitializeComponent();
        }
    }
}
