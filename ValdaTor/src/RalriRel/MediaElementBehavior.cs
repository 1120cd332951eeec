/*
 * Drives a MediaElement from two attached values: MediaPlayUrl sets its Source and makes it loop,
 * and IsClose stops the looping and clears the Source. Both change callbacks share the MediaEnded
 * handler, which restarts playback each time the media reaches its end. The target is expected to
 * be a MediaElement.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RalriRel
{
    public class MediaElementBehavior : DependencyObject
    {
        #region MediaPlayUrl
        /// <summary>
        /// 播放的URL
        /// </summary>
        public static readonly DependencyProperty MediaPlayUrlProperty =
                               DependencyProperty.RegisterAttached("MediaPlayUrl", typeof(string), typeof(MediaElementBehavior),
                                                                   new PropertyMetadata(null, OnMediaPlayUrlChanged));
        public static string GetMediaPlayUrl(DependencyObject obj)
        {
            return (string)obj.GetValue(MediaPlayUrlProperty);
        }

        public static void SetMediaPlayUrl(DependencyObject obj, string value)
        {
            obj.SetValue(MediaPlayUrlProperty, value);
        }

        private static void OnMediaPlayUrlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null value fails this test and is ignored, and an empty string clears the Source
            // instead of building a Uri. Removing MediaEnded before adding it keeps a single
            // subscription however often the URL changes.
            if (e.NewValue is string media)
            {
                (d as MediaElement).MediaEnded -= MediaEnded;
                (d as MediaElement).MediaEnded += MediaEnded;
                (d as MediaElement).Source = string.IsNullOrEmpty(media)  ? null : new Uri(media, UriKind.RelativeOrAbsolute);
            }
        }
        #endregion

        #region IsClose
        /// <summary>
        /// 是否 关闭元素
        /// </summary>
        public static readonly DependencyProperty IsCloseProperty =
                               DependencyProperty.RegisterAttached("IsClose", typeof(bool), typeof(MediaElementBehavior),
                                                                   new PropertyMetadata(false, OnIsCloseChanged));

        public static bool GetIsClose(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsCloseProperty);
        }

        public static void SetIsClose(DependencyObject obj, bool value)
        {
            obj.SetValue(IsCloseProperty, value);
        }

        private static void OnIsCloseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only true acts, by dropping the loop handler and clearing the Source; setting false
            // again neither reattaches the handler nor restores a URL.
            if (e.NewValue is bool newValue && newValue)
            {
                (d as MediaElement).MediaEnded -= MediaEnded;
                (d as MediaElement).Source = null;
            }
        }
        #endregion

        private static void MediaEnded(object sender, RoutedEventArgs e)
        {
            if (sender is MediaElement media)
            {
                // WPF allows Stop and Play only while LoadedBehavior is Manual, so the state is
                // switched, the media is rewound and replayed, and LoadedBehavior is set back to
                // Play.
                media.LoadedBehavior = MediaState.Manual;
                media.Stop();
                media.Play();
                media.LoadedBehavior = MediaState.Play;
            }
        }
    }
}
