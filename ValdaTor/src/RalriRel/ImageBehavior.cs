/*
 * Decodes a byte array set as the attached ImageBytes value into a frozen BitmapImage and shows it
 * on the Image or ImageBrush it is attached to. OnImageBytesChanged does all the decoding and
 * display; the getter and setter only store the value.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RalriRel
{
    public class ImageBehavior : DependencyObject
    {
        public static readonly DependencyProperty ImageBytesProperty =
                               DependencyProperty.RegisterAttached("ImageBytes", typeof(System.Collections.Generic.IEnumerable<byte>), typeof(ImageBehavior),
                                                                   new PropertyMetadata(null, OnImageBytesChanged));

        public static System.Collections.Generic.IEnumerable<byte> GetImageBytes(DependencyObject obj)
        {
            return (System.Collections.Generic.IEnumerable<byte>)obj.GetValue(ImageBytesProperty);
        }

        public static void SetImageBytes(DependencyObject obj, System.Collections.Generic.IEnumerable<byte> value)
        {
            obj.SetValue(ImageBytesProperty, value);
        }

        private static void OnImageBytesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The property is typed as IEnumerable<byte>, but only a byte[] is decoded, so null,
            // an empty array or any other byte sequence leaves the current image as it was.
            var buffer = e.NewValue as byte[];
            if (buffer != null && buffer.Length > 0)
            {
                var bitmap = new BitmapImage();
                using (var memoryStream = new MemoryStream(buffer))
                {
                    bitmap.BeginInit();
                    // OnLoad reads the whole stream during EndInit, so the bitmap stays usable
                    // after the using block disposes the MemoryStream, and freezing it makes it
                    // read-only.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.StreamSource = memoryStream;
                    bitmap.EndInit();
                    bitmap.Freeze();
                }

                // Any target that is neither an Image nor an ImageBrush gets nothing.
                var image   = d as Image;
                if (image != null)
                {
                    image.Source = bitmap;
                }
                else
                {
                    var brush = d as ImageBrush;
                    if (brush != null)
                        brush.ImageSource = bitmap;
                }
            }
        }
    }
}
