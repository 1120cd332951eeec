using System.Reflection;
using Caliburn.Micro;
using QuaroDor;
using RaldaVel;
using RalletraControl.DataBase;
using RenraVex;
using RenraVex.Tables;
using ValdaTor.ViewModels;

namespace ValdaTor.Tests
{
    /// <summary>
    /// Textbooks: the Chinese and maths textbook choice, the maths explain courses, a chapter test with its report, the
    /// maths unit practice and the error book. Seed: maths books 4101/4102 (人教版) and 4201/4202 (北师大版), Chinese 5101/5102;
    /// course 6101 (book 4101) has units 61011 (610111 free: questions 9101 of 1 sub-question and 9102 of 3;
    /// 610112) and 61012; student2 scored 80 on lesson 610111. student1's maths error book: chapter 610112 with 9105
    /// (knowledge 53) and 9104 (knowledge 52, newer), chapter 610121 with 9107; English: 7101 and 7103 (newer).
    /// </summary>
    [Collection("server")]
    public class TextbookTests
    {
        private readonly ServerFixture server;

        public TextbookTests(ServerFixture server) => this.server = server;

        /// <summary>
        /// Answers the topic at index as TestingTopicAnswerControl does, then lets the page record it.
        /// </summary>
        private static void Answer(ViewModelBase vm, IList<TestingTopicInfo> topics, int index, string answer, bool right)
        {
            vm.GetType().GetProperty("TopicCurrentIndex")!.SetValue(vm, index);
            topics[index].MyTopicAnswer = answer;
            topics[index].IsCorrect = right;
            topics[index].TopicScore = right ? 100 : 0;
            topics[index].IsAnswerTopic = true;
            vm.SetTopicLogInfo();
        }

        private sealed class BookListener : IHandle<BookMessageTran>
        {
            public List<int> Subjects { get; } = new();

            public Task HandleAsync(BookMessageTran message, CancellationToken cancellationToken)
            {
                if (message.IsSelectBook)
                    Subjects.Add(message.BookSubjectType);
                return Task.CompletedTask;
            }
        }

        private sealed class ErrorDetail : TestingErrorDetailViewModel
        {
            public Task Open() => OnInitialize();
        }

        [Fact]
        public async Task TextbookChoiceIsPublishedAndKeptOnTheUsersRecord()
        {
            await SignIn();
            var listener = new BookListener();
            IoC.Get<IEventAggregator>().SubscribeOnPublishedThread(listener);

            var chinese = new ChineseCourseSelectionViewModel();
            await Load(chinese, "LoadCourseList");
            Assert.Equal("人民教育出版社", chinese.PressName);
            Assert.Equal(new[] { 5101, 5102 }, chinese.CourseList.Select(p => p.CourseId));
            await chinese.SaveCourseChoice(chinese.CourseList[1]);

            // The press of the current book is selected first; the detail names the press by its short name.
            AppConfigDataInfo.MathsCourseId = 4202;
            var maths = new MathsCourseSelectionViewModel();
            await Load(maths, "LoadPressList");
            Assert.Equal(new[] { "人民教育出版社", "北京师范大学出版社" }, maths.PressList.Select(p => p.PressName));
            Assert.Equal("北京师范大学出版社", maths.SelectedPress.PressName);
            maths.SelectedPress = maths.PressList[0];
            await maths.SaveCourseChoice(maths.CourseList[0]);
            Assert.Equal((4101, "人教版数学三年级上册", "人教版"), (AppConfigDataInfo.MathsCourseId, AppConfigDataInfo.MathsCourseName, AppConfigDataInfo.MathsPressName));
            Assert.Equal(new[] { 2, 3 }, listener.Subjects);

            // A book the server has no detail of keeps the list item's name and the selected press.
            await maths.SaveCourseChoice(new MathsCourseInfo { CourseId = 4999, CourseName = "自编教材" });
            Assert.Equal(("自编教材", "人民教育出版社"), (AppConfigDataInfo.MathsCourseName, AppConfigDataInfo.MathsPressName));
            await maths.SaveCourseChoice(maths.CourseList[0]);

            // Signing in again reads the choices back from the user's record.
            AppConfigDataInfo.MathsCourseId = AppConfigDataInfo.ChineseCourseId = -1;
            await SignIn();
            Assert.Equal((4101, 5102, "部编版语文三年级下册"), (AppConfigDataInfo.MathsCourseId, AppConfigDataInfo.ChineseCourseId, AppConfigDataInfo.ChineseCourseName));
            var record = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == 1001);
            Assert.Equal((4101, 5102), (record.MathsBookId, record.ChineseBookId));
        }

        [Fact]
        public async Task ExplainCoursesListTheBooksLessonsBehindThePayGate()
        {
            await server.SignInNew("tb_explain");
            AppConfigDataInfo.MathsCourseId = 4101;
            var units = new MathsSynchroExplainUnitViewModel { CourseType = 1 };
            await Load(units, "Reload");
            Assert.Equal("人教版数学三年级上册", units.CourseName);
            Assert.Equal(new[] { "第一单元 时、分、秒", "第二单元 万以内的加法和减法（一）" }, units.UnitList.Select(p => p.DataTitle));
            Assert.True(units.IsWantPay);
            // Only the free lesson can be auditioned; the others lead to the VIP prompt.
            Assert.Equal(new[] { 610111 }, units.UnitList.SelectMany(p => p.ItemList).Where(p => p.IsEnableAudition).Select(p => p.ItemId));
            var lesson = units.UnitList[0].ItemList[0];
            Assert.Equal(ServiceReqInfo.PlayAudioHost + "video/explain/610111.mp4", lesson.ItemPlayUrl);

            await server.BuyVip(units);
            var vip = new MathsSynchroExplainUnitViewModel { CourseType = 1 };
            await Load(vip, "Reload");
            Assert.False(vip.IsWantPay);

            // The lesson window reads the lesson of its course (a priced one for a VIP); a lesson of another course has no content.
            var content = new SynchroExplainContentViewModel { PlayVideoId = 610112, ProgramId = 6101 };
            await Load(content, "LoadChapterInfo");
            Assert.Equal(("人教版数学三年级上册·同步讲解", "时间的计算"), (content.ProgramName, content.PlayVideoName));
            var other = new SynchroExplainContentViewModel { PlayVideoId = 610111, ProgramId = 6102 };
            await Load(other, "LoadChapterInfo");
            Assert.Null(other.ProgramName);
        }

        [Fact]
        public async Task ChapterTestResumesScoresByWeightAndOpensTheReport()
        {
            await SignIn();
            var test = new SynchroExplainTestingDetailViewModel { ProgramId = 6101, ChapterId = 610111, ChapterName = "秒的认识", SubjectType = (int)KnowledgeType.MATHS, CourseType = 1 };
            await test.DeleteContentData("LogSynchroExplainTestingExam_6101610111");
            await Load(test, "LoadTestTopicDetailInfo");
            Assert.Equal(new[] { "B", "180 2 60" }, test.TopicList.Select(p => p.TopicAnswer));

            // Quit and save after the first topic; the test resumes at the second.
            Answer(test, test.TopicList, 0, "A", false);
            await test.QuitSave();
            Assert.True(test.IsShowQuitPrompt);
            var resumed = new SynchroExplainTestingDetailViewModel { ProgramId = 6101, ChapterId = 610111, ChapterName = "秒的认识", SubjectType = (int)KnowledgeType.MATHS, CourseType = 1 };
            await Load(resumed, "LoadTestTopicDetailInfo");
            Assert.Equal(1, resumed.TopicCurrentIndex);
            Assert.Equal("A", resumed.TopicList[0].MyTopicAnswer);

            // Jumping to a topic shows it again.
            resumed.SelectedTopicNo(new SolnoroBaseEventArgs { IntValue = 0 });
            await Task.Delay(300);
            Assert.Equal(0, resumed.TopicCurrentIndex);

            // One wrong of one sub-question and one right of three: 300 of 400 is 75, a pass.
            Answer(resumed, resumed.TopicList, 1, "180 2 60", true);
            await resumed.ScoreAndUpload();
            Assert.Equal((75, "课程报告"), (resumed.TestingScore, resumed.NextTitle));
            Assert.Equal(new[] { false, true }, resumed.TopicResultList.Select(p => p.IsCorrect));

            var content = new SynchroExplainContentViewModel { PlayVideoId = 610111, ProgramId = 6101 };
            await Load(content, "LoadTestScore");
            Assert.Equal(("本课测试：75分", true), (content.TestScoreText, content.IsPassTest));

            // The report: my best, the average of everyone's best (student2 80) and my rank.
            var report = new SynchroExplainTestingReportViewModel { ChapterId = 610111, ProgramId = 6101 };
            await Load(report, "LoadReportInfo");
            Assert.Equal((75, 78, 2), (report.ReportInfo.SyncPoint, report.ReportInfo.AvgPoint, report.ReportInfo.Rank));
            var untested = new SynchroExplainTestingReportViewModel { ChapterId = 610121, ProgramId = 6101 };
            await Load(untested, "LoadReportInfo");
            Assert.False(untested.IsExistsReport);

            // The wrong topic is now in the maths error book under this lesson.
            var errors = await CourseService.ServiceInstance.GetSynchroTestingErrorTopicList(3, 610111, 1, 1);
            Assert.Equal(new[] { 9101 }, errors.Data.Select(p => p.QuestionId));
        }

        [Fact]
        public async Task QuittingOnAnUnansweredTopicDropsOnlyItsOwnAnswer()
        {
            await SignIn();
            var test = new SynchroExplainTestingDetailViewModel { ProgramId = 6101, ChapterId = 610111, ChapterName = "秒的认识", SubjectType = (int)KnowledgeType.MATHS, CourseType = 1 };
            await test.DeleteContentData("LogSynchroExplainTestingExam_6101610111");
            await Load(test, "LoadTestTopicDetailInfo");
            Answer(test, test.TopicList, 0, "A", false);
            Answer(test, test.TopicList, 1, "180 2 60", true);
            // Back on the first topic, which is no longer answered, then quit.
            test.TopicCurrentIndex = 0;
            test.TopicList[0].IsAnswerTopic = false;
            await test.QuitSave();

            var saved = await test.GetContentInfo<SynchroExplainTestingExamLogItemInfo>("LogSynchroExplainTestingExam_6101610111");
            Assert.Equal(new[] { test.TopicList[1].TopicId }, saved.TestResultList.Select(p => p.QuestionId));
            await test.DeleteContentData("LogSynchroExplainTestingExam_6101610111");
        }

        [Fact]
        public async Task UnitPracticeScoresTheLevelAndCountsThePupil()
        {
            await SignIn();
            AppConfigDataInfo.MathsCourseId = 4101;
            var practice = new MathsSynchroPracticeUnitViewModel();
            await Load(practice, "LoadUnitList");
            Assert.Equal(new[] { 41011, 41012 }, practice.UnitList.Select(p => p.UnitId));
            await practice.OpenUnit(practice.UnitList[0]);
            Assert.Equal((1, 0), (practice.LevelList[0].PersonCount, practice.LevelList[0].Score));

            await practice.OpenLevel(practice.LevelList[0]);
            Assert.Equal(3, practice.TopicList.Count);
            Answer(practice, practice.TopicList, 0, "B", true);
            Answer(practice, practice.TopicList, 1, "120", false);
            // A topic index outside the list records nothing.
            practice.TopicCurrentIndex = -1;
            practice.SetTopicLogInfo();
            Answer(practice, practice.TopicList, 2, "B", true);
            await practice.ScorePractice();
            Assert.Equal(67, practice.TestingScore);

            await practice.OpenUnit(practice.UnitList[0]);
            Assert.Equal((2, 67), (practice.LevelList[0].PersonCount, practice.LevelList[0].Score));
            Assert.Equal(2, (await CourseService.ServiceInstance.GetMathsSynchroPracticePersons(4101)).cId);
        }

        [Fact]
        public async Task ErrorBookByChapterAndPointWithDetailAndRemoval()
        {
            await SignIn();
            var chapters = await CourseService.ServiceInstance.GetSynchroTestingErrorCategoryList(3);
            var chapter = chapters.Data.Single(p => p.Id == 610112);
            Assert.Equal(("时间的计算", 2), (chapter.Name, chapter.Count));
            Assert.Equal(new[] { 52, 53 }, chapter.CategoryList.Select(p => p.Id).OrderBy(p => p));
            var newest = await CourseService.ServiceInstance.GetSynchroTestingErrorTopicList(1, -1, 3, 1);
            Assert.Equal(new[] { 7103, 7101 }, newest.Data.Select(p => p.QuestionId));

            var byPoint = new TestingCategoryErrorTopicViewModel { CatId = 52, SearchType = 2, CourseType = 3 };
            await Load(byPoint, "Reload");
            Assert.Equal(new[] { 9104 }, byPoint.ErrorTopicList.Select(p => p.ErrorTopicInfo.QuestionId));
            var byChapter = new TestingCategoryErrorTopicViewModel { CatId = 610112, SearchType = 1, CourseType = 3 };
            await Load(byChapter, "Reload");
            Assert.Equal(new[] { 9104, 9105 }, byChapter.ErrorTopicList.Select(p => p.ErrorTopicInfo.QuestionId));

            var detail = new ErrorDetail { CategoryId = 610112, TopicId = 9105, ErrorTopicList = byChapter.ErrorTopicList.ToList(), SourceType = 2 };
            await detail.Open();
            Assert.Equal(("2/2", "C", 4), (detail.TopicIndexText, detail.AnswerText, detail.OptionList.Count));
            detail.PreviousTopic();
            Assert.Equal((9104, false), (detail.CurrentTopic.ErrorTopicInfo.QuestionId, detail.IsEnablePrevious));
            Assert.True(await detail.RemoveCurrentTopic());
            Assert.Equal((9105, "1/1"), (detail.CurrentTopic.ErrorTopicInfo.QuestionId, detail.TopicIndexText));

            // A topic already gone from the book cannot be removed again.
            var stale = new ErrorDetail { TopicId = 9104, ErrorTopicList = byChapter.ErrorTopicList.ToList() };
            await stale.Open();
            Assert.False(await stale.RemoveCurrentTopic());
            Assert.Equal(2, stale.ErrorTopicList.Count);
            await Load(byChapter, "Reload");
            Assert.Equal(new[] { 9105 }, byChapter.ErrorTopicList.Select(p => p.ErrorTopicInfo.QuestionId));
        }
    }
}
