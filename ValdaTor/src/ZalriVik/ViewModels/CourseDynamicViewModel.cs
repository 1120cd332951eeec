/*
 * Shows a paged feed of course dynamics. Initialization creates an empty list and loads page 1, 20
 * items per page, under a loading indicator; each ListDataLoading call advances the page and
 * appends the next batch. Every item is wrapped with a difficulty label from its level and a
 * relative time from its timestamp. Selecting an item opens its video detail in a new window.
 */
using System;
using System.Collections.Generic;
using QuaroDor;
using ValdaTor;
using ValdaTor.ViewModels;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using System.Threading.Tasks;
using Caliburn.Micro;
using ZalriVik.Views;
using System.Linq;
using System.Windows;
using Application = System.Windows.Application;
using RenraVex.Tables;

namespace ZalriVik.ViewModels
{
    /// <summary>
    /// 课程动态
    /// </summary>
    public class CourseDynamicViewModel : ViewModelBase
    {

        private bool isAllDataLoaded;
        /// <summary>
        /// 数据全部加载完毕（表格数据）
        /// </summary>
        public bool IsAllDataLoaded
        {
            get { return isAllDataLoaded; }
            set { Set(ref isAllDataLoaded, value); }
        }

        private bool isDataLoaded;
        /// <summary>
        /// 数据加载完毕
        /// </summary>
        public bool IsDataLoaded
        {
            get { return isDataLoaded; }
            set { Set(ref isDataLoaded, value); }

        }

        private BindableCollection<CourseDynamicItemInfoEx> dynamicList;

        public BindableCollection<CourseDynamicItemInfoEx> DynamicList
        {
            get { return dynamicList; }
            set { Set(ref dynamicList, value); }
        }

        /// <summary>
        /// Pages are 1-based; ListDataLoading increments this before loading.
        /// </summary>
        private int pageIndex = 1;

        /// <summary>
        /// Taken only from the first page's response; it stays 0 if page 1 returned no data.
        /// </summary>
        private int pageCount;

        /// <summary>
        /// 查看视频详情
        /// </summary>
        /// <returns></returns>
        public async Task SelectedDynamicInfo(CourseDynamicItemInfoEx info)
        {
            if (info != null)
            {
                await NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new CourseVideoDetailViewModel
                    {
                        VideoId = info.DynamicInfo.Vid,
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                });
            }
        }

        public async Task ListDataLoading()
        {
            pageIndex += 1;
            await LoadDynamicList();
            // Setting true then false raises two change notifications, so a bound view can react
            // to the end of a load while the flag stays false.
            IsDataLoaded = true;
            IsDataLoaded = false;

            // With pageCount 3, the second call leaves pageIndex at 3 and marks everything loaded.
            if (pageIndex >= pageCount)
            {
                /*已经全部加载完毕*/
                IsAllDataLoaded = true;
            }
        }


        protected override Task OnInitialize()
        {
            // The collection must exist before the first load, because LoadDynamicList appends to
            // it.
            DynamicList = new BindableCollection<CourseDynamicItemInfoEx>();
            return LoadingDataOperateInfo(LoadDynamicList(), "加载中");
        }

        /// <summary>
        /// 计算评论时间
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private string CalculateCommentTime(long time)
        {
            // For example, 30 hours ago gives a "MM-dd HH:mm" date, 90 minutes gives "1小时前", and
            // 45 seconds gives "45秒前". Exactly 24 hours is not above 24, so it shows "24小时前".
            var nowTime = DateTime.Now - time.UnixTimeToDataTime(false);
            if (nowTime.TotalHours > 24)
            {
                return time.UnixTimeToDataTime(false).ToString("MM-dd HH:mm");
            }
            if (nowTime.TotalHours > 1)
            {
                return $"{(int)nowTime.TotalHours}小时前";
            }
            if (nowTime.TotalMinutes > 1)
            {
                return $"{(int)nowTime.TotalMinutes}分钟前";
            }

            return $"{(int)nowTime.TotalSeconds}秒前";
        }

        private string GetLevelText(int level)
        {
            // Levels 1 to 5 map to labels from easiest to hardest; any other value gives an empty
            // string.
            return level switch
            {
                1 => "容易",
                2 => "偏易",
                3 => "适中",
                4 => "偏难",
                5 => "困难",
                _ => string.Empty,
            };
        }

        private async Task LoadDynamicList()
        {
            var res = await DataHandle(() => CourseService.ServiceInstance.GetCourseDynamicList(pageIndex, 20));

            if (res?.Data?.Count > 0)
            {
                // Only page 1 sets pageCount, so later responses cannot change the end point.
                if (pageIndex == 1)
                    pageCount = res.PageCount;
                DynamicList.AddRange(res.Data.Select(p => new CourseDynamicItemInfoEx
                {
                    DynamicInfo = p,
                    LevelTitle = GetLevelText(p.Level),
                    TimeTitle = CalculateCommentTime(p.DateLine)
                }));
            }
        }
    }
}
