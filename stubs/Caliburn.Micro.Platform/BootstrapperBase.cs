// A stand-in for the WPF part of Caliburn.Micro, written from the program's callers: App.xaml
// starts a bootstrapper that registers the services IoC is asked for and shows the first window.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// Starts the program: a subclass calls <see cref="Initialize"/> from its constructor (made
    /// while App.xaml loads), registers services in <see cref="Configure"/>, and shows its root
    /// view model from <see cref="OnStartup"/>.
    /// </summary>
    public abstract class BootstrapperBase
    {
        bool isInitialized;

        /// <summary>
        /// Sets the Dispatcher-backed platform provider, points IoC at this bootstrapper's
        /// GetInstance/GetAllInstances/BuildUp, runs <see cref="Configure"/> and hooks the
        /// application's Startup. IoC is set before Configure, so a Configure that points IoC at a
        /// container of its own keeps it. Runs once.
        /// </summary>
        public void Initialize()
        {
            if (isInitialized)
                return;
            isInitialized = true;

            var application = Application.Current;
            PlatformProvider.Current = new DispatcherPlatformProvider(application?.Dispatcher ?? Dispatcher.CurrentDispatcher);

            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;

            Configure();

            if (application != null)
                application.Startup += OnApplicationStartup;
        }

        async void OnApplicationStartup(object sender, StartupEventArgs e)
        {
            await OnStartup(sender, e);
        }

        /// <summary>
        /// Registers services. Does nothing by default.
        /// </summary>
        protected virtual void Configure()
        {
        }

        /// <summary>
        /// An instance of the service. By default a new instance of the type (a
        /// <see cref="WindowManager"/> for <see cref="IWindowManager"/>).
        /// </summary>
        protected virtual object GetInstance(Type service, string key)
        {
            if (service == typeof(IWindowManager))
                service = typeof(WindowManager);
            return Activator.CreateInstance(service);
        }

        /// <summary>
        /// All instances of the service. By default one new instance.
        /// </summary>
        protected virtual IEnumerable<object> GetAllInstances(Type service)
        {
            return new[] { Activator.CreateInstance(service) };
        }

        /// <summary>
        /// Fills the dependencies of an existing object. Does nothing by default.
        /// </summary>
        protected virtual void BuildUp(object instance)
        {
        }

        /// <summary>
        /// Runs when the application starts. Does nothing by default; a subclass shows its root
        /// view model here with <see cref="DisplayRootViewForAsync{TViewModel}"/>.
        /// </summary>
        protected virtual Task OnStartup(object sender, StartupEventArgs e)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Shows the view model (from IoC, or a new one when IoC has none) in the first window.
        /// </summary>
        protected async Task DisplayRootViewForAsync<TViewModel>(IDictionary<string, object> settings = null)
        {
            var viewModel = IoC.GetInstance(typeof(TViewModel), null) ?? Activator.CreateInstance(typeof(TViewModel));
            var windowManager = IoC.Get<IWindowManager>();
            await windowManager.ShowWindowAsync(viewModel, null, settings);
        }
    }
}
