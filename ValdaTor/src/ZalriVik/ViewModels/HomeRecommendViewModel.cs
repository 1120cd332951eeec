/*
 * Builds the home page's recommendation groups and opens the matching window when the user picks
 * an article, a category entry or a group's "more" button. Loading starts in OnInitialize: the
 * user's study categories are read from the local database and sent to the course service. The
 * reply, or the list cached under "HomeData" when the reply is empty, is turned by
 * SetRecommendDataInfo into RecommendDataInfo groups of three articles each. SetRecommendDataInfo
 * also rewrites CategoryId to ECourseCategoryState values, and MoreRecommendClick later switches
 * on those values to choose a window.
 */
using ValdaTor;
using RenraVex;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalletraControl.DataBase;
using RaldaVel;
using ValdaTor.ViewModels;
using RenraVex.Tables;
using QuaroDor;
using RalletraControl.Common;
using System.Windows;

namespace ZalriVik.ViewModels
{
    /// <summary>
    /// 学习推荐 ViewModel
    /// </summary>
    public class HomeRecommendViewModel:ViewModelBase
    {
        #region 绑定参数
        /// <summary>
        /// Replaced as a whole by LoadHomeCategoryArticleInfo. Each group built there holds exactly
        /// three articles, some of them possibly blank padding items.
        /// </summary>
        private BindableCollection<RecommendDataInfo> recommendCategoryList;
        /// <summary>
        /// 推文分类集合
        /// </summary>
        public BindableCollection<RecommendDataInfo> RecommendCategoryList
        {
            get { return recommendCategoryList; }
            set { Set(ref recommendCategoryList, value); }
        }
        #endregion

        #region 绑定方法
        /// <summary>
        /// 选中单个推文触发方法
        /// </summary>
        public async Task SelectedArticleInfo(RecommendDataInfo info, int index)
        {
            // The bounds check keeps index inside RecommendArticleList. Since SetRecommendDataInfo
            // pads every list to three, indexes 0 to 2 pass, including blank padding items.
            if (info is not null && index > -1 && index < info.RecommendArticleList.Count)
                await NavigationToMediaView(
                    new CourseMediaViewModel()
                    {
                        MediaId = info.RecommendArticleList[index].ArticleId,
                        MediaName = info.RecommendArticleList[index].ArticleTitle,
                        PageMediaType = 1,
                        PlayList = new BindableCollection<PlayerListContentInfo>()
                        {
                            new()
                            {
                                 MediaId= info.RecommendArticleList[index].ArticleId,
                                 MediaName= info.RecommendArticleList[index].ArticleTitle,
                                  MediaPlayUrl= info.RecommendArticleList[index].ArticlePlayUrl,
                                   MediaType=  info.RecommendArticleList[index].ArticleType,
                                    PlayNum= info.RecommendArticleList[index].ArticleHits
                            }
                        },
                        ProgramId = info.RecommendArticleList[index].ProgramId,
                        ProgramName = info.RecommendArticleList[index].ProgramName,
                        IsNewWindow = true,
                    });
        }

        /// <summary>
        /// 选中单个分类触发方法
        /// </summary>
        public async Task SelectedCategoryInfo(RecommendDataInfo info, int index)
        {
            // Despite its name, this opens the program that the article at index belongs to.
            // DirType 0 maps to detail type 1 and any other value to 2, and DirType 2 also sets
            // IsDouble.
            if (info is not null && index > -1 && index < info.RecommendArticleList.Count)
                await NavigationToWindow(new OtherContentViewModel()
                {
                    ShowViewModel = new ProgramDetailViewModel
                    {
                        ProgramId = info.RecommendArticleList[index].ProgramId,
                        ProgramType = info.RecommendArticleList[index].ArticleType,
                        ProgramDetailType = info.RecommendArticleList[index].DirType == 0 ? 1 : 2,
                        IsDesc = info.RecommendArticleList[index].ArticleSort == 0,
                        IsDouble = info.RecommendArticleList[index].DirType == 2,
                        IsNewWindow = true,
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                });
        }

        /// <summary>
        /// 更多按钮点击触发方法
        /// </summary>
        public async Task MoreRecommendClick(RecommendDataInfo info)
        {
            if (info is not null)
            {
                // The CategoryId values matched here are the ones SetRecommendDataInfo writes for
                // home article types 0 and 1. Any other id falls through to the generic category
                // detail window.
                switch (info.CategoryId)
                {
                    // 阅读课程 groups have no "more" window, so the click does nothing.
                    case (int)ECourseCategoryState.阅读课程:
                        break;
                    case (int)ECourseCategoryState.VIP课程:
                        await NavigationToWindow(new OtherContentViewModel()
                        {
                            ShowViewModel = new TodayVideoViewModel
                            {
                                IsNewWindow = true
                            },
                            IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                        });
                        break;
                    // Both listening categories share TodayListenViewModel. IsTodayUpdate is true
                    // only for 听力课程, so 精听版 opens the same view with it false. As in every case
                    // here, the window is maximized when the current window is wider than 920.
                    case (int)ECourseCategoryState.听力课程:
                    case (int)ECourseCategoryState.精听版:
                        await NavigationToWindow(new OtherContentViewModel()
                        {
                            ShowViewModel = new TodayListenViewModel
                            {
                                IsTodayUpdate = info.CategoryId == (int)ECourseCategoryState.听力课程,
                                IsNewWindow = true,
                            },
                            IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                        });
                        break;
                    // Uses the id and title exactly as SetRecommendDataInfo left them.
                    default:
                        await NavigationToWindow(new OtherContentViewModel()
                        {
                            ShowViewModel = new CategoryDetailViewModel
                            {
                                CategoryId = info.CategoryId,
                                CategoryName = info.CategoryName,
                                IsNewWindow = true
                            },
                            IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                        });
                        break;
                }
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected override Task OnInitialize() => LoadingDataOperateInfo(LoadHomeCategoryArticleInfo());
        #endregion

        /// <summary>
        /// 设置推文集合
        /// </summary>
        /// <param name="res"></param>
        /// <returns></returns>
        private RecommendDataInfo SetRecommendDataInfo(HomeArticleDataInfoRes res)
        {
            // A null response gives a null group.
            if (res is not null)
            {
                BindableCollection<ArticleItemInfo> items = null;
                // Only types 0 and 1 fill items; any other HomeArticleType gets an empty list
                // before the padding step below.
                switch (res.HomeArticleType)
                {
                    // The category id is changed on the response object itself, checking IsVideo
                    // first and then IsReader, so a response with both flags set becomes VIP课程.
                    case 0:
                        if (res.IsVideo == 1)
                            res.CategoryId = (int)ECourseCategoryState.VIP课程;//1
                        else if (res.IsReader == 1)
                            res.CategoryId = (int)ECourseCategoryState.阅读课程;//2
                        else
                            res.CategoryId = (int)ECourseCategoryState.听力课程;//3
                        // Select runs before Take(3), so at most three items are parsed and tagged
                        // with the rewritten category id. A null source list leaves items null.
                        items = res.HomeDefaultArticleList?.Select(item =>
                        {
                            ArticleItemInfo info = ModelExtension.Parse(item);
                            info.ArticleTemplateCategory = res.CategoryId;
                            info.IsShowItem = true;
                            return info;
                        })?.Take(3)?.ToBindableCollection();
                        items ??= new();
                        break;
                    // Type 1 keeps its own CategoryId unless it is 1, and its items get no
                    // ArticleTemplateCategory here.
                    case 1:
                        if (res.CategoryId == 1)//1种子用户推荐
                            res.CategoryId = (int)ECourseCategoryState.精听版;//4
                        items = res.HomeTypeArticleList?.Select(item =>
                        {
                            ArticleItemInfo info = ModelExtension.Parse(item, false);
                            info.IsShowItem = true;
                            return info;
                        })?.Take(3)?.ToBindableCollection();
                        items ??= new();
                        break;
                }

                // Covers any HomeArticleType other than 0 and 1, which leaves items unset.
                items ??= new();
                // Pads the list to exactly three entries with empty ArticleItemInfo objects. For
                // example, a single parsed article gets two blank items appended at indexes 1 and
                // 2.
                if (items.Count < 3)
                    for (int i = items.Count; i < 3; i++)
                        items.Add(new ArticleItemInfo());

                // CategoryId and ArticleTemplateCategory both take the possibly rewritten
                // res.CategoryId.
                return new()
                {
                    CategoryId = res.CategoryId,
                    CategoryName = res.CategoryTitle,
                    RecommendArticleList = items,
                    ArticleTemplateCategory = res.CategoryId,
                };
            }
            return null;
        }

        /// <summary>
        /// 获取首页分类推文信息
        /// </summary>
        private async Task LoadHomeCategoryArticleInfo()
        {
            // With no stored study categories, nothing is requested and RecommendCategoryList
            // keeps its previous value.
            var table = await DBExtension.GetAllEntity<UserStudyCategoryTable>(UserDBContext.Instance);
            var list = table;

            if (table?.Count() > 0)
            {
                // The cached "HomeData" list is read first so it can stand in if the service
                // returns nothing.
                var hList = await GetContentInfo<List<HomeArticleDataInfoRes>>("HomeData");
                // CategoryLevel comes from the first stored category only. Each category asks for
                // three articles and sends IsChild as 1 or 0 from IsHasChild.
                var res = await DataHandle(() => CourseService.ServiceInstance.GetHomeCategoryArticleList(new()
                {
                    CategoryLevel = list.FirstOrDefault().CategoryLevel,
                    CategoryArtCount = 3,
                    LatestCount = 3,
                    BoutiqueCount = 3,
                    CategoryList = list.Select(p => new HomeCategoryItemPara
                    {
                        CategoryId = p.CategoryId,
                        CategoryName = p.CategoryName,
                        ArticleCount = 3,
                        IsChild = p.IsHasChild ? 1 : 0
                    }).ToList(),
                    Flag = 1
                }));

                // A non-empty reply replaces the cached list and is saved back under "HomeData"
                // before any group is built. Because of that order, the CategoryId rewrites made
                // later in SetRecommendDataInfo are not written to the cache.
                if (res?.Data?.Count > 0)
                {
                    hList = res.Data;
                    await SaveContentInfo(res.Data, "HomeData");
                }

                if (hList?.Count > 0)
                {
                    List<RecommendDataInfo> rList = new();
                    // Groups whose title contains "今日阅读" are skipped.
                    hList.Where(p => !p.CategoryTitle.Contains("今日阅读"))?.
                            ForEach(p =>
                            {
                                // The group with id 16518 is moved to the front. If several match,
                                // the last one processed ends up first, and all other groups keep
                                // the reply's order.
                                if (p.CategoryId == 16518)//种子用户推荐
                                    rList.Insert(0, SetRecommendDataInfo(p));
                                else
                                    rList.Add(SetRecommendDataInfo(p));
                            });
                    // The new collection is built fully before it is assigned, so the view gets a
                    // single change notification.
                    RecommendCategoryList = rList.ToBindableCollection();
                }
            }
        }
    }
}
