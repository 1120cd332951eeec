/*
 * Shows one course topic with its video list and lets the user collect or uncollect it.
 * OnInitialize reads cached study logs into logList, then the collection state from the local user
 * database, then page 1 of the topic from CourseService. ListDataLoading appends each later page
 * to TopicVideoList until pageCount is reached. AddOrDelCollect writes the collection row and a
 * pending sync entry, then re-reads the row so CollectTitle and CollectBgColor match what was
 * stored.
 */
using Caliburn.Micro;
using ValdaTor;
using ValdaTor.ViewModels;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RalletraControl.Common;
using RalletraControl.DataBase;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ZalriVik.ViewModels
{
    public class CourseTopicDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// These three must be set before initialization. The album list sets IsDesc when the
        /// topic's IsBook is 0, and IsDesc is passed to the detail service and stored back as
        /// IsBook.
        /// </summary>
        public int TopicId { get; set; }
        public int CatId { get; set; }
        public bool IsDesc { get; set; }

        /// <summary>
        /// 收藏背景颜色
        /// </summary>
        private string collectBgColor;

        public string CollectBgColor
        {
            get => collectBgColor;
            set => Set(ref collectBgColor, value);
        }

        /// <summary>
        /// 收藏标题
        /// </summary>
        private string collectTitle;

        public string CollectTitle
        {
            get => collectTitle;
            set => Set(ref collectTitle, value);
        }

        /// <summary>
        /// 专辑标题
        /// </summary>
        private string topicName;

        public string TopicName
        {
            get => topicName;
            set => Set(ref topicName, value);
        }

        /// <summary>
        /// 专辑封面
        /// </summary>
        private string topicImage;

        public string TopicImage
        {
            get => topicImage;
            set => Set(ref topicImage, value);
        }

        /// <summary>
        /// 专辑简介
        /// </summary>
        private string topicIntroduction;

        public string TopicIntroduction
        {
            get => topicIntroduction;
            set => Set(ref topicIntroduction, value);
        }

        /// <summary>
        /// 专辑视频数量
        /// </summary>
        private int topicVideoNum;

        public int TopicVideoNum
        {
            get => topicVideoNum;
            set => Set(ref topicVideoNum, value);
        }

        /// <summary>
        /// 专辑学习数量
        /// </summary>
        private int topicStudyNum;

        public int TopicStudyNum
        {
            get => topicStudyNum;
            set => Set(ref topicStudyNum, value);
        }

        /// <summary>
        /// 专辑类别
        /// </summary>
        private string topicCategoryName;

        public string TopicCategoryName
        {
            get => topicCategoryName;
            set => Set(ref topicCategoryName, value);
        }

        /// <summary>
        /// 是否加载完全部数据
        /// </summary>
        private bool isAllDataLoaded;

        /// <summary>
        /// Set to true by ListDataLoading once pageIndex reaches pageCount; nothing in this class
        /// sets it back to false.
        /// </summary>
        public bool IsAllDataLoaded
        {
            get => isAllDataLoaded;
            set => Set(ref isAllDataLoaded, value);
        }

        /// <summary>
        /// 数据是否加载中
        /// </summary>
        private bool isDataLoaded;

        /// <summary>
        /// ListDataLoading sets this to true and straight back to false after each page, so
        /// bindings see two change notifications per load.
        /// </summary>
        public bool IsDataLoaded
        {
            get => isDataLoaded;
            set => Set(ref isDataLoaded, value);
        }

        /// <summary>
        /// 专辑视频列表
        /// </summary>
        private BindableCollection<CourseVideoItemInfoEx> topicVideoList;

        public BindableCollection<CourseVideoItemInfoEx> TopicVideoList
        {
            get => topicVideoList;
            set => Set(ref topicVideoList, value);
        }

        /// <summary>
        /// 是否是VIP课程
        /// </summary>
        private bool isVIP;

        public bool IsVIP
        {
            get => isVIP;
            set => Set(ref isVIP, value);
        }


        /// <summary>
        /// 视频学习记录
        /// </summary>
        private System.Collections.Generic.List<CourseVideoLogDataInfoEx> logList;

        /// <summary>
        /// pageCount is taken from the first page's response only; pageIndex starts at 1 and only
        /// ListDataLoading advances it.
        /// </summary>
        private int pageCount;
        private int pageIndex = 1;

        public CourseTopicDetailViewModel()
        {
        }

        protected override async Task OnInitialize()
        {
            // Logs are read before the detail because LoadTopicDetailInfo uses logList to set each
            // video's IsFinished.
            LoadingOperate("加载中");
            var taskList = await this.GetContentInfo<CourseVideoLogDataInfoEx>
                (p => p.CacheName.StartsWith("VideoTopicLog_"));
            // LoadTopicDetailInfo null-checks logList, so a null result only leaves every video
            // marked unfinished.
            logList = taskList;

            await CheckCourseCollectStatus();
            await LoadTopicDetailInfo();
            LoadingOperate();
        }

        /// <summary>
        /// 添加或删除收藏
        /// </summary>
        public async Task AddOrDelCollect()
        {
            LoadingOperate("正在处理");
            // The add-or-remove choice is read from the button label. While CollectTitle holds the
            // add label set by CheckCourseCollectStatus, the call collects; otherwise it
            // uncollects.
            await VideoCourseOperate(CollectTitle.Contains("添加课程"));
            // Re-reading the row after the write flips the label and color, so the button shows
            // the stored state.
            await CheckCourseCollectStatus();
            await EventAggregator.PublishOnUIThreadAsync(new CourseTopicItemInfoEx { });
            LoadingOperate();
        }

        /// <summary>
        /// 视频课程的操作
        /// </summary>
        private async Task VideoCourseOperate(bool isAdd)
        {
            // An existing row keeps its other fields and only gets the new IsCollect flag and
            // time. A missing row is created with IsCollect always true.
            var topicData = await RaldaVel.UserDBContext.Instance.GetEntityByWhere<CourseTopicInfoTable>(p => p.TopicId == TopicId);
            if (topicData != null)
            {
                topicData.IsCollect = isAdd;
                topicData.CollectTime = CommonExtension.DateTimeToUnixTime(DateTime.Now, true);
                await RaldaVel.UserDBContext.Instance.UpdateEntity(topicData);
            }
            else
            {
                // The header fields come from LoadTopicDetailInfo. IsBook is stored as the inverse
                // of IsDesc, which matches how the album list derives IsDesc from IsBook == 0.
                await RaldaVel.UserDBContext.Instance.AddEntity(new CourseTopicInfoTable
                {
                    TopicId = TopicId,
                    TopicName = TopicName,
                    TopicImg = TopicImage,
                    TopicLevel = CatId,
                    CouseCount = TopicVideoNum,
                    CourseType = 1,
                    IsBook = IsDesc ? 0 : 1,
                    IsVIP = IsVIP,
                    IsCollect = true,
                    CollectTime = CommonExtension.DateTimeToUnixTime(DateTime.Now, true)
                });
            }


            // The list stored under VideoCourseSyncLog holds at most one entry per topic, because
            // SingleOrDefault throws on duplicates. A toggle removes an existing entry instead of
            // adding a second one. Collecting and then uncollecting before a sync adds an entry
            // with OperateStatus 0 and then deletes it, leaving none. When no entry exists, the
            // new one gets 0 for add and 2 for remove.
            var taskList = await this.GetContentInfo<System.Collections.Generic.List<CourseTopicSyncItemInfo>>
                ("VideoCourseSyncLog");
            if (taskList == null)
            {
                taskList = new System.Collections.Generic.List<CourseTopicSyncItemInfo>();
            }
            var taskItem = taskList.SingleOrDefault(p => p.TopicId == TopicId);
            if (taskItem != null)
            {
                taskList.Remove(taskItem);
            }
            else
            {
                taskList.Add(new CourseTopicSyncItemInfo
                {
                    TopicId = TopicId,
                    OperateStatus = isAdd ? 0 : 2
                });
            }
            await this.SaveContentInfo(taskList, "VideoCourseSyncLog");
        }

        /// <summary>
        /// 获取视频难度描述
        /// </summary>
        private string GetLevelText(int level)
        {
            // Levels 1 to 5 map to five difficulty labels from easiest to hardest; any other
            // value, including 0, gives an empty label.
            switch (level)
            {
                case 1:
                    return "容易";
                case 2:
                    return "偏易";
                case 3:
                    return "适中";
                case 4:
                    return "偏难";
                case 5:
                    return "困难";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// 检查课程是否已收藏
        /// </summary>
        private async Task CheckCourseCollectStatus()
        {
            var collectResult = await RaldaVel.UserDBContext.Instance.GetEntityByWhere<CourseTopicInfoTable>
                (p => p.TopicId == TopicId);
            // A missing row counts as not collected, so a topic never stored gets the add label
            // and the second color.
            CollectTitle = collectResult?.IsCollect == true ? "取消收藏" : "添加课程";
            CollectBgColor = collectResult?.IsCollect == true ? "#FF5E676E" : "#FF0099FF";
        }

        /// <summary>
        /// 加载专辑详情信息
        /// </summary>
        /// <returns></returns>
        private async Task LoadTopicDetailInfo()
        {
            var result = await DataHandle(() => CourseService.ServiceInstance.GetCourseTopicDetailInfo(TopicId, IsDesc, pageIndex), true);
            if (result?.Data != null)
            {
                // Header fields and pageCount come from page 1 only; later pages just append
                // videos. A null result or null Data changes nothing.
                if (pageIndex == 1)
                {
                    pageCount = result.PageCount;
                    TopicName = result.Data.Title;
                    TopicImage = result.Data.Thumb;
                    TopicIntroduction = result.Data.IntroDesc;
                    TopicVideoNum = result.Data.VideoNum;
                    TopicStudyNum = result.Data.Hits;
                    TopicCategoryName = result.Data.CatName;
                    IsVIP = result.Data.IsVIP == 1;
                }
                if (TopicVideoList == null)
                {
                    TopicVideoList = new BindableCollection<CourseVideoItemInfoEx>();
                }
                // A video is marked finished when a cached log has the same VideoId;
                // SingleOrDefault throws if two logs share one. Item sizes here are fixed, while
                // the album list scales its sizes with window width.
                EnumerableExtension.AddRange(TopicVideoList, result.Data.VideoList.Select(p => new CourseVideoItemInfoEx
                {
                    ItemInfo = p,
                    LevelText = GetLevelText(p.Level),
                    IsFinished = logList?.SingleOrDefault(l => l.LogInfo?.VideoId == p.Id)?.IsFinishedAllTopic ?? false,
                    FontSize = 16,
                    SourceFontSize = 14,
                    FinishImageWidth = 16,
                    TimeFontSize = 12,
                    ItemWidth = 176,
                    ItemHeight = 97,
                    ItemMargin = "8,0,8,0"
                }));
            }
        }

        /// <summary>
        /// 选择播放视频
        /// </summary>
        public async Task SelectedVideoItemInfo(CourseVideoItemInfoEx info)
        {
            if (info != null)
            {
                // The video opens in a new window through OtherContentViewModel. The window is
                // maximized when the window hosting this view is wider than 920.
                await NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new CourseVideoDetailViewModel
                    {
                        VideoId = info.ItemInfo.Id,
                        IsNewWindow = true,
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                }); ;
            }
        }


        /// <summary>
        /// 加载更多数据
        /// </summary>
        /// <returns></returns>
        public async Task ListDataLoading()
        {
            // The index is advanced before loading, so it names the page just requested. With
            // pageCount 3, the first call loads page 2 and leaves IsAllDataLoaded false; the
            // second call loads page 3 and sets it. A failed load still advances the index.
            pageIndex += 1;
            await LoadTopicDetailInfo();
            IsDataLoaded = true;
            IsDataLoaded = false;
            if (pageIndex >= pageCount)
            {
                IsAllDataLoaded = true;
            }
        }
    }
}
