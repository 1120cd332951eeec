/*
 * Loads an image file, scales it uniformly until it just covers a width × height box, centres it
 * so the overflow is cropped equally on both sides, flattens it onto white and returns it
 * JPEG-encoded in a memory stream. Example: a 400×300 source into 200×200 gives scale max(0.5,
 * 0.667) = 0.667, so it is drawn 266.7×200 at x = -33.3, and about 33 px are cut from each side.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RalletraControl.Common
{
    /// <summary>
    /// 图片帮助方法
    /// </summary>
    public static class ImageHelper
    {
        #region 填充尺寸
        /// <summary>
        /// 把图片等比缩放到刚好盖满 width × height, 居中裁去多出的部分(透明处填白色), 输出 JPEG
        /// </summary>
        /// <param name="filePath">图片文件</param>
        /// <param name="width">宽(像素)</param>
        /// <param name="height">高(像素)</param>
        /// <returns>JPEG 图片流(位置在开头)</returns>
        public static Stream FillImageSize(string filePath, int width, int height)
        {
            // Sizes are checked before the file is opened, so a bad size fails without any file
            // access.
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentOutOfRangeException(width <= 0 ? nameof(width) : nameof(height), "尺寸必须大于 0");
            }

            BitmapSource source;
            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // OnLoad: 读完即可关闭文件
                source = BitmapFrame.Create(fs, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }

            // 缩放比取宽高两者中较大的, 使图片盖满目标区域
            var scale = Math.Max((double)width / source.PixelWidth, (double)height / source.PixelHeight);
            var drawWidth = source.PixelWidth * scale;
            var drawHeight = source.PixelHeight * scale;

            var visual = new DrawingVisual();
            RenderOptions.SetBitmapScalingMode(visual, BitmapScalingMode.HighQuality);
            using (var dc = visual.RenderOpen())
            {
                dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height));
                // 超出目标区域的部分在渲染时被裁掉
                dc.DrawImage(source, new Rect((width - drawWidth) / 2, (height - drawHeight) / 2, drawWidth, drawHeight));
            }
            // At 96 DPI one device-independent unit is one pixel, so the Rect values drawn above
            // map directly onto the width × height pixel grid.
            var target = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            target.Render(visual);

            var encoder = new JpegBitmapEncoder { QualityLevel = 90 };
            encoder.Frames.Add(BitmapFrame.Create(target));
            var ms = new MemoryStream();
            encoder.Save(ms);
            // The stream is rewound so the caller can read it straight away; the caller owns it
            // and must dispose it.
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }
        #endregion
    }
}
