using System;
using System.Threading;

namespace QuaroDor
{
    /// <summary>
    /// 静音录音源: 代替录音设备(此机器上没有), 每 100 毫秒送出一段 16 kHz 单声道 16 位的静音
    /// </summary>
    public class SilenceRecordAudioSource : IRecordAudioSource
    {
        #region 字段
        private readonly object syncRoot = new object();

        private Timer timer;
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
            lock (syncRoot)
            {
                if (timer != null)
                    return;
                int bytes = SampleRate / 10 * Channels * BitsPerSample / 8;
                timer = new Timer(_ =>
                {
                    lock (syncRoot)
                    {
                        if (timer != null)
                            DataAvailable?.Invoke(new byte[bytes], bytes);
                    }
                }, null, 100, 100);
            }
        }

        public void Stop()
        {
            lock (syncRoot)
            {
                timer?.Dispose();
                timer = null;
            }
        }
        #endregion
    }
}
