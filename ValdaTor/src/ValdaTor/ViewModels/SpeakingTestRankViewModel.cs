/*
 * Loads and shows one chapter's speaking ranking when the page initializes. A single service call
 * fills the chapter summary, the current user's own entry and the ranked list. Each list entry's
 * like state comes from a locally saved like time, and WorksPraise writes that time back under the
 * same key. The view methods open a work result window for the chosen entry or for the user's own
 * record.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;

namespace ValdaTor.ViewModels
{
    public class SpeakingTestRankViewModel : ViewModelBase
    {
        /// <summary>
        /// Stays false until a load adds at least one entry to RankList.
        /// </summary>
        private bool isExistsRank = false;
        private BindableCollection<SpeakRankUserInfoEx> rankList;
        private SpeakRankUserInfoEx myRankInfo;
        private bool isHasUseTime;
        private int avgPoint;
        private string useTimeText;
        private int answerTopicNum;
        private string chapterName;

        /// <summary>
        /// 章节Id
        /// </summary>
        public int ChapterId { get; set; }

        /// <summary>
        /// 教材Id
        /// </summary>
        public int BookId { get; set; }

        /// <summary>
        /// 是否存在此排行
        /// </summary>
        public bool IsExistsRank
        {
            get => isExistsRank;
            set => Set(ref isExistsRank, value);
        }

        /// <summary>
        /// 排行榜
        /// </summary>
        public BindableCollection<SpeakRankUserInfoEx> RankList
        {
            get => rankList;
            set => Set(ref rankList, value);
        }

        /// <summary>
        /// 我的排名
        /// </summary>
        public SpeakRankUserInfoEx MyRankInfo
        {
            get => myRankInfo;
            set => Set(ref myRankInfo, value);
        }

        /// <summary>
        /// 是否有使用时间
        /// </summary>
        public bool IsHasUseTime
        {
            get => isHasUseTime;
            set => Set(ref isHasUseTime, value);
        }

        /// <summary>
        /// 平均分
        /// </summary>
        public int AvgPoint
        {
            get => avgPoint;
            set => Set(ref avgPoint, value);
        }

        /// <summary>
        /// 耗时
        /// </summary>
        public string UseTimeText
        {
            get => useTimeText;
            set => Set(ref useTimeText, value);
        }

        /// <summary>
        /// 回答题目
        /// </summary>
        public int AnswerTopicNum
        {
            get => answerTopicNum;
            set => Set(ref answerTopicNum, value);
        }

        /// <summary>
        /// 章节名称
        /// </summary>
        public string ChapterName
        {
            get => chapterName;
            set => Set(ref chapterName, value);
        }

        /// <summary>
        /// 排行作品点赞
        /// </summary>
        /// <returns></returns>
        public async Task WorksPraise(SpeakRankUserInfoEx info)
        {
            // Entries come from the view; a null one is ignored.
            if (info == null) return;
            // As on the work page: the like time is saved only after the server accepts the like,
            // under the key LoadRankDetailInfo reads for the one-day limit.
            if (await CourseService.ServiceInstance.PraiseRecordRequestSubmit(info.RankInfo.CatId, info.RankInfo.RecordId))
            {
                // Disables the like button and counts the like locally, so the list does not have
                // to be reloaded; LoadRankDetailInfo enables the button again only once more than
                // a day has passed since the saved time.
                info.IsPraise = false;
                info.PraiseNum++;
                await SaveContentInfo(DateTime.Now.DateTimeToUnixTime(), $"SpeakRankPraiseTime_{info.RankInfo.UserId}_{info.RankInfo.RecordId}");
                NotifyInfo("点赞成功");
            }
            else
            {
                NotifyInfo("点赞失败,请重试");
            }
        }

        /// <summary>
        /// 查看他人作品
        /// </summary>
        /// <returns></returns>
        public async Task ViewUserWork(SpeakRankUserInfoEx info)
        {
            if (info == null) return;
            // The new window is maximized only when the window hosting this view is wider than
            // 920; the same rule is used by every navigation in these view models.
            await NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel = new SpeakingWorkResultViewModel
                {
                    NickName = info.RankInfo.UserName,
                    RecordId = info.RankInfo.RecordId,
                    CategoryId = info.RankInfo.CatId,
                    IsNewWindow = true
                },
                IsMaximize = Window.GetWindow((DependencyObject)CurrentView).ActualWidth > 920
            }, true);
        }

        /// <summary>
        /// 查看我的作品
        /// </summary>
        /// <returns></returns>
        public async Task ViewMyWork()
        {
            if (MyRankInfo == null) return;
            // The ?. covers a missing RankInfo as well as an empty record id, so a user without a
            // record gets the notice instead of a window.
            if (string.IsNullOrEmpty(MyRankInfo.RankInfo?.RecordId))
            {
                NotifyInfo("您还没有此作品");
                return;
            }

            // Unlike ViewUserWork, this sets IsWordResult on the result page.
            await NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel = new SpeakingWorkResultViewModel
                {
                    IsWordResult = true,
                    NickName = MyRankInfo.RankInfo.UserName,
                    RecordId = MyRankInfo.RankInfo.RecordId,
                    CategoryId = MyRankInfo.RankInfo.CatId,
                    IsNewWindow = true
                },
                IsMaximize = Window.GetWindow((DependencyObject)CurrentView).ActualWidth > 920
            }, true);
        }

        protected override Task OnInitialize()
        {
            // Runs the whole load through LoadingDataOperateInfo with a loading message.
            return LoadingDataOperateInfo(LoadRankDetailInfo(), "加载中");
        }

        private async Task LoadRankDetailInfo()
        {
            var response = await DataHandle(() => CourseService.ServiceInstance.GetCourseFollowReadRankInfo(BookId, ChapterId));
            // With no data nothing is filled in, and IsExistsRank ends up false unless RankList
            // already held entries.
            if (response.Data != null)
            {
                var timeSpan = TimeSpan.FromSeconds(response.Data.UsedTime);
                ChapterName = response.Data.ChapterTitle;
                AnswerTopicNum = response.Data.PeopleNum;
                AvgPoint = response.Data.Point;
                // Only the hours, minutes and seconds parts are shown, and the hours part only
                // when it is not zero; 125 s gives "02分05秒" and 3725 s gives "01时02分05秒", while
                // whole days are not part of the text.
                UseTimeText = timeSpan.Hours > 0 ? $"{timeSpan.Hours:D2}时{timeSpan.Minutes:D2}分{timeSpan.Seconds:D2}秒" : $"{timeSpan.Minutes:D2}分{timeSpan.Seconds:D2}秒";
                IsHasUseTime = false;
                MyRankInfo = new SpeakRankUserInfoEx
                {
                    RankInfo = response.Data.MyRank,
                    RankNo = response.Data.MyRank.Rank <= 50 && response.Data.MyRank.Rank > 0 ? response.Data.MyRank.Rank.ToString() : "未上榜"
                };
                // The collection is created only once, and each later load adds its entries to
                // that same collection.
                if (RankList == null) RankList = new BindableCollection<SpeakRankUserInfoEx>();
                // The position in the list returned by the server becomes the rank shown, starting
                // at 1.
                int i = 1;
                foreach (var item in response.Data.RankList)
                {
                    // Uses the same key that WorksPraise writes; 0 means no like has been saved
                    // for this user and record.
                    var saveTime = await GetContentInfo<long>($"SpeakRankPraiseTime_{item.UserId}_{item.RecordId}");
                    RankList.Add(new SpeakRankUserInfoEx
                    {
                        RankInfo = item,
                        PraiseNum = item.PraiseNum,
                        IsPraise = saveTime == 0 || (DateTime.Now - saveTime.UnixTimeToDataTime()).TotalDays > 1,
                        RankNo = i.ToString(),
                        IsShowRankImg = i < 4,
                        RankImg = i < 4 ? $"/Images/rank{i}.png" : null
                    });
                    i++;
                }
            }

            // A null RankList makes the lifted comparison false, so the empty state is shown.
            IsExistsRank = RankList?.Count > 0;
        }
    }
}
