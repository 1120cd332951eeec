/*
 * Shows the signed-in user's speaking works as a paged list, 20 per page, and opens a work's
 * result in a new window when one is chosen. OnInitialize loads page 1 under a loading indicator.
 * WorkListDataLoading advances the shared pageIndex and appends the next page until pageCount,
 * which comes from the first page, is passed; it then sets IsAllWorkDataLoaded.
 */
using System.Threading.Tasks;
using System.Windows;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using System;

namespace ValdaTor.ViewModels
{
    public class SpeakingMyWorksViewModel : ViewModelBase
    {
        #region 声明变量

        /// <summary>
        /// Total pages, taken only from the first page's reply. It stays 0 if page 1 is empty, so
        /// the first further load request goes straight to IsAllWorkDataLoaded.
        /// </summary>
        int pageCount;
        bool isAllWorkDataLoaded;
        bool isWorkDataLoaded;
        bool isExistsWorkList;
        Caliburn.Micro.BindableCollection<CourseMyWorkInfo> workList;

        #endregion

        #region 属性变更

        /// <summary>
        /// 是否显示全部作品数据
        /// </summary>
        public bool IsAllWorkDataLoaded
        {
            get { return isAllWorkDataLoaded; }
            set { Set(ref isAllWorkDataLoaded, value); }
        }

        /// <summary>
        /// 是否正在加载作品数据
        /// </summary>
        public bool IsWorkDataLoaded
        {
            get { return isWorkDataLoaded; }
            set { Set(ref isWorkDataLoaded, value); }
        }

        /// <summary>
        /// 是否存在作品列表
        /// </summary>
        public bool IsExistsWorkList
        {
            get { return isExistsWorkList; }
            set { Set(ref isExistsWorkList, value); }
        }       

        /// <summary>
        /// 作品列表
        /// </summary>
        public Caliburn.Micro.BindableCollection<CourseMyWorkInfo> WorkList
        {
            get { return workList; }
            set { Set(ref workList, value); }
        }

        #endregion

        #region 口语作品点击

        public async Task SelectedWorkInfo(CourseMyWorkInfo info)
        {
            if (info != null)
            {
                await CloseMediaView();
                // The result window opens maximized when the current window is wider than 920.
                await NavigationToWindow(new OtherContentViewModel { ShowViewModel = new SpeakingWorkResultViewModel { NickName = AppConfigDataInfo.UserName, RecordId = info.RecordId, CategoryId = info.CatId, IsNewWindow = true }, IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920 }, true);
            }
        }

        #endregion

        #region 作品列表数据加载

        public async Task WorkListDataLoading()
        {
            // pageIndex is advanced before the load and not rolled back. Example: with pageCount
            // 3, two calls load pages 2 and 3, and the third call makes pageIndex 4 and marks all
            // data as loaded.
            if (++pageIndex <= pageCount)
            {
                await LoadMyWorksList();
                // Raises true then false at once, a change pulse that bound views can react to
                // after each appended page.
                IsWorkDataLoaded = true;
                IsWorkDataLoaded = false;
            }
            else
            {
                IsAllWorkDataLoaded = true;
            }
        }

        #endregion

        #region 初始化

        int pageIndex = 1;

        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadMyWorksList(), "加载中");
        }

        /// <summary>
        /// 加载作品列表
        /// </summary>
        /// <returns></returns>
        async Task LoadMyWorksList()
        {
            var result = await DataHandle(() => CourseService.ServiceInstance.GetMyCourseWorkInfoList(pageIndex, 20), false);
            if (result.Data?.Count > 0)
            {
                if (WorkList == null)
                {
                    WorkList = new Caliburn.Micro.BindableCollection<CourseMyWorkInfo>();
                }

                result.Data.ForEach(p =>
                {
                    p.TimeString = CommonExtension.ToCalculateTime(p.DateLine);
                    var ts = TimeSpan.FromSeconds(p.UsedTime);
                    // CourseName is overwritten with the time used, and hours appear only when
                    // nonzero. Example: a UsedTime of 3725 gives 耗时：01:02:05, and 125 gives
                    // 耗时：02:05.
                    p.CourseName = $"耗时：{(ts.Hours > 0 ? $"{ts.Hours:D2}:" : "")}{ts.Minutes:D2}:{ts.Seconds:D2}";
                });

                EnumerableExtension.AddRange(WorkList, result.Data);
                if (pageIndex == 1)
                {
                    if (WorkList?.Count > 0)
                    {
                        pageCount = result.PageCount;
                        IsExistsWorkList = true;
                    }
                }
            }
        }

        #endregion
    }
}
