/*
 * Backs a two-tab screen of finished courses, one tab for videos and one for listening material,
 * each paged from CourseService 20 items at a time. OnInitialize fills the header labels and calls
 * SelectedHeader, which loads a tab's first page only while that tab's list is still empty. The
 * load-more commands advance their own page index before fetching, so later pages are appended,
 * and page 1 replaces the collection and records the page count. Choosing a listening item either
 * opens its detail window or saves database rows and queues a background audio download. The
 * download callbacks then update the progress and the item's downloaded flag.
 */
using Caliburn.Micro;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RaldaVel.Background;
using RalletraControl.Common;
using RalletraControl.DataBase;
using RalletraControl.Service;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ZalriVik.ViewModels
{
    public class CourseFinishedViewModel : ValdaTor.ViewModelBase
    {
        #region Properties
        #region DefaultDownloadText
        /// <summary>
        /// 默认下载提示语
        /// </summary>
        private string defaultDownloadText;
        /// <summary>
        /// 默认下载提示语
        /// </summary>
        public string DefaultDownloadText
        {
            get => defaultDownloadText;
            set => this.Set(ref defaultDownloadText, value);
        }
        #endregion

        #region DownloadPercent
        /// <summary>
        /// 下载进度
        /// </summary>
        private int downloadPercent;
        /// <summary>
        /// 下载进度
        /// </summary>
        public int DownloadPercent
        {
            // Written by DownloadProgressed during a download and reset to 0 by DownloadCompleted.
            get => downloadPercent;
            set => this.Set(ref downloadPercent, value);
        }
        #endregion

        #region IsShowDownloadView
        /// <summary>
        /// 是否显示下载进度面板
        /// </summary>
        private bool isShowDownloadView;
        /// <summary>
        /// 是否显示下载进度面板
        /// </summary>
        public bool IsShowDownloadView
        {
            // Set true when an audio download begins, and set false when no chapter data comes
            // back or when the download completes.
            get => isShowDownloadView;
            set => this.Set(ref isShowDownloadView, value);
        }
        #endregion

        #region IsAllLoadedFinishACourse
        /// <summary>
        /// 已学听力是否加载完毕
        /// </summary>
        private bool isAllLoadedFinishACourse;
        /// <summary>
        /// 已学听力是否加载完毕
        /// </summary>
        public bool IsAllLoadedFinishACourse
        {
            // Becomes true once afinishPageIndex reaches afinishPageCount; nothing in this class
            // resets it to false.
            get => isAllLoadedFinishACourse;
            set => this.Set(ref isAllLoadedFinishACourse, value);
        }
        #endregion

        #region IsFinishACourseLoadMore
        /// <summary>
        /// 已学听力是否正在加载更多课程
        /// </summary>
        private bool isFinishACourseLoadMore;
        /// <summary>
        /// 已学听力是否正在加载更多课程
        /// </summary>
        public bool IsFinishACourseLoadMore
        {
            // Set true and then false straight away after each extra page, so it always ends as
            // false.
            get => isFinishACourseLoadMore;
            set => this.Set(ref isFinishACourseLoadMore, value);
        }
        #endregion

        #region IsExistsFinishACourseList
        /// <summary>
        /// 已学听力是否存在数据集合
        /// </summary>
        private bool isExistsFinishACourseList;
        /// <summary>
        /// 已学听力是否存在数据集合
        /// </summary>
        public bool IsExistsFinishACourseList
        {
            // Only updated when a page returns items, so an empty first response leaves it false.
            get => isExistsFinishACourseList;
            set => this.Set(ref isExistsFinishACourseList, value);
        }
        #endregion

        #region FinishCourseList
        /// <summary>
        /// 已学听力素材数据集合
        /// </summary>
        private BindableCollection<CourseStudyItemInfoEx> finishCourseList;
        /// <summary>
        /// 已学听力素材数据集合
        /// </summary>
        public BindableCollection<CourseStudyItemInfoEx> FinishCourseList
        {
            // Replaced by a new collection whenever page 1 is loaded, and appended to on later
            // pages.
            get => finishCourseList;
            set => this.Set(ref finishCourseList, value);
        }
        #endregion

        #region FinishedCourseInfo
        /// <summary>
        /// 个人听力课程统计
        /// </summary>
        private CourseFinishDataInfo finishedCourseInfo;
        /// <summary>
        /// 个人听力课程统计
        /// </summary>
        public CourseFinishDataInfo FinishedCourseInfo
        {
            // Rebuilt from the study statistics in every listening response, including load-more
            // pages.
            get => finishedCourseInfo;
            set => this.Set(ref finishedCourseInfo, value);
        }
        #endregion

        #region IsAllLoadedFinishVCourse
        /// <summary>
        /// 已学视频是否加载完毕
        /// </summary>
        private bool isAllLoadedFinishVCourse;
        /// <summary>
        /// 已学视频是否加载完毕
        /// </summary>
        public bool IsAllLoadedFinishVCourse
        {
            // Becomes true once vfinishPageIndex reaches vfinishPageCount and is never cleared
            // here.
            get => isAllLoadedFinishVCourse;
            set => this.Set(ref isAllLoadedFinishVCourse, value);
        }
        #endregion

        #region IsFinishVCourseLoadMore
        /// <summary>
        /// 已学视频是否正在加载更多课程
        /// </summary>
        private bool isFinishVCourseLoadMore;
        /// <summary>
        /// 已学视频是否正在加载更多课程
        /// </summary>
        public bool IsFinishVCourseLoadMore
        {
            get => isFinishVCourseLoadMore;
            set => this.Set(ref isFinishVCourseLoadMore, value);
        }
        #endregion

        #region IsExistsFinishVCourseList
        /// <summary>
        /// 已学视频是否存在数据集合
        /// </summary>
        private bool isExistsFinishVCourseList;
        /// <summary>
        /// 已学视频是否存在数据集合
        /// </summary>
        public bool IsExistsFinishVCourseList
        {
            // Only updated when a video page returns items.
            get => isExistsFinishVCourseList;
            set => this.Set(ref isExistsFinishVCourseList, value);
        }
        #endregion

        #region FinishVCourseList
        /// <summary>
        /// 已学视频素材数据集合
        /// </summary>
        private BindableCollection<CourseVideoFinisedItemInfoEx> finishVCourseList;
        /// <summary>
        /// 已学视频素材数据集合
        /// </summary>
        public BindableCollection<CourseVideoFinisedItemInfoEx> FinishVCourseList
        {
            get => finishVCourseList;
            set => this.Set(ref finishVCourseList, value);
        }
        #endregion

        #region IsShowAudioList
        /// <summary>
        /// 是否显示听力列表
        /// </summary>
        private bool isShowAudioList;
        /// <summary>
        /// 是否显示听力列表
        /// </summary>
        public bool IsShowAudioList
        {
            // SelectedHeader sets this flag and IsShowVideoList opposite to each other for indices
            // 0 and 1.
            get => isShowAudioList;
            set => this.Set(ref isShowAudioList, value);
        }
        #endregion

        #region IsShowVideoList
        /// <summary>
        /// 是否显示视频列表
        /// </summary>
        private bool isShowVideoList;
        /// <summary>
        /// 是否显示视频列表
        /// </summary>
        public bool IsShowVideoList
        {
            get => isShowVideoList;
            set => this.Set(ref isShowVideoList, value);
        }
        #endregion

        #region SelectedHeaderIndex
        /// <summary>
        /// 已选的标识下标
        /// </summary>
        private int selectedHeaderIndex;
        /// <summary>
        /// 已选的标识下标
        /// </summary>
        public int SelectedHeaderIndex
        {
            // 0 selects the video tab and 1 the listening tab; -1 and any other value leave both
            // lists as they are.
            get => selectedHeaderIndex;
            set => this.Set(ref selectedHeaderIndex, value);
        }
        #endregion

        #region HeaderList
        /// <summary>
        /// 标识名称
        /// </summary>
        private BindableCollection<string> headerList;
        /// <summary>
        /// 标识名称
        /// </summary>
        public BindableCollection<string> HeaderList
        {
            // Label order matches the indices handled in SelectedHeader, with videos first.
            get => headerList;
            set => this.Set(ref headerList, value);
        }
        #endregion
        #endregion

        #region Command
        /// <summary>
        /// 选择音频素材
        /// </summary>
        /// <returns></returns>
        public async Task SelectedAudioCourseInfo(CourseStudyItemInfoEx info)
        {
            // A null selection does nothing.
            if (info != null)
            {
                // IsDownloadArticle is true when the mp3 was found on disk at load time or when a
                // completed download marked it. Only then is the detail window opened directly,
                // with play and download URLs parsed from AudioUrl.
                if (info.IsDownloadArticle)
                {
                    // The new window is maximized when the host window of the current view is
                    // wider than 920.
                    await NavigationToWindow(new ValdaTor.ViewModels.OtherContentViewModel
                    {
                        ShowViewModel = new CourseAudioDetailViewModel
                        {
                            ArticleInfo = new DefaultArticleItemInfoRes
                            {
                                ArticleId = info.StudyItemInfo.CourseId,
                                ArticleTitle = info.StudyItemInfo.CourseTitle,
                                ArticleImg = info.StudyItemInfo.ImageUrl,
                                ArticleType = info.StudyItemInfo.CourseArtType,
                                ArticleSwitch = info.StudyItemInfo.CourseSwitch,
                                UpDateTime = info.StudyItemInfo.StudyTime,
                                PlayUrl = info.StudyItemInfo.AudioUrl.ParseUrl(),
                                DownloadUrl = info.StudyItemInfo.AudioUrl.ParseUrl(true),
                                CatId = info.StudyItemInfo.CatId,
                                CatName = info.StudyItemInfo.CatName
                            },
                            IsNewWindow = true
                        },
                        IsMaximize = System.Windows.Window.GetWindow((System.Windows.DependencyObject)CurrentView).ActualWidth > 920
                    });
                }
                else
                {
                    // The progress panel is shown before the chapter request, so it stays visible
                    // during the fetch and is hidden again if the request returns null.
                    IsShowDownloadView = true;
                    // Requests chapter data with 1, the course id and the catalogue id; a null
                    // result aborts before any database or download work.
                    var cDataInfo = await GetChapterDataInfo(1, info.StudyItemInfo.CourseId, info.StudyItemInfo.CatId);
                    if (cDataInfo == null)
                    {
                        IsShowDownloadView = false;
                        return;
                    }
                    // ResourceType is set before cDataInfo is serialized into the article row
                    // below.
                    cDataInfo.ResourceType = 1;
                    int programId = info.StudyItemInfo.CatId;
                    // Looks up the program row by CatId, and adds one with price 0 when absent, so
                    // a program row exists before the article row that refers to it is added.
                    var programModel = await UserDBContext.Instance.GetEntityByWhere<UserProgramTable>(p => p.ProgramId == programId);
                    if (programModel == null)
                    {
                        programModel = new UserProgramTable
                        {
                            ProgramId = programId,
                            ProgramName = cDataInfo.ProgramName,
                            ProgramImage = cDataInfo.ProgramImage,
                            ProgramPrice = 0
                        };
                        await UserDBContext.Instance.AddEntity(programModel, false);
                    }
                    // The article row stores the download URL and the encrypted chapter content,
                    // with DownloadStatus 1.
                    await UserDBContext.Instance.AddEntity(new UserAritcleTable
                    {
                        ArticleId = info.StudyItemInfo.CourseId,
                        AritcleName = info.StudyItemInfo.CourseTitle,
                        ArticleType = info.StudyItemInfo.CourseType,
                        DownloadUrl = cDataInfo.DownloadUrl,
                        ArticleLevel = 1,
                        AritcleContent = cDataInfo != null ? this.ConvertToEncryString(cDataInfo, true, true) : null,
                        ProgramId = info.StudyItemInfo.CatId,
                        LastUpdateTime = DateTime.Now.DateTimeToUnixTime(),
                        DownloadStatus = 1
                    }, false);
                    // Queues the file only when no queued item already has this course id as
                    // FileId, so picking the same item twice adds one entry.
                    if (DownloadFileManager.Manager.DownloadList?.SingleOrDefault(p => p.FileId == info.StudyItemInfo.CourseId.ToString()) == null)
                    {
                        DownloadFileManager.Manager.DownloadList.Add(new BackgroundFileItem
                        {
                            FileId = info.StudyItemInfo.CourseId.ToString(),
                            DownloadUrl = cDataInfo.DownloadUrl,
                            DownloadType = 1,
                            DownloadDirectory = System.IO.Path.Combine(AppConfigDataInfo.DownloadDirectory, "Audio")
                        });
                    }
                    // Starts the download manager only when it is not running; an already running
                    // manager is expected to pick up the new entry.
                    if (DownloadFileManager.Manager.IsStarted == false)
                    {
                        DownloadFileManager.Manager.PlayDownload("");
                    }
                }
            }
        }
        /// <summary>
        /// 听力加载更多
        /// </summary>
        /// <returns></returns>
        public async Task LoadMoreAudioFinishList()
        {
            // The index is advanced before the fetch. Example: after the initial page 1, the first
            // call requests page 2.
            afinishPageIndex++;
            await LoadFinishCoursesInfoList();
            IsFinishACourseLoadMore = true;
            IsFinishACourseLoadMore = false;
            // Example: with afinishPageCount 3, the call that loads page 3 sets the flag. If the
            // first page never returned items, the count stays 0 and the first load-more sets it
            // at once.
            if (afinishPageIndex >= afinishPageCount)
            {
                IsAllLoadedFinishACourse = true;
            }
        }
        /// <summary>
        /// 选择视频素材
        /// </summary>
        /// <returns></returns>
        public async Task SelectedVideoCourseInfo(CourseVideoFinisedItemInfoEx info)
        {
            if (info != null)
            {
                // Opens the video detail window with the id, log id, poster and mp4 URL taken from
                // the selected item.
                await NavigationToWindow(new ValdaTor.ViewModels.OtherContentViewModel
                {
                    ShowViewModel = new CourseVideoFinishDetailViewModel
                    {
                        VideoId = info.CourseInfo.VideoId,
                        LogId = info.CourseInfo.LogId,
                        PosterImageUrl = info.CourseInfo.Thumb,
                        VideoUrl = info.CourseInfo.Mp4Url,
                        IsNewWindow = true
                    },
                    IsMaximize = System.Windows.Window.GetWindow((System.Windows.DependencyObject)CurrentView).ActualWidth > 920
                });
            }
        }
        /// <summary>
        /// 视频加载更多
        /// </summary>
        /// <returns></returns>
        public async Task LoadMoreVideoFinishList()
        {
            // Same paging rule as the listening tab: advance, fetch and append, then compare
            // against the page count.
            vfinishPageIndex++;
            await LoadFinishCourseVideoList();
            IsFinishVCourseLoadMore = true;
            IsFinishVCourseLoadMore = false;
            // Example: with vfinishPageCount 2, the first load-more loads page 2 and marks the
            // video list fully loaded.
            if (vfinishPageIndex >= vfinishPageCount)
            {
                IsAllLoadedFinishVCourse = true;
            }
        }
        /// <summary>
        /// 已选标识
        /// </summary>
        /// <returns></returns>
        public async Task SelectedHeader()
        {
            // -1 means no tab is selected, so nothing is loaded and no loading indicator appears.
            if (SelectedHeaderIndex > -1)
            {
                // The indicator is shown before the switch and cleared with an empty string after
                // it, so it covers any load that runs.
                LoadingOperate("加载中");
                switch (SelectedHeaderIndex)
                {
                    case 0:
                        IsShowVideoList = true;
                        IsShowAudioList = false;
                        // The condition is true when the list is null or empty. Revisiting a tab
                        // that has items does not refetch, but a tab whose first fetch returned
                        // nothing fetches again on every visit.
                        if (!(FinishVCourseList?.Count > 0))
                        {
                            await LoadFinishCourseVideoList();
                        }
                        break;
                    case 1:
                        IsShowAudioList = true;
                        IsShowVideoList = false;
                        if (!(FinishCourseList?.Count > 0))
                        {
                            await LoadFinishCoursesInfoList();
                        }
                        break;
                    default:
                        break;
                }
                LoadingOperate("");
            }
        }
        #endregion

        #region MyRegion
        /// <summary>
        /// 完成下载回调事件
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public override void DownloadCompleted(BackgroundFileItem item, UpDownProgressEventArgs e)
        {
            // Acts only when the reported progress reaches 100 and an item is given.
            if (e.ProgressPercentage >= 100 && item != null)
            {
                // Matches listening entries whose CourseId string equals the FileId that
                // SelectedAudioCourseInfo queued, then marks them downloaded so the next selection
                // opens the detail window.
                var temps = FinishCourseList?.Where(p => p.StudyItemInfo.CourseId.ToString() == item.FileId);
                if (temps != null && temps.Count() > 0)
                {
                    temps.ForEach(p => p.IsDownloadArticle = true);
                }
                // Hides the panel and resets the percentage so the next download starts from 0.
                IsShowDownloadView = false;
                DownloadPercent = 0;
            }
        }
        /// <summary>
        /// 下载进度回调事件
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public override void DownloadProgressed(BackgroundFileItem item, UpDownProgressEventArgs e)
        {
            // The cast truncates, so 42.7 is shown as 42.
            DownloadPercent = (int)e.ProgressPercentage;
        }
        #endregion

        #region Method
        protected override Task OnInitialize()
        {
            DefaultDownloadText = "音频下载中，请稍后...";
            // Index 0 is the video tab and index 1 the listening tab, matching the cases in
            // SelectedHeader.
            HeaderList = new BindableCollection<string>() { "视频课程", "听力课程" };
            // SelectedHeaderIndex is still its default 0 here, so the first load is the video tab.
            return SelectedHeader();
        }

        private async Task LoadFinishCoursesInfoList()
        {
            // Requests the current listening page with 1, -1, the page index and a page size of
            // 20, wrapped by DataHandle.
            var temp = await DataHandle(() => CourseService.ServiceInstance.GetCoursesList<CourseFinishDataInfoRes>(1, -1, afinishPageIndex, 20));
            if (temp?.Data?.StudyInfo != null)
            {
                // FinishSeconds becomes whole minutes by truncation. For example, 3690 seconds
                // gives 61.5 minutes, which is stored as 61.
                FinishedCourseInfo = new CourseFinishDataInfo
                {
                    MinuteNum = (int)TimeSpan.FromSeconds(temp.Data.StudyInfo.FinishSeconds).TotalMinutes,
                    CourseNum = temp.Data.StudyInfo.StudyCount,
                    SolnoRoBeansNum = temp.Data.StudyInfo.Credits
                };
            }
            // A response without study items leaves the existing list, page count and existence
            // flag untouched.
            if (temp?.Data?.StudyList?.Count > 0)
            {
                // Only page 1 records the page count and starts a fresh collection; later pages
                // append to the existing one.
                if (afinishPageIndex == 1)
                {
                    afinishPageCount = temp.PageCount;
                    FinishCourseList = new BindableCollection<CourseStudyItemInfoEx>();
                    FinishCourseList.Clear();
                }
                foreach (var item in temp.Data.StudyList)
                {
                    // Rewrites StudyTime in place from a Unix timestamp string into "yyyy-MM-dd
                    // HH:mm", the form later passed on as UpDateTime.
                    item.StudyTime = Convert.ToInt64(item.StudyTime).UnixTimeToDataTime().ToString("yyyy-MM-dd HH:mm");
                    // The downloaded flag checks for {CourseId}.mp3 in the Audio folder under the
                    // download directory, the same folder that new downloads are queued into.
                    FinishCourseList.Add(new CourseStudyItemInfoEx
                    {
                        StudyItemInfo = item,
                        IsDownloadArticle = System.IO.File.Exists(System.IO.Path.Combine(AppConfigDataInfo.DownloadDirectory, "Audio", $"{item.CourseId}.mp3"))
                    });
                }
                IsExistsFinishACourseList = FinishCourseList?.Count > 0;
            }
        }

        private async Task LoadFinishCourseVideoList()
        {
            // Requests the current video page with a page size of 20 through DataHandle.
            var temp = await DataHandle(() => CourseService.ServiceInstance.GetCourseVideoFinishedList(vfinishPageIndex, 20));
            if (temp.Data?.FinishedList?.Count > 0)
            {
                // As with the listening list, page 1 sets vfinishPageCount and replaces the
                // collection.
                if (vfinishPageIndex == 1)
                {
                    vfinishPageCount = temp.PageCount;
                    FinishVCourseList = new BindableCollection<CourseVideoFinisedItemInfoEx>();
                    FinishVCourseList.Clear();
                }
                // Each star image depends on a score threshold of 60, 80 or 95, and "d" selects
                // the dimmed image. For example, a score of 85 lights the first two stars and dims
                // the third.
                EnumerableExtension.AddRange(FinishVCourseList, temp.Data.FinishedList.Select(p => new CourseVideoFinisedItemInfoEx
                {
                    CourseInfo = p,
                    OneStarUrl = "/Images/course" + (p.Score >= 60 ? "" : "d") + "star.png",
                    TwoStarUrl = "/Images/course" + (p.Score >= 80 ? "" : "d") + "star.png",
                    ThreeStarUrl = "/Images/course" + (p.Score >= 95 ? "" : "d") + "star.png"
                }));
                IsExistsFinishVCourseList = FinishVCourseList?.Count > 0;
            }
        }
        #endregion
        public CourseFinishedViewModel()
        {
        }
        /// <summary>
        /// Both page indices start at 1, so the first loads request page 1. The page counts stay 0
        /// until a first page with items arrives.
        /// </summary>
        private int vfinishPageIndex = 1;
        private int afinishPageIndex = 1;
        private int vfinishPageCount;
        private int afinishPageCount;
    }
}
