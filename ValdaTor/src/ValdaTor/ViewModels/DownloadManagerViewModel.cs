/*
 * Manages downloads in two lists: items still waiting, downloading or failed, and items already
 * finished. LoadDownloadList reads article rows whose DownloadStatus is not 0 and takes the live
 * status and percent from the shared DownloadFileManager queue when the article is queued. Status
 * codes used here: 1 waiting, 2 downloading, -1 finished, and 0 in a row meaning not downloaded;
 * SetItemStatus shows 0 or any other value as failed. Progress and completion events come from the
 * manager, are handled on the UI thread, move finished items across, and are unsubscribed when the
 * view closes.
 */
using Caliburn.Micro;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RaldaVel.Background;
using QuaroDor;
using RalletraControl.Common;
using RalletraControl.DataBase;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 下载管理：正在下载（等待中/下载中，带进度）与已下载的内容；
    /// 数据来自 UserAritcleTable 的下载状态，进度来自 DownloadFileManager
    /// </summary>
    public class DownloadManagerViewModel : ViewModelBase
    {
        #region 绑定属性

        /// <summary>
        /// 正在下载列表
        /// </summary>
        private BindableCollection<DownloadItemInfo> downloadingList;
        public BindableCollection<DownloadItemInfo> DownloadingList
        {
            get => downloadingList;
            set => Set(ref downloadingList, value);
        }

        /// <summary>
        /// 已下载列表
        /// </summary>
        private BindableCollection<DownloadItemInfo> finishedList;
        public BindableCollection<DownloadItemInfo> FinishedList
        {
            get => finishedList;
            set => Set(ref finishedList, value);
        }

        /// <summary>
        /// 是否有正在下载的内容
        /// </summary>
        private bool isExistsDownloadingList;
        public bool IsExistsDownloadingList
        {
            get => isExistsDownloadingList;
            set => Set(ref isExistsDownloadingList, value);
        }

        /// <summary>
        /// 是否有已下载的内容
        /// </summary>
        private bool isExistsFinishedList;
        public bool IsExistsFinishedList
        {
            get => isExistsFinishedList;
            set => Set(ref isExistsFinishedList, value);
        }

        #endregion

        #region 绑定命令

        /// <summary>
        /// 开始（继续）全部下载：不在下载队列中的未完成项重新加入队列
        /// </summary>
        public void StartAllDownload()
        {
            if (!(DownloadingList?.Count > 0))
            {
                NotifyInfo("没有需要下载的内容");
                return;
            }
            foreach (var item in DownloadingList)
            {
                // Queue entries are matched by FileId, the article id as a string. SingleOrDefault
                // throws InvalidOperationException if the queue holds two entries with the same
                // id.
                if (DownloadFileManager.Manager.DownloadList.SingleOrDefault(p => p.FileId == item.ArticleId.ToString()) is null)
                {
                    DownloadFileManager.Manager.DownloadList.Add(CreateFileItem(item));
                    // Re-queued items show as waiting but keep their last percent.
                    SetItemStatus(item, 1, item.DownloadPercent);
                }
            }
            // The manager is started only when it is not running; items added to a running queue
            // are left for it to take up.
            if (!DownloadFileManager.Manager.IsStarted)
            {
                DownloadFileManager.Manager.PlayDownload("");
            }
        }

        /// <summary>
        /// 取消一项下载（正在下载的项不能取消）
        /// </summary>
        public async Task CancelDownload(DownloadItemInfo item)
        {
            if (item == null)
            {
                return;
            }
            var fItem = DownloadFileManager.Manager.DownloadList.SingleOrDefault(p => p.FileId == item.ArticleId.ToString());
            // Queue status 2 means the file is being transferred, so the cancel is refused and
            // nothing changes.
            if (fItem?.DownloadStatus == 2)
            {
                NotifyInfo("正在下载，请稍后再取消");
                return;
            }
            if (fItem != null)
            {
                DownloadFileManager.Manager.DownloadList.Remove(fItem);
            }
            // Setting the row's status back to 0 removes it from the next load, since
            // LoadDownloadList skips rows with status 0.
            await SetArticleStatus(item.ArticleId, 0);
            DownloadingList.Remove(item);
            RefreshExistsState();
        }

        /// <summary>
        /// 删除已下载的内容（删除文件）
        /// </summary>
        public async Task DeleteDownloaded(DownloadItemInfo item)
        {
            if (item == null)
            {
                return;
            }
            // An IOException, for example a file in use, returns before the database is touched,
            // so the item stays listed as downloaded.
            try
            {
                var file = GetDownloadFile(item);
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
            catch (IOException ex)
            {
                Logger.Error(ex, $"{this}___{ex.Message}");
                NotifyInfo("文件正在使用，删除失败");
                return;
            }
            await SetArticleStatus(item.ArticleId, 0);
            FinishedList.Remove(item);
            RefreshExistsState();
            NotifyInfo("删除成功");
        }

        /// <summary>
        /// 播放已下载的内容
        /// </summary>
        public async Task PlayDownloaded(DownloadItemInfo item)
        {
            if (item == null)
            {
                return;
            }
            await NavigationToMediaView(new CourseMediaViewModel
            {
                MediaId = item.ArticleId,
                MediaName = item.ArticleName,
                PageMediaType = item.ArticleLevel == 2 ? 2 : 1,
                ProgramId = item.ProgramId,
                ProgramName = item.ProgramName,
                PlayList = new BindableCollection<PlayerListContentInfo>
                {
                    new PlayerListContentInfo
                    {
                        MediaId = item.ArticleId,
                        MediaName = item.ArticleName,
                        MediaPlayUrl = string.IsNullOrEmpty(item.PlayUrl) ? item.DownloadUrl : item.PlayUrl,
                        MediaType = item.ArticleType
                    }
                },
                IsNewWindow = true
            });
        }

        #endregion

        #region 下载进度

        /// <summary>
        /// 下载进度
        /// </summary>
        public override void DownloadProgressed(BackgroundFileItem item, UpDownProgressEventArgs e)
        {
            // Manager events may be raised off the UI thread, so the bound collections and items
            // are only changed inside Execute.OnUIThread.
            Execute.OnUIThread(() =>
            {
                var dItem = DownloadingList?.FirstOrDefault(p => p.ArticleId.ToString() == item?.FileId);
                if (dItem != null)
                {
                    SetItemStatus(dItem, item.DownloadStatus, e.ProgressPercentage);
                }
            });
        }

        /// <summary>
        /// 下载结束：成功移到已下载，失败标为下载失败
        /// </summary>
        public override void DownloadCompleted(BackgroundFileItem item, UpDownProgressEventArgs e)
        {
            Execute.OnUIThread(() =>
            {
                var dItem = DownloadingList?.FirstOrDefault(p => p.ArticleId.ToString() == item?.FileId);
                if (dItem == null)
                {
                    return;
                }
                // Only progress of 100 or more counts as success. Anything less sets status 0,
                // which shows as failed, and the item stays in the downloading list.
                if (e.ProgressPercentage >= 100)
                {
                    DownloadingList.Remove(dItem);
                    SetItemStatus(dItem, -1, 100);
                    dItem.FileSizeText = GetFileSizeText(dItem);
                    FinishedList?.Insert(0, dItem);
                }
                else
                {
                    SetItemStatus(dItem, 0, e.ProgressPercentage);
                }
                RefreshExistsState();
            });
        }

        #endregion

        #region 初始化

        protected override Task OnInitialize()
        {
            // Removing each handler before adding it keeps a second initialize from subscribing
            // twice.
            DownloadFileManager.Manager.DownloadProgressed -= DownloadProgressed;
            DownloadFileManager.Manager.DownloadProgressed += DownloadProgressed;
            DownloadFileManager.Manager.DownloadCompleted -= DownloadCompleted;
            DownloadFileManager.Manager.DownloadCompleted += DownloadCompleted;
            return LoadingDataOperateInfo(LoadDownloadList(), "加载中");
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // The handlers are removed only on close, because the static manager's events keep a
            // reference to this view model and would go on calling it.
            if (close)
            {
                DownloadFileManager.Manager.DownloadProgressed -= DownloadProgressed;
                DownloadFileManager.Manager.DownloadCompleted -= DownloadCompleted;
            }
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 读取下载记录
        /// </summary>
        public async Task LoadDownloadList()
        {
            var rows = await UserDBContext.Instance.GetEntityListByWhere<UserAritcleTable>(p => p.DownloadStatus != 0);
            var programs = await UserDBContext.Instance.GetAllEntity<UserProgramTable>();
            // Rows are sorted newest first by LastUpdateTime, and the program name comes from the
            // user's program table, or null if none matches.
            var items = rows?.OrderByDescending(p => p.LastUpdateTime).Select(p =>
            {
                var item = new DownloadItemInfo
                {
                    ArticleId = p.ArticleId,
                    ArticleName = p.AritcleName,
                    ArticleType = p.ArticleType,
                    ArticleLevel = p.ArticleLevel,
                    ProgramId = p.ProgramId,
                    ProgramName = programs?.FirstOrDefault(g => g.ProgramId == p.ProgramId)?.ProgramName,
                    DownloadUrl = p.DownloadUrl,
                    PlayUrl = p.PlayUrl
                };
                // The queue holds the live state of items that are waiting or downloading.
                var fItem = DownloadFileManager.Manager.DownloadList.ToList().FirstOrDefault(f => f?.FileId == p.ArticleId.ToString());
                // A queued item's live status and percent override what the row holds. Example: a
                // row stored as 1 and 0% that the queue reports as 2 and 40% shows "正在下载 40%".
                SetItemStatus(item, fItem?.DownloadStatus ?? p.DownloadStatus, fItem?.DownloadPercent ?? p.DownloadPercent);
                return item;
            }).ToList();

            // Status -1 separates finished items from all others; failed items stay in the
            // downloading list. Null rows give two empty lists.
            DownloadingList = items?.Where(p => p.DownloadStatus != -1).ToBindableCollection() ?? new BindableCollection<DownloadItemInfo>();
            FinishedList = items?.Where(p => p.DownloadStatus == -1).ToBindableCollection() ?? new BindableCollection<DownloadItemInfo>();
            FinishedList.ForEach(p => p.FileSizeText = GetFileSizeText(p));
            RefreshExistsState();
        }

        /// <summary>
        /// 设置显示状态
        /// </summary>
        private static void SetItemStatus(DownloadItemInfo item, int status, double percent)
        {
            item.DownloadStatus = status;
            item.DownloadPercent = percent;
            // The percent is truncated for display, so 37.8 shows as 37%.
            item.StatusText = status switch
            {
                1 => "等待下载",
                2 => $"正在下载 {(int)percent}%",
                -1 => "已下载",
                _ => "下载失败"
            };
        }

        /// <summary>
        /// 更新文章记录的下载状态
        /// </summary>
        private static async Task SetArticleStatus(int articleId, int status)
        {
            var row = await UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(p => p.ArticleId == articleId);
            if (row != null)
            {
                row.DownloadStatus = status;
                // The percent is reset along with the status, so a later download starts its
                // display from 0.
                row.DownloadPercent = 0;
                await UserDBContext.Instance.UpdateEntity(row);
            }
        }

        /// <summary>
        /// 下载队列项（与节目详情加入队列时相同的规则）
        /// </summary>
        private static BackgroundFileItem CreateFileItem(DownloadItemInfo item)
        {
            // An ArticleType above 4 is handled as video, with download type 2 in the Video
            // folder, and all others as audio in the Audio folder. A null download directory makes
            // the path relative.
            return new BackgroundFileItem
            {
                FileId = item.ArticleId.ToString(),
                DownloadUrl = item.DownloadUrl,
                DownloadType = item.ArticleType > 4 ? 2 : 1,
                DownloadDirectory = Path.Combine(AppConfigDataInfo.DownloadDirectory ?? "", item.ArticleType > 4 ? "Video" : "Audio")
            };
        }

        /// <summary>
        /// 已下载文件路径
        /// </summary>
        private static string GetDownloadFile(DownloadItemInfo item)
        {
            var fItem = CreateFileItem(item);
            // The path is built from the same queue item settings, so it points into the folder
            // the download used. Example: article 88 of type 5 gives Video/88.mp4 under the
            // download directory.
            return Path.Combine(fItem.DownloadDirectory, fItem.FileId + (fItem.DownloadType == 2 ? ".mp4" : ".mp3"));
        }

        /// <summary>
        /// 已下载文件大小文字
        /// </summary>
        private string GetFileSizeText(DownloadItemInfo item)
        {
            var file = GetDownloadFile(item);
            // A missing file gives an empty size text instead of an error.
            return File.Exists(file) ? GetFormatSize(new FileInfo(file).Length) : "";
        }

        /// <summary>
        /// 列表是否为空
        /// </summary>
        private void RefreshExistsState()
        {
            // A null list counts as empty, because a lifted comparison with null is false.
            IsExistsDownloadingList = DownloadingList?.Count > 0;
            IsExistsFinishedList = FinishedList?.Count > 0;
        }

        #endregion
    }
}
