/*
 * Loads the category groups, each with its own category list, and opens a chosen category in a new
 * window. OnInitialize creates the bound collection and runs LoadCategoryInfoList together with a
 * loading text. That method reads a locally cached copy, replaces it with the service's answer
 * when that answer is non-empty, saves the new copy, and maps each entry for display.
 * SelectedCategoryInfo picks a sub-category view or an article-list view from the item's IsChild
 * flag.
 */
using Caliburn.Micro;
using QuaroDor;
using ValdaTor;
using ValdaTor.ViewModels;
using RenraVex;
using RaldaVel;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ZalriVik.ViewModels
{
    /// <summary>
    /// 分类数据视图模型
    /// </summary>
    public class CategoryViewModel : ViewModelBase
    {
        #region 成员属性

        private BindableCollection<CategoryItemInfo> categoryItemList;

        public BindableCollection<CategoryItemInfo> CategoryItemList
        {
            get { return categoryItemList; }
            set { Set(ref categoryItemList, value); }
        }

      
        #endregion

        #region 选中交互命令
        public async Task SelectedCategoryInfo(CategoryItemInfoRes info)
        {
            if (info != null)
            {
                // IsChild is cast to the IsChild enum; True opens CategorySubViewModel, and any
                // other value opens CategoryDetailViewModel with the same id and name.
                if ((IsChild)info.IsChild == IsChild.True)
                {
                    // The window is maximized when the current window is wider than 920.
                    var vm = new OtherContentViewModel()
                    {
                        ShowViewModel = new CategorySubViewModel()
                        {
                            CategoryId = info.CatId,
                            CategoryName = info.CatName,
                            IsNewWindow = true
                        },
                        IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                    };
                    await NavigationToWindow(vm, true);
                }
                else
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
        }
        #endregion

        #region 加载数据

        protected override Task OnInitialize()
        {
            CategoryItemList = new BindableCollection<CategoryItemInfo>();
            // OnInitialize returns the task of the wrapper call, which receives the load task and
            // the loading text.
            return LoadingDataOperateInfo(LoadCategoryInfoList(), "加载中");
        }

        private async Task LoadCategoryInfoList()
        {
            // The cached copy is read first, so the list still fills when the service call fails
            // or returns nothing.
            var hcList = await GetContentInfo<System.Collections.Generic.List<CategoryDataItemRes>>("HomeCategory");
            var res = await DataHandle(() => CourseService.ServiceInstance.GetCategoryInfoList(), true);
            if (res?.Data?.Count > 0)
            {
                // Only a non-empty response replaces and re-saves the cache, so an empty answer
                // never overwrites earlier data.
                hcList = res.Data;
                await SaveContentInfo(res.Data, "HomeCategory");
            }
            // If both the cache and the service give nothing, the collection stays empty.
            if (hcList?.Count > 0)
            {
                CategoryItemList.AddRange(hcList.Select(p => new CategoryItemInfo()
                {
                    Title = p.CatName,
                    IconUrl = $"/Images/{p.CatId}.png",
                    CategoryList = p.CategoryList.ToBindableCollection()
                }));
            }
        }

        #endregion
    }
}
