// A stand-in for the WPF part of Caliburn.Micro, written from the program's callers
// (view models in ValdaTor.ViewModels / ZalriVik.ViewModels, their views in *.Views).
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Caliburn.Micro
{
    /// <summary>
    /// Finds the view of a view model by name: <c>X.ViewModels.FooViewModel</c> has the view
    /// <c>X.Views.FooView</c> in the same assembly.
    /// </summary>
    public static class ViewLocator
    {
        /// <summary>
        /// The view type for a view model type, or null when there is none.
        /// </summary>
        public static Type LocateTypeForModelType(Type modelType)
        {
            const string suffix = "ViewModel";
            if (modelType == null || !modelType.Name.EndsWith(suffix, StringComparison.Ordinal))
                return null;

            var viewName = modelType.Name.Substring(0, modelType.Name.Length - "Model".Length);
            var segments = (modelType.Namespace ?? string.Empty)
                .Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s == "ViewModels" ? "Views" : s);
            var ns = string.Join(".", segments);
            var fullName = ns.Length == 0 ? viewName : ns + "." + viewName;

            var viewType = modelType.Assembly.GetType(fullName);
            return viewType != null && typeof(UIElement).IsAssignableFrom(viewType) ? viewType : null;
        }

        /// <summary>
        /// The view for a view model: the view it already has when that view is free (not a
        /// window, and not inside another element), else a new instance of its view type. A model
        /// without a view type gets a TextBlock that says so.
        /// </summary>
        public static UIElement LocateForModel(object model, DependencyObject displayLocation, object context)
        {
            if (model is IViewAware aware && aware.GetView(context) is UIElement cached
                && !(cached is Window)
                && LogicalTreeHelper.GetParent(cached) == null
                && VisualTreeHelper.GetParent(cached) == null)
            {
                return cached;
            }

            var viewType = LocateTypeForModelType(model.GetType());
            if (viewType == null)
                return new TextBlock { Text = $"Cannot find view for {model.GetType()}." };

            return (UIElement)Activator.CreateInstance(viewType);
        }
    }
}
