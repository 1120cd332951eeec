/*
 * Hosts HomeViewModel as the main window's direct item and reroutes page activation and closing
 * into it. Menu pages therefore open and close inside Home, while Home itself stays.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 主窗口(窗口名 MainContentView): 承载首页 HomeViewModel;
    /// 首页的菜单页面经 NavigationToView 交给窗口的视图模型, 这里转给首页, 首页的菜单因此一直显示
    /// </summary>
    public class MainViewModel : WindowHostViewModel
    {
        #region 属性

        private bool isPlayAudio;
        /// <summary>
        /// 是否正在播放音频(播放器与关闭媒体窗口时设置)
        /// </summary>
        public bool IsPlayAudio
        {
            get { return isPlayAudio; }
            set { Set(ref isPlayAudio, value); }
        }

        /// <summary>
        /// 首页
        /// </summary>
        public HomeViewModel Home { get; private set; }

        #endregion

        #region 子页面

        /// <summary>
        /// 首页以外的页面在首页中打开
        /// </summary>
        public override Task ActivateItemAsync(IScreen item, CancellationToken cancellationToken = default)
        {
            // Home itself, and any item activated before Home is assigned, goes to the base host.
            if (Home != null && item != null && item != Home)
            {
                return Home.ActivateItemAsync(item, cancellationToken);
            }
            return base.ActivateItemAsync(item, cancellationToken);
        }

        /// <summary>
        /// 关闭首页时(返回操作)改为关闭首页当前的页面, 首页保留
        /// </summary>
        public override Task DeactivateItemAsync(IScreen item, bool close, CancellationToken cancellationToken = default)
        {
            // Only a closing request for Home is redirected; a plain deactivation of Home still
            // reaches the base.
            if (Home != null && item == Home && close)
            {
                // 返回操作先取消了"当前页面"(首页)的消息订阅: 首页保留, 取消的是首页当前页面的订阅
                EventAggregator.SubscribeOnPublishedThread(Home);
                var page = Home.ActiveItem;
                if (page == null)
                {
                    // With no page open in Home, going back does nothing and Home stays.
                    return Task.CompletedTask;
                }
                EventAggregator.Unsubscribe(page);
                return Home.DeactivateItemAsync(page, true, cancellationToken);
            }
            return base.DeactivateItemAsync(item, close, cancellationToken);
        }

        protected override async Task OnInitialize()
        {
            // Home is assigned before activation, so ActivateItemAsync sees item equal to Home and
            // activates it on the base.
            Home = new HomeViewModel();
            await ActivateItemAsync(Home);
        }

        #endregion
    }
}
