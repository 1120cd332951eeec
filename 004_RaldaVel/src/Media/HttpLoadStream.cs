using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace RaldaVel.Media
{
    /// <summary>
    /// 网络媒体载入: 把一个媒体地址的内容整个下载到一个可定位的流中, 供以流方式打开播放
    /// </summary>
    /// <remarks>
    /// 普通文件地址直接下载; .m3u8(HLS) 地址先读播放列表(主列表取第一个码流), 再按顺序下载各分段接成一个流,
    /// 有 #EXT-X-MAP 时初始化分段在前, 有 #EXT-X-KEY:METHOD=AES-128 的分段以其密钥解密(无 IV 时以分段序号为 IV).
    /// 内容写在临时文件中(流关闭时删除), 大视频不占内存.
    /// </remarks>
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
        /// 要依次下载的部分(HLS 为各分段, 否则为地址本身)
        /// </summary>
        private List<MediaPart> parts = new List<MediaPart>();

        /// <summary>
        /// 取消下载
        /// </summary>
        private readonly CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// 载入的内容
        /// </summary>
        private Stream mediaStream;

        /// <summary>
        /// 已取得的 AES-128 密钥(按密钥地址)
        /// </summary>
        private readonly Dictionary<string, byte[]> keys = new Dictionary<string, byte[]>();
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
        /// 创建载入对象: HLS 地址在此读取播放列表
        /// </summary>
        /// <param name="url">媒体地址</param>
        public static async Task<HttpLoadStream> CreateHttpVideo(string url)
        {
            var hv = new HttpLoadStream(url);
            try
            {
                hv.parts = IsPlaylist(url) ? await hv.ReadPlaylist(url, 0) : new List<MediaPart> { new MediaPart { Url = url } };
            }
            catch (Exception)
            {
                // 读不到列表时 GetMediaStream 返回 null
                hv.parts = new List<MediaPart>();
            }
            return hv;
        }

        /// <summary>
        /// 载入全部内容, 返回位于末尾的流(调用方先定位到开头); 失败或已关闭时为 null
        /// </summary>
        public async Task<Stream> GetMediaStream()
        {
            if (mediaStream != null)
                return mediaStream;
            if (parts.Count == 0 || cts.IsCancellationRequested)
                return null;
            var file = Path.Combine(Path.GetTempPath(), "hls" + Guid.NewGuid().ToString("N"));
            var stream = new FileStream(file, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, 81920, FileOptions.DeleteOnClose);
            try
            {
                int lastPercent = -1;
                for (int i = 0; i < parts.Count; i++)
                {
                    int index = i;
                    await LoadPart(parts[i], stream, fraction =>
                    {
                        int percent = (int)((index + fraction) * 100 / parts.Count);
                        if (percent != lastPercent)
                        {
                            lastPercent = percent;
                            DownloadProgressChanged?.Invoke(this, percent);
                        }
                    });
                }
                if (lastPercent != 100)
                    DownloadProgressChanged?.Invoke(this, 100);
                mediaStream = stream;
                return stream;
            }
            catch (Exception)
            {
                stream.Dispose();
                return null;
            }
        }

        /// <summary>
        /// 停止载入并释放内容
        /// </summary>
        public void CloseStream()
        {
            try
            {
                cts.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
            mediaStream?.Dispose();
            mediaStream = null;
        }
        #endregion

        #region 下载
        /// <summary>
        /// 下载一部分接到流后, 按需解密; progress 报告本部分已下载的比例(0-1)
        /// </summary>
        private async Task LoadPart(MediaPart part, Stream target, Action<double> progress)
        {
            using var response = await client.GetAsync(part.Url, HttpCompletionOption.ResponseHeadersRead, cts.Token);
            response.EnsureSuccessStatusCode();
            long total = response.Content.Headers.ContentLength ?? -1;
            using var input = await response.Content.ReadAsStreamAsync();
            Stream output = target;
            ICryptoTransform decryptor = null;
            CryptoStream crypto = null;
            Aes aes = null;
            if (part.KeyUrl != null)
            {
                aes = Aes.Create();
                aes.Key = await GetKey(part.KeyUrl);
                aes.IV = part.IV;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                decryptor = aes.CreateDecryptor();
                crypto = new CryptoStream(target, decryptor, CryptoStreamMode.Write, true);
                output = crypto;
            }
            try
            {
                var buffer = new byte[81920];
                long done = 0;
                int len;
                while ((len = await input.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0)
                {
                    await output.WriteAsync(buffer, 0, len, cts.Token);
                    done += len;
                    if (total > 0)
                        progress(Math.Min(1.0, (double)done / total));
                }
                crypto?.FlushFinalBlock();
                progress(1.0);
            }
            finally
            {
                crypto?.Dispose();
                decryptor?.Dispose();
                aes?.Dispose();
            }
        }

        /// <summary>
        /// 取 AES-128 密钥(16 字节)
        /// </summary>
        private async Task<byte[]> GetKey(string keyUrl)
        {
            if (!keys.TryGetValue(keyUrl, out var key))
            {
                key = await client.GetByteArrayAsync(keyUrl, cts.Token);
                if (key.Length != 16)
                    throw new InvalidDataException("AES-128 密钥长度错误");
                keys[keyUrl] = key;
            }
            return key;
        }
        #endregion

        #region HLS 播放列表
        /// <summary>
        /// 是否为 HLS 播放列表地址
        /// </summary>
        private static bool IsPlaylist(string url)
        {
            var path = Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.AbsolutePath : url;
            return path.EndsWith(".m3u8", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".m3u", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 读播放列表: 主列表转到第一个码流, 媒体列表得到各分段
        /// </summary>
        private async Task<List<MediaPart>> ReadPlaylist(string url, int depth)
        {
            if (depth > 4)
                throw new InvalidDataException("播放列表嵌套过深");
            var text = await client.GetStringAsync(url, cts.Token);
            var lines = text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            var baseUri = new Uri(url);

            // 主列表: #EXT-X-STREAM-INF 的下一行是码流地址
            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i].StartsWith("#EXT-X-STREAM-INF", StringComparison.OrdinalIgnoreCase))
                {
                    var variant = lines.Skip(i + 1).FirstOrDefault(l => !l.StartsWith("#"));
                    if (variant != null)
                        return await ReadPlaylist(new Uri(baseUri, variant).ToString(), depth + 1);
                }
            }

            var result = new List<MediaPart>();
            long sequence = 0;
            string keyUrl = null;
            byte[] keyIV = null;
            foreach (var line in lines)
            {
                if (line.StartsWith("#EXT-X-MEDIA-SEQUENCE:", StringComparison.OrdinalIgnoreCase))
                {
                    long.TryParse(line.Substring(line.IndexOf(':') + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out sequence);
                }
                else if (line.StartsWith("#EXT-X-KEY:", StringComparison.OrdinalIgnoreCase))
                {
                    var attrs = ParseAttributes(line.Substring(line.IndexOf(':') + 1));
                    attrs.TryGetValue("METHOD", out var method);
                    if (string.Equals(method, "AES-128", StringComparison.OrdinalIgnoreCase) && attrs.TryGetValue("URI", out var keyUri))
                    {
                        keyUrl = new Uri(baseUri, keyUri).ToString();
                        keyIV = attrs.TryGetValue("IV", out var iv) ? ParseIV(iv) : null;
                    }
                    else if (string.Equals(method, "NONE", StringComparison.OrdinalIgnoreCase))
                    {
                        keyUrl = null;
                        keyIV = null;
                    }
                    else
                    {
                        throw new NotSupportedException("不支持的加密方式: " + method);
                    }
                }
                else if (line.StartsWith("#EXT-X-MAP:", StringComparison.OrdinalIgnoreCase))
                {
                    var attrs = ParseAttributes(line.Substring(line.IndexOf(':') + 1));
                    if (attrs.TryGetValue("URI", out var mapUri))
                        result.Add(new MediaPart { Url = new Uri(baseUri, mapUri).ToString() });
                }
                else if (!line.StartsWith("#"))
                {
                    result.Add(new MediaPart
                    {
                        Url = new Uri(baseUri, line).ToString(),
                        KeyUrl = keyUrl,
                        IV = keyUrl == null ? null : keyIV ?? SequenceIV(sequence)
                    });
                    sequence++;
                }
            }
            return result;
        }

        /// <summary>
        /// 解析属性列表, 如 METHOD=AES-128,URI="key.bin",IV=0x...
        /// </summary>
        private static Dictionary<string, string> ParseAttributes(string text)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match m in Regex.Matches(text, @"([A-Z0-9\-]+)=(""[^""]*""|[^,]*)", RegexOptions.IgnoreCase))
                result[m.Groups[1].Value] = m.Groups[2].Value.Trim('"');
            return result;
        }

        /// <summary>
        /// 十六进制 IV(0x 开头, 不足 16 字节时左补 0)
        /// </summary>
        private static byte[] ParseIV(string text)
        {
            var hex = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? text.Substring(2) : text;
            hex = hex.PadLeft(32, '0');
            return Convert.FromHexString(hex.Substring(hex.Length - 32));
        }

        /// <summary>
        /// 以分段序号为 IV(16 字节大端)
        /// </summary>
        private static byte[] SequenceIV(long sequence)
        {
            var iv = new byte[16];
            for (int i = 15; i >= 8; i--)
            {
                iv[i] = (byte)(sequence & 0xFF);
                sequence >>= 8;
            }
            return iv;
        }
        #endregion

        #region 内部类型
        /// <summary>
        /// 一个要下载的部分
        /// </summary>
        private class MediaPart
        {
            public string Url { get; set; }

            public string KeyUrl { get; set; }

            public byte[] IV { get; set; }
        }
        #endregion
    }
}
