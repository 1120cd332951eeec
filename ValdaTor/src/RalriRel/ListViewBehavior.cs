/*
 * Lets a ListView cap the MaxWidth of its VirtualizingWrapPanel: a positive PanelMaxWidth hooks
 * the list's Loaded event, and the handler applies the width once the panel is found.
 */
using RalletraControl.Controls;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Windows.UI.Xaml.Media;

namespace RalriRel
{
    /// <summary>
    ///  列表的 扩展 行为 扩展
    /// </summary>
    public class ListViewBehavior : DependencyObject
    {
        /// <summary>
        /// WrapPanel :  最大Width
        /// </summary>
        public static readonly DependencyProperty PanelMaxWidthProperty =
            DependencyProperty.RegisterAttached("PanelMaxWidth", typeof(double), typeof(ListViewBehavior), new PropertyMetadata(0.0, OnPanelMaxWidthChanged));

        public static double GetPanelMaxWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(PanelMaxWidthProperty);
        }

        public static void SetPanelMaxWidth(DependencyObject obj, double value)
        {
            obj.SetValue(PanelMaxWidthProperty, value);
        }

        private static void OnPanelMaxWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Zero, the default, or a negative value changes nothing, so a panel keeps any width
            // set earlier.
            if (e.NewValue is double newValue && newValue > 0)
            {
                if (d is ListView list)
                    list.Loaded += ListViewLoaded;
            }
        }

        private async static void ListViewLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ListView lv = sender as ListView;
            // The handler unsubscribes itself, so each subscription applies the width on one
            // Loaded event only.
            lv.Loaded -= ListViewLoaded;
            // The continuation after this 200 ms wait resumes on the UI thread, so the panel can
            // be changed afterward.
            await Task.Delay(200);
            var vwp = lv.GetFirstLogicalChildByType<VirtualizingWrapPanel>(true, "");
            if (vwp != null)
            {
                // The width is read from the list at this point, so a value set during the delay
                // is the one applied.
                vwp.MaxWidth = GetPanelMaxWidth(lv);

                vwp.UpdateLayout();
            }
        }
    }
}
