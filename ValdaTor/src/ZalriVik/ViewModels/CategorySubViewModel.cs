/*
 * Loads the subcategories of one category and turns each into a row of preview slots. It also has
 * two handlers that open detail windows. OnInitialize starts LoadSubCategoryList, which fills
 * SubCategoryList from the course service. A row's preview slots feed SelectedProgramInfo, and the
 * row itself feeds MoreRecommendClick. Both handlers wrap a view model in an
 * OtherContentViewModel, open it in a new window, and maximize it when the current window is wider
 * than 920.
 */
using QuaroDor;
using ValdaTor;
using RenraVex;
using RaldaVel;
using ValdaTor.ViewModels;
using System.Linq;
using Caliburn.Micro;
using System.Threading.Tasks;
using System.Windows;

namespace ZalriVik.ViewModels
{
    /// <summary>
    /// Shows each subcategory with a fixed row of three preview courses and links to its full
    /// article list.
    /// </summary>
    public class CategorySubViewModel : ViewModelBase
    {
        #region 成员属性
        /// <summary>
        /// Must be set before OnInitialize runs, because it selects which category's subcategories
        /// LoadSubCategoryList requests.
        /// </summary>
        public int CategoryId { get; set; }

        /// <summary>
        /// Stays null until a response has at least one subcategory; an empty or failed response
        /// leaves the previous value unchanged.
        /// </summary>
        private BindableCollection<CategorySubDataItemResEx> subCategoryList;

        public BindableCollection<CategorySubDataItemResEx> SubCategoryList
        {
            get { return subCategoryList; }
            set { Set(ref subCategoryList, value); }
        }

        private string categoryName;

        public string CategoryName
        {
            get { return categoryName; }
            set { Set(ref categoryName, value); }
        }

        #endregion

        #region 交互命令

        /// <summary>
        /// The argument is one preview slot, and its SubItemInfo supplies the program id (taken
        /// from its CategoryId), the type and the layout flags. DirType 0 gives detail type 1 and
        /// any other value gives 2, so DirType 2 gives detail type 2 with IsDouble true.
        /// </summary>
        public async Task SelectedProgramInfo(CategorySubItemResEx info)
        {
            if (info != null)
            {
                var vm = new OtherContentViewModel()
                {
                    ShowViewModel = new ProgramDetailViewModel()
                    {
                        ProgramId = info.SubItemInfo.CategoryId,
                        ProgramType = info.SubItemInfo.Type,
                        ProgramDetailType = info.SubItemInfo.DirType==0? 1:2,
                        IsDesc = info.SubItemInfo.IsBook == 0,
                        IsDouble = info.SubItemInfo.DirType == 2,
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                };
                await NavigationToWindow(vm, true);
            }

        }

        /// <summary>
        /// Opens the full list for one subcategory, passing the row's CatId and CatName.
        /// CategoryDetailViewModel then loads its own pages of 20.
        /// </summary>
        public async Task MoreRecommendClick(CategorySubDataItemResEx info)
        {
            if (info != null)
            {
                var vm = new OtherContentViewModel()
                {
                    ShowViewModel = new CategoryDetailViewModel()
                    {
                        CategoryId = info.CatId,
                        CategoryName = info.CatName,
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                };
                await NavigationToWindow(vm, true);
            }
        }
        #endregion

        #region 数据加载
        protected override Task OnInitialize()
        {
            // LoadSubCategoryList() is invoked right here, so the request is already running when
            // LoadingDataOperateInfo receives the task and its loading text.
            return LoadingDataOperateInfo(LoadSubCategoryList(), "加载中");
        }

        private async Task LoadSubCategoryList()
        {
            // A null result or empty Data skips the whole update below.
            var res = await DataHandle(() => CourseService.ServiceInstance.GetCategorySubDataItemList(CategoryId), true);
            // For example, a subcategory whose items have Types 6, 1 and 3 is kept. Its first two
            // slots show the Type 1 and Type 3 items, and the third slot is null and hidden.
            if (res?.Data?.Count > 0)
            {
                // A subcategory is kept only if at least one of its items has a Type other than 6.
                // A null CategoryList is dropped too, because Count(...) > 0 is false for null.
                SubCategoryList = res.Data.Where(p =>p.CategoryList?.Count(c=>c.Type!=6)>0)?.Select(p => new CategorySubDataItemResEx()
                {
                    CatId = p.CatId,
                    CatName = p.CatName,
                    CatType = p.Type,
                    CategoryList = new BindableCollection<CategorySubItemResEx>(){ new CategorySubItemResEx()
                    {
                        // Three slots are always created so the layout stays fixed; missing items
                        // are null with IsShow false. The previews take the first three items whose
                        // Type is not 6.
                        SubItemInfo = p.CategoryList.Where(c => c.Type != 6).ElementAtOrDefault(0),
                        IsShow = p.CategoryList.Where(c => c.Type != 6).ElementAtOrDefault(0) != null
                    },
                    new CategorySubItemResEx()
                    {
                        SubItemInfo = p.CategoryList.Where(c => c.Type != 6).ElementAtOrDefault(1),
                        IsShow = p.CategoryList.Where(c => c.Type != 6).ElementAtOrDefault(1) != null
                    },new CategorySubItemResEx()
                    {
                        SubItemInfo = p.CategoryList.Where(c => c.Type != 6).ElementAtOrDefault(2),
                        IsShow = p.CategoryList.Where(c => c.Type != 6).ElementAtOrDefault(2) != null
                    }
                    }
                }).ToBindableCollection();
            }
        }
        #endregion
    }
}
