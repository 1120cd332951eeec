/*
 * Drives the course clock-in statistics screen. On initialization it shows today's date and sets
 * the button text from IsClockIn. Under a loading indicator it then loads the totals and two medal
 * lists from CourseService before running the clock-in check. That check does nothing once
 * IsClockIn is set. When IsReach is set, it calls the clock-in service, and on success it updates
 * the counters and the medal progress and publishes a CourseClockInTran. Otherwise it counts
 * today's cached video logs and opens the condition panel. IsClockIn and IsReach are only read
 * here, so their values must be in place before initialization.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using QuaroDor;
using ValdaTor;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RalletraControl.Common;

namespace ZalriVik.ViewModels
{
    public class CourseClockInStatisticsViewModel : ViewModelBase
    {

        private string clockInText;
        /// <summary>
        /// 打卡文字
        /// </summary>
        public string ClockInText
        {
            get { return clockInText; }
            set { Set(ref clockInText, value); }
        }

        private BindableCollection<CourseClockInStatisticsInfo> totalReachList;
        /// <summary>
        /// 全部达标量
        /// </summary>
        public BindableCollection<CourseClockInStatisticsInfo> TotalReachList
        {
            get { return totalReachList; }
            set { Set(ref totalReachList, value); }
        }

        private BindableCollection<CourseClockInStatisticsInfo> continueReachList;
        /// <summary>
        /// 连续达标量
        /// </summary>
        public BindableCollection<CourseClockInStatisticsInfo> ContinueReachList
        {
            get { return continueReachList; }
            set { Set(ref continueReachList, value); }
        }

        private int finishCourseCount;
        /// <summary>
        /// 已完成课程数
        /// </summary>
        public int FinishCourseCount
        {
            get { return finishCourseCount; }
            set { Set(ref finishCourseCount, value); }
        }

        private bool isMoreSixtyScore;
        /// <summary>
        /// 是否有大于60分的
        /// </summary>
        public bool IsMoreSixtyScore
        {
            get { return isMoreSixtyScore; }
            set { Set(ref isMoreSixtyScore, value); }
        }

        private bool isFinishCourse;
        /// <summary>
        /// 是否已完成课程
        /// </summary>
        public bool IsFinishCourse
        {
            get { return isFinishCourse; }
            set { Set(ref isFinishCourse, value); }
        }

        private bool isShowClockInCondition;
        /// <summary>
        /// 是否展示打卡条件界面
        /// </summary>
        public bool IsShowClockInCondition
        {
            get { return isShowClockInCondition; }
            set { Set(ref isShowClockInCondition, value); }
        }

        /// <summary>
        /// 是否打卡成功
        /// </summary>
        public bool IsClockIn { get; set; }

        /// <summary>
        /// 是否达到打卡条件
        /// </summary>
        public bool IsReach { get; set; }

        private int maxCourseScore;
        /// <summary>
        /// 最大课程评分
        /// </summary>
        public int MaxCourseScore
        {
            get { return maxCourseScore; }
            set { Set(ref maxCourseScore, value); }
        }

        private int finishTotalCourse;
        /// <summary>
        /// 完成课程总数
        /// </summary>
        public int FinishTotalCourse
        {
            get { return finishTotalCourse; }
            set { Set(ref finishTotalCourse, value); }
        }

        private int continueClockInDays;
        /// <summary>
        /// 连续打卡天数
        /// </summary>
        public int ContinueClockInDays
        {
            get { return continueClockInDays; }
            set { Set(ref continueClockInDays, value); }
        }

        private int maxContinueClockInDays;
        /// <summary>
        /// 最长连续打卡天数
        /// </summary>
        public int MaxContinueClockInDays
        {
            get { return maxContinueClockInDays; }
            set { Set(ref maxContinueClockInDays, value); }
        }

        private int clockInTotalDays;
        /// <summary>
        /// 累计打卡天数
        /// </summary>
        public int ClockInTotalDays
        {
            get { return clockInTotalDays; }
            set { Set(ref clockInTotalDays, value); }
        }

        private string todayDate;
        /// <summary>
        /// 今天日期
        /// </summary>
        public string TodayDate
        {
            get { return todayDate; }
            set { Set(ref todayDate, value); }
        }

        /// <summary>
        /// 打卡
        /// </summary>
        /// <returns></returns>
        public async Task TodayClockIn()
        {
            // The button only triggers the check while its text is "打卡"; once a clock-in succeeds
            // the text becomes "已打卡" and further clicks do nothing.
            if (ClockInText == "打卡")
            {
                await CheckClockInCondition();
            }
        }

        /// <summary>
        /// 前往学习
        /// </summary>
        /// <returns></returns>
        public async Task GoToStudy()
        {
            // The condition panel is hidden before navigating back, so it is not left showing.
            ClockInConditionCloseClick();
            await BackPageOperate();
        }

        /// <summary>
        /// 关闭打卡条件界面
        /// </summary>
        public void ClockInConditionCloseClick()
        {
            IsShowClockInCondition = false;
        }

        protected override async Task OnInitialize()
        {
            TodayDate = $"今天是{DateTime.Now:yyyy年MM月dd日}";
            // The text depends only on the IsClockIn value supplied before initialization;
            // CheckClockInCondition later switches it to "已打卡" only when a clock-in call succeeds.
            ClockInText = IsClockIn ? "已打卡" : "打卡";
            LoadingOperate("加载中");
            // Statistics load before the check so that ClockInTotalDays already holds the current
            // total, which the clock-in response is compared against.
            await LoadClockInSuccess();
            await CheckClockInCondition();
            LoadingOperate();
        }

        /// <summary>
        /// 检查打卡条件
        /// </summary>
        /// <returns></returns>
        private async Task CheckClockInCondition()
        {
            // When already clocked in, neither the service call nor the condition panel happens.
            if (IsClockIn)
                return;
            if (IsReach)
            {
                var res = await DataHandle(() => CourseService.ServiceInstance.CourseClockIn());
                // Success is judged by the total growing: a stored 10 and a returned 11 counts as
                // clocked in. A returned 10, a null response or null Data falls through to the
                // failure message, with an empty reason when res is null.
                if (res?.Data != null && res.Data.TotalDay > ClockInTotalDays)
                {
                    ClockInTotalDays = res.Data.TotalDay;
                    // The longest streak only grows: a returned ContinueDay of 5 against a stored
                    // 7 keeps 7.
                    MaxContinueClockInDays = res.Data.ContinueDay > MaxContinueClockInDays ? res.Data.ContinueDay : MaxContinueClockInDays;
                    FinishTotalCourse = res.Data.ListenNum;
                    MaxCourseScore = res.Data.MaxPoint;
                    // Every medal item's progress is raised by one locally instead of reloading
                    // the lists; null lists are skipped.
                    ContinueReachList?.ForEach(p => p.ClockInDays += 1);
                    TotalReachList?.ForEach(p => p.ClockInDays += 1);

                    ClockInText = "已打卡";
                    // Other view models receive the new total through the event aggregator on the
                    // UI thread.
                    await EventAggregator.PublishOnUIThreadAsync(new CourseClockInTran
                    {
                        IsClockInSuccess = true,
                        TotalClockInDays = ClockInTotalDays
                    });
                }
                else
                    NotifyInfo("打卡失败," + res?.Msg, false);
            }
            else
            {
                // Counters are reset first so that an empty cache leaves zero and false.
                // IsMoreSixtyScore is not reset and keeps its earlier value when no logs are
                // found.
                FinishCourseCount = 0;
                IsFinishCourse = false;
                // Reads the cached video logs whose cache name begins with "VideoTopicLog_".
                var data = await GetContentInfo<CourseVideoLogDataInfoEx>(p => p.CacheName.StartsWith("VideoTopicLog_"));
                if (data?.Count > 0)
                {
                    // A log counts for today when its converted timestamp and the current time
                    // give the same "yyyy-MM-dd" string.
                    var finishData =  data.Where(p=>p.LogInfo.Timestamp.UnixTimeToDataTime(true).ToString("yyyy-MM-dd") == DateTime.Now.ToString("yyyy-MM-dd"));
                    FinishCourseCount = finishData?.Count() ?? 0;
                    IsFinishCourse = FinishCourseCount > 0;
                    // True when any of today's logs has a TotalScore of 60 or more; exactly 60
                    // qualifies.
                    IsMoreSixtyScore = finishData.Count(p => p.LogInfo.TotalScore >= 60) > 0;
                }
                // The panel opens whether or not any logs were found, showing which conditions are
                // still unmet.
                IsShowClockInCondition = true;
            }
        }

        /// <summary>
        /// When the response or its Data is null, nothing changes. Otherwise the totals are copied
        /// and each medal entry is mapped into a CourseClockInStatisticsInfo, where IsGet == 1
        /// marks a medal as reached.
        /// </summary>
        private async Task LoadClockInSuccess()
        {
            var res = await DataHandle(() => CourseService.ServiceInstance.GetCourseClockInDataInfo(1));
            if (res?.Data != null)
            {
                ClockInTotalDays = res.Data.TotalDay;
                MaxContinueClockInDays = res.Data.MaxContinue;
                FinishTotalCourse = res.Data.ListenNum;
                MaxCourseScore = res.Data.MaxPoint;
                // Continuous-streak medals all take ContinueDay as their progress, while the total
                // medals below take TotalDay; a null medal list leaves the property null.
                ContinueReachList = res.Data.MedalList?.Select(p => new CourseClockInStatisticsInfo
                {
                    IconUrl = p.MedalImage,
                    IsReach = p.IsGet == 1,
                    WantDays = p.NeedDay,
                    ClockInDays = res.Data.ContinueDay
                }).ToBindableCollection();
                TotalReachList = res.Data.TotalMedalList?.Select(p => new CourseClockInStatisticsInfo
                {
                    IconUrl = p.MedalImage,
                    IsReach = p.IsGet == 1,
                    WantDays = p.NeedDay,
                    ClockInDays = res.Data.TotalDay
                }).ToBindableCollection();
            }
        }
    }
}
