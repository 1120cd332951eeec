/*
 * Plays one explanation lesson and hands off to its test and its report. On initialization the
 * chapter content (a local copy first, then the service) and the saved test score load together.
 * The test and the report open in secondary windows, with playback stopped through IsStopPlay,
 * which is cleared again when the page reloads. Scores sent back by the test window update the
 * score text and pass flag, then are republished with this lesson's unit and chapter ids.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RalletraControl.DataBase;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 同步讲解课：播放一节讲解视频，然后做本课的测试、看课程报告
    /// </summary>
    public class SynchroExplainContentViewModel : ViewModelBase, IHandle<SynchroExplainTestInfoTran>
    {
        public SynchroExplainContentViewModel()
        {
            // The test window reports its score with SynchroExplainTestInfoTran; this lesson
            // passes it on to the lists as SynchroExplainProgramInfoTran.
            EventAggregator.SubscribeOnPublishedThread(this);
        }

        #region 属性

        /// <summary>
        /// 讲解课（章节）Id
        /// </summary>
        public int PlayVideoId { get; set; }

        /// <summary>
        /// 所在单元Id
        /// </summary>
        public int UnitId { get; set; }

        /// <summary>
        /// 所在课程Id
        /// </summary>
        public int ProgramId { get; set; }

        /// <summary>
        /// 下载地址
        /// </summary>
        public string DownloadUrl { get; set; }

        /// <summary>
        /// 科目类型（KnowledgeType）
        /// </summary>
        public int SubjectType { get; set; }

        /// <summary>
        /// 课程类型（1 基础，2 拔高）
        /// </summary>
        public int CourseType { get; set; }

        /// <summary>
        /// 讲解课名称
        /// </summary>
        private string playVideoName;
        public string PlayVideoName
        {
            get => playVideoName;
            set => Set(ref playVideoName, value);
        }

        /// <summary>
        /// 播放地址
        /// </summary>
        private string playUrl;
        public string PlayUrl
        {
            get => playUrl;
            set => Set(ref playUrl, value);
        }

        /// <summary>
        /// 封面图片（"-1" 为没有封面）
        /// </summary>
        private string thumbUrl;
        public string ThumbUrl
        {
            get => thumbUrl;
            set => Set(ref thumbUrl, value);
        }

        /// <summary>
        /// 课程名称
        /// </summary>
        private string programName;
        public string ProgramName
        {
            get => programName;
            set => Set(ref programName, value);
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        private bool isStopPlay;
        public bool IsStopPlay
        {
            get => isStopPlay;
            set => Set(ref isStopPlay, value);
        }

        /// <summary>
        /// 本课测试成绩
        /// </summary>
        private string testScoreText;
        public string TestScoreText
        {
            get => testScoreText;
            set => Set(ref testScoreText, value);
        }

        /// <summary>
        /// 是否通过了本课测试（可看课程报告）
        /// </summary>
        private bool isPassTest;
        public bool IsPassTest
        {
            get => isPassTest;
            set => Set(ref isPassTest, value);
        }

        #endregion

        #region 操作

        /// <summary>
        /// 做本课测试
        /// </summary>
        public async Task StartTesting()
        {
            // Set before navigating so the bound player stops before the test window opens;
            // OnReLoaded clears it when the page comes back.
            IsStopPlay = true;
            // The new window is maximized only when the current window is wider than 920. With no
            // window found, the nullable comparison is false, so a 1280-wide window opens the test
            // maximized and a missing one does not.
            await NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel = new SynchroExplainTestingDetailViewModel
                {
                    ChapterId = PlayVideoId,
                    ProgramId = ProgramId,
                    ChapterTitle = PlayVideoName,
                    ChapterName = PlayVideoName,
                    SubjectType = SubjectType,
                    CourseType = CourseType,
                    IsNewWindow = true
                },
                IsMaximize = Window.GetWindow(CurrentView)?.ActualWidth > 920
            });
        }

        /// <summary>
        /// 看课程报告
        /// </summary>
        public async Task ViewReport()
        {
            // Same stop-then-open order as StartTesting, with the report page in the secondary
            // window.
            IsStopPlay = true;
            await NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel = new SynchroExplainTestingReportViewModel
                {
                    ChapterId = PlayVideoId,
                    ProgramId = ProgramId,
                    ChapterName = PlayVideoName,
                    IsNewWindow = true
                },
                IsMaximize = Window.GetWindow(CurrentView)?.ActualWidth > 920
            });
        }

        /// <summary>
        /// 测试完成：记下成绩并通知课程列表
        /// </summary>
        public async Task HandleAsync(SynchroExplainTestInfoTran message, CancellationToken cancellationToken)
        {
            if (message != null)
            {
                // The score is shown here and forwarded to the lists, tagged with this lesson's
                // UnitId and PlayVideoId; a null message is ignored.
                SetTestScore(message.SyncTestingScore);
                await EventAggregator.PublishOnUIThreadAsync(new SynchroExplainProgramInfoTran
                {
                    UnitId = UnitId,
                    ChapterId = PlayVideoId,
                    Score = message.SyncTestingScore
                });
            }
        }

        #endregion

        #region 初始化

        protected override Task OnInitialize()
        {
            // Both loads run in parallel and the loading indicator wraps their combined task;
            // neither depends on the other's results.
            return LoadingDataOperateInfo(Task.WhenAll(LoadChapterInfo(), LoadTestScore()), "加载中");
        }

        protected override void OnReLoaded()
        {
            // Back from the test: the player may be started again.
            IsStopPlay = false;
        }

        protected override async Task BackPageOperate()
        {
            // Playback is stopped before the base navigation leaves the page.
            IsStopPlay = true;
            await base.BackPageOperate();
        }

        /// <summary>
        /// 加载讲解课内容（已下载的从本地读取）；调用方没给播放地址时用它的
        /// </summary>
        async Task LoadChapterInfo()
        {
            ChapterDataInfo info = null;
            // A downloaded lesson is stored as a local article row keyed by PlayVideoId; its
            // content text is deserialized only when non-empty.
            var local = await UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(p => p.ArticleId == PlayVideoId);
            if (!string.IsNullOrEmpty(local?.AritcleContent))
            {
                info = ConvertToObject<ChapterDataInfo>(local.AritcleContent, true, true);
            }
            // The service is asked whenever the local copy is missing, empty or did not
            // deserialize to an object, since ??= only assigns while info is still null.
            info ??= await GetChapterDataInfo(2, PlayVideoId, ProgramId);
            if (info != null)
            {
                ProgramName = info.ProgramName;
                // Name and address given by the caller win: only empty values are filled from the
                // loaded chapter, while ProgramName is always taken from it.
                if (string.IsNullOrEmpty(PlayVideoName))
                {
                    PlayVideoName = info.ChapterTitle;
                }
                if (string.IsNullOrEmpty(PlayUrl))
                {
                    // IsVideo 1 selects the video address; any other value selects the audio one.
                    PlayUrl = info.IsVideo == 1 ? info.VideoPlayUrl : info.AudioPlayUrl;
                }
            }
        }

        /// <summary>
        /// 加载本课测试成绩
        /// </summary>
        async Task LoadTestScore()
        {
            var res = await DataHandle(() => CourseService.ServiceInstance.GetCourseTestScoreDataInfo(ProgramId, PlayVideoId), false);
            // A null Data makes the comparison false, so a failed request shows the same untested
            // text as zero attempts.
            if (res.Data?.SyncExamNum > 0)
            {
                SetTestScore(res.Data.SyncPoint);
            }
            else
            {
                TestScoreText = "本课测试：未测试";
            }
        }

        /// <summary>
        /// 显示测试成绩（70 分及格）
        /// </summary>
        void SetTestScore(int score)
        {
            TestScoreText = $"本课测试：{score}分";
            // The pass flag only ever turns on. After a score of 80, a later 60 changes the text
            // to 60 but IsPassTest stays true, so the report remains reachable.
            IsPassTest = IsPassTest || score >= 70;
        }

        #endregion
    }
}
