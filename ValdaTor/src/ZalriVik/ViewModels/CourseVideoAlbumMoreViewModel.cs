/*
 * Lists course topics page by page, filtered by category. OnInitialize only loads the categories:
 * it puts an all-categories entry with Id -1 first and selects index 0. SelectedCategoryInfo then
 * stores the chosen id in cId, resets paging and loads page 1, and ListDataLoading appends later
 * pages. Item sizes follow the view width, with 920 as the threshold both when items are created
 * and on resize. Choosing a topic opens CourseTopicDetailViewModel in a new window.
 */
using Caliburn.Micro;
using ValdaTor;
using ValdaTor.ViewModels;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ZalriVik.ViewModels
{
    public class CourseVideoAlbumMoreViewModel : ViewModelBase
    {
        /// <summary>
        /// 是否加载完全部数据
        /// </summary>
        private bool isAllDataLoaded;

        public bool IsAllDataLoaded
        {
            get => isAllDataLoaded;
            set => Set(ref isAllDataLoaded, value);
        }

        /// <summary>
        /// 数据是否加载中
        /// </summary>
        private bool isDataLoaded;

        public bool IsDataLoaded
        {
            get => isDataLoaded;
            set => Set(ref isDataLoaded, value);
        }

        /// <summary>
        /// 专辑列表
        /// </summary>
        private BindableCollection<CourseTopicItemInfoEx> topicList;

        public BindableCollection<CourseTopicItemInfoEx> TopicList
        {
            get => topicList;
            set => Set(ref topicList, value);
        }

        /// <summary>
        /// 选择的分类的索引
        /// </summary>
        private int selectedCatIndex;

        public int SelectedCatIndex
        {
            get => selectedCatIndex;
            set => Set(ref selectedCatIndex, value);
        }

        /// <summary>
        /// 分类列表
        /// </summary>
        private BindableCollection<CourseVideoCategoryInfo> categoryList;

        public BindableCollection<CourseVideoCategoryInfo> CategoryList
        {
            get => categoryList;
            set => Set(ref categoryList, value);
        }

        /// <summary>
        /// 标题
        /// </summary>
        private string title;

        public string Title
        {
            get => title;
            set => Set(ref title, value);
        }



        private int pageCount;
        private int pageIndex = 1;
        /// <summary>
        /// cId starts at -1, the Id of the all-categories entry, and is replaced from CategoryList
        /// whenever a category is selected.
        /// </summary>
        private int cId = -1;

        public CourseVideoAlbumMoreViewModel()
        {
        }
        protected override Task OnInitialize()
        {
            // Topics are not loaded here; the first topic page comes from SelectedCategoryInfo.
            return LoadCourseCatgeoryList();
        }

        /// <summary>
        /// 选择专辑
        /// </summary>
        public async Task SelectedTopicItemInfo(CourseTopicItemInfoEx info)
        {
            if (info != null)
            {
                // IsDesc is passed as true when the topic's IsBook is 0; the detail view stores it
                // back as IsBook.
                await NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new CourseTopicDetailViewModel
                    {
                        TopicId = info.TopicItemInfo.Id,
                        CatId = info.TopicItemInfo.CatId,
                        IsDesc = info.TopicItemInfo.IsBook == 0,
                        IsNewWindow = true,
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                });
            }
        }

        /// <summary>
        /// 加载更多数据
        /// </summary>
        /// <returns></returns>
        public async Task ListDataLoading()
        {
            // With pageCount 2, a single call loads page 2 and sets IsAllDataLoaded.
            pageIndex += 1;
            await LoadCourseTopicList();
            IsDataLoaded = true;
            IsDataLoaded = false;
            if (pageIndex >= pageCount)
            {
                IsAllDataLoaded = true;
            }
        }

        /// <summary>
        /// 选择了类型
        /// </summary>
        public async Task SelectedCategoryInfo()
        {
            // An index of -1 means no selection and is ignored. A new category restarts at page 1,
            // clears the end-of-list flag and empties the current items before loading.
            if (SelectedCatIndex > -1)
            {
                pageIndex = 1;
                IsAllDataLoaded = false;
                TopicList?.Clear();
                cId = CategoryList[SelectedCatIndex].Id;
                await LoadingDataOperateInfo(LoadCourseTopicList(), "加载中");
            }
        }

        /// <summary>
        /// 窗口缩放修改列表样式
        /// </summary>
        public void WindowSizeChanged(SizeChangedEventArgs args)
        {
            // Marking the routed event handled stops it from reaching further handlers. Existing
            // items are resized in place: at a width of 1000 each gets font 18 and a 280 by 157
            // item, and at 900 font 16 and 160 by 89.
            args.Handled = true;
            TopicList?.ForEach(p =>
            {
                p.FontSize = CurrentView.ActualWidth > 920 ? 18 : 16;
                p.ItemWidth = CurrentView.ActualWidth > 920 ? 280 : 160;
                p.ItemHeight = CurrentView.ActualWidth > 920 ? 157 : 89;
                p.ItemMargin = CurrentView.ActualWidth > 920 ? "11.5,12,11.5,0" : "8,12,8,0";
            });
        }



        /// <summary>
        /// 加载视频专辑列表
        /// </summary>
        private async Task LoadCourseTopicList()
        {
            var result = await DataHandle(() => CourseService.ServiceInstance.GetCourseTopicMoreList(cId, pageIndex), true);
            // An empty or failed result leaves TopicList and pageCount untouched. After a category
            // change that returns no topics, the list stays cleared.
            if (result?.Data?.Count > 0)
            {
                if (pageIndex == 1)
                {
                    pageCount = result.PageCount;
                    // Page 1 always replaces the collection with a new one, and later pages append
                    // to it.
                    TopicList = new BindableCollection<CourseTopicItemInfoEx>();
                    TopicList.Clear();
                }
                EnumerableExtension.AddRange(TopicList, result.Data.Select(p => new CourseTopicItemInfoEx
                {
                    TopicItemInfo = p,
                    IsVIP = p.IsVIP == 1,
                    FontSize = CurrentView.ActualWidth > 920 ? 18 : 16,
                    ItemWidth = CurrentView.ActualWidth > 920 ? 280 : 160,
                    ItemHeight = CurrentView.ActualWidth > 920 ? 157 : 89,
                    ItemMargin = CurrentView.ActualWidth > 920 ? "11.5,12,11.5,0" : "8,12,8,0"
                }));
            }
        }

        /// <summary>
        /// 加载视频分类列表
        /// </summary>
        private async Task LoadCourseCatgeoryList()
        {
            LoadingOperate("加载中");
            var result = await DataHandle(() => CourseService.ServiceInstance.GetCourseCategoryList(), true);
            // The loading indicator is closed before the result is checked, so it closes even when
            // no categories come back.
            LoadingOperate();
            if (result?.Data?.Count > 0)
            {
                // The all-categories entry goes first so that index 0, selected below, maps to cId
                // -1.
                CategoryList = new BindableCollection<CourseVideoCategoryInfo>
                {
                    new CourseVideoCategoryInfo{ Id = -1, TypeName = "全部" }
                };
                CategoryList.AddRange(result.Data);
                SelectedCatIndex = 0;
            }
        }
    }
}
