/*
 * Shows a paged, filterable list of audio courses, lets the user follow or unfollow a course, and
 * opens a course in a new window. On initialization the filter groups and the first page of
 * courses load together. Choosing a filter item resets paging and reloads from page one, and each
 * load-more request fetches the next page of 20 using the remembered filter. Follow changes are
 * published as CourseDataItemInfoEx messages. This class also handles that message, so a change
 * made here or in an opened course window updates the matching list entry by course id.
 */
using Caliburn.Micro;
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
using System.Windows.Input;

namespace ZalriVik.ViewModels
{
    public class CourseAudioMoreViewModel : ViewModelBase, IHandle<CourseDataItemInfoEx>
    {
        /// <summary>
        /// One-based page most recently requested. LoadFilterDataList reads it for the request, and
        /// a value of 1 makes the loader rebuild the list.
        /// </summary>
        private int pageIndex = 1;
        /// <summary>
        /// Total page count the server reports with the first page; it stays 0 until a non-empty
        /// first page arrives.
        /// </summary>
        private int pageCount = 0;
        /// <summary>
        /// Filter item last chosen in SelectedTypeInfo. While it is null, load-more requests pass
        /// -1 for both filter arguments.
        /// </summary>
        private CourseFilterTypeInfo currentInfo;

        public CourseAudioMoreViewModel() : base()
        {
            EventAggregator.SubscribeOnPublishedThread(this);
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

        private BindableCollection<CourseDataItemInfoEx> filterDataList;
        public BindableCollection<CourseDataItemInfoEx> FilterDataList
        {
            get { return filterDataList; }
            set
            {
                Set(ref filterDataList, value);
            }
        }

        private BindableCollection<CourseFilterDataInfoEx> filterTypeList;
        public BindableCollection<CourseFilterDataInfoEx> FilterTypeList
        {
            get { return filterTypeList; }
            set
            {
                Set(ref filterTypeList, value);
            }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set
            {
                Set(ref title, value);
            }
        }

        /// <summary>
        /// 关注或取消关注
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task AttentionOperate(CourseDataItemInfoEx info, MouseButtonEventArgs args)
        {
            // Marks the WPF mouse event handled so it stops bubbling to parent elements.
            args.Handled = true;

            if (info != null)
            {
                LoadingOperate("处理中");
                // Sends the desired new state: converting the negated flag gives 1 when the course
                // is not yet followed and 0 when it is.
                var response = await CourseService.ServiceInstance.AttentionOperate(info.CoursesDataInfo.CourseId, Convert.ToInt32(!info.IsAttention));

                if (CheckIsHandleData(response, true, true))
                {
                    // The local flag flips only after the response passes CheckIsHandleData, so a
                    // rejected request leaves the entry unchanged.
                    info.IsAttention = !info.IsAttention;

                    if (info.IsAttention)
                    {
                        NotifyInfo("关注成功", false);
                    }
                    else
                    {
                        NotifyInfo("取消关注成功", false);
                    }

                    // HandleAsync in this instance and any other subscriber receive the item and
                    // sync their copies by course id.
                    await EventAggregator.PublishOnUIThreadAsync(info);
                }

                LoadingOperate("");
            }
        }
        /// <summary>
        /// 选中项处理
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task SelectedAudioItemInfo(CourseDataItemInfoEx info)
        {
            if (info != null)
            {
                // IsNotify makes the unit view model publish its follow changes back here, and the
                // new window starts maximized when the current one is wider than 920.
                await NavigationToWindow(new OtherContentViewModel()
                {
                    ShowViewModel = new CourseAudioUnitViewModel()
                    {
                        CourseInfo = info,
                        IsNotify = true,
                        IsNewWindow=true
                    },
                    IsMaximize=Window.GetWindow(CurrentView).ActualWidth>920
                }); 
            }
        }
        /// <summary>
        /// 加载更多
        /// </summary>
        public async Task ListDataLoading()
        {
            // Advances to the next page before loading, e.g. from 1 to 2 on the first load-more.
            pageIndex = ++pageIndex;

            await LoadFilterDataList(currentInfo?.FilterTypeId ?? -1, currentInfo?.OpType ?? -1);

            // Setting true and straight back to false gives bound views two change notifications
            // per finished load.
            IsDataLoaded = true;

            IsDataLoaded = false;

            // E.g. with pageCount 3, the second load-more reaches page 3 and marks everything
            // loaded.
            if (pageIndex >= pageCount)
            {
                IsAllDataLoaded = true;
            }
        }
        /// <summary>
        /// 过滤操作项
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task SelectedTypeInfo(CourseFilterTypeInfo info)
        {
            if (info != null)
            {
                currentInfo = info;
                // LoadFilterTypeList copied each group's OpType into its items' FilterTypeId, so
                // this picks every other group that still has a selection. Only the chosen item's
                // group keeps its selection.
                var alreayItems = FilterTypeList?.Where(p => p.SelectedItemIndex > -1 && p.CourseInfo.OpType != info.FilterTypeId);

                if (alreayItems != null && alreayItems.Count() > 0)
                {
                    alreayItems.ForEach(p =>
                    {
                        p.SelectedItemIndex = -1;
                    });
                }

                pageIndex = 1;
                pageCount = 0;

                IsAllDataLoaded = false;

                // Cleared first because the loader leaves the list untouched on an empty response,
                // so a filter with no results shows an empty list.
                FilterDataList?.Clear();

                await LoadingDataOperateInfo(LoadFilterDataList(info.FilterTypeId, info.OpType));
            }
        }

        protected override Task OnInitialize()
        {
            // Both requests run concurrently, with the loader's defaults of -1, -1 and page 1.
            return LoadingDataOperateInfo(Task.WhenAll(new List<Task>() { LoadFilterTypeList(), LoadFilterDataList() }));
        }

        public async Task HandleAsync(CourseDataItemInfoEx message, CancellationToken cancellationToken)
        {
            if (message?.CoursesDataInfo != null)
            {
                // SingleOrDefault yields null when no entry has the course id and throws if more
                // than one does.
                var modelInfo = FilterDataList?.SingleOrDefault(p => p.CoursesDataInfo.CourseId == message.CoursesDataInfo.CourseId);

                if (modelInfo != null)
                    modelInfo.IsAttention = message.IsAttention;
            }

            await Task.Delay(1);
        }

        /// <summary>
        /// Maps level codes "1" to "5" to labels from 初级 to 高级. Any other value, including null,
        /// becomes an empty string.
        /// </summary>
        private string GetLevelText(string level)
        {
            switch (level)
            {
                case "1":
                    return "初级";
                case "2":
                    return "初中级";
                case "3":
                    return "中级";
                case "4":
                    return "中高级";
                case "5":
                    return "高级";
                default:
                    return "";
            }
        }

        private async Task LoadFilterDataList(int opType = -1, int opValue = -1)
        {
            var response = await DataHandle(() =>
            {
                return CourseService.ServiceInstance.GetCourseFilterDataList(opType, opValue, pageIndex, 20);
            }, true);

            // A null or empty response changes neither the list nor pageCount.
            if (response?.Data?.Count > 0)
            {
                if (pageIndex == 1)
                {
                    // Only a first page sets pageCount and replaces the collection; later pages
                    // append to it.
                    pageCount = response.PageCount;
                    FilterDataList = new BindableCollection<CourseDataItemInfoEx>();
                    FilterDataList.Clear();
                }

                foreach (var item in response.Data)
                {
                    // Overwrites the server's level code in place, so afterwards the item holds
                    // only the label.
                    item.CourseLevel = GetLevelText(item.CourseLevel);

                    FilterDataList.Add(new CourseDataItemInfoEx()
                    {
                        CoursesDataInfo = item,
                        IsAttention = item.IsAttention == "1"
                    });
                }
            }
        }

        private async Task LoadFilterTypeList()
        {
            var response = await DataHandle(() =>
            {
                return CourseService.ServiceInstance.GetCourseFilterTypeList();
            }, true);

            if (response?.Data.Count > 0)
            {
                FilterTypeList = new BindableCollection<CourseFilterDataInfoEx>();

                foreach (var item in response.Data)
                {
                    // Stamps each item with its group's OpType so that SelectedTypeInfo can tell
                    // which group a chosen item belongs to.
                    item.FilterTypeList?.ForEach(p => p.FilterTypeId = item.OpType);

                    // SelectedItemIndex -1 means nothing in the group is selected.
                    FilterTypeList.Add(new CourseFilterDataInfoEx()
                    {
                        CourseInfo = item,
                        SelectedItemIndex = -1
                    });
                }
            }
        }
    }
}
