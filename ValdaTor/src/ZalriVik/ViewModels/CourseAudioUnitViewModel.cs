/*
 * Shows one course's audio lessons in pages of 20, lets the user follow or unfollow the course,
 * and plays or downloads a lesson. CourseInfo must be set before initialization, which reads its
 * title and follow state and loads the first page. Selecting a lesson whose audio is already
 * downloaded opens a playback window. Otherwise the course and lesson are recorded in the local
 * user database, the file is queued with the shared background download manager, and a progress
 * view is shown. That manager's progress and completion callbacks update the percentage, mark
 * matching lessons as downloaded and hide the view.
 */
using Caliburn.Micro;
using ValdaTor;
using ValdaTor.ViewModels;
using RenraVex;
using RenraVex.Media;
using RenraVex.Tables;
using RaldaVel;
using RaldaVel.Background;
using RalletraControl.Common;
using RalletraControl.DataBase;
using RalletraControl.Extension;
using RalletraControl.Service;
using RalletraControl.WpfControl;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ZalriVik.ViewModels
{
    public class CourseAudioUnitViewModel : ViewModelBase
    {
        /// <summary>
        /// One-based page last requested. A value of 1 makes the loader take the description, image
        /// and pageCount from the response.
        /// </summary>
        private int pageIndex = 1;
        private int pageCount = 0;
        /// <summary>
        /// Course image URL from the first page, used only when the local course row is created on
        /// a first download.
        /// </summary>
        private string courseImg;

        /// <summary>
        /// 是否消息通知
        /// </summary>
        public bool IsNotify { get; set; }

        /// <summary>
        /// Course shown here. Null-safe reads fall back to course id 0 and to not followed when it
        /// or its data is missing.
        /// </summary>
        public CourseDataItemInfoEx CourseInfo { get; set; }

        private string defaultDownloadText;
        public string DefaultDownloadText
        {
            get { return defaultDownloadText; }
            set
            {
                Set(ref defaultDownloadText, value);
            }
        }

        private int downloadPercent;
        public int DownloadPercent
        {
            get { return downloadPercent; }
            set
            {
                Set(ref downloadPercent, value);
            }
        }

        private bool isShowDownloadView = false;
        public bool IsShowDownloadView
        {
            get { return isShowDownloadView; }
            set
            {
                Set(ref isShowDownloadView, value);
            }
        }

        private bool isShowCourseDescPrompt=false;
        public bool IsShowCourseDescPrompt
        {
            get { return isShowCourseDescPrompt; }
            set
            {
                Set(ref isShowCourseDescPrompt, value);
            }
        }

        private bool isShowMorePrompt = false;
        public bool IsShowMorePrompt
        {
            get { return isShowMorePrompt; }
            set
            {
                Set(ref isShowMorePrompt, value);
            }
        }

        private bool isAllDataLoaded;
        public bool IsAllDataLoaded
        {
            get { return isAllDataLoaded; }
            set
            {
                Set(ref isAllDataLoaded, value);
            }
        }

        private bool isDataLoaded;
        public bool IsDataLoaded
        {
            get { return isDataLoaded; }
            set
            {
                Set(ref isDataLoaded, value);
            }
        }

        private BindableCollection<CourseProgramItemInfo> articleList;
        public BindableCollection<CourseProgramItemInfo> ArticleList
        {
            get { return articleList; }
            set
            {
                Set(ref articleList, value);
            }
        }

        private string attentionShowText;

        public string AttentionShowText
        {
            get { return attentionShowText; }
            set
            {
                Set(ref attentionShowText, value);
            }
        }

        private string courseDesc;

        public string CourseDesc
        {
            get { return courseDesc; }
            set
            {
                Set(ref courseDesc, value);
            }
        }

        private string courseTitle;
        public string CourseTitle
        {
            get { return courseTitle; }
            set
            {
                Set(ref courseTitle, value);
            }
        }

        /// <summary>
        /// 选中某篇文稿
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task SelectedCourseArticle(CourseProgramItemInfo info)
        {
            if (info != null)
            {
                // IsDownloadAudio comes from the local database when a page loads and is set again
                // by DownloadCompleted.
                if (info.IsDownloadAudio)//播放
                {
                    await NavigationToWindow(new OtherContentViewModel()
                    {
                        ShowViewModel = new CourseAudioDetailViewModel() {ArticleInfo=info.CourseArticleInfo,IsNewWindow=true},
                        IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                    });
                }
                else//下载
                {
                    // Shown before any database work so the progress view appears at once.
                    IsShowDownloadView = true;

                    var programId = CourseInfo?.CoursesDataInfo?.CourseId ?? 0;

                    // The local course row is looked up by course id and created only if missing,
                    // so later lessons of the same course reuse it.
                    var courseInfo = await UserDBContext.Instance.GetEntityByWhere<UserProgramTable>(p => p.ProgramId == programId);

                    if (courseInfo == null)
                    {
                        courseInfo = new UserProgramTable();
                        courseInfo.ProgramId = CourseInfo?.CoursesDataInfo?.CourseId ?? 0;
                        courseInfo.ProgramName = CourseTitle;
                        courseInfo.ProgramImage = courseImg;
                        courseInfo.ProgramPrice = 0;

                        await UserDBContext.Instance.AddEntity(courseInfo);
                    }

                    // Chapter info is fetched as an article resource and retagged as audio before
                    // it is stored.
                    var chapterInfo = await GetChapterDataInfo((int)ResourceType.Article, info.CourseArticleInfo.ArticleId, CourseInfo?.CoursesDataInfo?.CourseId ?? 0);

                    if (chapterInfo != null)
                    {
                        chapterInfo.ResourceType = (int)MyResourceType.Audio;//指定资料类型
                    }

                    // Records the lesson with DownloadStatus 1. Its content is the chapter info
                    // converted by ConvertToEncryString, or null when no chapter info came back.
                    await UserDBContext.Instance.AddEntity(new UserAritcleTable()
                    {
                        ArticleId = info.CourseArticleInfo.ArticleId,
                        ProgramId = CourseInfo?.CoursesDataInfo?.CourseId ?? 0,
                        AritcleName = info.CourseArticleInfo.ArticleTitle,
                        ArticleType = info.CourseArticleInfo.ArticleType,
                        DownloadUrl = info.CourseArticleInfo.DownloadUrl,
                        AritcleContent = chapterInfo != null ? this.ConvertToEncryString(chapterInfo, true, true) : null,
                        ArticleLevel = (int)ClassArticleLevelType.PrimaryIntermediate,
                        LastUpdateTime = DateTime.Now.DateTimeToUnixTime(),
                        DownloadStatus = 1
                    });

                    // The queue is keyed by the article id as text, the same form
                    // DownloadCompleted compares against. SingleOrDefault throws if that id is
                    // queued more than once.
                    var downloadInfo = DownloadFileManager.Manager.DownloadList?.SingleOrDefault(p => p.FileId == info.CourseArticleInfo.ArticleId.ToString());

                    if (downloadInfo == null)
                    {
                        // Files go to an Audio folder under the configured download directory.
                        DownloadFileManager.Manager.DownloadList.Add(

                                new BackgroundFileItem()
                                {
                                    FileId = info.CourseArticleInfo.ArticleId.ToString(),
                                    DownloadUrl = info.CourseArticleInfo.DownloadUrl,
                                    DownloadType = (int)MyResourceType.Audio,
                                    DownloadDirectory = Path.Combine(AppConfigDataInfo.DownloadDirectory,"Audio")
                                });
                    }

                    // Starts the manager only when it is not running, so a running manager is not
                    // started a second time.
                    if (!DownloadFileManager.Manager.IsStarted)
                    {
                        DownloadFileManager.Manager.PlayDownload();
                    }
                }
            }
        }
        /// <summary>
        /// 加载更多
        /// </summary>
        public async Task ListDataLoading()
        {
            // Advances before loading. E.g. with pageCount 3, the second load-more reaches page 3
            // and sets IsAllDataLoaded.
            pageIndex = ++pageIndex;

            await LoadCourseUnitList();

            // True then false gives bindings two change notifications per finished load.
            IsDataLoaded = true;

            IsDataLoaded = false;

            if (pageIndex >= pageCount)
            {
                IsAllDataLoaded = true;
            }
        }

        public async Task AttentionOperateClick()
        {
            // Hides the more prompt before the request starts.
            MoreContentCloseClick();

            LoadingOperate("处理中");
            // Sends 1 to follow when not followed and 0 to unfollow. A missing CourseInfo sends
            // course id 0 with 1.
            var response = await CourseService.ServiceInstance.AttentionOperate(CourseInfo?.CoursesDataInfo?.CourseId??0, Convert.ToInt32(!(CourseInfo?.IsAttention ?? false)));

            if (CheckIsHandleData(response, true, true))
            {
                if (CourseInfo != null)
                {
                    // Flipped only after the response check passes. The button text then names the
                    // opposite action: 取消关注 while followed, 关注 otherwise.
                    CourseInfo.IsAttention = !CourseInfo.IsAttention;

                    if (CourseInfo.IsAttention)
                    {
                        AttentionShowText = "取消关注";
                        NotifyInfo("关注成功", false);
                    }
                    else
                    {
                        AttentionShowText = "关注";
                        NotifyInfo("取消关注成功", false);
                    }

                    if (IsNotify)
                    {
                        // Published only when IsNotify is set, as CourseAudioMoreViewModel does
                        // when it opens this view. Its HandleAsync then updates that list's entry.
                        await EventAggregator.PublishOnUIThreadAsync(CourseInfo);
                    }
                }
            }

            // Runs whether or not the check passed, so the busy indicator is always cleared.
            LoadingOperate("");
        }

        public void CourseDescCloseClick()
        {
            IsShowCourseDescPrompt = false;
        }

        public void CourseDescClick()
        {
            // Opening the description also closes the more prompt, so the two are not shown
            // together.
            IsShowCourseDescPrompt = true;
            MoreContentCloseClick();
        }

        public void MoreContentCloseClick()
        {
            IsShowMorePrompt = false;
        }

        public void MoreClick()
        {
            IsShowMorePrompt = true;
        }

        public override void DownloadCompleted(BackgroundFileItem item, UpDownProgressEventArgs e)
        {
            // Only a report of 100% or more counts as completion; earlier reports are ignored
            // here.
            if (e.ProgressPercentage >= 100 && item != null)
            {
                // Matches by the article id as text, the same form used as FileId when queueing.
                // Every matching lesson is marked.
                var modelList = ArticleList?.Where(p => p.CourseArticleInfo.ArticleId.ToString() == item.FileId);

                if (modelList != null && modelList.Count() > 0)
                {
                    modelList.ForEach(art =>
                    {
                        art.IsDownloadAudio = true;
                    });
                }

                // Hidden after any completed file, whether or not it matched a lesson in this
                // list.
                IsShowDownloadView = false;
            }
        }

        public override void DownloadProgressed(BackgroundFileItem item, UpDownProgressEventArgs e)
        {
            // Every progress report overwrites the percentage, truncated to int, whichever file it
            // belongs to.
            DownloadPercent = (int)e.ProgressPercentage;
        }

        protected override Task OnInitialize()
        {
            // A fresh collection on each initialization, since LoadCourseUnitList only appends.
            ArticleList = new BindableCollection<CourseProgramItemInfo>();
            CourseTitle = CourseInfo?.CoursesDataInfo?.CourseName;
            AttentionShowText = (CourseInfo?.IsAttention ?? false) ? "取消关注" : "关注";
            DefaultDownloadText = $"音频下载中，请稍后...";
            DownloadPercent = 0;

            return LoadingDataOperateInfo(LoadCourseUnitList());
        }

        private async Task LoadCourseUnitList()
        {
            var response = await DataHandle(() =>
            {
                return CourseService.ServiceInstance.GetCourseArticleList(CourseInfo?.CoursesDataInfo?.CourseId??0, pageIndex,20);
            }, true);

            if (response.Data != null)
            {
                if(pageIndex == 1)
                {
                    // The description, image and pageCount are taken from the first page only.
                    CourseDesc = response.Data.ProgramDesc;
                    courseImg = response.Data.ProgramImgUrl;
                    pageCount = response.PageCount;
                }

                // Hosts used to turn relative lesson URLs into absolute ones.
                var (PlayHost, DownloadHost) = CourseService.ServiceInstance.GetRequestHost();

                foreach (var item in response.Data.ArticleList)
                {
                    // Null or http-prefixed URLs are kept as they are. Any other URL gets the host
                    // prepended after leading slashes are trimmed, e.g. "/a/1.mp3" becomes
                    // PlayHost + "a/1.mp3".
                    item.PlayUrl = (item.PlayUrl == null || item.PlayUrl.StartsWith("http") || item.PlayUrl.StartsWith("https") ? item.PlayUrl : PlayHost + item.PlayUrl?.TrimStart('/'));
                    item.DownloadUrl = (item.DownloadUrl == null || item.DownloadUrl.StartsWith("http") || item.DownloadUrl.StartsWith("https") ? item.DownloadUrl : DownloadHost + item.DownloadUrl?.TrimStart('/'));

                    // The display name is the text after the first colon, e.g. "Lesson 2:Intro"
                    // gives "Intro". A title with no colon is used whole.
                    var index = item.ArticleTitle.IndexOf(":");

                    // One local database lookup per lesson decides whether its audio counts as
                    // downloaded.
                    var downloadInfo = await UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(d => d.ArticleId == item.ArticleId);


                    // Only a stored status equal to PlayFileDownloaded marks the lesson as
                    // downloaded. A lesson with no row counts as not downloaded.
                    ArticleList.Add(new CourseProgramItemInfo()
                    {
                        CourseArticleInfo = item,
                        CourseArticleName = item.ArticleTitle.Substring(index > -1 ? index+1 : 0),
                        IsDownloadAudio = (downloadInfo?.DownloadStatus ?? 0) == (int)ArticleDownloadStatus.PlayFileDownloaded
                    });
                }
            }
        }
    }
}
