/*
 * Lists the current maths book's lesson videos grouped by unit, loading page by page from
 * CourseService. It opens a lesson player or a unit's course detail in a separate content window.
 * Each page's groups become ProgramDetailDataInfo rows appended to UnitList. unitProgramIds
 * records the course id of each unit, so both windows receive that course id instead of the unit
 * id. Non-members are limited to audition lessons, with IsWantPay set when page 1 loads, and test
 * scores published by the lesson window update a lesson's flowers in place.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 数学同步讲解：当前教材按单元分组的讲解课，基础（CourseType 1）或拔高（CourseType 2）
    /// </summary>
    public class MathsSynchroExplainUnitViewModel : ViewModelBase, IHandle<SynchroExplainProgramInfoTran>
    {
        /// <summary>
        /// Page being loaded, starting at 1; Reload resets it and ListDataLoading advances it
        /// before loading.
        /// </summary>
        int pageIndex = 1;

        /// <summary>
        /// Total pages reported with page 1; it stays 0 when page 1 returned no data, which makes
        /// the list count as fully loaded.
        /// </summary>
        int pageCount;

        /// <summary>
        /// 每个单元所属的课程Id（单元Id → 课程Id）
        /// </summary>
        readonly Dictionary<int, int> unitProgramIds = new Dictionary<int, int>();

        public MathsSynchroExplainUnitViewModel()
        {
            // Test scores published by the lesson window light the flowers of its row.
            EventAggregator.SubscribeOnPublishedThread(this);
        }

        #region 属性

        /// <summary>
        /// 课程类型（1 基础，2 拔高）
        /// </summary>
        public int CourseType { get; set; }

        /// <summary>
        /// 教材名称
        /// </summary>
        private string courseName;
        public string CourseName
        {
            get => courseName;
            set => Set(ref courseName, value);
        }

        /// <summary>
        /// 是否需要开通（非会员只能试听）
        /// </summary>
        private bool isWantPay;
        public bool IsWantPay
        {
            get => isWantPay;
            set => Set(ref isWantPay, value);
        }

        /// <summary>
        /// 是否有讲解课
        /// </summary>
        private bool isExistsUnitList;
        public bool IsExistsUnitList
        {
            get => isExistsUnitList;
            set => Set(ref isExistsUnitList, value);
        }

        /// <summary>
        /// 是否加载完所有数据
        /// </summary>
        private bool isAllDataLoaded;
        public bool IsAllDataLoaded
        {
            get => isAllDataLoaded;
            set => Set(ref isAllDataLoaded, value);
        }

        /// <summary>
        /// 数据是否加载完成
        /// </summary>
        private bool isDataLoaded;
        public bool IsDataLoaded
        {
            get => isDataLoaded;
            set => Set(ref isDataLoaded, value);
        }

        /// <summary>
        /// 单元及其讲解课
        /// </summary>
        private BindableCollection<ProgramDetailDataInfo> unitList;
        public BindableCollection<ProgramDetailDataInfo> UnitList
        {
            get => unitList;
            set => Set(ref unitList, value);
        }

        #endregion

        #region 操作

        /// <summary>
        /// 播放一节讲解课（非会员只能播放试听课）
        /// </summary>
        public async Task SelectedItemInfo(ProgramDetailItemInfo info)
        {
            if (info != null)
            {
                // Members never hit this gate because IsWantPay is false for them; non-members can
                // open only items flagged for audition.
                if (IsWantPay && !info.IsEnableAudition)
                {
                    ShowVIPPrompt();
                    return;
                }
                // ProgramId falls back to the unit id when the unit is not in unitProgramIds, and
                // an empty thumbnail is passed as "-1". IsMaximize is true only when the host
                // window is wider than 920; with no window the lifted comparison is false.
                await NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new SynchroExplainContentViewModel
                    {
                        PlayVideoId = info.ItemId,
                        UnitId = info.GroupId,
                        ProgramId = unitProgramIds.TryGetValue(info.GroupId, out var pId) ? pId : info.GroupId,
                        PlayVideoName = info.ItemTitle,
                        PlayUrl = info.ItemPlayUrl,
                        DownloadUrl = info.ItemDownloadUrl,
                        ThumbUrl = string.IsNullOrEmpty(info.ItemImgUrl) ? "-1" : info.ItemImgUrl,
                        SubjectType = (int)KnowledgeType.MATHS,
                        CourseType = CourseType,
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(CurrentView)?.ActualWidth > 920
                });
            }
        }

        /// <summary>
        /// 打开一个单元的课程详情（下载、评论、购买）
        /// </summary>
        public async Task EnterProgramDetail(ProgramDetailDataInfo info)
        {
            if (info != null)
            {
                // Same course-id lookup as for lessons, keyed by the unit's DataId.
                await NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new SynchroExplainProgramDetailViewModel
                    {
                        ProgramId = unitProgramIds.TryGetValue(info.DataId, out var pId) ? pId : info.DataId,
                        SubjectType = (int)KnowledgeType.MATHS,
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(CurrentView)?.ActualWidth > 920
                });
            }
        }

        /// <summary>
        /// 加载下一页
        /// </summary>
        public async Task ListDataLoading()
        {
            // The page is advanced before loading, so the first call after the initial load
            // fetches page 2.
            pageIndex++;
            await LoadUnitList();
            // Set to true and then straight back to false, so watchers of the property see a
            // change each way and the property ends false.
            IsDataLoaded = true;
            IsDataLoaded = false;
            // Example with pageCount 3: after page 2 more remains, and after page 3
            // IsAllDataLoaded turns true.
            if (pageIndex >= pageCount)
            {
                IsAllDataLoaded = true;
            }
        }

        /// <summary>
        /// 测试得分后点亮该课的花朵
        /// </summary>
        public Task HandleAsync(SynchroExplainProgramInfoTran message, CancellationToken cancellationToken)
        {
            // Finds the row by unit id and the lesson by chapter id; a score for a lesson not in
            // the loaded pages is ignored.
            var item = UnitList?.FirstOrDefault(p => p.DataId == message?.UnitId)?.ItemList?.FirstOrDefault(p => p.ItemId == message.ChapterId);
            if (item != null)
            {
                // Once a lesson is finished it stays finished; a lower later score does not clear
                // it.
                item.IsPraciteFinish = item.IsPraciteFinish || message.Score >= 70;
                // A score of 80 lights flowers 1 and 2 (above 59 and above 74) but not flower 3,
                // which needs above 89, and marks the lesson finished because 80 is at least 70.
                item.ImgFlower1 = "/Images/level" + (message.Score > 59 ? "" : "un") + "flower.png";
                item.ImgFlower2 = "/Images/level" + (message.Score > 74 ? "" : "un") + "flower.png";
                item.ImgFlower3 = "/Images/level" + (message.Score > 89 ? "" : "un") + "flower.png";
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// 付费成功后重新加载
        /// </summary>
        public override async void PaySuccessOperate()
        {
            // Reloading from page 1 recomputes IsWantPay from AppConfigDataInfo.UserIsVIP and
            // rebuilds every lesson's audition flag.
            await Reload();
        }

        #endregion

        #region 初始化

        protected override Task OnInitialize()
        {
            // The initial title comes from the config; page 1 replaces it with the server's
            // CatName when that is non-empty.
            CourseName = AppConfigDataInfo.MathsCourseName;
            return LoadingDataOperateInfo(Reload(), "加载中");
        }

        /// <summary>
        /// 从第一页重新加载
        /// </summary>
        async Task Reload()
        {
            pageIndex = 1;
            pageCount = 0;
            IsAllDataLoaded = false;
            UnitList = null;
            // The list and map are cleared so units from the previous load don't remain next to
            // the new ones.
            unitProgramIds.Clear();
            await LoadUnitList();
            // With pageCount 0 or 1 the first load already counts as everything.
            if (pageIndex >= pageCount)
            {
                IsAllDataLoaded = true;
            }
        }

        /// <summary>
        /// 加载当前数学教材的讲解课（按单元分组；没有分组时整页为一组）
        /// </summary>
        async Task LoadUnitList()
        {
            var res = await DataHandle(() => CourseService.ServiceInstance.GetSyncLessonBookDataInfo(AppConfigDataInfo.MathsCourseId, false, pageIndex));
            if (res.Data != null)
            {
                // Page 1 builds a fresh list and reads the page count and membership; later pages
                // only append.
                if (pageIndex == 1)
                {
                    UnitList = new BindableCollection<ProgramDetailDataInfo>();
                    pageCount = res.PageCount;
                    IsWantPay = !AppConfigDataInfo.UserIsVIP;
                    if (!string.IsNullOrEmpty(res.Data.CatName))
                    {
                        CourseName = res.Data.CatName;
                    }
                }
                // Units come from DoubleContentList when it has entries; otherwise a flat
                // ContentList becomes one group named after its first item's category; otherwise
                // the page adds nothing.
                var groups = res.Data.DoubleContentList?.Count > 0
                    ? res.Data.DoubleContentList
                    : res.Data.ContentList?.Count > 0
                        ? new List<CourseContentDataInfo> { new CourseContentDataInfo { CategoryId = res.Data.ContentList[0].CatId, CategoryName = res.Data.ContentList[0].CatName, CourseContentList = res.Data.ContentList } }
                        : new List<CourseContentDataInfo>();
                // The play host is read once per page and applied to every play and download url
                // on that page.
                string playHost = CourseService.ServiceInstance.GetRequestHost().playHost;
                foreach (var group in groups)
                {
                    // A group with no lessons still adds an empty unit row. In the map below, unit
                    // 12 whose lessons carry CatId 0 then 40 maps to 40, and if no lesson has a
                    // CatId above 0 it maps to 12.
                    var items = group.CourseContentList ?? new List<CourseContentItemInfo>();
                    // The lessons of a unit belong to one course; its id opens the course detail
                    // and keys the lesson content and test logs.
                    unitProgramIds[group.CategoryId] = items.FirstOrDefault(p => p.CatId > 0)?.CatId ?? group.CategoryId;
                    // Within a unit, odd indexes get the shaded background, and the flower
                    // thresholds (above 59, 74 and 89) match HandleAsync; audition is marked only
                    // for non-members on items with IsFree equal to 1.
                    UnitList.Add(new ProgramDetailDataInfo
                    {
                        DataId = group.CategoryId,
                        DataTitle = group.CategoryName,
                        ItemList = items.Select((p, i) => new ProgramDetailItemInfo
                        {
                            GroupId = group.CategoryId,
                            ItemId = p.Id,
                            ItemTitle = p.Title,
                            ItemPlayUrl = GetFullUrl(playHost, p.PlayUrl),
                            ItemDownloadUrl = GetFullUrl(playHost, p.Download),
                            ItemImgUrl = p.Thumb,
                            ItemType = p.Type,
                            ItemHits = p.Hits,
                            ItemDuration = p.DurationText,
                            IsShowDuration = !string.IsNullOrEmpty(p.DurationText),
                            IsShowHits = p.Hits > 0,
                            IsEnableAudition = IsWantPay && p.IsFree == 1,
                            IsDeepenBackgroun = i % 2 != 0,
                            IsPraciteFinish = p.AvgPoint >= 70,
                            ImgFlower1 = "/Images/level" + (p.AvgPoint > 59 ? "" : "un") + "flower.png",
                            ImgFlower2 = "/Images/level" + (p.AvgPoint > 74 ? "" : "un") + "flower.png",
                            ImgFlower3 = "/Images/level" + (p.AvgPoint > 89 ? "" : "un") + "flower.png"
                        }).ToBindableCollection()
                    });
                }
                // Recomputed after each page, so it reflects all rows appended so far.
                IsExistsUnitList = UnitList.Count > 0;
            }
        }

        /// <summary>
        /// 相对地址前加上播放主机
        /// </summary>
        static string GetFullUrl(string host, string url)
        {
            // Empty urls and urls already starting with "http" are returned unchanged; otherwise
            // leading slashes are stripped and the host is prefixed, so "/v/1.mp4" with host H
            // becomes H followed by "v/1.mp4", with no slash added between them.
            return string.IsNullOrEmpty(url) || url.StartsWith("http") ? url : host + url.TrimStart('/');
        }

        #endregion
    }
}
