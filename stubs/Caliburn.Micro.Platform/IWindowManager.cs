// A stand-in for the WPF part of Caliburn.Micro, written from the program's callers
// (ViewModelBase: IoC.Get<IWindowManager>() and ShowWindowAsync(vm, null, null)).
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    /// <summary>
    /// Shows view models in windows.
    /// </summary>
    public interface IWindowManager
    {
        /// <summary>
        /// Locates the view of <paramref name="rootModel"/>, binds it, puts it in a window (unless
        /// the view is a window already), activates the model and shows the window without waiting
        /// for it to close.
        /// </summary>
        /// <param name="rootModel">The view model to show.</param>
        /// <param name="context">The view context (null for the default view).</param>
        /// <param name="settings">Window property values by property name, or null.</param>
        Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }
}
