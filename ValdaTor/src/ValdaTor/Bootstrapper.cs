/*
 * Starts the program by configuring services, opening the application database and then showing
 * the preparation window, in that order.
 */
using Caliburn.Micro;
using System.Threading.Tasks;
using System.Windows;
using ValdaTor.ViewModels;

namespace ValdaTor
{
    /// <summary>
    /// 启动: 注册服务, 打开应用数据库, 显示准备窗口
    /// </summary>
    public class Bootstrapper : BootstrapperBase
    {
        public Bootstrapper()
        {
            Initialize();
        }

        protected override void Configure()
        {
            AppServices.Register(new SimpleContainer());
        }

        protected override async Task OnStartup(object sender, StartupEventArgs e)
        {
            // The database opens before the first window, so the first view model can already read
            // app tables.
            await AppServices.OpenAppDataBase();
            await DisplayRootViewForAsync<PrepareViewModel>();
        }
    }
}
