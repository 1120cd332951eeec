/*
 * Code-behind that only builds the control from its XAML and adds no behaviour.
 */
using System.Windows.Controls;

namespace ZalriVik.Views
{
    /// <summary>
    /// HomeRecommendView.xaml 的交互逻辑
    /// </summary>
    public partial class HomeRecommendView : UserControl
    {
        public HomeRecommendView()
        {
            InitializeComponent();
        }
    }
}
