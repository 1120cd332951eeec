/*
 * Shows a paged list of course activity records for one CategoryId. Page 1 loads on
 * initialization, and one more page loads each time DynamicListDataLoading is called. Each page's
 * items get a display time string and are appended to DynamicList; the total page count and the
 * has-records flag are taken only from page 1. DynamicListDataLoading pulses IsDynamicDataLoaded
 * and sets IsAllDynamicDataLoaded once the page index reaches that count. Selecting a record
 * closes media and opens that record's speaking result in a new window.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;

namespace ValdaTor.ViewModels
{
    public class DynamicPlaceViewModel : ViewModelBase
    {

        /// <summary>
        /// 课本Id
        /// </summary>
        public int CategoryId { get; set; }

        /// <summary>
        /// 总页数
        /// </summary>
        private int pageCount;

        /// <summary>
        /// 所有加载完成标识
        /// </summary>
        private bool isAllDynamicDataLoaded;

        /// <summary>
        /// 加载完成标识
        /// </summary>
        private bool isDynamicDataLoaded;

        /// <summary>
        /// 存在动态记录
        /// </summary>
        private bool isExistsDynamicList;

        /// <summary>
        /// 下一页显示动态记录
        /// </summary>
        private BindableCollection<CourseDynamicInfo> dynamicList;
        
        /// <summary>
        /// 所有加载完成标识
        /// </summary>
        public bool IsAllDynamicDataLoaded
        {
            get => isAllDynamicDataLoaded;
            set => Set(ref isAllDynamicDataLoaded, value);
        }

        /// <summary>
        /// 加载完成标识
        /// </summary>
        public bool IsDynamicDataLoaded
        {
            get => isDynamicDataLoaded;
            set => Set(ref isDynamicDataLoaded, value);
        }

        /// <summary>
        /// 存在动态记录
        /// </summary>
        public bool IsExistsDynamicList
        {
            get => isExistsDynamicList;
            set => Set(ref isExistsDynamicList, value);
        }

        /// <summary>
        /// 下一页显示动态记录
        /// </summary>
        public BindableCollection<CourseDynamicInfo> DynamicList
        {
            get => dynamicList;
            set => Set(ref dynamicList, value);
        }

        /// <summary>
        /// 选择记录
        /// </summary>
        public async Task SelectedDynamicInfo(CourseDynamicInfo info)
        {
            // A null selection does nothing; otherwise CloseMediaView is awaited before the new
            // window is opened.
            if (info != null)
            {
                await CloseMediaView();
                // The result window is maximized only when the window holding CurrentView is wider
                // than 920, so a width of 1024 maximizes it and 800 does not.
                await NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new SpeakingWorkResultViewModel
                    {
                        NickName = info.UserName, RecordId = info.RecordId, CategoryId = info.CatId,IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                }, true);
            }
        }

        #region 页面加载触发
        
        /// <summary>
        /// 当前页码
        /// </summary>
        private int pageIndex = 1;
        public async Task DynamicListDataLoading()
        {
            // The index is advanced before loading, so the first call fetches page 2; page 1 was
            // loaded by OnInitialize.
            pageIndex++;
            
            await LoadDynamicPlaceInfoList();

            // Setting the flag to true and then straight back to false raises two change
            // notifications, so bound listeners see a pulse while the property ends up false.
            IsDynamicDataLoaded = true;
            IsDynamicDataLoaded = false;
            
            await Task.Delay(100);
            // pageCount comes only from page 1. With a pageCount of 3, the call that loads page 3
            // sets the flag. If page 1 returned nothing, pageCount stays 0 and the first call
            // marks everything loaded.
            if (pageIndex >= pageCount)
            {
                IsAllDynamicDataLoaded = true;
            }
        }

        #endregion
        
        protected override Task OnInitialize()
        {
            // The first load uses pageIndex 1, since the field starts at 1 and only
            // DynamicListDataLoading advances it.
            return LoadingDataOperateInfo(LoadDynamicPlaceInfoList());
        }

        #region 获取动态数据

        /// <summary>
        /// 获取动态数据
        /// </summary>
        private async Task LoadDynamicPlaceInfoList()
        {
            var response = await DataHandle(() => CourseService.ServiceInstance.GetCourseDynamicInfoList(CategoryId, pageIndex));
            // Null or empty Data leaves the list, the flags and pageCount unchanged.
            if (response.Data?.Count > 0)
            {
                // The collection is created lazily, so DynamicList stays null until some page
                // returns items.
                if (DynamicList == null)
                {
                    DynamicList = new BindableCollection<CourseDynamicInfo>();
                }

                response.Data.ForEach(p =>
                {
                    p.TimeString = p.DateLine.ToCalculateTime();
                });
                ((ICollection<CourseDynamicInfo>)DynamicList).AddRange(response.Data);
                
                // Only page 1 sets pageCount and IsExistsDynamicList; later pages only append.
                if (pageIndex == 1)
                {
                    if (DynamicList?.Count > 0)
                    {
                        pageCount = response.PageCount; 
                        IsExistsDynamicList = true;
                    }
                }  
            }
        }

        #endregion
    }
}
