using System.Reflection;
using Caliburn.Micro;
using RaldaVel;
using RaldaVel.Background;
using RaldaVel.Media;
using RalletraControl.Common;
using RalletraControl.DataBase;
using RalriRel;
using RenraVex;
using RenraVex.Media;
using RenraVex.Tables;
using ValdaTor.Server;
using ValdaTor.ViewModels;
using ZalriVik.ViewModels;

namespace ValdaTor.Tests
{
    /// <summary>
    /// The video and listening courses: each job through the view-model methods beneath the views (private ones by
    /// reflection) and the service methods they call, each test signed in as a user of its own.
    /// </summary>
    [Collection("server")]
    public class CourseTests
    {
        private readonly ServerFixture server;

        public CourseTests(ServerFixture server) => this.server = server;

        #region 帮助
        private static T Field<T>(object vm, string name) =>
            (T)vm.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(vm);

        private static void SetField(object vm, string name, object value) =>
            vm.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(vm, value);

        private static FillResultEventArgs Fill(params (string word, string typed)[] words) =>
            new FillResultEventArgs(words.Select(p => new FillResultItem(p.word, p.typed, p.word == p.typed)).ToList());

        /// <summary>
        /// A video test as CourseVideoDetailViewModel uploads it after scoring
        /// </summary>
        private static CourseVideoLogDataInfo VideoLog(int videoId, int catId, double point) => new CourseVideoLogDataInfo
        {
            VideoId = videoId,
            CatId = catId,
            TotalScore = point,
            UsedTime = 60000,
            Timestamp = DateTime.Now.DateTimeToUnixTime(true),
            ChoiceResultList = new List<CourseVideoTopicChoiceResultInfo>(),
            DictateResultList = new List<CourseVideoTopicDictateResultInfo>()
        };
        #endregion

        #region 视频课程首页
        [Fact]
        public async Task CourseHomeListsVideosAlbumsAndListeningCoursesAndTheirMoreLists()
        {
            await server.SignInNew("course_home");
            var course = CourseService.ServiceInstance;

            var home = (await course.GetRecommendCourseHomeData(1)).Data;
            Assert.Equal(new[] { 0, 2, 1 }, home.Select(p => p.Type));
            Assert.Equal(new[] { 405, 404, 403, 402 }, home[0].VideoList.Select(p => p.Id));
            Assert.StartsWith(server.BaseAddress + "/media/video/", home[0].VideoList[0].MP4Url);
            Assert.Equal(3, home[1].TopicList.Count);
            Assert.Equal(502, home[2].ListenList[0].CatId);   // the course of the user's grade first

            var categories = (await course.GetCourseCategoryList()).Data;
            Assert.Equal(new[] { "生活口语", "影视片段", "校园英语" }, categories.Select(p => p.TypeName));
            // The "more" lists: a category, a difficulty (LevelList index), all albums.
            Assert.Equal(new[] { 404, 401 }, (await course.GetCourseVideoMoreList(1, 0, 1)).Data.Select(p => p.Id));
            Assert.Equal(new[] { 404, 402 }, (await course.GetCourseVideoMoreList(-1, 2, 1)).Data.Select(p => p.Id));
            var albums = await course.GetCourseTopicMoreList(-1, 1, 2);
            Assert.Equal(2, albums.PageCount);
            Assert.Equal(new[] { (303, 2), (302, 1) }, albums.Data.Select(p => (p.Id, p.Count)));
            // A page past the last comes back empty: the lists keep what they show.
            Assert.Empty((await course.GetCourseTopicMoreList(-1, 3, 2)).Data);
        }
        #endregion

        #region 视频课程学习
        [Fact]
        public async Task VideoLessonTestIsScoredUploadedAndRanked()
        {
            await server.SignInNew("course_video");
            var detail = (await CourseService.ServiceInstance.GetCourseVideoDetailInfo(401)).Data;
            Assert.Equal(4, detail.SentenceList.Count);
            var vm = new CourseVideoDetailViewModel { VideoId = 401 };
            // What OnInitialize and LoadVideoDetailInfo leave (the latter asks wininet whether the network is up).
            SetField(vm, "dictCourseFirst", new Dictionary<string, bool> { ["IsFirstCourse"] = true, ["IsFirstChoice"] = true, ["IsFirstDictate"] = true });
            SetField(vm, "senList", detail.SentenceList);
            SetField(vm, "catId", detail.CatId);
            await Call(vm, "SetExamListInfo", detail);
            await Call(vm, "LoadVideoLookList");
            vm.MediaPlayLoadInfo(true);
            await vm.MediaPlayFinised();

            await vm.StartTest();
            Assert.True(vm.IsStartTest);
            vm.SelectedOptionInfo(1, vm.TopicList[0]);           // B: right
            await vm.NextTopic();
            vm.SelectedOptionInfo(0, vm.TopicList[1]);           // A: wrong (C)
            await vm.NextTopic();
            vm.FillResultFinished(Fill(("morning", "morning")), vm.TopicList[2]);
            await vm.NextTopic();
            vm.FillResultFinished(Fill(("large", "large"), ("coffee", "cofee")), vm.TopicList[3]);
            Assert.True(vm.TopicList[3].IsShowReDictate);
            await vm.NextTopic();
            vm.FillResultFinished(Fill(("nice", "nice")), vm.TopicList[4]);
            // The last NextTopic scores and saves the log, then uploads it on the UI thread (WPF, absent here).
            await Record.ExceptionAsync(vm.NextTopic);

            var log = await vm.GetContentInfo<CourseVideoLogDataInfoEx>("VideoTopicLog_401");
            Assert.True(log.IsFinishedAllTopic);
            // Choices 1 of 2 (50); dictation 33.3 + 16.65 + 33.3 truncated (83); total (50 + 83) / 2.
            Assert.Equal((50d, 83d, 66d), (log.LogInfo.ChoiceScore, log.LogInfo.DictateScore, log.LogInfo.TotalScore));

            // The upload CalculateScore makes on the UI thread.
            var sent = await CourseService.ServiceInstance.CourseVideoTopicResultSubmit(new List<CourseVideoLogDataInfo> { log.LogInfo });
            Assert.Equal((401, 1), (sent.Data.Single().VideoId, sent.Data.Single().PracticeNum));

            var rank = new CourseVideoRankViewModel { VideoId = 401 };
            await Call(rank, "LoadVideoRankInfo");
            // Own row pinned first with its place; the seeded learner (85) ranks above this test's 66.
            var mine = rank.RankList[0];
            Assert.Equal((true, 66), (mine.IsMyInfo, mine.RankInfo.Score));
            var board = rank.RankList.Skip(1).ToList();
            Assert.Equal(mine.SortNo, board.FindIndex(p => p.RankInfo.UserId == mine.RankInfo.UserId) + 1);
            var seeded = board.FindIndex(p => p.RankInfo.UserName == "student2");
            Assert.True(seeded < mine.SortNo - 1);
            Assert.Equal("00:01:35", board[seeded].UseTimeText);      // 95000 ms
            Assert.Equal(new[] { "/Images/rank1.png", "/Images/rank2.png" }, board.Take(2).Select(p => p.SortBgUrl));
            Assert.Equal(board[mine.SortNo - 1].UseTimeText, mine.UseTimeText);

            // A harmless mistake: an unknown video has no detail.
            var none = await CourseService.ServiceInstance.GetCourseVideoDetailInfo(999);
            Assert.Equal(("50060", null), (none.Code, none.Data));
        }

        [Fact]
        public async Task VideoTestTakesARepeatedFillWordAndScoresSixRightChoicesAHundred()
        {
            await server.SignInNew("course_video_rules");
            var detail = (await CourseService.ServiceInstance.GetCourseVideoDetailInfo(401)).Data;
            var vm = new CourseVideoDetailViewModel { VideoId = 401 };
            SetField(vm, "dictCourseFirst", new Dictionary<string, bool> { ["IsFirstCourse"] = false, ["IsFirstChoice"] = false, ["IsFirstDictate"] = false });
            // A sentence that holds its fill word twice.
            var sentence = detail.SentenceList.First(p => p.FillWordList?.Count > 0);
            sentence.FillWordList.Add(new CourseVideoSentenceFillWordInfo { Word = sentence.FillWordList[0].Word });
            SetField(vm, "senList", detail.SentenceList);
            await Call(vm, "SetExamListInfo", detail);

            // Six right choices make 17 * 6; the score is 100, and the score screen shows the time saved.
            var log = VideoLog(401, 1, 0);
            log.ChoiceResultList.AddRange(Enumerable.Range(1, 6).Select(i => new CourseVideoTopicChoiceResultInfo { Id = i, Point = 100 }));
            SetField(vm, "currentLogInfo", new CourseVideoLogDataInfoEx { LogInfo = log });
            await Record.ExceptionAsync(() => Call(vm, "CalculateScore"));   // the upload after saving is WPF
            var saved = (await vm.GetContentInfo<CourseVideoLogDataInfoEx>("VideoTopicLog_401")).LogInfo;
            Assert.Equal(100d, saved.ChoiceScore);
            await Task.Delay(50);
            await Call(vm, "ShowScoreInfo");
            Assert.Equal(saved.UsedTime, log.UsedTime);
        }

        [Fact]
        public async Task WrongWordClipOpensTheVideoSavedFromTheProtectedStream()
        {
            await server.SignInNew("course_clip");
            // CourseVideoPlayer and FFME's element are WPF controls: their steps, one by one. The lesson plays from a
            // .m3u8 address whose media reports the key tag at MediaOpening, so SetMediaPlay loads it through
            // HttpLoadStream and opens the rewound stream.
            var url = (await CourseService.ServiceInstance.GetCourseVideoDetailInfo(401)).Data.Mp4Url;
            Assert.EndsWith(".m3u8", url);
            var hv = await HttpLoadStream.CreateHttpVideo(url);
            var playStream = await hv.GetMediaStream();
            playStream.Seek(0, SeekOrigin.Begin);
            using var input = new MediaInputStream(playStream, url);

            // ViewScore pulses IsTempSaveVideo: OnIsTempSaveChanged writes Temp/tcv<file> from that stream (never over
            // an existing file, so a copy left by an earlier run goes first).
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", "tcv" + Path.GetFileNameWithoutExtension(url));
            if (File.Exists(file))
                File.Delete(file);
            Assert.True(await CommonHelper.SaveStreamToFile(playStream, file));

            // The clip (VideoFileName as SelectedResultWordInfo names it) opens that file in LoadPlayUrl: the served video.
            using var clip = new MediaInputStream(file);
            Assert.Equal(await new HttpClient().GetByteArrayAsync(url), await File.ReadAllBytesAsync(file));
            hv.CloseStream();
        }

        [Fact]
        public async Task VipVideoTestStaysBehindTheVipGate()
        {
            await server.SignInNew("course_vip");
            var detail = (await CourseService.ServiceInstance.GetCourseVideoDetailInfo(403)).Data;
            Assert.Equal(1, detail.IsVIP);

            async Task<CourseVideoDetailViewModel> Watched()
            {
                var vm = new CourseVideoDetailViewModel { VideoId = 403 };
                SetField(vm, "dictCourseFirst", new Dictionary<string, bool> { ["IsFirstCourse"] = false, ["IsFirstChoice"] = false, ["IsFirstDictate"] = false });
                SetField(vm, "isVIP", detail.IsVIP == 1);
                await Call(vm, "SetExamListInfo", detail);
                await Call(vm, "LoadVideoLookList");
                vm.MediaPlayLoadInfo(true);
                await vm.MediaPlayFinised();
                return vm;
            }

            // Not VIP: StartTest goes to ShowVIPPrompt (the hosting window's VIP panel, WPF, absent here) and starts nothing.
            var vm = await Watched();
            await Record.ExceptionAsync(vm.StartTest);
            Assert.False(vm.IsStartTest);
            Assert.Null(vm.TopicList);

            await server.BuyVip(vm);
            vm = await Watched();
            await vm.StartTest();
            Assert.True(vm.IsStartTest);
            Assert.Equal("Why are they in a hurry?", vm.TopicList.Single().ExamInfo.Question);
        }

        [Fact]
        public async Task FinishedVideoTestsAreListedWithStarsAndReviewedAnswerByAnswer()
        {
            await server.SignInNew("course_finished");
            var first = VideoLog(402, 3, 96);
            first.ChoiceResultList.Add(new CourseVideoTopicChoiceResultInfo { Id = 4021, Choose = "A", Point = 0 });
            first.DictateResultList.Add(new CourseVideoTopicDictateResultInfo
            {
                Id = 4022,
                DictateWordList = new List<CourseVideoTopicDictateWordInfo>
                {
                    new CourseVideoTopicDictateWordInfo { Word = "second", UserWord = "second", Score = 100 },
                    new CourseVideoTopicDictateWordInfo { Word = "windows", UserWord = "window", Score = 0 }
                }
            });
            await CourseService.ServiceInstance.CourseVideoTopicResultSubmit(new List<CourseVideoLogDataInfo> { first, VideoLog(401, 1, 62) });

            var finished = new CourseFinishedViewModel();
            await Call(finished, "LoadFinishCourseVideoList");
            Assert.True(finished.IsExistsFinishVCourseList);
            // Newest first; stars lit at 60, 80 and 95.
            Assert.Equal(new[] { (401, "/Images/coursestar.png", "/Images/coursedstar.png"), (402, "/Images/coursestar.png", "/Images/coursestar.png") },
                finished.FinishVCourseList.Select(p => (p.CourseInfo.VideoId, p.OneStarUrl, p.ThreeStarUrl)));

            var review = new CourseVideoFinishDetailViewModel
            {
                LogId = finished.FinishVCourseList[1].CourseInfo.LogId,
                ChoiceInfoList = new BindableCollection<CourseVideoExamInfoEx>(),
                DictateInfoList = new BindableCollection<CourseVideoExamInfoEx>()
            };
            await Call(review, "LoadCourseVideoFinishInfo");
            var choice = review.ChoiceInfoList.Single();
            Assert.Equal(("A", "B", "#FFFF0000"), (choice.UserAnswer, choice.ExamInfo.Answer, choice.AnswerColor));
            review.SearchAnaly(choice);
            Assert.True(choice.IsShowAnswer);
            // Both sentences of the video have blanks; the second carries what was typed.
            Assert.Equal(2, review.DictateInfoList.Count);
            Assert.Equal(new[] { ("second", "second"), ("windows", "window") },
                review.DictateInfoList[1].SentenceInfo.FillWordList.Select(p => (p.Word, p.UserWord)));

            // A harmless mistake: another learner's log (or none) shows nothing.
            var other = new CourseVideoFinishDetailViewModel
            {
                LogId = "1002-401-1",
                ChoiceInfoList = new BindableCollection<CourseVideoExamInfoEx>(),
                DictateInfoList = new BindableCollection<CourseVideoExamInfoEx>()
            };
            await Call(other, "LoadCourseVideoFinishInfo");
            Assert.Empty(other.ChoiceInfoList);
        }
        #endregion

        #region 专辑、我的课程与动态
        [Fact]
        public async Task AlbumsAreCollectedSyncedAndShownInMyCoursesBesideFollowedCoursesAndTheFeed()
        {
            var uid = (await server.SignInNew("course_album")).Uid;
            var album = new CourseTopicDetailViewModel { TopicId = 301, CatId = 1, IsDesc = true };
            await Call(album, "CheckCourseCollectStatus");
            await Call(album, "LoadTopicDetailInfo");
            Assert.Equal(("日常对话", 2, "添加课程"), (album.TopicName, album.TopicVideoNum, album.CollectTitle));
            Assert.Equal(new[] { 404, 401 }, album.TopicVideoList.Select(p => p.ItemInfo.Id));

            // AddOrDelCollect's work beneath its loading text: collect two albums, then sync.
            await Call(album, "VideoCourseOperate", true);
            await Call(album, "CheckCourseCollectStatus");
            Assert.Equal("取消收藏", album.CollectTitle);
            var other = new CourseTopicDetailViewModel { TopicId = 303, CatId = 3, IsDesc = true };
            await Call(other, "LoadTopicDetailInfo");
            await Call(other, "VideoCourseOperate", true);
            await album.SyncVideoCourseDataInfo();
            Assert.Null(await album.GetContentInfo<List<CourseTopicSyncItemInfo>>("VideoCourseSyncLog"));
            var collected = await UserDBContext.Instance.GetEntityListByWhere<CourseTopicInfoTable>(p => p.IsCollect);
            Assert.Equal(new[] { (301, 2), (303, 2) }, collected.OrderBy(p => p.TopicId).Select(p => (p.TopicId, p.CouseCount)));

            // Uncollect one: the server keeps the other.
            await Call(album, "VideoCourseOperate", false);
            await album.SyncVideoCourseDataInfo();
            collected = await UserDBContext.Instance.GetEntityListByWhere<CourseTopicInfoTable>(p => p.IsCollect);
            Assert.Equal(303, collected.Single().TopicId);

            // My courses, listening tab: the followed courses with their progress.
            Assert.Equal("200", (await CourseService.ServiceInstance.AttentionOperate(502, 1)).Code);
            Assert.Equal("200", (await CourseService.ServiceInstance.AttentionOperate(504, 1)).Code);
            var mine = new CourseAttentionViewModel();
            await Call(mine, "LoadMyAudioTopic");
            Assert.True(mine.IsExistsMyCourseList);
            Assert.Equal(new[] { ("六分钟英语", "中高级"), ("英语小故事", "初级") }, mine.MyCourseList.Select(p => (p.CoursesDataInfo.CourseName, p.CoursesDataInfo.CourseLevel)));
            Assert.Equal((0d, "0,200"), (mine.MyCourseList[0].ProgressValue, mine.MyCourseList[0].ProgressShowValue));

            // The feed: other learners' finished videos, newest first, with level and time text.
            await CourseService.ServiceInstance.CourseVideoTopicResultSubmit(new List<CourseVideoLogDataInfo> { VideoLog(405, 3, 90) });
            var feed = new CourseDynamicViewModel { DynamicList = new BindableCollection<CourseDynamicItemInfoEx>() };
            await Call(feed, "LoadDynamicList");
            Assert.DoesNotContain(feed.DynamicList, p => p.DynamicInfo.UID == uid);
            var seeded = feed.DynamicList.Where(p => p.DynamicInfo.NickName == "student2").ToList();
            Assert.Equal(new[] { (404, "偏易"), (402, "偏易"), (401, "容易") }, seeded.Select(p => (p.DynamicInfo.Vid, p.LevelTitle)));
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1736800000).LocalDateTime.ToString("MM-dd HH:mm"), seeded[0].TimeTitle);

            // A harmless mistake: an album that isn't there loads nothing.
            var missing = new CourseTopicDetailViewModel { TopicId = 999 };
            await Call(missing, "LoadTopicDetailInfo");
            Assert.Null(missing.TopicVideoList);
        }

        [Fact]
        public async Task AddingThenRemovingAnAlbumBeforeSyncingLeavesNothingToSend()
        {
            await server.SignInNew("course_synclog");
            var album = new CourseTopicDetailViewModel { TopicId = 302, CatId = 2, IsDesc = false };
            await Call(album, "VideoCourseOperate", true);
            Assert.Equal(0, (await album.GetContentInfo<List<CourseTopicSyncItemInfo>>("VideoCourseSyncLog")).Single().OperateStatus);
            await Call(album, "VideoCourseOperate", false);
            Assert.Empty(await album.GetContentInfo<List<CourseTopicSyncItemInfo>>("VideoCourseSyncLog"));
        }
        #endregion

        #region 听力课程
        /// <summary>
        /// Filters, follows, lists and downloads lesson 6001 of course 501 the way the listening screens do; returns
        /// the lesson as the dictation screen receives it
        /// </summary>
        private async Task<DefaultArticleItemInfoRes> FollowAndDownloadFirstLesson(bool checkEachStep)
        {
            var more = new CourseAudioMoreViewModel();
            await Call(more, "LoadFilterTypeList");
            var difficulty = more.FilterTypeList[0].CourseInfo.FilterTypeList;
            var middle = difficulty.Single(p => p.Title == "中级");
            await Call(more, "LoadFilterDataList", middle.FilterTypeId, middle.OpType);
            var voa = more.FilterDataList.Single();
            Assert.Equal(("VOA慢速英语", "中级", false), (voa.CoursesDataInfo.CourseName, voa.CoursesDataInfo.CourseLevel, voa.IsAttention));
            Assert.Equal("200", (await CourseService.ServiceInstance.AttentionOperate(voa.CoursesDataInfo.CourseId, Convert.ToInt32(!voa.IsAttention))).Code);

            var unit = new CourseAudioUnitViewModel { CourseInfo = voa, ArticleList = new BindableCollection<CourseProgramItemInfo>() };
            await Call(unit, "LoadCourseUnitList");
            var lesson = unit.ArticleList[0];
            if (checkEachStep)
            {
                more.FilterDataList.Clear();
                await Call(more, "LoadFilterDataList", middle.FilterTypeId, middle.OpType);
                Assert.True(more.FilterDataList.Single().IsAttention);
                Assert.Equal("语速缓慢的新闻播报，适合练习听写。", unit.CourseDesc);
                Assert.Equal(new[] { "Clean Water for Villages", "A New Space Telescope", "Farmers and the Weather" }, unit.ArticleList.Select(p => p.CourseArticleName));
                Assert.Equal(server.BaseAddress + "/media/audio/6001.mp3", lesson.CourseArticleInfo.DownloadUrl);
                Assert.False(lesson.IsDownloadAudio);
            }

            // SelectedCourseArticle's download branch, step by step: its other branch opens a window, so the method
            // itself needs WPF to be compiled.
            var programId = voa.CoursesDataInfo.CourseId;
            await UserDBContext.Instance.AddEntity(new UserProgramTable { ProgramId = programId, ProgramName = unit.CourseTitle });
            var chapter = await unit.GetChapterDataInfo((int)ResourceType.Article, lesson.CourseArticleInfo.ArticleId, programId);
            Assert.True(chapter != null, "v9_news_getcontent answers no listening lesson (CourseHandlers.LessonChapter has them)");
            chapter.ResourceType = (int)MyResourceType.Audio;
            await UserDBContext.Instance.AddEntity(new UserAritcleTable
            {
                ArticleId = lesson.CourseArticleInfo.ArticleId,
                ProgramId = programId,
                AritcleName = lesson.CourseArticleInfo.ArticleTitle,
                DownloadUrl = lesson.CourseArticleInfo.DownloadUrl,
                AritcleContent = unit.ConvertToEncryString(chapter, true, true),
                DownloadStatus = 1
            });
            var item = new BackgroundFileItem
            {
                FileId = lesson.CourseArticleInfo.ArticleId.ToString(),
                DownloadUrl = lesson.CourseArticleInfo.DownloadUrl,
                DownloadType = (int)MyResourceType.Audio,
                DownloadDirectory = Path.Combine(AppConfigDataInfo.DownloadDirectory, "Audio")
            };
            DownloadFileManager.Manager.DownloadList.Add(item);
            // As ViewModelBase.OnInitializeAsync subscribes the screen.
            DownloadFileManager.Manager.DownloadProgressed += unit.DownloadProgressed;
            DownloadFileManager.Manager.DownloadCompleted += unit.DownloadCompleted;
            unit.IsShowDownloadView = true;
            try
            {
                await DownloadFileManager.Manager.PlayDownload();
            }
            finally
            {
                DownloadFileManager.Manager.DownloadProgressed -= unit.DownloadProgressed;
                DownloadFileManager.Manager.DownloadCompleted -= unit.DownloadCompleted;
            }
            Assert.Equal(-1, item.DownloadStatus);
            if (checkEachStep)
            {
                Assert.Equal((true, false, 100), (lesson.IsDownloadAudio, unit.IsShowDownloadView, unit.DownloadPercent));
                var row = await UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(p => p.ArticleId == 6001);
                Assert.Equal((int)ArticleDownloadStatus.PlayFileDownloaded, row.DownloadStatus);
                // Listed again, the lesson shows as downloaded (its player opens instead of a download).
                unit.ArticleList.Clear();
                await Call(unit, "LoadCourseUnitList");
                Assert.Equal(new[] { true, false, false }, unit.ArticleList.Select(p => p.IsDownloadAudio));
            }
            return lesson.CourseArticleInfo;
        }

        [Fact]
        public async Task ListeningCourseIsFilteredFollowedAndItsLessonDownloadedEncodedAndDecodedForPlay()
        {
            await server.SignInNew("course_listen");
            await FollowAndDownloadFirstLesson(true);

            // The file is kept encoded; decoded as CourseAudioDetailViewModel.MediaLoaded does, it is what was served.
            var served = await new HttpClient().GetByteArrayAsync(server.BaseAddress + "/media/audio/6001.mp3");
            var stored = Path.Combine(AppConfigDataInfo.DownloadDirectory, "Audio", "6001.mp3");
            Assert.NotEqual(served, await File.ReadAllBytesAsync(stored));
            var played = Path.Combine(AppConfigDataInfo.DownloadDirectory, "t6001.mp3");
            await QuaroDor.Common.DecryptFile(stored, played);
            Assert.Equal(served, await File.ReadAllBytesAsync(played));
            Assert.Equal("ID3", System.Text.Encoding.ASCII.GetString(served, 0, 3));

            // A harmless mistake: following a course that isn't there is refused.
            Assert.Equal("50060", (await CourseService.ServiceInstance.AttentionOperate(599, 1)).Code);
        }

        [Fact]
        public async Task DictationOfADownloadedLessonIsReportedWithBeansAndRetested()
        {
            await server.SignInNew("course_dictate");
            var lesson = await FollowAndDownloadFirstLesson(false);

            var vm = new CourseAudioDetailViewModel { ArticleInfo = lesson };
            // What OnInitialize sets beside its loading text.
            SetField(vm, "senDictateList", new List<CourseSentenceDictateInfo>());
            SetField(vm, "fileName", $"{lesson.ArticleId}log");
            await Call(vm, "LoadArticleStentenceList");
            // "Thank you." is too short to dictate: three of the four sentences.
            Assert.Equal((3, 0), (vm.DictateCount, vm.CurrentDictateIndex));
            var sentences = Field<List<CourseSentenceDictateInfo>>(vm, "senDictateList");
            Assert.Equal("villages still need clean water", sentences[0].DictateWordText);
            Assert.Equal(5480 + 401, sentences[1].SenStartTime);

            async Task Answer(int index, Func<string, string> typed, string hint = null)
            {
                // As SetSentenceTopic moves on (the index runs one past the sentence on screen).
                vm.CurrentDictateSentence = sentences[index];
                vm.CurrentDictateIndex = index + 1;
                if (hint != null)
                    vm.FillPromptClick(new SolnoroBaseEventArgs { StringValue = hint });
                var words = sentences[index].WordList.Where(p => p.IsSenDictate).Select(p => (p.Word, typed(p.Word))).ToArray();
                await vm.FillResultFinished(Fill(words));
                Assert.True(sentences[index].IsFinish);
            }

            await Answer(0, w => w, hint: "water");                         // 4 of 5: the hinted word counts wrong
            await Answer(1, w => w == "building" ? "bilding" : w);          // 3 of 4
            await Answer(2, w => w);                                        // 4 of 4
            var logs = await vm.GetContentInfo<CourseLogsInfo>("6001log");
            Assert.Equal(new[] { 4, 3, 4 }, logs.LogInfo.SentenceList.Select(p => p.CorrectNum));

            // The report (NextSentenceClick past the last sentence stops the WPF player first): totals and upload.
            var log = logs.LogInfo;
            log.SentenceWordCorrectNum = log.SentenceList.Sum(p => p.CorrectNum);
            log.SentenceWordNum = log.SentenceList.Sum(p => p.WordResultList.Count);
            log.SentenceScore = (int)((double)log.SentenceWordCorrectNum / log.SentenceWordNum * 100);
            Assert.Equal((11, 13, 84), (log.SentenceWordCorrectNum, log.SentenceWordNum, log.SentenceScore));
            Assert.Equal(8, await CourseService.ServiceInstance.SetCourseExerciseLogOperate(log));

            // The score list reads the server's record.
            var record = (await CourseService.ServiceInstance.GetCourseExerciseLogInfo(6001, 3)).Data;
            Assert.Equal((84, 3), (record.SentenceScore, record.SentenceList.Count));
            Assert.Equal(0, record.SentenceList[0].WordResultList.Single(p => p.Word == "water").Score);

            // Retest (ReTestClick drops the saved log; the hint stays used): the gain earns beans, a worse retest none.
            await vm.DeleteContentData("6001log");
            SetField(vm, "dictateLogs", null);
            for (var i = 0; i < 3; i++)
                await Answer(i, w => w);
            var again = (await vm.GetContentInfo<CourseLogsInfo>("6001log")).LogInfo;
            Assert.Equal(1, await CourseService.ServiceInstance.SetCourseExerciseLogOperate(again));   // 12 of 13: 92
            Assert.Equal(0, await CourseService.ServiceInstance.SetCourseExerciseLogOperate(log));

            // The finished-courses listening tab sums it up and knows the lesson is downloaded.
            var finished = new CourseFinishedViewModel();
            await Call(finished, "LoadFinishCoursesInfoList");
            Assert.Equal((1, 9), (finished.FinishedCourseInfo.CourseNum, finished.FinishedCourseInfo.SolnoRoBeansNum));
            Assert.True(finished.FinishCourseList.Single().IsDownloadArticle);
            Assert.Equal(9, await UserService.ServiceInstance.GetUserSolnoRoBeans());

            // A harmless mistake: a log for a lesson of another course is refused (-1).
            log.CourseId = 502;
            Assert.Equal(-1, await CourseService.ServiceInstance.SetCourseExerciseLogOperate(log));
        }
        #endregion

        #region 打卡
        [Fact]
        public async Task ClockInNeedsALessonOfSixtyTodayAndCountsOncePerDay()
        {
            await server.SignInNew("course_clockin");
            var stats = new CourseClockInStatisticsViewModel();
            await Call(stats, "LoadClockInSuccess");
            Assert.Equal(0, stats.ClockInTotalDays);
            Assert.Equal(new[] { 3, 7, 30 }, stats.ContinueReachList.Select(p => p.WantDays));
            Assert.Equal(new[] { 7, 30, 100 }, stats.TotalReachList.Select(p => p.WantDays));
            Assert.DoesNotContain(stats.TotalReachList, p => p.IsReach);

            // A harmless mistake: no lesson yet, the server refuses; the screen shows today's conditions.
            var refused = await CourseService.ServiceInstance.CourseClockIn();
            Assert.Equal("50062", refused.Code);
            var video = new CourseVideoDetailViewModel();
            var today = new CourseVideoLogDataInfoEx { LogInfo = VideoLog(404, 1, 72), IsFinishedAllTopic = true };
            await video.SaveContentInfo(today, "VideoTopicLog_404");     // as CalculateScore saves it (milliseconds)
            await Call(stats, "CheckClockInCondition");
            Assert.Equal((true, 1, true, true), (stats.IsShowClockInCondition, stats.FinishCourseCount, stats.IsFinishCourse, stats.IsMoreSixtyScore));

            // Uploaded and reached: opening the screen clocks in; the video home hears of it.
            await CourseService.ServiceInstance.CourseVideoTopicResultSubmit(new List<CourseVideoLogDataInfo> { today.LogInfo });
            var home = new CourseVideoViewModel();
            stats = new CourseClockInStatisticsViewModel { IsReach = true, ClockInText = "打卡" };
            await Call(stats, "LoadClockInSuccess");
            await Call(stats, "CheckClockInCondition");
            Assert.Equal(("已打卡", 1), (stats.ClockInText, stats.ClockInTotalDays));
            Assert.Equal(new[] { 1, 1, 1 }, stats.TotalReachList.Select(p => p.ClockInDays));
            Assert.Equal((true, 1, "已打卡"), (home.IsClockIn, home.TotalClockInDays, home.ClockInText));
            home.EventAggregator.Unsubscribe(home);
            Assert.Equal("50062", (await CourseService.ServiceInstance.CourseClockIn()).Code);

            // The video home reads the same day from the server and the cached log.
            home = new CourseVideoViewModel();
            home.EventAggregator.Unsubscribe(home);
            await Call(home, "LoadCourseClockInDataInfo");
            Assert.Equal((true, 1, 1, true), (home.IsClockIn, home.TotalClockInDays, home.FinishCourseCount, home.IsFinishedReach));

            // Lessons finished later reach the video home before its list has loaded, then in each video section; one
            // under 60 after a pass leaves the goal reached.
            home = new CourseVideoViewModel();
            Task Finished(int id, bool sixty) =>
                home.EventAggregator.PublishOnUIThreadAsync(new CoursesFinishedTran { CourseId = id, IsFinished = true, IsSixtyScore = sixty });
            await Finished(404, true);
            home.CourseHomeDataList = new BindableCollection<CourseRecommendDataInfoEx>(new[] { 401, 404 }.Select(id => new CourseRecommendDataInfoEx
            {
                VideoList = new BindableCollection<CourseVideoItemInfoEx> { new CourseVideoItemInfoEx { ItemInfo = new CourseVideoItemInfo { Id = id } } }
            }));
            await Finished(401, false);
            home.EventAggregator.Unsubscribe(home);
            Assert.Equal(new[] { true, false }, home.CourseHomeDataList.Select(p => p.VideoList[0].IsFinished));
            Assert.True(Field<bool>(home, "isSixty"));
        }
        #endregion

        #region 精品课
        [Fact]
        public async Task BuyingAnExcellentCourseOpensItsPricedLesson()
        {
            await server.SignInNew("course_buy");
            var lesson = new SynchroExplainContentViewModel { PlayVideoId = 610112, ProgramId = 6101 };
            await Call(lesson, "LoadChapterInfo");
            Assert.Null(lesson.ProgramName);

            var vm = new VIPManagerViewModel();
            var course = new PayContentInfo { PayType = 1, PayId = 6101, TotalPrice = 98, TotalBeans = 980 };
            var (orderId, _, _) = await vm.AlipayOp(course.PayId, course.TotalPrice, 1);
            Assert.True(server.Store.MarkPaid(orderId));
            Assert.True(await vm.CheckPayIsSuccess(orderId, course));
            await Call(lesson, "LoadChapterInfo");
            Assert.Equal("人教版数学三年级上册·同步讲解", lesson.ProgramName);
            Assert.Equal(-1, (await CourseService.ServiceInstance.GetSyncLessonDetailDataInfo(6101, false, true, 1)).Data.PlayCost);
        }
        #endregion
    }
}
