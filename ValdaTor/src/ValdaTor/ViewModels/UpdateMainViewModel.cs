/*
 * Downloads and launches the application's update installer. OnInitialize starts
 * DownloadAppUpdate, which runs an installer already sitting in the Temp folder under the base
 * directory, or else downloads it under a name without extension, renames it at 100 percent and
 * runs it. Launching the installer always ends by shutting the application down.
 */
using System;
using System.Threading.Tasks;
using Caliburn.Micro;
using RenraVex;
using RaldaVel;
using QuaroDor;
using RalletraControl.Service;
using System.Windows.Threading;
using System.Windows;
using RalletraControl.Common;


namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 更新界面
    /// </summary>
    public class UpdateMainViewModel : ViewModelBase
    {
        private int progressPercent;
        public int ProgressPercent
        {
            get => progressPercent;
            set => Set(ref progressPercent, value);
        }

        /// <summary>
        /// 关闭更新
        /// </summary>
        public void CancelUpdate()
        {
            // Ends the whole application; StartSetupInfo also relies on this after launching the
            // installer.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// 窗口初始化
        /// </summary>
        protected override Task OnInitialize()
        {
            return DownloadAppUpdate();
        }

        /// <summary>
        /// 开始安装更新包
        /// </summary>
        private void StartSetupInfo(string nFile)
        {
            // The installer is started with these command-line switches and the application then
            // shuts down.
            System.Diagnostics.Process.Start(nFile, "/sp- /silent /norestart");
            CancelUpdate();
        }

        /// <summary>
        /// 下载软件更新
        /// </summary>
        async Task DownloadAppUpdate()
        {
            if (string.IsNullOrEmpty(AppConfigDataInfo.AppUpdateDownload))
            {
                NotifyInfo("更新地址错误，请重试或联系客服", false);
            }
            else
            {
                try
                {
                    // Target path is the Temp folder plus the file name taken from the download
                    // address.
                    string nFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", System.IO.Path.GetFileName(AppConfigDataInfo.AppUpdateDownload));
                    // An installer already present is reused without downloading again.
                    if (System.IO.File.Exists(nFile))
                    {
                        StartSetupInfo(nFile);
                    }
                    else
                    {
                        // The file is downloaded without its extension, so an unfinished download
                        // never matches the existence check above.
                        await FileService.ServiceInstance.DownloadFile(AppConfigDataInfo.AppUpdateDownload, System.IO.Path.GetFileNameWithoutExtension(AppConfigDataInfo.AppUpdateDownload), System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp"), (s, e) =>
                        {
                            ProgressPercent = (int)e.ProgressPercentage;
                            // At 100 percent the extensionless file is moved to the installer's
                            // name and launched.
                            if (ProgressPercent >= 100)
                            {
                                string oFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", System.IO.Path.GetFileNameWithoutExtension(AppConfigDataInfo.AppUpdateDownload));
                                // The move runs on the UI dispatcher thread.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    System.IO.File.Move(oFile, nFile);
                                    System.IO.File.Delete(oFile);
                                });
                                StartSetupInfo(nFile);
                            }
                        }, false, "");
                    }
                }
                catch (Exception)
                {
                    // Any exception from building paths, downloading or launching ends in a
                    // network-error notice.
                    NotifyInfo("网络错误，请关闭程序重启", false);
                }
            }
        }
    }
}
