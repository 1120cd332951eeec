/*
 * Loads the ranking for one video and builds the list shown in the view. The first row is always
 * the current user's own entry, and each ranked user follows in service order. The first three
 * positions get medal images. VideoId must be set before initialization, because OnInitialize
 * starts the load and shows a loading indicator while it runs.
 */
using Caliburn.Micro;
using ValdaTor;
using RenraVex;
using RaldaVel;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace ZalriVik.ViewModels
{
    public class CourseVideoRankViewModel : ViewModelBase
    {
        BindableCollection<CourseVideoRankSortInfoEx> rankList;
        public int VideoId { get; set; }
        public BindableCollection<CourseVideoRankSortInfoEx> RankList { get => rankList; set => Set(ref rankList, value); }

        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadVideoRankInfo(), "加载中");
        }
        /// <summary>
        /// Formats a time as HH:MM:SS, so 3725 seconds gives 01:02:05. TimeSpan.Hours wraps at 24,
        /// so 90000 seconds gives 01:00:00.
        /// </summary>
        string CalculateTime(int sec)
        {
            TimeSpan ts = TimeSpan.FromSeconds(sec);
            string sTime = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
            return sTime;
        }
        async Task LoadVideoRankInfo()
        {
            var res = await DataHandle(() => CourseService.ServiceInstance.GetCourseVideoRankInfo(VideoId), true);
            if (res?.Data != null)
            {
                // Zero-based position of the user's own UserId in RankList. It is -1 when RankList
                // or MyRank is null or the user is not listed.
                var myRankId = res.Data.RankList?.FindIndex(p => res.Data.MyRank != null && p.UserId == res.Data.MyRank.UserId) ?? -1;

                var list = new BindableCollection<CourseVideoRankSortInfoEx>()
                {
                    new CourseVideoRankSortInfoEx()
                    {
                        // This row is added even when MyRank is null. SortNo is myRankId+1, so a
                        // user who is not ranked gets 0, and position 0 gets SortNo 1 and the
                        // rank1 image.
                        RankInfo=res.Data.MyRank,
                        IsOnRank= myRankId>-1 && res.Data.MyRank!=null,
                        IsShowSortBg= myRankId>=0 && myRankId<=2 && res.Data.MyRank!=null,
                        SortBgUrl=myRankId==2?"/Images/rank3.png":myRankId==1?"/Images/rank2.png": myRankId == 0 ?"/Images/rank1.png" : null,
                        SortNo=myRankId+1,
                        MyInfoBackground="#FFF8F2D5",
                        IsMyInfo=true,
                        UseTimeText=res.Data.MyRank!=null?CalculateTime(res.Data.MyRank.UseTime):null,
                    }
                };
                if (res.Data.RankList != null)
                {
                    // i is the zero-based position in the list, so SortNo runs from 1 and only i =
                    // 0, 1 or 2 get a medal image.
                    list.AddRange(res.Data.RankList.Select((p, i) =>
                    {
                        var info = new CourseVideoRankSortInfoEx
                        {
                            RankInfo = p,
                            IsShowSortBg = new[] { 0, 1, 2 }.Contains(i),
                            IsOnRank = true,
                            SortBgUrl = i == 2 ? "/Images/rank3.png" : i == 1 ? "/Images/rank2.png" : i == 0 ? "/Images/rank1.png" : null,
                            SortNo = i + 1,
                            MyInfoBackground = "Transparent",
                            UseTimeText = CalculateTime(p.UseTime)
                        };
                        return info;
                    }));
                }
                // The list is assigned once, after it is complete, so the view gets a single
                // change notification.
                RankList = list;
            }
        }
    }
}
