/*
 * Sets up dependency injection, logging and the application database for the program, and the
 * shared startup and test code relies on it. Register fills a SimpleContainer with singletons, the
 * Serilog logger and every table mapping class it finds, then points Caliburn's static IoC at that
 * container. OpenAppDataBase resolves the app table mappings through IoC, so Register must run
 * first.
 */
using Caliburn.Micro;
using RalletraControl.DataBase;
using RenraVex.Tables;
using Serilog;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace ValdaTor
{
    /// <summary>
    /// 程序的服务注册与应用数据库: 启动程序与测试共用, 不涉及 WPF 类型
    /// </summary>
    public static class AppServices
    {
        #region 注册
        /// <summary>
        /// 注册 IoC 所取的服务, 并让 IoC 从容器取实例
        /// </summary>
        public static SimpleContainer Register(SimpleContainer container)
        {
            container.Singleton<IWindowManager, WindowManager>();
            container.Singleton<IEventAggregator, EventAggregator>();
            // Logs go to Logs/log.txt under the program directory, with a new file each day; the
            // global Log.Logger is also registered so it can be injected.
            Log.Logger = new LoggerConfiguration()
                .WriteTo.File(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", "log.txt"), rollingInterval: RollingInterval.Day)
                .CreateLogger();
            container.Instance(Log.Logger);

            // 数据表: 用户表建在每个用户的数据库中, 应用表建在应用数据库中
            // 类型按表标记注册; 没有 WPF 的机器上载入不了的(界面)类型略过
            Type[] types;
            // When some types cannot load, ReflectionTypeLoadException.Types still lists the
            // loadable ones and holds null for each failure, which the null check below removes.
            try { types = typeof(AppConfigTable).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types; }
            foreach (var table in types.Where(p => p != null && p.IsClass && !p.IsAbstract))
            {
                // A class that implements both interfaces is registered under both; per-request
                // registration gives a new instance on each resolve.
                if (typeof(IUserTableMapping).IsAssignableFrom(table))
                    container.RegisterPerRequest(typeof(IUserTableMapping), null, table);
                if (typeof(IAppTableMapping).IsAssignableFrom(table))
                    container.RegisterPerRequest(typeof(IAppTableMapping), null, table);
            }

            // These delegates send IoC.GetInstance, IoC.GetAll and BuildUp calls to this
            // container; without them OpenAppDataBase's IoC.GetAll call has nowhere to resolve
            // from.
            IoC.GetInstance = container.GetInstance;
            IoC.GetAllInstances = service => container.GetAllInstances(service);
            IoC.BuildUp = container.BuildUp;
            return container;
        }
        #endregion

        #region 应用数据库
        /// <summary>
        /// 打开应用数据库(程序目录下的 AppData)
        /// </summary>
        public static async Task OpenAppDataBase()
        {
            // The database is created or opened first, so the table mappings from the container
            // can then be set up against it.
            AppDBContext.Instance.CreateDataBase(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData"));
            await AppDBContext.Instance.InitTableMapping(IoC.GetAll<IAppTableMapping>());
        }
        #endregion
    }
}
