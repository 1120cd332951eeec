/*
 * Drives a maths practice page through three views switched by IsShowLevel, IsShowPractice and
 * IsShowResult: the unit list loaded at start, the chosen unit's levels, and a level's topics
 * answered one by one. Choosing a unit stores it in currentUnit and loads its levels. Starting a
 * level stores currentLevel, fetches the topics, converts their formulas to images and builds a
 * fresh practiceLog. SetTopicLogInfo appends each answered topic to practiceLog with its own
 * elapsed time, and handing in scores all topics, shows per-topic results and uploads the log.
 * currentUnit must be set before a level is opened, and practiceLog exists only once a level's
 * topics have loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 数学单元练习：选单元、选关卡，逐题作答，交卷后上传成绩并显示结果
    /// </summary>
    public class MathsSynchroPracticeUnitViewModel : ViewModelBase
    {
        #region 字段

        /// <summary>
        /// 当前单元
        /// </summary>
        MathSynchroPracticeUnitDataInfo currentUnit;

        /// <summary>
        /// 当前关卡
        /// </summary>
        MathsSynchroPracticeLevelInfo currentLevel;

        /// <summary>
        /// 本次练习的日志
        /// </summary>
        MathsSynchroPracticeLogItemInfo practiceLog;

        /// <summary>
        /// 当前题目的开始时间
        /// </summary>
        DateTime dtStart = DateTime.Now;

        /// <summary>
        /// 本次练习的成绩是否已上传
        /// </summary>
        bool isUploaded;

        #endregion

        #region 属性

        /// <summary>
        /// 参与练习的人数
        /// </summary>
        private string personCountText;
        public string PersonCountText
        {
            get => personCountText;
            set => Set(ref personCountText, value);
        }

        /// <summary>
        /// 是否有单元
        /// </summary>
        private bool isExistsUnitList;
        /// <summary>
        /// True only after LoadUnitList finds at least one unit; an empty list leaves it false.
        /// </summary>
        public bool IsExistsUnitList
        {
            get => isExistsUnitList;
            set => Set(ref isExistsUnitList, value);
        }

        /// <summary>
        /// 单元列表
        /// </summary>
        private BindableCollection<MathSynchroPracticeUnitDataInfo> unitList;
        public BindableCollection<MathSynchroPracticeUnitDataInfo> UnitList
        {
            get => unitList;
            set => Set(ref unitList, value);
        }

        /// <summary>
        /// 选中的单元名称
        /// </summary>
        private string unitName;
        public string UnitName
        {
            get => unitName;
            set => Set(ref unitName, value);
        }

        /// <summary>
        /// 是否显示关卡
        /// </summary>
        private bool isShowLevel;
        public bool IsShowLevel
        {
            get => isShowLevel;
            set => Set(ref isShowLevel, value);
        }

        /// <summary>
        /// 单元的关卡
        /// </summary>
        private BindableCollection<MathsSynchroPracticeLevelInfo> levelList;
        public BindableCollection<MathsSynchroPracticeLevelInfo> LevelList
        {
            get => levelList;
            set => Set(ref levelList, value);
        }

        /// <summary>
        /// 是否正在练习
        /// </summary>
        private bool isShowPractice;
        public bool IsShowPractice
        {
            get => isShowPractice;
            set => Set(ref isShowPractice, value);
        }

        /// <summary>
        /// 题目列表
        /// </summary>
        private BindableCollection<TestingTopicInfo> topicList;
        public BindableCollection<TestingTopicInfo> TopicList
        {
            get => topicList;
            set => Set(ref topicList, value);
        }

        /// <summary>
        /// 当前题目索引
        /// </summary>
        private int topicCurrentIndex;
        /// <summary>
        /// Index into TopicList of the topic on screen; SetTopicLogInfo ignores any value outside 0
        /// to Count-1, including the -1 used while switching topics.
        /// </summary>
        public int TopicCurrentIndex
        {
            get => topicCurrentIndex;
            set => Set(ref topicCurrentIndex, value);
        }

        /// <summary>
        /// 是否显示结果
        /// </summary>
        private bool isShowResult;
        public bool IsShowResult
        {
            get => isShowResult;
            set => Set(ref isShowResult, value);
        }

        /// <summary>
        /// 练习得分（百分制）
        /// </summary>
        private int testingScore;
        /// <summary>
        /// Whole-number percentage set by ScorePractice; 60 or more selects the pass text in
        /// HeaderDesc.
        /// </summary>
        public int TestingScore
        {
            get => testingScore;
            set => Set(ref testingScore, value);
        }

        /// <summary>
        /// 结果描述
        /// </summary>
        private string headerDesc;
        public string HeaderDesc
        {
            get => headerDesc;
            set => Set(ref headerDesc, value);
        }

        /// <summary>
        /// 每题对错
        /// </summary>
        private BindableCollection<TestingTopicResultInfo> topicResultList;
        /// <summary>
        /// Rebuilt by ScorePractice with one entry per topic in TopicList order; TopicNo counts
        /// from 1, while SelectedTopicNo receives a zero-based index.
        /// </summary>
        public BindableCollection<TestingTopicResultInfo> TopicResultList
        {
            get => topicResultList;
            set => Set(ref topicResultList, value);
        }

        #endregion

        #region 单元与关卡

        /// <summary>
        /// 选择单元：加载它的关卡
        /// </summary>
        public async Task SelectedUnitInfo(MathSynchroPracticeUnitDataInfo info)
        {
            // OpenUnit reads info.UnitName directly, so this null check is its guard.
            if (info != null)
            {
                await LoadingDataOperateInfo(OpenUnit(info), "加载中");
            }
        }

        /// <summary>
        /// 打开单元：记下当前单元并加载它的关卡
        /// </summary>
        public async Task OpenUnit(MathSynchroPracticeUnitDataInfo info)
        {
            // currentUnit is what LoadLevelList and LoadTopicList read for FromId and UnitId.
            currentUnit = info;
            UnitName = info.UnitName;
            IsShowPractice = false;
            IsShowResult = false;
            await LoadLevelList();
        }

        /// <summary>
        /// 开始一个关卡的练习
        /// </summary>
        public async Task StartPractice(MathsSynchroPracticeLevelInfo info)
        {
            // Needs a unit already opened, because LoadTopicList reads currentUnit. A null level
            // does nothing, which is what RePractice passes if no level was ever opened.
            if (info != null && currentUnit != null)
            {
                await LoadingDataOperateInfo(OpenLevel(info), "加载中");
            }
        }

        /// <summary>
        /// 打开关卡：记下当前关卡并加载它的题目
        /// </summary>
        public async Task OpenLevel(MathsSynchroPracticeLevelInfo info)
        {
            // Stored before loading, so RePractice reuses this level even if no topics come back.
            currentLevel = info;
            await LoadTopicList();
        }

        /// <summary>
        /// 重新练习本关
        /// </summary>
        public Task RePractice()
        {
            // Reloads the level from the server. Once topics arrive, a new practiceLog is built
            // and isUploaded is cleared, so the retry is uploaded as its own log.
            return StartPractice(currentLevel);
        }

        /// <summary>
        /// 结果页的下一步：回到关卡
        /// </summary>
        public async Task NextTesting()
        {
            // Unlike QuitPractice, this fetches the level list for currentUnit again.
            IsShowResult = false;
            IsShowPractice = false;
            await LoadingDataOperateInfo(LoadLevelList(), "加载中");
        }

        /// <summary>
        /// 放弃本次练习，回到关卡
        /// </summary>
        public void QuitPractice()
        {
            // Only switches views. The cached LevelList shows again, and practiceLog, TopicList
            // and isUploaded stay as they are.
            IsShowPractice = false;
            IsShowResult = false;
            IsShowLevel = true;
        }

        #endregion

        #region 作答

        /// <summary>
        /// 题目控件判过对错后记录当前题目
        /// </summary>
        public override void SetTopicLogInfo()
        {
            // Nothing is recorded before a level has loaded, or when the index lies outside
            // TopicList.
            if (practiceLog == null || !(TopicCurrentIndex > -1 && TopicCurrentIndex < (TopicList?.Count ?? 0)))
            {
                return;
            }
            var topic = TopicList[TopicCurrentIndex];
            // The topic is marked finished before the duplicate check, but the log keeps only the
            // first answer recorded for each TopicId.
            topic.IsFinishTopic = true;
            if (practiceLog.TestResultList.Any(p => p.QuestionId == topic.TopicId))
            {
                return;
            }
            // The time is for this topic alone: the clock restarts after every recorded answer.
            int usedTime = (int)(DateTime.Now - dtStart).TotalSeconds;
            dtStart = DateTime.Now;
            // The log total is the sum of per-topic times: 12 s and 30 s give UsedTime 42. A topic
            // already logged returns before dtStart is reset, so its time carries into the next
            // recorded topic.
            practiceLog.UsedTime += usedTime;
            // AnswerList splits on spaces, the separator TopicAnswer uses after its '|' characters
            // are replaced. A null or empty answer gives an empty list.
            practiceLog.TestResultList.Add(new SynchroExplainTestingExamLogTestInfo
            {
                QuestionId = topic.TopicId,
                QuestionType = topic.TopicType,
                QuestionPoint = topic.TopicScore,
                KnowledgeId = topic.TopicCategoryId,
                QuestionSubCount = SubCount(topic),
                UsedTime = usedTime,
                AnswerList = (topic.MyTopicAnswer ?? "").Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList()
            });
        }

        /// <summary>
        /// 结果页点了题号：回看该题
        /// </summary>
        public void SelectedTopicNo(SolnoroBaseEventArgs args)
        {
            // A null argument or an index outside TopicList leaves the result view open.
            if (args != null && args.IntValue > -1 && args.IntValue < (TopicList?.Count ?? 0))
            {
                IsShowResult = false;
                IsShowPractice = true;
                // Going through -1 makes the topic show again even when it was the last one
                // selected.
                TopicCurrentIndex = -1;
                TopicCurrentIndex = args.IntValue;
            }
        }

        /// <summary>
        /// 交卷：计分、上传成绩、显示结果
        /// </summary>
        public async Task PracticeFinished()
        {
            // At least one recorded answer is needed to hand in; topics still unanswered score 0
            // in ScorePractice.
            if (practiceLog == null || practiceLog.TestResultList.Count == 0)
            {
                NotifyInfo("还没有作答", false);
                return;
            }
            LoadingOperate("正在提交");
            await ScorePractice();
            LoadingOperate();
        }

        /// <summary>
        /// 计分并显示结果，上传成绩(每次练习只传一次)
        /// </summary>
        public async Task ScorePractice()
        {
            // Each topic is weighted by its sub-question count; unanswered topics score 0.
            double actual = TopicList.Sum(p => (p.IsAnswerTopic ? p.TopicScore : 0) * SubCount(p));
            // Example: topic A with TopicSubNum 2 answered with TopicScore 80, and topic B with
            // TopicSubNum 0 (weight 1) unanswered. actual = 160, total = 300, so 160/300×100 ≈
            // 53.3, below the pass mark. A non-empty TopicList is assumed; LoadTopicList sets one
            // before any practiceLog exists.
            double total = TopicList.Sum(p => SubCount(p) * 100);
            TestingScore = (int)((actual / total) * 100).ChinaRound(0);
            HeaderDesc = TestingScore >= 60 ? "恭喜您完成本关练习" : "很遗憾，本关练习没有及格，再试一次吧";
            TopicResultList = TopicList.Select((p, i) => new TestingTopicResultInfo
            {
                TopicNo = i + 1,
                TopicId = p.TopicId,
                Score = p.TopicScore,
                IsCorrect = p.IsCorrect
            }).ToBindableCollection();
            // Point and Timestamp are overwritten on each call, so the latest scoring replaces the
            // earlier one in practiceLog.
            practiceLog.Point = TestingScore;
            practiceLog.Timestamp = DateTime.Now.DateTimeToUnixTime(true);
            IsShowPractice = false;
            IsShowResult = true;
            // The score is uploaded once per practice, even if the result is reopened.
            if (!isUploaded)
            {
                var res = await DataHandle(() => CourseService.ServiceInstance.SetMathsSynchroPracticeLogInfo(new[] { practiceLog }), false);
                // Only Code "200" marks the log uploaded. A null response or any other code leaves
                // isUploaded false, so scoring the same log again retries the upload.
                isUploaded = res?.Code == "200";
            }
        }

        #endregion

        #region 初始化

        protected override Task OnInitialize()
        {
            // Units and the participant count load in parallel. LoadPersons catches its own
            // errors, so a failed count only leaves PersonCountText unset.
            return LoadingDataOperateInfo(Task.WhenAll(LoadUnitList(), LoadPersons()), "加载中");
        }

        /// <summary>
        /// 返回只在本页内退一步（结果或练习回到关卡）：本页是数学菜单里的子页面，不关闭窗口
        /// </summary>
        protected override Task BackPageOperate()
        {
            // On the level list neither flag is set, so back does nothing here.
            if (IsShowPractice || IsShowResult)
            {
                QuitPractice();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// 加载单元列表
        /// </summary>
        async Task LoadUnitList()
        {
            var res = await DataHandle(() => CourseService.ServiceInstance.GetMathsSynchroPracticeUnitList(AppConfigDataInfo.MathsCourseId));
            UnitList = res.Data.ToBindableCollection();
            IsExistsUnitList = UnitList.Count > 0;
        }

        /// <summary>
        /// 加载参与练习的人数
        /// </summary>
        async Task LoadPersons()
        {
            try
            {
                var persons = await CourseService.ServiceInstance.GetMathsSynchroPracticePersons(AppConfigDataInfo.MathsCourseId);
                // The participant count comes from the response's cId field.
                PersonCountText = $"已有{persons.cId}人参与练习";
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"{this}___{ex.Message}");
            }
        }

        /// <summary>
        /// 加载当前单元的关卡
        /// </summary>
        async Task LoadLevelList()
        {
            // Reads currentUnit, so OpenUnit must have run first.
            var res = await DataHandle(() => CourseService.ServiceInstance.GetMathsSynchroPracticeLevelDataInfo(currentUnit.FromId, currentUnit.UnitId));
            // A null Data leaves LevelList null, and IsShowLevel is set to true either way.
            LevelList = res.Data?.LevelList.ToBindableCollection();
            IsShowLevel = true;
        }

        /// <summary>
        /// 加载当前关卡的题目并开始练习
        /// </summary>
        async Task LoadTopicList()
        {
            var res = await DataHandle(() => CourseService.ServiceInstance.GetMathsSynchroPracticeTopicList(currentUnit.FromId, currentUnit.UnitId, currentLevel.Level));
            // With no topics the method returns before touching TopicList, practiceLog or the view
            // flags, so whatever was on screen stays.
            if (!(res.Data?.Count > 0))
            {
                NotifyInfo("本关暂无题目", false);
                return;
            }
            // Formulas are turned into images before the topics show, as in the explain tests.
            await Task.WhenAll(res.Data.SelectMany(GetConvertImageTasks));
            // Each server topic maps to one TestingTopicInfo in server order. Grade becomes
            // TopicSubNum, which SubCount turns into the scoring weight.
            TopicList = res.Data.Select(p =>
            {
                // These types show question_read instead of question.
                var question = new[] { 3, 4, 7, 11, 25, 28, 29 }.Contains(p.Type) ? p.QuestionRead : p.Question;
                // Empty options are dropped before lettering, so letters stay consecutive: ["x",
                // "", "y"] become A = x and B = y. If no options remain, TopicOptionList is null.
                var options = p.Option?.Where(o => !string.IsNullOrEmpty(o)).Select((o, i) => new PraciteOptionInfo
                {
                    Letter = ((char)('A' + i)).ToString(),
                    Content = o,
                    SelectedBackground = "Transparent",
                    SelectedBorderThickness = "0"
                }).ToBindableCollection();
                return new TestingTopicInfo
                {
                    TopicId = p.Id,
                    TopicParentId = p.ParentQId,
                    TopicCategoryId = p.KnowledgeId,
                    TopicCategoryDesc = p.KnowledgeName,
                    TopicTitle = UnitName,
                    TopicTitleDesc = p.QuestionDesc,
                    SubjectType = (int)KnowledgeType.MATHS,
                    TopicType = p.Type,
                    TopicSubNum = p.Grade,
                    TopicQuestion = question?.Replace("\n", "\n\n"),
                    IsShowTopic = true,
                    TopicImageList = p.QuestionImgList?.Select(i => new TopicImageInfo { ImgUrl = i.Url, ImgWidth = i.Width, ImgHeight = i.Height }).ToList(),
                    TopicOptionList = options?.Count > 0 ? options : null,
                    TopicAnswer = p.Answer?.Replace("|", " "),
                    TopicAnalyze = p.Analyze,
                    IsHasAnalyze = !string.IsNullOrEmpty(p.Analyze),
                    TopicExplain = p.Explain,
                    IsHasExplain = !string.IsNullOrEmpty(p.Explain)
                };
            }).ToBindableCollection();
            // One new log per loaded level: earlier answers are discarded and isUploaded is
            // cleared, so this practice uploads once.
            practiceLog = new MathsSynchroPracticeLogItemInfo
            {
                UnitId = currentUnit.UnitId,
                FromId = currentUnit.FromId,
                Level = currentLevel.Level,
                TestResultList = new List<SynchroExplainTestingExamLogTestInfo>()
            };
            isUploaded = false;
            IsShowLevel = false;
            IsShowResult = false;
            IsShowPractice = true;
            // The first topic's clock starts only after formula conversion, so loading time is not
            // charged to it.
            dtStart = DateTime.Now;
            // -1 first, so the first topic is selected even when the index was 0 already.
            TopicCurrentIndex = -1;
            TopicCurrentIndex = 0;
        }

        /// <summary>
        /// 题目的小题数（计分权重），至少为 1
        /// </summary>
        static int SubCount(TestingTopicInfo topic)
        {
            // A TopicSubNum of 0 or less counts as 1. Every topic therefore weighs at least 1, and
            // total in ScorePractice is never 0 for a non-empty list.
            return topic.TopicSubNum > 0 ? topic.TopicSubNum : 1;
        }

        /// <summary>
        /// 把题目中还没有本地图片的公式转成图片
        /// </summary>
        static IEnumerable<Task> GetConvertImageTasks(MathsTestingTopicInfo info)
        {
            // Gathers the LaTeX strings from every text field, including the four option fields,
            // skips those that already have a local image, and removes repeats within this topic
            // only. Each conversion runs on the thread pool; the sequence is lazy, so the tasks
            // start when Task.WhenAll enumerates it.
            return new[] { info.Question, info.QuestionRead, info.Analyze, info.Explain, info.Answer, info.Option1, info.Option2, info.Option3, info.Option4 }
                .SelectMany(s => LaTeXManager.ManagerInstance.LaTeXStringList(s))
                .Where(p => !LaTeXManager.ManagerInstance.IsLocalLaTeXImage(p))
                .Distinct()
                .Select(p => Task.Run(() => LaTeXManager.ManagerInstance.ConvertToImageByWeb(p)));
        }

        #endregion
    }
}
