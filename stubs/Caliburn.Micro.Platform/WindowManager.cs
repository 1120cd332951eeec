// A stand-in for the WPF part of Caliburn.Micro, written from the program's callers
// (ViewModelBase.NavigationToWindow shows a view model in a new window, then hides or closes the
// current one; the bootstrapper shows the root view model).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// Shows view models in windows. The class has no WPF-typed members, so registering it in a
    /// container works where WPF does not run; only showing a window needs WPF.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        /// <inheritdoc />
        public virtual async Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            if (rootModel == null)
                throw new ArgumentNullException(nameof(rootModel));

            var window = CreateWindow(rootModel, context, settings);
            await WindowConductor.AttachAsync(rootModel, window);
            window.Show();
        }

        /// <summary>
        /// Locates and binds the view of the model and returns the window that shows it.
        /// </summary>
        static Window CreateWindow(object rootModel, object context, IDictionary<string, object> settings)
        {
            var view = ViewLocator.LocateForModel(rootModel, null, context);
            var window = EnsureWindow(view);
            ViewModelBinder.Bind(rootModel, window, context);

            // A window without a title of its own shows the model's display name.
            if (string.IsNullOrEmpty(window.Title)
                && rootModel is IHaveDisplayName
                && BindingOperations.GetBindingBase(window, Window.TitleProperty) == null)
            {
                BindingOperations.SetBinding(window, Window.TitleProperty,
                    new Binding(nameof(IHaveDisplayName.DisplayName)) { Mode = BindingMode.OneWay });
            }

            ApplySettings(window, settings);
            return window;
        }

        /// <summary>
        /// Returns the view if it is a window, else a new window holding it. The new window is
        /// marked as generated and takes the view's name (or its type name), so code that looks
        /// windows up by a name ending in "View" finds it. It gets no owner: the program closes
        /// the previous window after showing the next, and an owner would take its owned windows
        /// with it.
        /// </summary>
        static Window EnsureWindow(UIElement view)
        {
            if (view is Window existing)
                return existing;

            var window = new Window
            {
                Content = view,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            var name = (view as FrameworkElement)?.Name;
            window.Name = string.IsNullOrEmpty(name) ? view.GetType().Name : name;
            View.SetIsGenerated(window, true);
            return window;
        }

        /// <summary>
        /// Sets each window property named in the settings to its value.
        /// </summary>
        static void ApplySettings(Window window, IDictionary<string, object> settings)
        {
            if (settings == null)
                return;
            foreach (var pair in settings)
            {
                var property = window.GetType().GetProperty(pair.Key);
                property?.SetValue(window, pair.Value);
            }
        }

        /// <summary>
        /// Ties a window's life to its model: the model is activated before the window shows, a
        /// close of the window asks <see cref="IGuardClose"/> first and deactivates (closes) the
        /// model, and a model closed from code closes its window.
        /// </summary>
        sealed class WindowConductor
        {
            readonly object model;
            readonly Window window;
            bool closeApproved;
            bool closingFromModel;
            bool closingFromWindow;
            bool closed;

            WindowConductor(object model, Window window)
            {
                this.model = model;
                this.window = window;
            }

            public static async Task AttachAsync(object model, Window window)
            {
                var conductor = new WindowConductor(model, window);

                if (model is IActivate activate)
                    await activate.ActivateAsync(CancellationToken.None);

                if (model is IGuardClose)
                    window.Closing += conductor.OnWindowClosing;

                window.Closed += conductor.OnWindowClosed;
                if (model is IDeactivate deactivate)
                    deactivate.Deactivated += conductor.OnModelDeactivated;
            }

            /// <summary>
            /// The close is held back until the model's guard answers; when it allows the close,
            /// the window is closed again on the dispatcher (a window cannot be closed from within
            /// its own Closing event).
            /// </summary>
            async void OnWindowClosing(object sender, CancelEventArgs e)
            {
                if (e.Cancel)
                    return;
                if (closeApproved || closingFromModel)
                {
                    closeApproved = false;
                    return;
                }

                e.Cancel = true;
                var canClose = await ((IGuardClose)model).CanCloseAsync(CancellationToken.None);
                if (canClose && !closed)
                {
                    closeApproved = true;
                    _ = window.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (!closed)
                            window.Close();
                    }));
                }
            }

            async void OnWindowClosed(object sender, EventArgs e)
            {
                closed = true;
                window.Closed -= OnWindowClosed;
                window.Closing -= OnWindowClosing;

                if (closingFromModel || !(model is IDeactivate deactivate))
                    return;

                closingFromWindow = true;
                try
                {
                    await deactivate.DeactivateAsync(true, CancellationToken.None);
                }
                finally
                {
                    closingFromWindow = false;
                    deactivate.Deactivated -= OnModelDeactivated;
                }
            }

            Task OnModelDeactivated(object sender, DeactivationEventArgs e)
            {
                if (!e.WasClosed)
                    return Task.CompletedTask;

                ((IDeactivate)model).Deactivated -= OnModelDeactivated;
                if (closingFromWindow || closed)
                    return Task.CompletedTask;

                closingFromModel = true;
                try
                {
                    window.Close();
                }
                finally
                {
                    closingFromModel = false;
                }
                return Task.CompletedTask;
            }
        }
    }
}
