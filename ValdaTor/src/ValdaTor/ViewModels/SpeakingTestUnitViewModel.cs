/*
 * Lists the units and chapters of the current course and opens related windows. On initialization
 * it loads the course's lesson groups from the course service and turns them into units, each with
 * its own chapters. It marks the course as supported only when at least one unit exists. After
 * that load a rotation timer is started, but only when TextList already holds text. Selecting a
 * chapter opens the speaking test preparation window for that chapter and the unit it belongs to;
 * the other methods open the comment, my works and dynamic windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;

namespace ValdaTor.ViewModels
{
    public class SpeakingTestUnitViewModel : ViewModelBase, IHandle<SpeakingTestTran>
    {
        /// <summary>
        /// Created at most once by NoticeKeepTimer; it advances NoticeInfoIndex through TextList.
        /// </summary>
        private DispatcherTimer noticeTimer;
        private BindableCollection<CourseUnitInfoEx> unitList;
        private int noticeInfoIndex;
        private BindableCollection<string> textList;
        /// <summary>
        /// Initial background value for the rotating text.
        /// </summary>
        private string textBackgroundStr = "White";
        private bool isSupportSpeakingTest;
        private string noSupportText;

        public SpeakingTestUnitViewModel()
        {
            // The subscription is made in the constructor so that published SpeakingTestTran
            // messages reach HandleAsync.
            EventAggregator.SubscribeOnPublishedThread(this);
        }

        /// <summary>
        /// 单元列表
        /// </summary>
        public BindableCollection<CourseUnitInfoEx> UnitList
        {
            get => unitList;
            set => Set(ref unitList, value);
        }

        /// <summary>
        /// 轮播器切换索引
        /// </summary>
        public int NoticeInfoIndex
        {
            get => noticeInfoIndex;
            set => Set(ref noticeInfoIndex, value);
        }

        /// <summary>
        /// 文字轮播列表
        /// </summary>
        public BindableCollection<string> TextList
        {
            get => textList;
            set => Set(ref textList, value);
        }

        /// <summary>
        /// 文字轮播背景颜色
        /// </summary>
        public string TextBackgroundStr
        {
            get => textBackgroundStr;

            set => Set(ref textBackgroundStr, value);
        }

        /// <summary>
        /// 听说课程是否是支持状态
        /// </summary>
        public bool IsSupportSpeakingTest
        {
            get => isSupportSpeakingTest;
            set => Set(ref isSupportSpeakingTest, value);
        }

        /// <summary>
        /// 不支持提示信息
        /// </summary>
        public string NoSupportText
        {
            get => noSupportText;
            set => Set(ref noSupportText, value);
        }

        /// <summary>
        /// 章节选择
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task SelectedChapterInfo(CourseUnitChapterInfoEx info)
        {
            if (info == null) return;
            // Finds the unit whose chapter list holds this chapter id; SingleOrDefault throws if
            // more than one unit, or more than one chapter within a unit, matches, and the UnitId
            // below falls back to 0 when none matches.
            var unitInfo = UnitList.SingleOrDefault(p => p.ChapterList.SingleOrDefault(c => c.ChapterId == info.ChapterId) != null);
            await NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel = new SpeakingTestListenPrepareViewModel
                {
                    ChapterId = info.ChapterId,
                    UnitId = unitInfo?.UnitId ?? 0,
                    BookId = AppConfigDataInfo.CourseId,
                    IsNewWindow = true
                },
                IsMaximize = Window.GetWindow((DependencyObject)CurrentView).ActualWidth > 920
            }, true);
        }

        /// <summary>
        /// 进入评论
        /// </summary>
        /// <returns></returns>
        public async Task EnterComments()
        {
            // The comment window is keyed by the current course id.
            await NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel=new CommentViewModel
                {
                    CommentId= AppConfigDataInfo.CourseId,
                    CommentTitle="评论",
                    WatermarkText= "课程满足你的期待吗?说说你学到了什么吧!",
                    ShowUploadImage=true,
                    IsNewWindow=true
                },
                IsMaximize = Window.GetWindow((DependencyObject)CurrentView).ActualWidth > 920
            }, true);
        }

        /// <summary>
        /// 进入我的作品
        /// </summary>
        /// <returns></returns>
        public async Task EnterMyWorks()
        {
            await NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel = new SpeakingMyWorksViewModel
                {
                    IsNewWindow = true
                },
                IsMaximize = Window.GetWindow((DependencyObject)CurrentView).ActualWidth > 920
            }, true);
        }

        /// <summary>
        /// 进入动态界面
        /// </summary>
        /// <returns></returns>
        public async Task EnterDynamicPlace()
        {
            await NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel = new DynamicPlaceViewModel
                {
                    IsNewWindow=true
                },
                IsMaximize = Window.GetWindow((DependencyObject)CurrentView).ActualWidth > 920
            }, true);
        }

        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadCourseSpeakingUnitList(), "加载中");
        }

        /// <summary>
        /// Messages are accepted but not acted on; the method only returns a short delay task.
        /// </summary>
        public Task HandleAsync(SpeakingTestTran message, System.Threading.CancellationToken cancellationToken)
        {
            return Task.Delay(1);
        }

        private void NoticeKeepTimer()
        {
            // Needs at least one text and no running timer, so calling this again does not create
            // a second timer.
            if (TextList?.Count > 0 && noticeTimer == null)
            {
                noticeTimer = CommonHelper.CreateTimeKeeping(delegate
                {
                    // Wraps around at the end of the list: with 3 texts the index goes 0, 1, 2, 0.
                    this.NoticeInfoIndex = this.NoticeInfoIndex >= this.TextList.Count - 1 ? 0 : this.NoticeInfoIndex + 1;
                }, 3);
            }
        }

        private async Task LoadCourseSpeakingUnitList()
        {
            await LoadUnitList();
            // The timer starts only after the unit list load has finished.
            NoticeKeepTimer();
        }

        /// <summary>
        /// 加载当前英语教材的单元与章节
        /// </summary>
        private async Task LoadUnitList()
        {
            // The units are the lesson groups of the chosen English textbook; each lesson is a
            // chapter that can be tested.
            var res = await DataHandle(() => CourseService.ServiceInstance.GetSyncLessonBookDataInfo(AppConfigDataInfo.CourseId, false, 1, 1000));
            // A null response body or a null lesson list becomes an empty list, so UnitList is
            // never null after this.
            UnitList = (res.Data?.DoubleContentList ?? new List<CourseContentDataInfo>()).Select(g => new CourseUnitInfoEx
            {
                UnitId = g.CategoryId,
                UnitName = g.CategoryName,
                ChapterList = (g.CourseContentList ?? new List<CourseContentItemInfo>()).Select((p, i) => new CourseUnitChapterInfoEx
                {
                    ChapterId = p.Id,
                    ChapterName = p.Title,
                    UnitId = g.CategoryId,
                    IsDeepenBackgroun = i % 2 != 0
                }).ToBindableCollection()
            }).ToBindableCollection();
            // Support means at least one unit came back; NoSupportText is cleared when the course
            // is supported and holds the message otherwise.
            IsSupportSpeakingTest = UnitList.Count > 0;
            NoSupportText = IsSupportSpeakingTest ? null : "当前教材暂不支持口语测评";
        }
    }
}
