using System;

namespace RalletraControl.Log
{
    /// <summary>
    /// 日志: 写入 Serilog 的全局日志(Serilog.Log.Logger, 由程序启动时配置)
    /// </summary>
    public static class RalletraLog
    {
        #region 错误日志
        /// <summary>
        /// 记录错误
        /// </summary>
        /// <param name="msg">说明</param>
        /// <param name="ex">异常, 可为 null</param>
        /// <param name="extra">附带的数据(按结构记录), 可为 null</param>
        public static void LogError(string msg, Exception ex, object extra)
        {
            if (extra == null)
            {
                Serilog.Log.Logger.Error(ex, "{Message}", msg);
            }
            else
            {
                Serilog.Log.Logger.Error(ex, "{Message} {@Extra}", msg, extra);
            }
        }
        #endregion
    }
}
