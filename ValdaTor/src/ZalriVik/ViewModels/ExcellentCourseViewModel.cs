using Caliburn.Micro;
using QuaroDor;
using ValdaTor;
using ValdaTor.ViewModels;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ZalriVik.ViewModels
{
    /// <summary>
    /// 精品课程视图模型
    /// </summary>
    /// <remarks>
    /// The excellent-course home: a tab per boutique category (the first tab, 精选, is the home
    /// itself with its topics and hot courses). Choosing a category shows that category's courses,
    /// with its kind filter, as the active child; a topic opens its courses in a new window and a
    /// course opens the programme detail.
    /// </remarks>
    public class ExcellentCourseViewModel : ViewModelBase
    {
        #region 绑定属性

        /// <summary>
        /// 分类列表
        /// </summary>
        private BindableCollection<BoutiqueCourseCategoryInfo> categoryList;
        /// <summary>
        /// 分类列表（首项为精选）
        /// </summary>
        public BindableCollection<BoutiqueCourseCategoryInfo> CategoryList
        {
            get { return categoryList; }
            set { Set(ref categoryList, value); }
        }

        /// <summary>
        /// 分类选中索引
        /// </summary>
        private int selectedCategoryIndex;
        /// <summary>
        /// 分类选中索引
        /// </summary>
        public int SelectedCategoryIndex
        {
            get { return selectedCategoryIndex; }
            set { Set(ref selectedCategoryIndex, value); }
        }

        /// <summary>
        /// 是否显示精选首页
        /// </summary>
        private bool isShowHome;
        /// <summary>
        /// 是否显示精选首页
        /// </summary>
        public bool IsShowHome
        {
            get { return isShowHome; }
            set { Set(ref isShowHome, value); }
        }

        /// <summary>
        /// 专题列表
        /// </summary>
        private BindableCollection<BoutiqueCourseTopicInfo> topicList;
        /// <summary>
        /// 专题列表
        /// </summary>
        public BindableCollection<BoutiqueCourseTopicInfo> TopicList
        {
            get { return topicList; }
            set { Set(ref topicList, value); }
        }

        /// <summary>
        /// 热门课程
        /// </summary>
        private BindableCollection<BoutiqueCourseItemInfoEx> hotCourseList;
        /// <summary>
        /// 热门课程
        /// </summary>
        public BindableCollection<BoutiqueCourseItemInfoEx> HotCourseList
        {
            get { return hotCourseList; }
            set { Set(ref hotCourseList, value); }
        }

        #endregion

        #region 事件

        /// <summary>
        /// 选中分类
        /// </summary>
        public async Task SelectedCategory()
        {
            if (SelectedCategoryIndex < 0 || CategoryList == null || SelectedCategoryIndex >= CategoryList.Count) return;
            // Only one category page is kept: the previous one is closed before the next opens,
            // so each choice loads afresh.
            await DeleteView(Items.SingleOrDefault(p => p is ExcellentCourseCategoryViewModel), true);
            IsShowHome = SelectedCategoryIndex == 0;
            if (!IsShowHome)
            {
                var info = CategoryList[SelectedCategoryIndex];
                await NavigationToView(new ExcellentCourseCategoryViewModel
                {
                    CategoryId = info.CategoryId,
                    CategoryName = info.CategoryName,
                    IsWantFilter = true
                }, true);
            }
        }

        /// <summary>
        /// 选中专题
        /// </summary>
        public async Task SelectedTopicInfo(BoutiqueCourseTopicInfo info)
        {
            if (info != null)
            {
                await NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new ExcellentCourseCategoryViewModel
                    {
                        CategoryId = info.TopicId,
                        CategoryName = info.TopicName,
                        IsTopic = true,
                        IsWantFilter = false,
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920d
                }, true);
            }
        }

        /// <summary>
        /// 选中课程
        /// </summary>
        public async Task SelectedCourseInfo(BoutiqueCourseItemInfoEx info)
        {
            if (info != null)
            {
                await NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new ProgramDetailViewModel
                    {
                        ProgramId = info.CourseInfo.CatId,
                        ProgramType = info.CourseInfo.Type,
                        ProgramDetailType = info.CourseInfo.DirType == 0 ? 1 : 2,
                        IsDesc = info.CourseInfo.IsBook == 0,
                        IsDouble = info.CourseInfo.DirType == 2,
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920d
                }, true);
            }
        }

        /// <summary>
        /// 大小变化
        /// </summary>
        public void WindowSizeChanged(SizeChangedEventArgs args)
        {
            args.Handled = true;
            // The same 920 breakpoint and widths as the category page.
            HotCourseList?.ForEach(p => p.ItemWidth = args.NewSize.Width > 920d ? 476 : 412);
        }

        #endregion

        #region 基类重写

        protected override async Task OnInitialize()
        {
            IsShowHome = true;
            await LoadingDataOperateInfo(LoadBoutiqueCourseHomeInfo(), "加载中");
        }

        #endregion

        #region 业务处理

        /// <summary>
        /// 加载精品课首页
        /// </summary>
        private async Task LoadBoutiqueCourseHomeInfo()
        {
            // The cached home is shown when the request fails or returns nothing.
            var homeInfo = await GetContentInfo<BoutiqueCourseHomeDataInfo>("BoutiqueCourseHome");
            var res = await DataHandle(() => CourseService.ServiceInstance.GetBoutiqueCourseHomeInfo(), true);
            if (res?.Data != null)
            {
                homeInfo = res.Data;
                await SaveContentInfo(res.Data, "BoutiqueCourseHome");
            }
            if (homeInfo == null) return;

            var cList = new List<BoutiqueCourseCategoryInfo> { new BoutiqueCourseCategoryInfo { CategoryId = 0, CategoryName = "精选" } };
            if (homeInfo.CategoryList?.Count > 0) cList.AddRange(homeInfo.CategoryList);
            CategoryList = cList.ToBindableCollection();
            SelectedCategoryIndex = 0;
            TopicList = homeInfo.TopicList?.ToBindableCollection();
            HotCourseList = homeInfo.HotList?.Select(p => new BoutiqueCourseItemInfoEx
            {
                CourseInfo = p,
                PayShowText = $"{p.Price:C2}",
                UpdateText = p.IsFinish == (int)IsFinish.完结 ? $"共{p.Num}期" : $"已更新{p.Num}期",
                ItemWidth = CurrentView?.ActualWidth > 920d ? 476 : 412
            }).ToBindableCollection();
        }

        #endregion
    }
}
