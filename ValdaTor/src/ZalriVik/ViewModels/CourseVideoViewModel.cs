/*
 * Drives the course video home page: it loads today's clock-in state and the home sections, and it
 * reacts to two aggregator messages. On initialization it first reads the clock-in result from the
 * course service and the cached per-video logs. It then builds the home sections from the service,
 * or from a cached copy when the service returns nothing, into bindable item wrappers sized for
 * the current view width. The clock-in load must run first because it fills logList, which the
 * section build reads to mark finished videos. Each navigation method opens a new window around a
 * detail, list, statistics or finished view, maximized when the host window is wider than 920.
 */
using Caliburn.Micro;
using QuaroDor;
using ValdaTor;
using ValdaTor.ViewModels;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ZalriVik.ViewModels
{
    public class CourseVideoViewModel : ViewModelBase, IHandle<CoursesFinishedTran>, IHandle<CourseClockInTran>
    {
        /// <summary>
        /// Cached logs whose cache name starts with "VideoTopicLog_". They are filled by
        /// LoadCourseClockInDataInfo and read when video items are built, and the field stays null
        /// until then.
        /// </summary>
        private List<CourseVideoLogDataInfoEx> logList;
        /// <summary>
        /// True when one of today's logs scored 60 or more, or when a finished message reported it.
        /// Together with FinishCourseCount it decides the green button and the IsReach passed to
        /// the statistics view.
        /// </summary>
        private bool isSixty;

        public CourseVideoViewModel()
        {
            // Subscribes this instance so both HandleAsync overloads run on the thread that
            // publishes the message.
            EventAggregator.SubscribeOnPublishedThread(this);
        }

        #region IHandle接口实现

        /// <summary>
        /// A null message, or one whose IsClockInSuccess is not true, changes nothing. A successful
        /// clock-in sets the done text and the same grey colors that the load uses for the state
        /// that cannot be clicked.
        /// </summary>
        public Task HandleAsync(CourseClockInTran message, CancellationToken cancellationToken)
        {
            if (message?.IsClockInSuccess != true)
                return Task.Delay(1);

            TotalClockInDays = message.TotalClockInDays;
            IsClockIn = true;
            // A completed clock-in counts as reached, matching the rule in
            // LoadCourseClockInDataInfo that IsFinishedReach is true when FinishCourseCount is at
            // least 1 or IsClockIn is true.
            IsFinishedReach = true;
            ClockInText = "已打卡";
            ClockColor = "#FFEAEAEA";
            ClockFontColor = "#FF5E676E";

            return Task.Delay(1);
        }

        public Task HandleAsync(CoursesFinishedTran message, CancellationToken cancellationToken)
        {
            // The button colors and FinishCourseCount are not recomputed in this handler; only
            // item flags and isSixty change.
            if (message == null)
                return Task.Delay(1);

            // Every video section is searched, and each item of this video is marked; the list is
            // null until the home has loaded. Topic and listen items are never marked here.
            CourseHomeDataList?.ForEach(l => l.VideoList?.Where(p => p.ItemInfo.Id == message.CourseId).ForEach(p => p.IsFinished = message.IsFinished));

            // One lesson of 60 or more today is enough, so a later lesson under 60 leaves it set.
            isSixty |= message.IsSixtyScore;

            return Task.Delay(1);
        }

        #endregion

        /// <summary>
        /// Holds one entry per home section. It is null until the recommendation load, then
        /// replaced as a whole.
        /// </summary>
        private BindableCollection<CourseRecommendDataInfoEx> courseHomeDataList;
        /// <summary>
        /// 课程首页的数据源
        /// </summary>
        public BindableCollection<CourseRecommendDataInfoEx> CourseHomeDataList
        {
            get { return courseHomeDataList; }
            // Raises the notification on every assignment, unlike Caliburn's Set, which skips an
            // equal value.
            set
            {
                courseHomeDataList = value;
                NotifyOfPropertyChange(() => CourseHomeDataList);
            }
        }

        /// <summary>
        /// ARGB hex string: white "#FFFFFFFF" on the green button, "#FF5E676E" otherwise.
        /// </summary>
        private string clockFontColor;
        /// <summary>
        /// 打卡文本的颜色
        /// </summary>
        public string ClockFontColor
        {
            get { return clockFontColor; }
            set
            {
                Set(ref clockFontColor, value);
            }
        }

        /// <summary>
        /// "#FF00D47A" only when a lesson today scored 60 or more and there is no clock-in yet;
        /// "#FFEAEAEA" in every other state.
        /// </summary>
        private string clockColor;
        /// <summary>
        /// 打卡按钮背景色
        /// </summary>
        public string ClockColor
        {
            get { return clockColor; }
            set
            {
                Set(ref clockColor, value);
            }
        }

        /// <summary>
        /// Either "打卡" or "已打卡", set by the load and by the clock-in handler.
        /// </summary>
        private string clockInText;
        /// <summary>
        /// 点击打卡的文本
        /// </summary>
        public string ClockInText
        {
            get { return clockInText; }
            set
            {
                Set(ref clockInText, value);
            }
        }

        /// <summary>
        /// True when at least one lesson was logged today or the user has already clocked in.
        /// Unlike the green color and IsReach, it does not need the 60-score flag.
        /// </summary>
        private bool isFinishedReach;
        /// <summary>
        /// 是否满足打卡条件
        /// </summary>
        public bool IsFinishedReach
        {
            get { return isFinishedReach; }
            set
            {
                Set(ref isFinishedReach, value);
            }
        }

        private bool isClockIn;
        /// <summary>
        /// 是否已打卡
        /// </summary>
        public bool IsClockIn
        {
            get { return isClockIn; }
            set
            {
                Set(ref isClockIn, value);
            }
        }

        /// <summary>
        /// Number of cached logs whose timestamp falls on today's local date; 0 when there are
        /// none.
        /// </summary>
        private int finishCourseCount;
        /// <summary>
        /// 已完成课程的个数
        /// </summary>
        public int FinishCourseCount
        {
            get { return finishCourseCount; }
            set
            {
                Set(ref finishCourseCount, value);
            }
        }

        /// <summary>
        /// Taken from the service's TotalDay and replaced by the clock-in message.
        /// </summary>
        private int totalClockInDays;
        /// <summary>
        /// 累计打卡的天数
        /// </summary>
        public int TotalClockInDays
        {
            get { return totalClockInDays; }
            set
            {
                Set(ref totalClockInDays, value);
            }
        }
        

        /// <summary>
        /// 课程统计页
        /// </summary>
        /// <returns></returns>
        public async Task FinishedCourse()
        {
            // IsMaximize is true when the window hosting this view is wider than 920, the same
            // threshold used for item sizing.
            await NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel = new CourseFinishedViewModel { IsNewWindow = true },
                IsMaximize = System.Windows.Window.GetWindow(CurrentView).ActualWidth > 920
            });
        }

        /// <summary>
        /// 打卡
        /// </summary>
        /// <returns></returns>
        public async Task ClockInOperate()
        {
            // IsReach uses the same condition as the green color. Example: two lessons today with
            // a best score of 55 give FinishCourseCount 2 and isSixty false, so IsReach is false
            // while IsFinishedReach is true.
            await NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel = new CourseClockInStatisticsViewModel { IsClockIn = IsClockIn, IsReach = FinishCourseCount > 0 && isSixty, IsNewWindow = true },
                IsMaximize = System.Windows.Window.GetWindow(CurrentView).ActualWidth > 920
            });
        }

        /// <summary>
        /// 跳转有声课程详情
        /// </summary>
        /// <returns></returns>
        public async Task SelectedAudioItemInfo(CourseListenItemInfoEx info)
        {
            if (info != null)
            {
                // The audio unit view receives only the listen item's category id and name,
                // wrapped in a new CourseDataItemInfo.
                await NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new CourseAudioUnitViewModel
                    {
                        CourseInfo = new CourseDataItemInfoEx
                        {
                            CoursesDataInfo = new CourseDataItemInfo
                            {
                                CourseId = info.ListenItemInfo.CatId,
                                CourseName = info.ListenItemInfo.CatName
                            }
                        },
                        IsNewWindow = true
                    },
                    IsMaximize = System.Windows.Window.GetWindow(CurrentView).ActualWidth > 920
                });
            }
        }

        /// <summary>
        /// 跳转文章课程详情
        /// </summary>
        /// <returns></returns>
        public async Task SelectedTopicItemInfo(CourseTopicItemInfoEx info)
        {
            if (info != null)
            {
                // IsDesc is true only when the topic's IsBook equals 0.
                await NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new CourseTopicDetailViewModel
                    {
                        TopicId = info.TopicItemInfo.Id,
                        CatId = info.TopicItemInfo.CatId,
                        IsDesc = info.TopicItemInfo.IsBook == 0,
                        IsNewWindow = true
                    },
                    IsMaximize = System.Windows.Window.GetWindow(CurrentView).ActualWidth > 920
                });
            }
        }

        /// <summary>
        /// 跳转视频课程详情
        /// </summary>
        /// <returns></returns>
        public async Task SelectedVideoItemInfo(CourseVideoItemInfoEx info)
        {
            if (info != null)
            {
                // Opens the detail by the item's Id, the same Id that CoursesFinishedTran.CourseId
                // is matched against.
                await NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new CourseVideoDetailViewModel
                    {
                        VideoId = info.ItemInfo.Id,
                        IsNewWindow = true
                    },
                    IsMaximize = System.Windows.Window.GetWindow(CurrentView).ActualWidth > 920
                });
            }
        }

        /// <summary>
        /// 更多数据
        /// </summary>
        /// <returns></returns>
        public async Task MoreListItemData(CourseRecommendDataInfoEx info)
        {
            if (info != null)
            {
                // Type 1 opens the audio list, Type 2 the album list, and any other value the
                // video list. The load picks templates from the same Type: 2 gives topic, 1 gives
                // listen, any other gives video.
                switch (info.Type)
                {
                    case 1:
                        await NavigationToWindow(new OtherContentViewModel
                        {
                            ShowViewModel = new CourseAudioMoreViewModel
                            {
                                Title = info.Channel,
                                IsNewWindow = true
                            },
                            IsMaximize = System.Windows.Window.GetWindow(CurrentView).ActualWidth > 920
                        });
                        break;
                    case 2:
                        await NavigationToWindow(new OtherContentViewModel
                        {
                            ShowViewModel = new CourseVideoAlbumMoreViewModel
                            {
                                Title = info.Channel,
                                IsNewWindow = true
                            },
                            IsMaximize = System.Windows.Window.GetWindow(CurrentView).ActualWidth > 920
                        });
                        break;
                    default:
                        await NavigationToWindow(new OtherContentViewModel
                        {
                            ShowViewModel = new CourseVideoMoreViewModel
                            {
                                Title = info.Channel,
                                IsNewWindow = true
                            },
                            IsMaximize = System.Windows.Window.GetWindow(CurrentView).ActualWidth > 920
                        });
                        break;
                }
            }
        }

        /// <summary>
        /// 窗口大小改变时调用
        /// </summary>
        /// <param name="args">参数</param>
        public void WindowSizeChanged(SizeChangedEventArgs args)
        {
            // Marks the routed event handled so it stops bubbling past this handler.
            args.Handled = true;
            // Re-applies the two size tiers to the existing items without rebuilding the lists.
            // Example: width 1000 gives video items of 280×157 with margin "28,12,28,0", and width
            // 800 gives 160×89 with "8,12,8,0".
            CourseHomeDataList?.ForEach(l =>
            {
                l.VideoList?.ForEach(p =>
                {
                    p.FontSize = CurrentView.ActualWidth > 920 ? 18 : 16;
                    p.SourceFontSize = CurrentView.ActualWidth > 920 ? 16 : 14;
                    p.TimeFontSize = CurrentView.ActualWidth > 920 ? 14 : 12;
                    p.FinishImageWidth = CurrentView.ActualWidth > 920 ? 24 : 16;
                    p.ItemWidth = CurrentView.ActualWidth > 920 ? 280 : 160;
                    p.ItemHeight = CurrentView.ActualWidth > 920 ? 157 : 89;
                    p.ItemMargin = CurrentView.ActualWidth > 920 ? "28,12,28,0" : "8,12,8,0";
                });
                l.TopicList?.ForEach(p =>
                {
                    p.FontSize = CurrentView.ActualWidth > 920 ? 18 : 16;
                    p.ItemWidth = CurrentView.ActualWidth > 920 ? 280 : 160;
                    p.ItemHeight = CurrentView.ActualWidth > 920 ? 157 : 89;
                    p.ItemMargin = CurrentView.ActualWidth > 920 ? "28,12,28,0" : "8,12,8,0";
                });
                l.ListenList?.ForEach(p =>
                {
                    // These listen sizes differ from the ones set at load, so after the first
                    // resize a wide listen item goes from 280 to 392 and a narrow one gets bottom
                    // margin 0 instead of 12.
                    p.ItemWidth = CurrentView.ActualWidth > 920 ? 392 : 219;
                    p.ItemMargin = CurrentView.ActualWidth > 920 ? "28,12,28,12" : "8,12,8,0";
                });
            });
        }

        /// <summary>
        /// Shows the loading text, loads clock-in data before the sections because the section
        /// build reads logList, then clears the text with an empty string.
        /// </summary>
        protected override async Task OnInitialize()
        {
            LoadingOperate("加载中");
            await LoadCourseClockInDataInfo();
            await LoadCourseRecommendDataInfo();
            LoadingOperate("");
        }

        /// <summary>
        /// 根据等级获取描述
        /// </summary>
        /// <param name="level">等级</param>
        /// <returns></returns>
        private string GetLevelText(int level)
        {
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
            }

            return string.Empty;
        }

        /// <summary>
        /// 加载课程推荐数据
        /// </summary>
        /// <returns></returns>
        private async Task LoadCourseRecommendDataInfo()
        {
            // Starts from the cached "CourseHome" copy. A non-empty service result for the user's
            // grade replaces it and is written back to the cache, while an empty or missing result
            // keeps the cached list. When both are null, CourseHomeDataList becomes null.
            var cList = await GetContentInfo<List<CourseRecommendDataInfo>>("CourseHome");
            var dataResult = await DataHandle(async () => await CourseService.ServiceInstance.GetRecommendCourseHomeData(AppConfigDataInfo.UserGradeId));
            if (dataResult?.Data?.Count > 0)
            {
                cList = dataResult.Data;
                await SaveContentInfo(dataResult.Data, "CourseHome");
            }

            // Each raw section becomes a wrapper whose template key follows its Type. Its three
            // item lists are wrapped, and a null source list stays null.
            CourseHomeDataList = cList?.Select(p => new CourseRecommendDataInfoEx
            {
                Type = p.Type,
                Channel = p.Channel,
                UsedDataTemplate = p.Type == 2 ? "CourseHomeTopicTemplate" : p.Type == 1 ? "CourseHomeListenTemplate" : "CourseHomeVideoTemplate",
                VideoList = p.VideoList?.Select(v => new CourseVideoItemInfoEx
                {
                    ItemInfo = v,
                    LevelText = GetLevelText(v.Level),
                    IsVIP = v.IsVIP == 1,
                    IsFinished = logList?.SingleOrDefault(l => l.LogInfo?.VideoId == v.Id)?.IsFinishedAllTopic ?? false,
                    FontSize = CurrentView.ActualWidth > 920 ? 18 : 16,
                    SourceFontSize = CurrentView.ActualWidth > 920 ? 16 : 14,
                    FinishImageWidth = CurrentView.ActualWidth > 920 ? 24 : 16,
                    TimeFontSize = CurrentView.ActualWidth > 920 ? 14 : 12,
                    ItemWidth = CurrentView.ActualWidth > 920 ? 280 : 160,
                    ItemHeight = CurrentView.ActualWidth > 920 ? 157 : 89,
                    ItemMargin = CurrentView.ActualWidth > 920 ? "28,12,28,0" : "8,12,8,0"
                })?.ToBindableCollection(),
                TopicList = p.TopicList?.Select(t => new CourseTopicItemInfoEx
                {
                    TopicItemInfo = t,
                    IsVIP = t.IsVIP == 1,
                    FontSize = CurrentView.ActualWidth > 920 ? 18 : 16,
                    ItemWidth = CurrentView.ActualWidth > 920 ? 280 : 160,
                    ItemHeight = CurrentView.ActualWidth > 920 ? 157 : 89,
                    ItemMargin = CurrentView.ActualWidth > 920 ? "28,12,28,0" : "8,12,8,0"
                })?.ToBindableCollection(),
                ListenList = p.ListenList?.Select(l => new CourseListenItemInfoEx
                {
                    ListenItemInfo = l,
                    ItemWidth = CurrentView.ActualWidth > 920 ? 280 : 219,
                    ItemMargin = CurrentView.ActualWidth > 920 ? "28,12,28,12" : "8,12,8,12"
                })?.ToBindableCollection()
            })?.ToBindableCollection();
        }

        /// <summary>
        /// 加载课程打卡的数据
        /// </summary>
        /// <returns></returns>
        private async Task LoadCourseClockInDataInfo()
        {
            // Resets the button to its default state before the service call, so a missing result
            // leaves defaults rather than old values. isSixty and TotalClockInDays are not reset
            // here.
            ClockColor = "#FFEAEAEA";
            ClockFontColor = "#FF5E676E";
            ClockInText = "打卡";
            IsClockIn = false;
            IsFinishedReach = false;
            FinishCourseCount = 0;

            // When the result or its Data is null, TotalClockInDays and IsClockIn keep their
            // previous or reset values.
            var clockResult = await DataHandle(async () => await CourseService.ServiceInstance.GetCourseClockInDataInfo(1));
            if (clockResult?.Data != null)
            {
                TotalClockInDays = clockResult.Data.TotalDay;
                IsClockIn = clockResult.Data.TodayClockIn == 1;
            }

            // Every cached entry whose name starts with "VideoTopicLog_" is returned; the same
            // list is kept for marking finished videos.
            logList = await GetContentInfo<CourseVideoLogDataInfoEx>(p => p.CacheName.StartsWith("VideoTopicLog_"));
            if (logList?.Count > 0)
            {
                // A log counts for today when its converted timestamp formats to the same
                // "yyyy-MM-dd" string as the local current time.
                var todayLogList = logList.Where(p => p.LogInfo.Timestamp.UnixTimeToDataTime(true).ToString("yyyy-MM-dd") == DateTime.Now.ToString("yyyy-MM-dd"));

                FinishCourseCount = todayLogList?.Count() ?? 0;
                // Assigned rather than combined, so a reload can clear an earlier true. When no
                // logs exist, this line is skipped and the value is kept.
                isSixty = todayLogList.Count(p => p.LogInfo.TotalScore >= 60) > 0;
            }
            // Example: no lesson today but already clocked in gives reach true, text "已打卡" and
            // grey colors, because the green case needs no clock-in.
            IsFinishedReach = FinishCourseCount >= 1 || IsClockIn;
            ClockInText = IsClockIn ? "已打卡" : "打卡";
            // Example: one lesson today scoring 72 with no clock-in yet gives FinishCourseCount 1
            // and isSixty true, so the button turns green with white text.
            ClockColor = FinishCourseCount >= 1 && isSixty && !IsClockIn ? "#FF00D47A" : "#FFEAEAEA";
            ClockFontColor = FinishCourseCount >= 1 && isSixty && !IsClockIn ? "#FFFFFFFF" : "#FF5E676E";

            // Writes the "VideoCourseClockInLog" cache entry only when clocked in and no entry
            // exists yet, so an existing entry is not overwritten. Both flags are set from
            // IsClockIn, which is true here.
            if (IsClockIn && await GetContentInfo<CourseClockInLogInfo>("VideoCourseClockInLog") == null)
            {
                await SaveContentInfo(new CourseClockInLogInfo
                {
                    TodayDate = DateTime.Now.DateTimeToUnixTime(),
                    IsFinishCourse = IsClockIn,
                    IsReachSixtyScore = IsClockIn
                }, "VideoCourseClockInLog");
            }
        }
    }
}
