/*
 * Records PCM from an IRecordAudioSource into a WAV file through one shared instance.
 * InitializeRecordAudio sets the file name and append mode, and StartRecordAudio opens the file
 * and subscribes to the source. SourceDataAvailable appends each buffer, and StopRecordAudio stops
 * the source and rewrites the header with the final byte count. The stream, byte count and active
 * source change only under syncRoot, because DataAvailable may arrive on another thread.
 */
using System;
using System.IO;
using System.Text;

namespace QuaroDor
{
    /// <summary>
    /// 录音操作: 从录音源取 PCM 数据写成 WAV 文件(44 字节文件头 + PCM)
    /// </summary>
    public class MediaOperate
    {
        #region 构造函数
        private MediaOperate()
        {
        }
        #endregion

        #region 单例
        /// <summary>
        /// 操作单例
        /// </summary>
        public static MediaOperate OperateInstance { get; } = new MediaOperate();
        #endregion

        #region 字段
        /// <summary>
        /// 写文件与收数据互斥
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// 当前录音文件
        /// </summary>
        private FileStream recordStream;

        /// <summary>
        /// 当前录音文件全名
        /// </summary>
        private string recordFileName;

        /// <summary>
        /// 是否接着已有文件继续录
        /// </summary>
        private bool isAppendRecord;

        /// <summary>
        /// 当前文件中已写入的 PCM 字节数
        /// </summary>
        private long dataLength;

        /// <summary>
        /// 正在使用的录音源
        /// </summary>
        private IRecordAudioSource activeSource;

        /// <summary>
        /// Volatile because IsStartRecord and IsFinishRecord read these flags without taking the
        /// lock.
        /// </summary>
        private volatile bool isStartRecord;

        private volatile bool isFinishRecord = true;
        #endregion

        #region 属性
        /// <summary>
        /// 录音源. 默认从默认输入设备录音
        /// </summary>
        public IRecordAudioSource AudioSource { get; set; } = new DeviceRecordAudioSource();

        /// <summary>
        /// 是否正在录音
        /// </summary>
        public bool IsStartRecord => isStartRecord;

        /// <summary>
        /// 最近一次录音是否已结束并写好文件(未录过音时为 true)
        /// </summary>
        public bool IsFinishRecord => isFinishRecord;

        /// <summary>
        /// 当前录音文件全名(.wav)
        /// </summary>
        public string RecordFileName => recordFileName;
        #endregion

        #region 录音
        /// <summary>
        /// 准备录音
        /// </summary>
        /// <param name="fileName">保存文件名, 不带扩展名时加 ".wav"</param>
        /// <param name="isAppend">true: 文件已存在且格式相同时接在其后继续录; false: 重新录</param>
        public void InitializeRecordAudio(string fileName, bool isAppend)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentException("录音文件名为空", nameof(fileName));
            // Initializing during a recording first finishes the current file with its header.
            if (isStartRecord)
                StopRecordAudio();
            recordFileName = fileName.EndsWith(".wav", StringComparison.OrdinalIgnoreCase) ? fileName : fileName + ".wav";
            isAppendRecord = isAppend;
            // IsFinishRecord turns false as soon as a new file is prepared, before any audio is
            // captured.
            isFinishRecord = false;
        }

        /// <summary>
        /// 开始录音
        /// </summary>
        public void StartRecordAudio()
        {
            if (isStartRecord)
                return;
            if (string.IsNullOrEmpty(recordFileName))
                throw new InvalidOperationException("未调用 InitializeRecordAudio");
            // The source is captured once, and StopRecordAudio works on this activeSource even if
            // AudioSource is replaced in the meantime.
            var source = AudioSource ?? throw new InvalidOperationException("未设置录音源");
            lock (syncRoot)
            {
                // GetFullPath turns a bare name into a path under the current directory, so its
                // folder can be created.
                var dir = Path.GetDirectoryName(Path.GetFullPath(recordFileName));
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                // The file, source and flags are set together under the lock, so a data callback
                // sees either no recording or an open file.
                OpenRecordFile(source);
                activeSource = source;
                isFinishRecord = false;
                isStartRecord = true;
            }
            // Subscribing before Start means the first buffer the source sends is not missed.
            source.DataAvailable += SourceDataAvailable;
            try
            {
                source.Start();
            }
            catch (Exception)
            {
                // If the source fails to start, the opened file is closed with a valid header
                // before the exception propagates.
                StopRecordAudio();
                throw;
            }
        }

        /// <summary>
        /// 停止录音: 停止录音源, 补写文件头中的长度并关闭文件, 之后 IsFinishRecord 为 true
        /// </summary>
        public void StopRecordAudio()
        {
            var source = activeSource;
            if (source != null)
            {
                // The source is stopped outside the lock. Otherwise a source whose Stop waits for
                // a running callback, which itself needs syncRoot, would never return.
                source.Stop();
                source.DataAvailable -= SourceDataAvailable;
            }
            lock (syncRoot)
            {
                activeSource = null;
                isStartRecord = false;
                if (recordStream != null)
                {
                    // The RIFF and data sizes are written now that dataLength is final. Without a
                    // source the format falls back to 16000 Hz, mono, 16-bit.
                    WriteWaveHeader(recordStream, source?.SampleRate ?? 16000, source?.Channels ?? 1, source?.BitsPerSample ?? 16, dataLength);
                    recordStream.Flush();
                    recordStream.Dispose();
                    recordStream = null;
                }
                // This is set even when no file was open, so IsFinishRecord is true after any
                // stop.
                isFinishRecord = true;
            }
        }
        #endregion

        #region 文件
        /// <summary>
        /// 打开录音文件: 续录时定位到已有数据之后, 否则写一个长度为 0 的文件头
        /// </summary>
        private void OpenRecordFile(IRecordAudioSource source)
        {
            dataLength = 0;
            // Appending needs a readable header whose rate, channels and bit depth all equal the
            // source's. Any mismatch, or an unreadable header, means the file is recreated empty
            // through FileMode.Create.
            if (isAppendRecord && File.Exists(recordFileName))
            {
                // FileShare.Read lets others open the file for reading while it is being recorded.
                var stream = new FileStream(recordFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                if (TryReadWaveHeader(stream, out int rate, out short channels, out short bits, out long length)
                    && rate == source.SampleRate && channels == source.Channels && bits == source.BitsPerSample)
                {
                    dataLength = length;
                    // Writing resumes right after the counted data, and SetLength drops any bytes
                    // beyond it; a file whose header still says 0 is continued from byte 44.
                    stream.Seek(44 + length, SeekOrigin.Begin);
                    stream.SetLength(44 + length);
                    recordStream = stream;
                    return;
                }
                stream.Dispose();
            }
            recordStream = new FileStream(recordFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
            // A header with length 0 keeps the file a valid empty WAV until StopRecordAudio fills
            // in the sizes.
            WriteWaveHeader(recordStream, source.SampleRate, source.Channels, source.BitsPerSample, 0);
        }

        /// <summary>
        /// 收到录音数据
        /// </summary>
        private void SourceDataAvailable(byte[] buffer, int count)
        {
            lock (syncRoot)
            {
                // Buffers that arrive after stopping, and empty ones, are dropped.
                if (!isStartRecord || recordStream == null || buffer == null || count <= 0)
                    return;
                recordStream.Write(buffer, 0, count);
                dataLength += count;
            }
        }

        /// <summary>
        /// 在文件开头写 44 字节的 PCM WAV 文件头, 写后回到文件末尾
        /// </summary>
        /// <param name="stream">文件</param>
        /// <param name="sampleRate">采样率</param>
        /// <param name="channels">声道数</param>
        /// <param name="bitsPerSample">采样位数</param>
        /// <param name="length">PCM 数据字节数</param>
        public static void WriteWaveHeader(Stream stream, int sampleRate, short channels, short bitsPerSample, long length)
        {
            // For 16-bit mono, blockAlign is 1 × 16 / 8 = 2 bytes, and the byte rate below is
            // 16000 × 2 = 32000.
            short blockAlign = (short)(channels * bitsPerSample / 8);
            stream.Seek(0, SeekOrigin.Begin);
            using (var writer = new BinaryWriter(stream, Encoding.ASCII, true))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size counts everything after its own 8 bytes: 36 header bytes plus the
                // data.
                writer.Write((uint)(36 + length));
                writer.Write(Encoding.ASCII.GetBytes("WAVE"));
                writer.Write(Encoding.ASCII.GetBytes("fmt "));
                // A 16-byte fmt chunk with format tag 1 marks plain PCM.
                writer.Write(16);
                writer.Write((short)1);
                writer.Write(channels);
                writer.Write(sampleRate);
                writer.Write(sampleRate * blockAlign);
                writer.Write(blockAlign);
                writer.Write(bitsPerSample);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write((uint)length);
            }
            // Returning to the end lets SourceDataAvailable keep appending after the header is
            // rewritten.
            stream.Seek(0, SeekOrigin.End);
        }

        /// <summary>
        /// 读本类写出的 44 字节 PCM WAV 文件头
        /// </summary>
        private static bool TryReadWaveHeader(Stream stream, out int sampleRate, out short channels, out short bitsPerSample, out long length)
        {
            sampleRate = 0; channels = 0; bitsPerSample = 0; length = 0;
            if (stream.Length < 44)
                return false;
            var head = new byte[44];
            stream.Seek(0, SeekOrigin.Begin);
            if (stream.Read(head, 0, 44) != 44)
                return false;
            // Only the fixed layout written above is accepted: tags at offsets 0, 8, 12 and 36,
            // and format 1 at offset 20.
            if (Encoding.ASCII.GetString(head, 0, 4) != "RIFF" || Encoding.ASCII.GetString(head, 8, 4) != "WAVE"
                || Encoding.ASCII.GetString(head, 12, 4) != "fmt " || BitConverter.ToInt16(head, 20) != 1
                || Encoding.ASCII.GetString(head, 36, 4) != "data")
                return false;
            channels = BitConverter.ToInt16(head, 22);
            sampleRate = BitConverter.ToInt32(head, 24);
            bitsPerSample = BitConverter.ToInt16(head, 34);
            // The declared length is capped by the bytes actually present. A header claiming 32000
            // bytes in a 10044-byte file gives 10000.
            length = Math.Min(BitConverter.ToUInt32(head, 40), stream.Length - 44);
            return true;
        }
        #endregion
    }
}
