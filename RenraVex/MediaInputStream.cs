/*
 * Wraps a stream for the FFME player through IMediaInputStream. Read and Seek lock on the
 * underlying stream object, and they work from a saved position rather than the stream's own
 * Position. Read moves the stream back to that saved position, reads, and then advances the saved
 * position by the number of bytes read. Seek only changes the saved position. Dispose clears the
 * field, so any later call fails.
 */
using System;
using System.IO;
using Unosquare.FFME.Common;

namespace RenraVex
{
    /// <summary>
    /// 播放器的输入流: 播放器从中读取媒体内容(载入到内存/临时文件的网络媒体, 或解密后的本地文件)
    /// </summary>
    /// <remarks>
    /// 自己记读取位置, 每次读前定位: 别处同时读写同一个流(如把载入的流另存为文件)不影响播放器读到的内容.
    /// 以文件名创建时打开的文件由本对象关闭; 以流创建时流归调用方, Dispose 不关闭它.
    /// </remarks>
    public class MediaInputStream : IMediaInputStream
    {
        #region 字段
        /// <summary>
        /// 媒体内容
        /// </summary>
        private Stream stream;

        /// <summary>
        /// 流是否由本对象打开(Dispose 时关闭)
        /// </summary>
        private readonly bool isOwnStream;

        /// <summary>
        /// 读取位置
        /// </summary>
        private long position;
        #endregion

        #region 构造函数
        /// <summary>
        /// 以已载入的流创建(流须可定位)
        /// </summary>
        /// <param name="stream">媒体内容</param>
        /// <param name="uri">媒体地址</param>
        public MediaInputStream(Stream stream, string uri)
        {
            this.stream = stream ?? throw new ArgumentNullException(nameof(stream));
            isOwnStream = false;
            StreamUri = CreateUri(uri);
            // Starts from the stream's current position, so a stream that has already been
            // advanced is read from that point; an unseekable stream counts from 0.
            position = stream.CanSeek ? stream.Position : 0;
        }

        /// <summary>
        /// 以本地文件创建
        /// </summary>
        /// <param name="filePath">文件名</param>
        public MediaInputStream(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));
            // 允许别处删除或改写文件(如清除临时文件), 已打开的内容不受影响
            stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            isOwnStream = true;
            // Path.GetFullPath turns a relative file name into an absolute one, because new Uri
            // throws UriFormatException on a relative path.
            StreamUri = new Uri(Path.GetFullPath(filePath));
        }
        #endregion

        #region IMediaInputStream
        /// <summary>
        /// 媒体地址
        /// </summary>
        public Uri StreamUri { get; }

        /// <summary>
        /// 是否可定位
        /// </summary>
        public bool CanSeek => stream?.CanSeek ?? false;

        /// <summary>
        /// 从读取位置读出最多 count 个字节, 返回读到的字节数(到末尾为 0)
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            var s = stream ?? throw new ObjectDisposedException(nameof(MediaInputStream));
            // The lock keeps each reposition-and-read pair together, but only against other code
            // that locks the same stream object.
            lock (s)
            {
                // An unseekable stream cannot be moved back, so reads carry on wherever it stands
                // and position only counts the bytes read.
                if (s.CanSeek && s.Position != position)
                    s.Position = position;
                int read = s.Read(buffer, offset, count);
                position += read;
                return read;
            }
        }

        /// <summary>
        /// 移动读取位置, 返回新位置
        /// </summary>
        public long Seek(long offset, SeekOrigin origin)
        {
            var s = stream ?? throw new ObjectDisposedException(nameof(MediaInputStream));
            if (!s.CanSeek)
                throw new NotSupportedException("流不可定位");
            lock (s)
            {
                // Example: with Length 1000 and origin End, an offset of -200 gives 800. Current
                // adds to the saved position, not to the stream's own Position.
                long target = origin switch
                {
                    SeekOrigin.Begin => offset,
                    SeekOrigin.Current => position + offset,
                    _ => s.Length + offset
                };
                // Targets beyond the end are not rejected here; only a negative target throws.
                if (target < 0)
                    throw new IOException("定位到流开头之前");
                position = target;
                return position;
            }
        }
        #endregion

        #region 释放
        /// <summary>
        /// 释放: 关闭自己打开的文件
        /// </summary>
        public void Dispose()
        {
            if (isOwnStream)
                stream?.Dispose();
            // Clearing the field makes later Read and Seek calls throw ObjectDisposedException and
            // makes CanSeek report false, whoever owns the stream.
            stream = null;
        }

        private static Uri CreateUri(string uri)
        {
            // A null, empty or unparseable address falls back to about:blank, so StreamUri is
            // never null.
            if (!string.IsNullOrEmpty(uri) && Uri.TryCreate(uri, UriKind.RelativeOrAbsolute, out var result))
                return result;
            return new Uri("about:blank");
        }
        #endregion
    }
}
