using System;

namespace QuaroDor
{
    /// <summary>
    /// 录音源: 开始后以 DataAvailable 送出 PCM 数据, 停止后不再送出
    /// </summary>
    public interface IRecordAudioSource
    {
        /// <summary>
        /// 采样率
        /// </summary>
        int SampleRate { get; }

        /// <summary>
        /// 声道数
        /// </summary>
        short Channels { get; }

        /// <summary>
        /// 采样位数
        /// </summary>
        short BitsPerSample { get; }

        /// <summary>
        /// 收到 PCM 数据(缓冲区, 有效字节数)
        /// </summary>
        event Action<byte[], int> DataAvailable;

        /// <summary>
        /// 开始采集
        /// </summary>
        void Start();

        /// <summary>
        /// 停止采集; 返回后不再有 DataAvailable
        /// </summary>
        void Stop();
    }
}
