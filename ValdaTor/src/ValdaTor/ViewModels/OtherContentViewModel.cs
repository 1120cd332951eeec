/*
 * Hosts one page in a secondary window. The window is named after the page's view name as soon as
 * its view attaches, before it is shown. On first activation the page becomes the active item, so
 * code that looks a window up by name, or reads its active item, finds this page.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 副窗口: 显示 ShowViewModel 为当前页面, 窗口名为该页面的视图名(如 CourseMediaView),
    /// 按窗口名查找窗口的代码(媒体窗口、返回上一窗口)因此能找到它
    /// </summary>
    public class OtherContentViewModel : WindowHostViewModel
    {
        #region 属性

        /// <summary>
        /// 显示的页面
        /// </summary>
        public IScreen ShowViewModel { get; set; }

        /// <summary>
        /// 窗口名: 显示页面的视图名
        /// </summary>
        public string ShowViewName => GetViewName(ShowViewModel);

        #endregion

        #region 视图名

        /// <summary>
        /// 视图模型对应的视图名: FooViewModel → FooView
        /// </summary>
        /// <param name="vm">视图模型</param>
        /// <returns>没有视图模型时为 OtherContentView</returns>
        public static string GetViewName(object vm)
        {
            var name = vm?.GetType().Name;
            if (string.IsNullOrEmpty(name))
            {
                return "OtherContentView";
            }
            // Only the trailing "Model" is cut from a name ending in ViewModel, so
            // SynchroExplainTestingDetailViewModel gives SynchroExplainTestingDetailView; any
            // other type name gets "View" appended.
            return name.EndsWith("ViewModel") ? name.Substring(0, name.Length - "Model".Length) : name + "View";
        }

        #endregion

        #region 重写

        protected override void OnViewAttached(object view, object context)
        {
            // 窗口在显示之前取得页面的视图名
            if (view is Window window)
            {
                window.Name = ShowViewName;
            }
            base.OnViewAttached(view, context);
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);
            // 页面在窗口显示之前成为当前页面, 按窗口查找 ActiveItem 的代码(如媒体窗口)随即可用
            if (ShowViewModel != null && ActiveItem == null)
            {
                // Only when nothing is active yet, so activating the window again does not
                // activate the page a second time.
                await ActivateItemAsync(ShowViewModel, cancellationToken);
            }
        }

        #endregion
    }
}
