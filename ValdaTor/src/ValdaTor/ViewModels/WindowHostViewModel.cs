/*
 * Window commands shared by the main and secondary windows, acting on the current window and on
 * the base class's maximize and close-prompt flags.
 */
using System.Windows;
using RalletraControl.DataBase;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 主窗口与副窗口共用的窗口操作
    /// </summary>
    public class WindowHostViewModel : ViewModelBase
    {
        #region 窗口操作

        /// <summary>
        /// 窗口最小化
        /// </summary>
        public void WindowMinimum()
        {
            CurrentWindow.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 窗口最大化/还原
        /// </summary>
        public void WindowMaximum()
        {
            IsMaximize = !IsMaximize;
        }

        /// <summary>
        /// 关闭应用(关闭窗口提示中确定)
        /// </summary>
        public void CloseApp()
        {
            // The app database connection is closed and disposed before shutdown; a missing
            // context or connection is skipped.
            var conn = AppDBContext.Instance.DbContext?.GetConnection();
            conn?.Close();
            conn?.Dispose();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// 取消关闭
        /// </summary>
        public void CloseShow()
        {
            IsShowCloseWindowPrompt = false;
        }

        #endregion
    }
}
