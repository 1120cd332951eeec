/*
 * Draws three rounded vertical bars side by side as a playing-sound indicator, all filled from
 * BarBrush through a binding to this control. Setting IsStart to true starts an endless
 * up-and-down height animation on each bar, with a different period per bar. Setting it to false
 * removes the animations, so each bar returns to the height set in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace RalriRel
{
    /// <summary>
    /// 声音播放标志: 三根竖条, IsStart 为 true 时跳动, 为 false 时静止
    /// </summary>
    /// <remarks>
    /// 只是标志, 不播放声音: 播放由宿主做(如 RecordReviewControl 的 PlayVoicing / PlayRecordVoicing 事件).
    /// </remarks>
    public class VoiceWaveControl : UserControl
    {
        /// <summary>
        /// 竖条
        /// </summary>
        private readonly Rectangle[] bars = new Rectangle[3];

        public VoiceWaveControl()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            for (int i = 0; i < bars.Length; i++)
            {
                // Height 6 + i * 4 gives resting heights of 6, 10 and 14, a rising step.
                bars[i] = new Rectangle
                {
                    Width = 3,
                    Height = 6 + i * 4,
                    Margin = new Thickness(1, 0, 1, 0),
                    RadiusX = 1.5,
                    RadiusY = 1.5,
                    VerticalAlignment = VerticalAlignment.Center
                };
                // Binding with Source = this makes every bar follow later changes to BarBrush.
                bars[i].SetBinding(Shape.FillProperty, new System.Windows.Data.Binding(nameof(BarBrush)) { Source = this });
                panel.Children.Add(bars[i]);
            }
            Content = panel;
        }

        /// <summary>
        /// 是否在播放(竖条跳动)
        /// </summary>
        public bool IsStart
        {
            get { return (bool)GetValue(IsStartProperty); }
            set { SetValue(IsStartProperty, value); }
        }

        public static readonly DependencyProperty IsStartProperty =
            DependencyProperty.Register("IsStart", typeof(bool), typeof(VoiceWaveControl), new PropertyMetadata(false, OnIsStartChanged));

        /// <summary>
        /// 竖条颜色
        /// </summary>
        public Brush BarBrush
        {
            get { return (Brush)GetValue(BarBrushProperty); }
            set { SetValue(BarBrushProperty, value); }
        }

        /// <summary>
        /// The default is the shared DodgerBlue brush from the Brushes class.
        /// </summary>
        public static readonly DependencyProperty BarBrushProperty =
            DependencyProperty.Register("BarBrush", typeof(Brush), typeof(VoiceWaveControl), new PropertyMetadata(Brushes.DodgerBlue));

        static void OnIsStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as VoiceWaveControl;
            // The callback runs only when the value changes, so setting true twice does not
            // restart the animations.
            bool isStart = (bool)e.NewValue;
            for (int i = 0; i < ctl.bars.Length; i++)
            {
                if (isStart)
                {
                    // Each bar swings from 4 to 16 and back, over 300, 420 and 540 ms, so the bars
                    // drift out of step.
                    var ani = new DoubleAnimation(4, 16, TimeSpan.FromMilliseconds(300 + i * 120))
                    {
                        AutoReverse = true,
                        RepeatBehavior = RepeatBehavior.Forever
                    };
                    // An animation starting at 4 takes over from the resting height for as long as
                    // it runs.
                    ctl.bars[i].BeginAnimation(FrameworkElement.HeightProperty, ani);
                }
                else
                {
                    // 移除动画, 回到静止的高度
                    ctl.bars[i].BeginAnimation(FrameworkElement.HeightProperty, null);
                }
            }
        }
    }
}
