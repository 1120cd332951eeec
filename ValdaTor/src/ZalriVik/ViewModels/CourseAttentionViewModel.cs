/*
 * Shows the user's followed courses on two tabs: collected video topic packages and audio
 * (listening) courses. On initialize it builds the two headers, picks the video tab, and loads
 * both lists at once under a loading indicator. Video packages are read from the local user
 * database, which is re-synced with the server no more than about once a day. Audio courses come
 * from a course service call. Item clicks and the add button open a new window hosting the
 * matching view model. Follow changes published through the event aggregator reload the video list
 * or add and remove audio entries in place.
 */
using QuaroDor;
using ValdaTor;
using ValdaTor.ViewModels;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using RalletraControl.Common;
using RalletraControl.DataBase;
using System.Windows;

namespace ZalriVik.ViewModels
{
    /// <summary>
    /// 我关注的课程ViewModel
    /// </summary>
    public class CourseAttentionViewModel : ViewModelBase, IHandle<CourseDataItemInfoEx>,IHandle<CourseTopicItemInfoEx>
    {
        /// <summary>
        /// Subscribing here lets both HandleAsync overloads receive follow changes made in other
        /// windows, on the thread that published them.
        /// </summary>
        public CourseAttentionViewModel()
        {
            //注册事件接收
            EventAggregator.SubscribeOnPublishedThread(this);
        }

        #region 前台属性

        /// <summary>
        /// 是否存在我的课程列表
        /// </summary>
        private bool isExistsMyCourseList = false;
        /// <summary>
        /// Set by LoadMyAudioTopic and kept in step with add and remove in HandleAsync.
        /// </summary>
        public bool IsExistsMyCourseList
        {
            get { return isExistsMyCourseList; }
            set { Set(ref isExistsMyCourseList, value); }
        }
        /// <summary>
        /// 我的课程列表
        /// </summary>
        private BindableCollection<CourseDataItemInfoEx> myCourseList;
        public BindableCollection<CourseDataItemInfoEx> MyCourseList
        {
            get { return myCourseList; }
            set { Set(ref myCourseList, value); }
        }
        /// <summary>
        /// 我的视频课包列表是否存在
        /// </summary>
        private bool isExistsVideoTopicList = false;
        /// <summary>
        /// True only when the database query returns at least one collected topic row.
        /// </summary>
        public bool IsExistsVideoTopicList
        {
            get { return isExistsVideoTopicList; }
            set { Set(ref isExistsVideoTopicList, value); }
        }
        /// <summary>
        /// 是否显示音频内容
        /// </summary>
        private bool isShowAudio = false;
        /// <summary>
        /// SelectedHeader keeps this flag and IsShowVideo opposite to each other.
        /// </summary>
        public bool IsShowAudio
        {
            get { return isShowAudio; }
            set { Set(ref isShowAudio, value); }
        }
        /// <summary>
        /// 是否显示视频内容
        /// </summary>
        private bool isShowVideo = false;
        public bool IsShowVideo
        {
            get { return isShowVideo; }
            set { Set(ref isShowVideo, value); }
        }
        /// <summary>
        /// 更多视频课包列表
        /// </summary>
        private BindableCollection<CourseTopicItemInfoEx> myTopicList;
        public BindableCollection<CourseTopicItemInfoEx> MyTopicList
        {
            get { return myTopicList; }
            set { Set(ref myTopicList, value); }
        }
        /// <summary>
        /// 头布局集合
        /// </summary>
        private BindableCollection<string> headerList;
        public BindableCollection<string> HeaderList
        {
            get { return headerList; }
            set { Set(ref headerList, value); }
        }

        #endregion

        #region 前台方法 

        /// <summary>
        /// 添加最新课程
        /// </summary>
        /// <returns></returns>
        public async Task AddNewCourses()
        {
            // Any state where IsShowVideo is false opens the audio list.
            if (IsShowVideo)
            {
                // IsMaximize compares the hosting window's actual width against 920, the same
                // threshold used for item sizing.
                await NavigationToWindow(new OtherContentViewModel()
                {
                    ShowViewModel = new CourseVideoAlbumMoreViewModel()
                    {
                        Title = "视频课程",
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                }, true);
            }
            else
            {
                await NavigationToWindow(new OtherContentViewModel()
                {
                    ShowViewModel = new CourseAudioMoreViewModel()
                    {
                        Title = "音频课程",
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                }, true);
            }
        }

        /// <summary>
        /// 点击了音频列表
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task SelectedAudioItemInfo(CourseDataItemInfoEx info)
        {
            // A null selection is ignored and no window opens.
            if (info != null)
            {
                await NavigationToWindow(new OtherContentViewModel()
                {
                    ShowViewModel = new CourseAudioUnitViewModel()
                    {
                        CourseInfo = info,
                        IsNotify = true,
                        IsNewWindow = true,
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                }, true);
            }
        }

        /// <summary>
        /// 点击了视频列表
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task SelectedTopicItemInfo(CourseTopicItemInfoEx info)
        {
            if (info != null)
            {
                // IsDesc is true only when IsBook equals 0. For items built from the database, Id
                // and CatId hold the row's TopicId and TopicLevel.
                await NavigationToWindow(new OtherContentViewModel()
                {
                    ShowViewModel = new CourseTopicDetailViewModel()
                    {
                        TopicId = info.TopicItemInfo.Id,
                        CatId = info.TopicItemInfo.CatId,
                        IsDesc = info.TopicItemInfo.IsBook == 0,
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                }, true);
            }
        }

        /// <summary>
        /// 点击了头布局
        /// </summary>
        /// <param name="index"></param>
        public void SelectedHeader(int index)
        {
            // A negative index, such as no selection, is ignored. Indices above 1 match no case,
            // so the tab flags stay unchanged.
            if (index > -1)
            {
                switch (index)
                {
                    case 0:
                        IsShowVideo = true;
                        IsShowAudio = false;
                        break;
                    case 1:
                        IsShowAudio = true;
                        IsShowVideo = false;
                        break;
                }
            }
        }

        /// <summary>
        /// 点击了尺寸变化
        /// </summary>
        /// <param name="args"></param>
        public void WindowSizeChanged(SizeChangedEventArgs args)
        {
            // Marking the event handled stops it routing further. Sizes are taken from
            // CurrentView's width rather than from the event. For example, at width 1000 each
            // topic gets font 18, 280 by 157 and margin "28,12,28,0"; at width 800 it gets 16, 160
            // by 89 and "8,12,8,0". If MyTopicList is null, nothing changes.
            args.Handled = true;
            MyTopicList?.ForEach(p =>
            {
                p.FontSize = CurrentView.ActualWidth > 920 ? 18 : 16;
                p.ItemWidth = CurrentView.ActualWidth > 920 ? 280 : 160;
                p.ItemHeight = CurrentView.ActualWidth > 920 ? 157 : 89;
                p.ItemMargin = CurrentView.ActualWidth > 920 ? "28,12,28,0" : "8,12,8,0";
            });
        }

        #endregion

        #region UI呈现

        /// <summary>
        /// Form加载UI呈现
        /// </summary>
        protected override Task OnInitialize()
        {
            // The header order must match SelectedHeader: index 0 is video and index 1 is
            // listening.
            HeaderList = new BindableCollection<string>()
            {
                "视频","听力"
            };
            // Selects the video tab before any data arrives, so it shows first.
            SelectedHeader(0);
            // Task.WhenAll runs both loads concurrently. The combined task finishes when both do
            // and faults if either fails.
            return LoadingDataOperateInfo(Task.WhenAll(new List<Task>()
            {
                LoadMyVideoTopic(),
                LoadMyAudioTopic(),
            }), "加载中");
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 获取我的视频课包数据Json
        /// </summary>
        private async Task LoadMyVideoTopic()
        {
            //获取我的课程视频特殊Json数据
            var apiCacheValue = await GetContentInfo<long>("VideoCourseSyncTime");
            // The stored value is a Unix time. A sync runs only when more than 86400 seconds have
            // passed since it.
            if (CommonExtension.DateTimeToUnixTime(DateTime.Now, false) - apiCacheValue > 60 * 60 * 24/*86400*/)
            {
                //同步课包数据信息
                await SyncVideoCourseDataInfo();
                // Stores the Unix time of today's midnight, not the current moment. A sync at
                // 15:00 therefore allows the next one only after the following midnight.
                await SaveContentInfo(CommonExtension.DateTimeToUnixTime(DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")), false), "VideoCourseSyncTime");
            }
            //映射课包数据
            var courseTopicCacheRelevant = await DBExtension.GetEntityListByWhere<CourseTopicInfoTable>(RaldaVel.UserDBContext.Instance, p => p.IsCollect == true);
            // Only rows with IsCollect set are shown.
            IsExistsVideoTopicList = courseTopicCacheRelevant != null && courseTopicCacheRelevant.Count() > 0;
            if (IsExistsVideoTopicList == true)
            {
                // Newest collections come first. Item sizes use the same width rule as
                // WindowSizeChanged. If no rows are found, MyTopicList is left as it was.
                MyTopicList = courseTopicCacheRelevant.OrderByDescending(p => p.CollectTime).Select(p => new CourseTopicItemInfoEx
                {
                    TopicItemInfo = new CourseTopicItemInfo
                    {
                        Id = p.TopicId,
                        Title = p.TopicName,
                        Thumb = p.TopicImg,
                        CatId = p.TopicLevel,
                        Count = p.CouseCount,
                        IsBook = p.IsBook,
                    },
                    IsVIP = p.IsVIP,
                    FontSize = CurrentView.ActualWidth > 920 ? 18 : 16,
                    ItemWidth = CurrentView.ActualWidth > 920 ? 280 : 160,
                    ItemHeight = CurrentView.ActualWidth > 920 ? 157 : 89,
                    ItemMargin = CurrentView.ActualWidth > 920 ? "28,12,28,0" : "8,12,8,0",
                }).ToBindableCollection();
            }
        }

        /// <summary>
        /// 获取我的课程音频数据
        /// </summary>
        private async Task LoadMyAudioTopic()
        {
            // DataHandle wraps the service call. If the response carries no items, MyCourseList
            // and IsExistsMyCourseList are left unchanged.
            var responseData = await DataHandle(() => CourseService.ServiceInstance.GetCoursesList<List<CourseDataItemInfo>>(0, -1, 0, 20), true);
            if (responseData.Data?.Count > 0)
            {
                this.MyCourseList = new BindableCollection<CourseDataItemInfoEx>();
                responseData.Data?.ForEach(p =>
                {
                    // Codes "1" to "5" are replaced in place with level names. Any other value is
                    // kept as it is.
                    switch (p.CourseLevel)
                    {
                        case "1": p.CourseLevel = "初级"; break;
                        case "2": p.CourseLevel = "初中级"; break;
                        case "3": p.CourseLevel = "中级"; break;
                        case "4": p.CourseLevel = "中高级"; break;
                        case "5": p.CourseLevel = "高级"; break;
                    }
                    // For example, FinishCount 3 and ArticleNum 8 give 37.5 before ChinaRound, and
                    // a ProgressShowValue of "22.5,200" from 60 × 0.375. ArticleNum 0 gives 0 and
                    // "0,200", which avoids dividing by zero.
                    this.MyCourseList.Add(new CourseDataItemInfoEx()
                    {
                        CoursesDataInfo = p,
                        ProgressValue = (p.ArticleNum == 0 ? 0 : p.FinishCount / (double)p.ArticleNum * 100).ChinaRound(1),
                        ProgressShowValue = $"{(p.ArticleNum == 0 ? 0 : (60 * (p.FinishCount / (double)p.ArticleNum))).ChinaRound(2)},200",
                        IsAttention = true//绑定课程
                    });
                });
                // Reached only when data exists, so this becomes true whenever at least one course
                // was added.
                IsExistsMyCourseList = MyCourseList?.Count > 0;
            }
        }

        /// <summary>
        /// 视频课程收藏信息发生改变，触发更新方法
        /// </summary>
        /// <param name="message"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task HandleAsync(CourseTopicItemInfoEx message, CancellationToken cancellationToken)
        {
            // The one-millisecond delay yields before the handler does its work.
            await Task.Delay(1);
            if (message != null)
            {
                // The message only triggers the reload; its contents are not used. The list is
                // cleared first so that an empty database result leaves it empty rather than
                // stale.
                MyTopicList?.Clear();
                await LoadMyVideoTopic();
            }
        }

        /// <summary>
        /// 听力课程关注、取消关注事件
        /// </summary>
        /// <param name="message"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task HandleAsync(CourseDataItemInfoEx message, CancellationToken cancellationToken)
        {
            await Task.Delay(1);
            if (message != null)
            {
                // Creates the list when LoadMyAudioTopic never built one, for example when the
                // user had no courses.
                if (MyCourseList == null)
                {
                    MyCourseList = new BindableCollection<CourseDataItemInfoEx>();
                }
                // A follow message with course data gets its progress computed as in
                // LoadMyAudioTopic, except that any ArticleNum of 0 or below gives 0. The message
                // is then appended to the end of the list.
                if (message.IsAttention && message.CoursesDataInfo != null)
                {
                    message.ProgressValue = message.CoursesDataInfo.ArticleNum <= 0 ? 0 : (message.CoursesDataInfo.FinishCount / (double)message.CoursesDataInfo.ArticleNum * 100).ChinaRound(1);
                    message.ProgressShowValue = $"{(message.CoursesDataInfo.ArticleNum <= 0 ? 0 : 60 * (message.CoursesDataInfo.FinishCount / (double)message.CoursesDataInfo.ArticleNum)).ChinaRound(2)},200";
                    MyCourseList.Add(message);
                    if (MyCourseList.Count > 0 && !IsExistsMyCourseList)
                    {
                        IsExistsMyCourseList = true;
                    }
                }
                else
                {
                    // Every other message is treated as an unfollow. The first entry with the same
                    // CourseId is removed, and a missing match leaves the list unchanged.
                    var indexValue = MyCourseList.FindIndex(p => p.CoursesDataInfo.CourseId == message.CoursesDataInfo.CourseId);
                    if (indexValue > -1)
                    {
                        MyCourseList.RemoveAt(indexValue);
                    }
                    // Hides the audio list once its last entry is removed.
                    if (MyCourseList.Count <= 0)
                    {
                        IsExistsMyCourseList = false;
                    }
                }
            }
        }

        #endregion
    }
}
