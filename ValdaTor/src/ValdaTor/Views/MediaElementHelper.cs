/*
 * Two attached properties let bindings drive a MediaElement's playback position and speed. Each
 * change callback copies the new value onto the element, but only when the target is a
 * MediaElement. Position arrives as milliseconds and is turned into a TimeSpan. Negative positions
 * and speeds of zero or below are dropped, so the -1 default never causes a seek by itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// MediaElement 的 Position 与 SpeedRatio 不是依赖属性，不能绑定；
    /// 这两个附加属性把视图模型的值（毫秒位置、播放速度）转给元素
    /// </summary>
    public static class MediaElementHelper
    {
        #region Position
        /// <summary>
        /// 播放位置（毫秒），小于0的值忽略（视图模型先置 -1 再置目标值，以便同一位置也能再次跳转）
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.RegisterAttached("Position", typeof(double), typeof(MediaElementHelper),
                new PropertyMetadata(-1d, OnPositionChanged));

        public static double GetPosition(DependencyObject obj) => (double)obj.GetValue(PositionProperty);

        public static void SetPosition(DependencyObject obj, double value) => obj.SetValue(PositionProperty, value);

        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Attaching the property to anything other than a MediaElement has no effect. For
            // example, 1500 seeks to 1.5 s, while -1 leaves the position untouched.
            if (d is MediaElement media && e.NewValue is double ms && ms >= 0)
            {
                media.Position = TimeSpan.FromMilliseconds(ms);
            }
        }
        #endregion

        #region SpeedRatio
        /// <summary>
        /// 播放速度，0 或以下忽略
        /// </summary>
        public static readonly DependencyProperty SpeedRatioProperty =
            DependencyProperty.RegisterAttached("SpeedRatio", typeof(double), typeof(MediaElementHelper),
                new PropertyMetadata(1d, OnSpeedRatioChanged));

        public static double GetSpeedRatio(DependencyObject obj) => (double)obj.GetValue(SpeedRatioProperty);

        public static void SetSpeedRatio(DependencyObject obj, double value) => obj.SetValue(SpeedRatioProperty, value);

        private static void OnSpeedRatioChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A speed of 2 doubles playback. A value of 0 or below keeps whatever SpeedRatio the
            // element already has.
            if (d is MediaElement media && e.NewValue is double speed && speed > 0)
            {
                media.SpeedRatio = speed;
            }
        }
        #endregion
    }
}
