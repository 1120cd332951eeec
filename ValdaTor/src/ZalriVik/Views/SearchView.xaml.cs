using RalletraControl.CEventArgs;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalriVik.ViewModels;

namespace ZalriVik.Views
{
    /// <summary>
    /// SearchView.xaml 的交互逻辑
    /// </summary>
    /// <remarks>
    /// The search box is a plain TextBox; Enter or the search button hands its text to the view
    /// model's SearchContent as the FunctionEventArgs&lt;string&gt; a search bar raises.
    /// </remarks>
    public partial class SearchView : UserControl
    {
        public SearchView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 回车搜索
        /// </summary>
        private async void SearchTextKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                await SearchContent();
            }
        }

        /// <summary>
        /// 搜索按钮
        /// </summary>
        private async void SearchButtonClick(object sender, RoutedEventArgs e)
        {
            await SearchContent();
        }

        private Task SearchContent()
        {
            return DataContext is SearchViewModel vm
                ? vm.SearchContent(new FunctionEventArgs<string>(SearchText.Text ?? string.Empty))
                : Task.CompletedTask;
        }
    }
}
