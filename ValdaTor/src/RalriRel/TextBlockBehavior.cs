/*
 * Sets a TextBlock's FontWeight from a plain integer on the OpenType weight scale.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalriRel
{
    public class TextBlockBehavior : DependencyObject
    {
        #region FontWeight
        /// <summary>
        /// 自定义 字体粗度
        /// </summary>
        public static readonly DependencyProperty FontWeightProperty =
            DependencyProperty.RegisterAttached("FontWeight", typeof(int), typeof(TextBlockBehavior),
                 new PropertyMetadata(0, OnFontWeightChanged));

        public static int GetFontWeight(DependencyObject obj)
        {
            return (int)obj.GetValue(FontWeightProperty);
        }

        public static void SetFontWeight(DependencyObject obj, int value)
        {
            obj.SetValue(FontWeightProperty, value);
        }

        private static void OnFontWeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Zero, the default, and negative values are ignored, so the TextBlock keeps its own
            // weight. A positive number such as 700 maps to Bold through FromOpenTypeWeight, which
            // accepts only values from 1 to 999.
            if (e.NewValue is int newValue && newValue > 0)
            {
                if (d is TextBlock tx)
                    tx.FontWeight = FontWeight.FromOpenTypeWeight(newValue);
            }
        }
        #endregion
    }
}
