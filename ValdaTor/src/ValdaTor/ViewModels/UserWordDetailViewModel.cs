/*
 * Holds a bindable search text for a word detail screen. On reload it walks from the current view
 * up to its hosting window, finds the mask prompt control there and awaits its
 * CheckRowingWordInfo; initialization just defers to the base class.
 */
using RenraVex;
using RenraVex.Tables;
using RalriRel;
using RalletraControl.Common;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using Windows.UI.Xaml.Media;

namespace ValdaTor.ViewModels
{
    public class UserWordDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// 搜索文字
        /// </summary>
        private string searchWord;
        public string SearchWord
        {
            get { return searchWord; }
            set { Set(ref searchWord, value); }
        }

        protected async override void OnReLoaded()
        {
            // If CurrentView, the window or the prompt control is null, the ?? supplies
            // Task.CompletedTask, so the await finishes at once without a check.
            await (CurrentView?.Parent.GetParentByType<Window>()?.GetFirstLogicalChildByType<WindowMaskPromptControl>()?.CheckRowingWordInfo() ?? Task.CompletedTask);
        }

        protected override Task OnInitialize()
        {
            return base.OnInitialize();
        }
    }
}
