/*
 * Captures audio from the default input device in a fixed 16 kHz, mono, 16-bit format and passes
 * each NAudio buffer on through DataAvailable, together with its recorded byte count; each Start
 * creates a fresh WaveIn.
 */
using System;
using NAudio.Wave;

namespace QuaroDor
{
    /// <summary>
    /// 录音设备源: 以 NAudio 的 WaveIn(NAudio 3 中 WaveInEvent 的新名)从默认输入设备录 16 kHz 单声道 16 位 PCM
    /// </summary>
    public class DeviceRecordAudioSource : IRecordAudioSource
    {
        #region 字段
        private WaveIn waveIn;
        #endregion

        #region 属性
        public int SampleRate => 16000;

        public short Channels => 1;

        public short BitsPerSample => 16;

        public event Action<byte[], int> DataAvailable;
        #endregion

        #region 采集
        public void Start()
        {
            // 设备 -1 即 WAVE_MAPPER: 系统默认的输入设备
            waveIn = new WaveIn { DeviceNumber = -1, WaveFormat = new WaveFormat(SampleRate, BitsPerSample, Channels) };
            waveIn.DataAvailable += (s, e) => DataAvailable?.Invoke(e.Buffer, e.BytesRecorded);
            // The device is disposed through the sender once recording has really stopped, because
            // Stop has already cleared waveIn by then.
            waveIn.RecordingStopped += (s, e) => ((WaveIn)s).Dispose();
            waveIn.StartRecording();
        }

        public void Stop()
        {
            waveIn?.StopRecording();
            waveIn = null;
        }
        #endregion
    }
}
