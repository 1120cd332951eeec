// A stand-in for the WPF part of Caliburn.Micro, written from the program's callers: Screen,
// Conductor, BindableCollection and PublishOnUIThreadAsync (Caliburn.Micro.Core) reach the UI
// thread and the views through IPlatformProvider.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// The platform provider for WPF: UI-thread work goes through the dispatcher it was made on,
    /// view events come from FrameworkElement.Loaded and LayoutUpdated.
    /// </summary>
    public class DispatcherPlatformProvider : IPlatformProvider
    {
        readonly Dispatcher dispatcher;
        bool? inDesignMode;

        /// <param name="dispatcher">The UI dispatcher; the current thread's when null.</param>
        public DispatcherPlatformProvider(Dispatcher dispatcher = null)
        {
            this.dispatcher = dispatcher ?? Dispatcher.CurrentDispatcher;
        }

        #region UI thread
        public bool InDesignMode =>
            inDesignMode ??= DesignerProperties.GetIsInDesignMode(new DependencyObject());

        public bool PropertyChangeNotificationsOnUIThread => true;

        public void BeginOnUIThread(Action action)
        {
            dispatcher.BeginInvoke(action);
        }

        public Task OnUIThreadAsync(Func<Task> action)
        {
            if (dispatcher.CheckAccess())
                return action();
            return dispatcher.InvokeAsync(action).Task.Unwrap();
        }

        public void OnUIThread(Action action)
        {
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }
        #endregion

        #region Views
        public object GetFirstNonGeneratedView(object view) => View.GetFirstNonGeneratedView(view);

        /// <summary>
        /// Runs the handler when the element is loaded, at once if it already is.
        /// </summary>
        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            if (!(view is FrameworkElement element))
                return;
            if (element.IsLoaded)
            {
                handler(element);
                return;
            }

            RoutedEventHandler loaded = null;
            loaded = (s, e) =>
            {
                element.Loaded -= loaded;
                handler(element);
            };
            element.Loaded += loaded;
        }

        /// <summary>
        /// Runs the handler once, after the element's next layout pass.
        /// </summary>
        public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            if (!(view is FrameworkElement element))
                return;

            EventHandler updated = null;
            updated = (s, e) =>
            {
                element.LayoutUpdated -= updated;
                handler(element);
            };
            element.LayoutUpdated += updated;
            element.InvalidateArrange();
        }

        /// <summary>
        /// What Screen.TryCloseAsync does for a model without a conductor: closes its window (a
        /// window shown as a dialog gets the dialog result) or its popup. A model shown inside another view
        /// has nothing of its own to close.
        /// </summary>
        public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            foreach (var view in views)
            {
                if (view is Window window)
                {
                    return token =>
                    {
                        if (dialogResult.HasValue)
                        {
                            try
                            {
                                // Only a window shown as a dialog takes a result.
                                window.DialogResult = dialogResult;
                                return Task.CompletedTask;
                            }
                            catch (InvalidOperationException)
                            {
                            }
                        }
                        window.Close();
                        return Task.CompletedTask;
                    };
                }
                if (view is Popup popup)
                {
                    return token =>
                    {
                        popup.IsOpen = false;
                        return Task.CompletedTask;
                    };
                }
            }
            return token => Task.CompletedTask;
        }
        #endregion
    }
}
