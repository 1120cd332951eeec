/*
 * Routes MenuItem clicks to the view model of the last open window whose Name ends with "View".
 * Setting IsAttchClick to true subscribes MItemClick to the item's Click event, and MItemClick
 * passes the item's DataContext and Tag to MenuItemClick.
 */
using ValdaTor;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RalriRel
{
    /// <summary>
    /// 配置项 行为
    /// </summary>
    public class MenuItemBehavior : DependencyObject
    {
        #region IsAttachClick
        public static readonly DependencyProperty IsAttchClickProperty =
            DependencyProperty.RegisterAttached("IsAttchClick", typeof(bool), typeof(MenuItemBehavior),
                 new PropertyMetadata(false, OnIsAttchClickChanged));

        public static bool GetIsAttchClick(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsAttchClickProperty);
        }

        public static void SetIsAttchClick(DependencyObject obj, bool value)
        {
            obj.SetValue(IsAttchClickProperty, value);
        }

        private static void OnIsAttchClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to true on a MenuItem subscribes; setting false leaves an existing
            // subscription in place.
            if (e.NewValue is bool newValue && newValue)
            {
                if (d is MenuItem item)
                    item.Click += MItemClick;
            }
        }

        /// <summary>
        /// 菜单点击触发 View Model 事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void MItemClick(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            // LastOrDefault takes the last match in the application's window collection order, and
            // it gives null when no window matches.
            Window window = Application.Current.Windows.OfType<Window>().LastOrDefault(p => p.Name.EndsWith("View"));
            // If the window's view model has an ActiveItem that is itself a ViewModelBase, the
            // active item gets the call; otherwise the window's own view model does. Nothing
            // happens when there is no window or its DataContext is not a ViewModelBase.
            if ((window?.DataContext as ViewModelBase)?.ActiveItem is ViewModelBase vm)
            {
                vm.MenuItemClick(item?.DataContext, item?.Tag);
            }
            else
            {
                (window?.DataContext as ViewModelBase)?.MenuItemClick(item?.DataContext, item?.Tag);
            }
        }
        #endregion
    }
}
