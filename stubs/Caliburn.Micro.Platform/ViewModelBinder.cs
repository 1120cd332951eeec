// A stand-in for the WPF part of Caliburn.Micro, written from the program's callers (view models
// whose public methods are Button names and whose properties are element names in their views).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// Binds a view to its view model: sets the DataContext, applies the x:Name conventions and
    /// attaches the view to the model (<see cref="IViewAware"/>), which raises the model's
    /// OnViewLoaded/OnViewReady.
    /// </summary>
    /// <remarks>
    /// The conventions, for each named element of the view (not the view itself):
    /// <list type="bullet">
    /// <item>a Button (any ButtonBase) named like a public method of the model calls it on Click,
    /// awaiting a returned Task; parameters get the event args, the button's DataContext or the
    /// button when their type fits, else their default (a button with <see cref="Message"/>.Attach
    /// is left to its action messages);</item>
    /// <item>a ToggleButton named like a property binds IsChecked;</item>
    /// <item>a TextBox binds Text (two-way, updated as typed), a TextBlock binds Text;</item>
    /// <item>an ItemsControl binds ItemsSource, and a Selector also binds SelectedItem to
    /// Selected{Singular} when the model has it (Items → SelectedItem, Categories →
    /// SelectedCategory, WordList → SelectedWord);</item>
    /// <item>any other ContentControl binds <see cref="View.ModelProperty"/>, so a model there
    /// (ActiveItem) shows its own located view.</item>
    /// </list>
    /// A property already bound in XAML is left alone.
    /// </remarks>
    public static class ViewModelBinder
    {
        /// <summary>
        /// Binds <paramref name="view"/> (a view, or a generated window holding one) to
        /// <paramref name="viewModel"/>.
        /// </summary>
        public static void Bind(object viewModel, DependencyObject view, object context)
        {
            var element = View.GetFirstNonGeneratedView(view) as FrameworkElement;
            if (element != null)
            {
                element.DataContext = viewModel;
                if (view is FrameworkElement outer && !ReferenceEquals(outer, element))
                    outer.DataContext = viewModel;

                if (!(bool)element.GetValue(View.ConventionsAppliedProperty))
                {
                    element.SetValue(View.ConventionsAppliedProperty, true);
                    ApplyConventions(viewModel.GetType(), element);
                }
            }

            if (viewModel is IViewAware aware)
                aware.AttachView(view, context);
        }

        #region Conventions
        static void ApplyConventions(Type modelType, FrameworkElement root)
        {
            foreach (var element in GetNamedElements(root))
            {
                var name = element.Name;

                if (element is ButtonBase button && string.IsNullOrWhiteSpace(Message.GetAttach(button)))
                {
                    var method = FindMethod(modelType, name);
                    if (method != null)
                    {
                        button.Click += (sender, e) => Invoke(root, name, sender, e);
                        continue;
                    }
                }

                var property = FindProperty(modelType, name);
                if (property == null)
                    continue;

                switch (element)
                {
                    case ToggleButton toggle:
                        BindIfUnbound(toggle, ToggleButton.IsCheckedProperty, property, twoWay: true);
                        break;
                    case TextBox textBox:
                        BindIfUnbound(textBox, TextBox.TextProperty, property, twoWay: true);
                        break;
                    case TextBlock textBlock:
                        BindIfUnbound(textBlock, TextBlock.TextProperty, property, twoWay: false);
                        break;
                    case ItemsControl itemsControl:
                        if (itemsControl.Items.Count == 0)
                            BindIfUnbound(itemsControl, ItemsControl.ItemsSourceProperty, property, twoWay: false);
                        if (itemsControl is Selector selector)
                        {
                            var selected = FindProperty(modelType, "Selected" + Singularize(name));
                            if (selected != null)
                                BindIfUnbound(selector, Selector.SelectedItemProperty, selected, twoWay: true);
                        }
                        break;
                    case ContentControl contentControl when !(contentControl is ButtonBase):
                        if (contentControl.Content == null)
                            BindIfUnbound(contentControl, View.ModelProperty, property, twoWay: false);
                        break;
                }
            }
        }

        /// <summary>
        /// The named elements of the view: the view's XAML name scope, or its logical tree when it
        /// has none (nested user controls keep their own names to themselves).
        /// </summary>
        static IEnumerable<FrameworkElement> GetNamedElements(FrameworkElement root)
        {
            if (NameScope.GetNameScope(root) is IEnumerable<KeyValuePair<string, object>> scope)
            {
                return scope.Select(p => p.Value).OfType<FrameworkElement>()
                    .Where(e => !ReferenceEquals(e, root) && !string.IsNullOrEmpty(e.Name))
                    .ToList();
            }

            var found = new List<FrameworkElement>();
            var pending = new Stack<DependencyObject>();
            foreach (var child in LogicalTreeHelper.GetChildren(root).OfType<DependencyObject>())
                pending.Push(child);
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                if (current is FrameworkElement fe && !string.IsNullOrEmpty(fe.Name))
                    found.Add(fe);
                if (current is UserControl || current is Window)
                    continue;
                foreach (var child in LogicalTreeHelper.GetChildren(current).OfType<DependencyObject>())
                    pending.Push(child);
            }
            return found;
        }

        static void BindIfUnbound(FrameworkElement element, DependencyProperty target, PropertyInfo property, bool twoWay)
        {
            if (BindingOperations.GetBindingBase(element, target) != null)
                return;

            var writable = property.SetMethod != null && property.SetMethod.IsPublic;
            var binding = new Binding(property.Name)
            {
                Mode = twoWay && writable ? BindingMode.TwoWay : BindingMode.OneWay,
            };
            if (element is TextBox && binding.Mode == BindingMode.TwoWay)
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(element, target, binding);
        }

        /// <summary>
        /// Items → Item, Categories → Category, WordList → Word.
        /// </summary>
        static string Singularize(string name)
        {
            if (name.EndsWith("List", StringComparison.Ordinal) && name.Length > 4)
                return name.Substring(0, name.Length - 4);
            if (name.EndsWith("ies", StringComparison.Ordinal))
                return name.Substring(0, name.Length - 3) + "y";
            if (name.EndsWith("s", StringComparison.Ordinal) && !name.EndsWith("ss", StringComparison.Ordinal))
                return name.Substring(0, name.Length - 1);
            return name;
        }
        #endregion

        #region Members of the model
        /// <summary>
        /// The public instance property of that name, the most derived one when a base class has
        /// one too.
        /// </summary>
        static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                    return property;
            }
            return null;
        }

        /// <summary>
        /// The public instance method of that name (not a property or event accessor), the most
        /// derived one, with the fewest parameters among overloads.
        /// </summary>
        static MethodInfo FindMethod(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var method = t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsSpecialName && !m.IsGenericMethodDefinition)
                    .OrderBy(m => m.GetParameters().Length)
                    .FirstOrDefault();
                if (method != null)
                    return method;
            }
            return null;
        }

        /// <summary>
        /// Calls the method on the view's current model and awaits a returned Task. Errors reach
        /// the dispatcher's unhandled-exception handling as the method threw them.
        /// </summary>
        static async void Invoke(FrameworkElement root, string name, object sender, RoutedEventArgs e)
        {
            var target = root.DataContext;
            if (target == null)
                return;
            var method = FindMethod(target.GetType(), name);
            if (method == null)
                return;

            var parameters = method.GetParameters();
            var args = new object[parameters.Length];
            var senderContext = (sender as FrameworkElement)?.DataContext;
            for (var i = 0; i < parameters.Length; i++)
            {
                var type = parameters[i].ParameterType;
                if (e != null && type.IsInstanceOfType(e))
                    args[i] = e;
                else if (senderContext != null && type.IsInstanceOfType(senderContext))
                    args[i] = senderContext;
                else if (sender != null && type.IsInstanceOfType(sender))
                    args[i] = sender;
                else if (parameters[i].HasDefaultValue)
                    args[i] = parameters[i].DefaultValue;
                else
                    args[i] = type.IsValueType ? Activator.CreateInstance(type) : null;
            }

            object result;
            try
            {
                result = method.Invoke(target, args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }

            if (result is Task task)
                await task;
        }
        #endregion
    }
}
