/*
 * Downloads queued BackgroundFileItem entries one at a time on a single async loop. PlayDownload
 * starts RunDownloadList unless it is already running, and can set a preferred file Id. The loop
 * asks NextItem for the next waiting item under syncRoot and awaits DownloadItem until nothing is
 * waiting. DownloadItem fetches into a partial file, encrypts it into the final file, updates the
 * item, its database row and the listeners, and removes the item from the list. Items that callers
 * add to DownloadList are picked up by the running loop or by a later PlayDownload call.
 */
using Caliburn.Micro;
using RalletraControl.DataBase;
using RenraVex.Tables;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace RaldaVel.Background
{
    /// <summary>
    /// 后台下载管理: 按加入顺序逐个下载 DownloadList 中的文件
    /// </summary>
    /// <remarks>
    /// 文件存为 DownloadDirectory/FileId.mp3(DownloadType 2 为 .mp4), 下载完后以 QuaroDor.Common.EncryptFile 加密
    /// (播放器以 DecryptFile 解密后播放); 未下完的内容写在同名加 ".download" 的文件里, 故成品文件存在即下载完成.
    /// 进度与完成以 DownloadProgressed / DownloadCompleted 事件报告, 在调用 PlayDownload 的线程上下文中引发.
    /// 完成(成功或失败)的项从 DownloadList 移除, 以便再次加入; 对应的 UserAritcleTable 记录(ArticleId == FileId)
    /// 的 DownloadStatus 依次置为 2(正在下载)、-1(下载成功) 或 0(下载失败).
    /// </remarks>
    public class DownloadFileManager
    {
        #region 构造函数
        private DownloadFileManager()
        {
        }
        #endregion

        #region 单例
        /// <summary>
        /// 管理单例
        /// </summary>
        public static DownloadFileManager Manager { get; } = new DownloadFileManager();
        #endregion

        #region 字段
        /// <summary>
        /// Guards isStarted, runningTask and preferredFileId, so starting the loop and deciding to
        /// end it cannot interleave.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// 正在运行的下载队列
        /// </summary>
        private Task runningTask = Task.CompletedTask;

        /// <summary>
        /// 优先下载的文件Id
        /// </summary>
        private string preferredFileId;

        private volatile bool isStarted;
        #endregion

        #region 属性与事件
        /// <summary>
        /// 下载列表(等待中与正在下载的项)
        /// </summary>
        public BindableCollection<BackgroundFileItem> DownloadList { get; } = new BindableCollection<BackgroundFileItem>();

        /// <summary>
        /// 下载队列是否在运行
        /// </summary>
        public bool IsStarted => isStarted;

        /// <summary>
        /// 下载进度(整数百分比变化时引发; 完成时以 100 再引发一次)
        /// </summary>
        public event Action<BackgroundFileItem, UpDownProgressEventArgs> DownloadProgressed;

        /// <summary>
        /// 一项下载结束: 成功时 ProgressPercentage 为 100, 失败时为失败前的进度(小于 100)
        /// </summary>
        public event Action<BackgroundFileItem, UpDownProgressEventArgs> DownloadCompleted;
        #endregion

        #region 下载
        /// <summary>
        /// 开始下载队列; 已在运行时只记下优先项
        /// </summary>
        /// <param name="fileId">先下载的文件Id, 空为按加入顺序</param>
        /// <returns>下载队列(列表下完时结束)</returns>
        public Task PlayDownload(string fileId = "")
        {
            lock (syncRoot)
            {
                if (!string.IsNullOrEmpty(fileId))
                    preferredFileId = fileId;
                // While the loop is running, the same task is returned, and a new preferred Id is
                // used at the next NextItem call.
                if (isStarted)
                    return runningTask;
                isStarted = true;
                runningTask = RunDownloadList();
                return runningTask;
            }
        }

        /// <summary>
        /// 逐个下载, 直到没有等待中的项
        /// </summary>
        private async Task RunDownloadList()
        {
            try
            {
                while (true)
                {
                    BackgroundFileItem item;
                    // Choosing the next item and clearing isStarted happen in one lock, so a
                    // PlayDownload call cannot see the loop as running after it has decided to
                    // exit.
                    lock (syncRoot)
                    {
                        item = NextItem();
                        if (item == null)
                        {
                            isStarted = false;
                            return;
                        }
                    }
                    await DownloadItem(item);
                }
            }
            catch (Exception)
            {
                // An exception escaping DownloadItem ends the queue with isStarted reset, and the
                // returned task still completes without a fault.
                lock (syncRoot)
                    isStarted = false;
            }
        }

        /// <summary>
        /// 下一个等待中的项: 优先项在前, 其余按加入顺序
        /// </summary>
        private BackgroundFileItem NextItem()
        {
            // Only items with status 1 are candidates; failed, running or finished items are
            // skipped. The collection is copied before filtering.
            var waiting = DownloadList.ToList().Where(p => p != null && p.DownloadStatus == 1).ToList();
            // With waiting items A, B and C and preferred Id "C", C comes first. If the preferred
            // Id is not waiting, A is taken and the preference is kept for later.
            var item = waiting.FirstOrDefault(p => !string.IsNullOrEmpty(preferredFileId) && p.FileId == preferredFileId) ?? waiting.FirstOrDefault();
            if (item != null && item.FileId == preferredFileId)
                preferredFileId = null;
            return item;
        }

        /// <summary>
        /// 下载一项: 下载到 .download 文件, 加密为成品文件, 更新记录并报告
        /// </summary>
        private async Task DownloadItem(BackgroundFileItem item)
        {
            // Any DownloadType other than 2 is saved as .mp3.
            var fileName = item.FileId + (item.DownloadType == 2 ? ".mp4" : ".mp3");
            var partName = fileName + ".download";
            var dir = item.DownloadDirectory ?? "";
            var partFile = Path.Combine(dir, partName);
            int lastPercent = -1;
            item.DownloadStatus = 2;
            item.DownloadPercent = 0;
            await SetArticleStatus(item, 2, 0);
            try
            {
                if (string.IsNullOrEmpty(item.DownloadUrl))
                    throw new InvalidOperationException("下载地址为空");
                // The progress callback drops repeats of the same whole percent, so 12.3 then 12.9
                // raise one event and 13.0 raises the next.
                await FileService.ServiceInstance.DownloadFile(GetDownloadUrl(item.DownloadUrl), partName, dir, (sender, e) =>
                {
                    // 下完的 100 在加密之后报告
                    if (e.ProgressPercentage >= 100 || (int)e.ProgressPercentage == lastPercent)
                        return;
                    lastPercent = (int)e.ProgressPercentage;
                    item.DownloadPercent = e.ProgressPercentage;
                    Raise(DownloadProgressed, item, e);
                });
                // The total is taken from the partial file before encryption. The partial file is
                // deleted only after EncryptFile returns on a pool thread.
                long total = new FileInfo(partFile).Length;
                await Task.Run(() => QuaroDor.Common.EncryptFile(partFile, Path.Combine(dir, fileName)));
                File.Delete(partFile);

                item.DownloadStatus = -1;
                item.DownloadPercent = 100;
                await SetArticleStatus(item, -1, 100);
                var done = new UpDownProgressEventArgs { ProgressPercentage = 100, BytesTransferred = total, TotalBytes = total };
                Raise(DownloadProgressed, item, done);
                // The item leaves DownloadList before DownloadCompleted fires, so a handler sees
                // the list without it.
                DownloadList.Remove(item);
                Raise(DownloadCompleted, item, done);
            }
            catch (Exception)
            {
                // Only IOException is ignored while deleting the partial file, so a partial file
                // that is in use stays on disk.
                try
                {
                    if (File.Exists(partFile))
                        File.Delete(partFile);
                }
                catch (IOException)
                {
                }
                // A failed item keeps its last DownloadPercent, and the reported percentage is
                // capped at 99 so a failure never reads as 100.
                item.DownloadStatus = 0;
                await SetArticleStatus(item, 0, (int)item.DownloadPercent);
                DownloadList.Remove(item);
                Raise(DownloadCompleted, item, new UpDownProgressEventArgs { ProgressPercentage = Math.Min(item.DownloadPercent, 99) });
            }
        }

        /// <summary>
        /// 相对地址接在下载主机之后
        /// </summary>
        private static string GetDownloadUrl(string url)
        {
            if (Uri.TryCreate(url, UriKind.Absolute, out _))
                return url;
            // A relative address is appended to DownAudioHost after its leading slashes are
            // trimmed, so the host is expected to end with "/". With no host, the relative address
            // is used alone.
            return (ServiceReqInfo.DownAudioHost ?? "") + url.TrimStart('/');
        }

        /// <summary>
        /// 更新文章记录的下载状态(没有记录或数据库未打开时跳过)
        /// </summary>
        private static async Task SetArticleStatus(BackgroundFileItem item, int status, int percent)
        {
            // Only numeric file Ids map to an article row; other Ids skip the database update.
            if (!int.TryParse(item.FileId, out int articleId))
                return;
            try
            {
                // A null row or any database exception leaves the download itself unaffected.
                var row = await UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(p => p.ArticleId == articleId);
                if (row != null)
                {
                    row.DownloadStatus = status;
                    row.DownloadPercent = percent;
                    await UserDBContext.Instance.UpdateEntity(row);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 引发事件; 订阅者的异常不中断下载队列
        /// </summary>
        private static void Raise(Action<BackgroundFileItem, UpDownProgressEventArgs> handler, BackgroundFileItem item, UpDownProgressEventArgs e)
        {
            if (handler == null)
                return;
            // Each subscriber is called separately, so one throwing handler does not stop the
            // others.
            foreach (Action<BackgroundFileItem, UpDownProgressEventArgs> h in handler.GetInvocationList())
            {
                try
                {
                    h(item, e);
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion
    }
}
