// A stand-in for the WPF part of Caliburn.Micro, written from the program's callers
// (a ContentControl named ActiveItem shows the active child screen's view).
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    /// <summary>
    /// Attached properties that connect views to view models.
    /// </summary>
    public static class View
    {
        #region Model
        /// <summary>
        /// The view model shown by a host (ContentControl, ContentPresenter or Border): the
        /// model's view is located, bound and made the host's content.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View),
                new PropertyMetadata(null, OnModelChanged));

        public static object GetModel(DependencyObject d) => d.GetValue(ModelProperty);

        public static void SetModel(DependencyObject d, object value) => d.SetValue(ModelProperty, value);

        static void OnModelChanged(DependencyObject host, DependencyPropertyChangedEventArgs e)
        {
            if (ReferenceEquals(e.OldValue, e.NewValue))
                return;

            var model = e.NewValue;
            if (model == null || model is UIElement)
            {
                SetContent(host, model);
                return;
            }

            // A value that has no view of its own and is not a screen (a string, a data item) is
            // shown as it is, so templates and ToString apply.
            if (ViewLocator.LocateTypeForModelType(model.GetType()) == null && !(model is IViewAware))
            {
                SetContent(host, model);
                return;
            }

            var view = ViewLocator.LocateForModel(model, host, null);
            ViewModelBinder.Bind(model, view, null);
            SetContent(host, view);
        }

        static void SetContent(DependencyObject host, object content)
        {
            switch (host)
            {
                case ContentControl contentControl:
                    contentControl.Content = content;
                    break;
                case ContentPresenter presenter:
                    presenter.Content = content;
                    break;
                case Decorator decorator:
                    decorator.Child = content as UIElement;
                    break;
            }
        }
        #endregion

        #region IsGenerated
        /// <summary>
        /// Marks an element the framework made around a view (the window that the window manager
        /// puts a UserControl view in).
        /// </summary>
        public static readonly DependencyProperty IsGeneratedProperty =
            DependencyProperty.RegisterAttached("IsGenerated", typeof(bool), typeof(View),
                new PropertyMetadata(false));

        public static bool GetIsGenerated(DependencyObject d) => (bool)d.GetValue(IsGeneratedProperty);

        public static void SetIsGenerated(DependencyObject d, bool value) => d.SetValue(IsGeneratedProperty, value);

        /// <summary>
        /// The view itself, or for a generated window the view it holds.
        /// </summary>
        public static object GetFirstNonGeneratedView(object view)
        {
            if (view is DependencyObject d && GetIsGenerated(d) && d is ContentControl host)
                return host.Content;
            return view;
        }
        #endregion

        #region ConventionsApplied
        /// <summary>
        /// Set once the x:Name conventions are applied to a view, so a view shown again is not
        /// wired twice.
        /// </summary>
        internal static readonly DependencyProperty ConventionsAppliedProperty =
            DependencyProperty.RegisterAttached("ConventionsApplied", typeof(bool), typeof(View),
                new PropertyMetadata(false));
        #endregion
    }
}
