// A stand-in for the WPF part of Caliburn.Micro, written from the program's callers (view models
// whose methods take event args or list items, e.g. ValidCodeChanged(TextChangedEventArgs e) and
// PraiseClick(MouseButtonEventArgs args, ProgramCommentInfoEx info), called from their views with
// cal:Message.Attach="[Event TextChanged] = [Action ValidCodeChanged($eventArgs)]").
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Expression = System.Linq.Expressions.Expression;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Caliburn.Micro
{
    /// <summary>
    /// Action messages: <c>cal:Message.Attach</c> on an element calls a view model method when an
    /// event of the element is raised.
    /// </summary>
    /// <remarks>
    /// The text is one or more triggers separated by <c>;</c>:
    /// <c>[Event EventName] = [Action Method(p1, p2)]</c>, or <c>[Action Method(p1)]</c> /
    /// <c>Method(p1)</c> for the default event (Click where the element has one, else Loaded).
    /// The event is a public event of the element, or a routed event of that name (also written
    /// <c>Owner.Event</c>).
    /// When it is raised, the target is the first DataContext, walking up from the element
    /// (visual parent, else logical parent), that has a public method of that name with that many
    /// parameters. Parameters: <c>$eventArgs</c>, <c>$dataContext</c> (the element's DataContext),
    /// <c>$source</c> and <c>$this</c> (the element), <c>$view</c> (the outermost element whose
    /// DataContext is the target, or the view in its generated window), <c>'strings'</c>, numbers,
    /// <c>true</c>/<c>false</c>, and element names: <c>Name</c> is the named element's value
    /// (TextBox.Text, PasswordBox.Password, ToggleButton.IsChecked, Selector.SelectedItem, else the
    /// element itself) and <c>Name.Property</c> that property of it. Values are converted to the
    /// parameter types; a returned Task is awaited.
    /// A Button with Message.Attach is left out of the x:Name method convention.
    /// </remarks>
    public static class Message
    {
        #region Attach
        /// <summary>
        /// The triggers of the element, as text.
        /// </summary>
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(string), typeof(Message),
                new PropertyMetadata(null, OnAttachChanged));

        public static string GetAttach(DependencyObject d) => (string)d.GetValue(AttachProperty);

        public static void SetAttach(DependencyObject d, string value) => d.SetValue(AttachProperty, value);

        /// <summary>
        /// The event subscriptions made for the current text, removed when the text changes.
        /// </summary>
        static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("Triggers", typeof(List<Trigger>), typeof(Message),
                new PropertyMetadata(null));

        static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d.GetValue(TriggersProperty) is List<Trigger> old)
            {
                foreach (var trigger in old)
                    trigger.Remove();
                d.ClearValue(TriggersProperty);
            }

            var messages = MessageParser.Parse(e.NewValue as string);
            if (messages.Count == 0)
                return;
            d.SetValue(TriggersProperty, messages.Select(m => Trigger.Add(d, m)).ToList());
        }
        #endregion

        /// <summary>
        /// One event of the element hooked to one method call.
        /// </summary>
        sealed class Trigger
        {
            readonly DependencyObject source;
            readonly ParsedMessage message;
            Action remove;

            Trigger(DependencyObject source, ParsedMessage message)
            {
                this.source = source;
                this.message = message;
            }

            #region Event
            public static Trigger Add(DependencyObject source, ParsedMessage message)
            {
                var trigger = new Trigger(source, message);
                var type = source.GetType();
                var name = message.EventName ?? (type.GetEvent("Click") != null ? "Click" : "Loaded");

                var clrEvent = type.GetEvent(name, BindingFlags.Public | BindingFlags.Instance);
                if (clrEvent != null)
                {
                    var handler = trigger.CreateHandler(clrEvent.EventHandlerType);
                    clrEvent.AddEventHandler(source, handler);
                    trigger.remove = () => clrEvent.RemoveEventHandler(source, handler);
                    return trigger;
                }

                var routedEvent = EventManager.GetRoutedEvents()
                    .FirstOrDefault(r => r.Name == name || r.OwnerType.Name + "." + r.Name == name);
                if (routedEvent != null && source is IInputElement input)
                {
                    var handler = trigger.CreateHandler(routedEvent.HandlerType);
                    input.AddHandler(routedEvent, handler);
                    trigger.remove = () => input.RemoveHandler(routedEvent, handler);
                    return trigger;
                }

                throw new ArgumentException($"Message.Attach: {type.Name} has no event {name}.");
            }

            public void Remove() => remove?.Invoke();

            /// <summary>
            /// A delegate of the event's handler type that passes its last argument (the event
            /// args) to <see cref="OnRaised"/>.
            /// </summary>
            Delegate CreateHandler(Type handlerType)
            {
                var invoke = handlerType.GetMethod("Invoke");
                var parameters = invoke.GetParameters()
                    .Select(p => Expression.Parameter(p.ParameterType, p.Name))
                    .ToArray();
                Expression args = parameters.Length > 0
                    ? Expression.Convert(parameters[parameters.Length - 1], typeof(object))
                    : Expression.Constant(null, typeof(object));
                var onRaised = typeof(Trigger).GetMethod(nameof(OnRaised), BindingFlags.NonPublic | BindingFlags.Instance);
                var body = Expression.Call(Expression.Constant(this), onRaised, args);
                return Expression.Lambda(handlerType, body, parameters).Compile();
            }
            #endregion

            #region Call
            /// <summary>
            /// Finds the target, evaluates the parameters and calls the method, awaiting a
            /// returned Task. Errors reach the dispatcher's unhandled-exception handling as the
            /// method threw them.
            /// </summary>
            async void OnRaised(object eventArgs)
            {
                var count = message.Parameters.Count;
                object target = null;
                MethodInfo method = null;
                DependencyObject found = null;
                foreach (var d in Ancestry(source))
                {
                    var context = DataContextOf(d);
                    if (context == null || ReferenceEquals(context, target))
                        continue;
                    target = context;
                    method = FindMethod(context.GetType(), message.MethodName, count);
                    if (method != null)
                    {
                        found = d;
                        break;
                    }
                }
                if (found == null)
                {
                    Trace.TraceWarning($"Message.Attach: no DataContext above {source.GetType().Name} has a method {message.MethodName} with {count} parameter(s).");
                    return;
                }

                var parameters = method.GetParameters();
                var values = new object[count];
                for (var i = 0; i < count; i++)
                {
                    var value = Evaluate(message.Parameters[i], eventArgs, target, found);
                    values[i] = ConvertTo(value, parameters[i].ParameterType, method);
                }

                object result;
                try
                {
                    result = method.Invoke(target, values);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }

                if (result is Task task)
                    await task;
            }

            object Evaluate(MessageParameter parameter, object eventArgs, object target, DependencyObject found)
            {
                switch (parameter.Kind)
                {
                    case MessageParameterKind.Literal:
                        return parameter.Text;
                    case MessageParameterKind.Element:
                        return ElementValue(parameter.Text);
                }

                switch (parameter.Text)
                {
                    case "$eventargs":
                        return eventArgs;
                    case "$datacontext":
                        return DataContextOf(source);
                    case "$view":
                        var view = found;
                        foreach (var d in Ancestry(found))
                        {
                            if (!ReferenceEquals(DataContextOf(d), target))
                                break;
                            view = d;
                        }
                        return View.GetFirstNonGeneratedView(view);
                    default: // $source, $this
                        return source;
                }
            }

            /// <summary>
            /// <c>Name</c>: the named element's value; <c>Name.A.B</c>: that property path of it.
            /// The name is looked up in the name scopes from the element up.
            /// </summary>
            object ElementValue(string path)
            {
                var names = path.Split('.');
                object element = null;
                foreach (var d in Ancestry(source))
                {
                    element = (d as FrameworkElement)?.FindName(names[0])
                        ?? (d as FrameworkContentElement)?.FindName(names[0]);
                    if (element != null)
                        break;
                }
                if (element == null)
                {
                    Trace.TraceWarning($"Message.Attach: no element named {names[0]} for {message.MethodName}.");
                    return null;
                }

                if (names.Length == 1)
                {
                    switch (element)
                    {
                        case TextBox textBox:
                            return textBox.Text;
                        case PasswordBox passwordBox:
                            return passwordBox.Password;
                        case ToggleButton toggle:
                            return toggle.IsChecked;
                        case Selector selector:
                            return selector.SelectedItem;
                        default:
                            return element;
                    }
                }

                object value = element;
                foreach (var name in names.Skip(1))
                {
                    if (value == null)
                        return null;
                    var property = value.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                    if (property == null)
                        throw new InvalidOperationException($"Message.Attach: {value.GetType().Name} has no property {name} ({path}).");
                    value = property.GetValue(value);
                }
                return value;
            }
            #endregion
        }

        #region Helpers
        /// <summary>
        /// The element and its ancestors: the visual parent, else the logical parent.
        /// </summary>
        static IEnumerable<DependencyObject> Ancestry(DependencyObject d)
        {
            for (var current = d; current != null;)
            {
                yield return current;
                DependencyObject parent = null;
                if (current is Visual || current is Visual3D)
                    parent = VisualTreeHelper.GetParent(current);
                current = parent ?? LogicalTreeHelper.GetParent(current);
            }
        }

        /// <summary>
        /// The DataContext of a FrameworkElement or FrameworkContentElement (they share the
        /// property), null for other objects.
        /// </summary>
        static object DataContextOf(DependencyObject d)
        {
            return d is FrameworkElement || d is FrameworkContentElement
                ? d.GetValue(FrameworkElement.DataContextProperty)
                : null;
        }

        /// <summary>
        /// The public instance method with that name and parameter count, the most derived one.
        /// </summary>
        static MethodInfo FindMethod(Type type, string name, int count)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var method = t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && !m.IsSpecialName && !m.IsGenericMethodDefinition
                        && m.GetParameters().Length == count);
                if (method != null)
                    return method;
            }
            return null;
        }

        /// <summary>
        /// The value as the parameter type: as it is when it fits, null as the type's default,
        /// else through ToString (for string), the type converters or IConvertible, with the
        /// invariant culture (literals are written in XAML).
        /// </summary>
        static object ConvertTo(object value, Type type, MethodInfo method)
        {
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);

            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            var to = TypeDescriptor.GetConverter(underlying);
            if (to.CanConvertFrom(value.GetType()))
                return to.ConvertFrom(null, CultureInfo.InvariantCulture, value);
            var from = TypeDescriptor.GetConverter(value.GetType());
            if (from.CanConvertTo(underlying))
                return from.ConvertTo(null, CultureInfo.InvariantCulture, value, underlying);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
                return Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);

            throw new InvalidOperationException(
                $"Message.Attach: cannot pass a {value.GetType().Name} as {type.Name} to {method.DeclaringType?.Name}.{method.Name}.");
        }
        #endregion
    }
}
