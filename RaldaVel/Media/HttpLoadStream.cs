/*
 * Downloads a whole media address into a temporary file that deletes itself when closed, so a
 * player gets a seekable stream. CreateHttpVideo only wraps the address. GetMediaStream downloads
 * once, raising DownloadProgressChanged each time the whole-number percentage changes, and caches
 * the result. CloseStream cancels a running download through the shared token and disposes the
 * cached stream.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace RaldaVel.Media
{
    /// <summary>
    /// 网络媒体载入: 把一个媒体地址的内容整个下载到一个可定位的流中(临时文件, 关闭时删除), 供以流方式打开播放
    /// </summary>
    public class HttpLoadStream
    {
        #region 字段
        /// <summary>
        /// 共用的请求客户端
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// 媒体地址
        /// </summary>
        private readonly string mediaUrl;

        /// <summary>
        /// 取消下载
        /// </summary>
        private readonly CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// 载入的内容
        /// </summary>
        private Stream mediaStream;
        #endregion

        #region 构造函数
        private HttpLoadStream(string url)
        {
            mediaUrl = url;
        }
        #endregion

        #region 事件
        /// <summary>
        /// 载入进度(整数百分比 0-100)
        /// </summary>
        public event EventHandler<int> DownloadProgressChanged;
        #endregion

        #region 创建与载入
        /// <summary>
        /// 创建载入对象
        /// </summary>
        /// <param name="url">媒体地址</param>
        public static Task<HttpLoadStream> CreateHttpVideo(string url)
        {
            return Task.FromResult(new HttpLoadStream(url));
        }

        /// <summary>
        /// 载入全部内容, 返回位于末尾的流(调用方先定位到开头); 失败或已关闭时为 null
        /// </summary>
        public async Task<Stream> GetMediaStream()
        {
            // A cached stream is returned without downloading again. After CloseStream, the
            // cancelled token makes every later call return null.
            if (mediaStream != null || cts.IsCancellationRequested)
                return mediaStream;
            var file = Path.Combine(Path.GetTempPath(), "media" + Guid.NewGuid().ToString("N"));
            // FileShare.Read allows other read-only opens while the file is written. DeleteOnClose
            // removes the temporary file whenever this stream is disposed, whether on failure or
            // in CloseStream.
            var stream = new FileStream(file, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, 81920, FileOptions.DeleteOnClose);
            try
            {
                using var response = await client.GetAsync(mediaUrl, HttpCompletionOption.ResponseHeadersRead, cts.Token);
                response.EnsureSuccessStatusCode();
                var total = response.Content.Headers.ContentLength ?? -1L;
                using var input = await response.Content.ReadAsStreamAsync(cts.Token);
                var buffer = new byte[81920];
                int len, lastPercent = -1;
                while ((len = await input.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0)
                {
                    await stream.WriteAsync(buffer, 0, len, cts.Token);
                    // Integer division gives whole percentages, so 250 of 1000 bytes gives 25.
                    // With no known length, percent stays at lastPercent and no event fires inside
                    // the loop.
                    var percent = total > 0 ? (int)(stream.Length * 100 / total) : lastPercent;
                    if (percent != lastPercent)
                        DownloadProgressChanged?.Invoke(this, lastPercent = percent);
                }
                // Ensures exactly one final 100, whether the loop already reached it or the length
                // was unknown.
                if (lastPercent != 100)
                    DownloadProgressChanged?.Invoke(this, 100);
                return mediaStream = stream;
            }
            catch (Exception)
            {
                // Any failure, cancellation included, disposes the partial file and returns null
                // while mediaStream stays null.
                stream.Dispose();
                return null;
            }
        }

        /// <summary>
        /// 停止载入并释放内容
        /// </summary>
        public void CloseStream()
        {
            cts.Cancel();
            mediaStream?.Dispose();
            mediaStream = null;
        }
        #endregion
    }
}
