/*
 * Drives the speaking features from the view models down to the CourseService calls beneath them:
 * units, others' and my works, listening preparation, the chapter rank, read-along scoring and a
 * work's result page. Recordings are synthetic 16 kHz tones fed to the app's MediaOperate recorder
 * through SampleSource, and the assertions expect a tone's length and loudness to decide the score
 * the server returns. Log builds upload records with equal sub-scores for tests that submit works
 * directly. Record swaps the recorder's audio source and puts the device back afterwards, so no
 * other recording may run at the same time.
 */
using System.Reflection;
using QuaroDor;
using RaldaVel;
using RalletraControl.Common;
using Newtonsoft.Json;
using RenraVex;
using ReviewInfo;
using ValdaTor.ViewModels;

namespace ValdaTor.Tests
{
    /// <summary>
    /// Speaking tests: others' and my works, the chapter ranking, recording and scoring, a work's result.
    /// Seed: book 3101, chapter 550101 (an article, "Unit 1 Hello!") has works by Lily 92, student2 85, Tom 78 and 58,
    /// student1 66; chapter 550102 by student1 88 and Lily 71. Tests that add works use books of their own.
    /// </summary>
    [Collection("server")]
    public class SpeakingTests
    {
        /// <summary>
        /// The shared fixture gives access to the server's user store and its base address.
        /// </summary>
        private readonly ServerFixture server;

        /// <summary>
        /// xUnit injects the fixture of the "server" collection, and classes in one collection do
        /// not run in parallel with each other.
        /// </summary>
        public SpeakingTests(ServerFixture server) => this.server = server;

        /// <summary>
        /// Records the samples (16 kHz mono) through MediaOperate as RecordReviewControl does, to the file (without
        /// ".wav") or a new one; returns the WAV file.
        /// </summary>
        private static string Record(short[] samples, string file = null)
        {
            // A name of 32 hex digits under the "Speaking" folder keeps every recording separate
            // when no file is given.
            file ??= Path.Combine(AppConfigDataInfo.GetSpokenTestRecordPath(), "Speaking", Guid.NewGuid().ToString("N"));
            var recorder = MediaOperate.OperateInstance;
            // The real device is kept here so the finally block can restore it.
            var device = recorder.AudioSource;
            // SampleSource delivers every sample in one DataAvailable event as soon as the
            // recorder starts it.
            recorder.AudioSource = new SampleSource(samples);
            try
            {
                recorder.InitializeRecordAudio(file, false);
                recorder.StartRecordAudio();
                recorder.StopRecordAudio();
                // Spins until the recorder reports the recording finished, so the caller reads a
                // complete WAV file.
                while (!recorder.IsFinishRecord) { }
            }
            finally
            {
                // Restoring in finally also covers a throwing start: Record(null) below fails
                // inside SampleSource.Start, and the device still comes back.
                recorder.AudioSource = device;
            }
            // The recorder is given the name without an extension, and the test expects it to
            // write name + ".wav".
            return file + ".wav";
        }

        /// <summary>
        /// seconds of a 440 Hz tone of the given amplitude (of full scale) after lead seconds of silence
        /// </summary>
        private static short[] Tone(double seconds, double amplitude = 0.3, double lead = 0) =>
            Enumerable.Range(0, (int)((lead + seconds) * 16000))
                .Select(i => i < lead * 16000 ? (short)0 : (short)(amplitude * 32767 * Math.Sin(2 * Math.PI * 440 * i / 16000)))
                .ToArray();

        /// <summary>
        /// All four sub-scores equal point, and there is one sentence "Hello!" from 0 to 1200 ms;
        /// e.g. Log(3301, 33011, 61, 75) is a 61-point work of 75 s.
        /// </summary>
        private static CourseFollowReadLogUpInfo Log(int book, int chapter, int point, int usedTime = 30) => new CourseFollowReadLogUpInfo
        {
            ProgramId = book,
            ArticleId = chapter,
            ArticleTitle = $"Chapter {chapter}",
            Point = point,
            Accuracy = point,
            Fluency = point,
            Integrity = point,
            UsedTime = usedTime,
            SentenceList = new List<CourseFollowReadLogSentenceInfo> { new() { SentenceEnglish = "Hello!", SentenceStart = 0, SentenceEnd = 1200 } }
        };

        #region 作品
        [Fact]
        public async Task UnitsAreTheLessonGroupsOfTheChosenEnglishBook()
        {
            await SignIn();
            // The units view model reads the chosen English textbook from CourseId.
            AppConfigDataInfo.CourseId = 3101;
            var book = (await CourseService.ServiceInstance.GetSyncLessonBookDataInfo(3101, false, 1, 1000)).Data;
            var units = new SpeakingTestUnitViewModel();
            await Load(units, "LoadUnitList");
            Assert.True(units.IsSupportSpeakingTest);
            Assert.True(units.UnitList.Count > 1);
            // Units mirror the book's DoubleContentList in order: CategoryId and CategoryName
            // become the unit, and each content item becomes a chapter with the same id and title.
            Assert.Equal(book.DoubleContentList.Select(g => (g.CategoryId, g.CategoryName, string.Join(",", g.CourseContentList.Select(p => $"{p.Id} {p.Title}")))),
                units.UnitList.Select(u => (u.UnitId, u.UnitName, string.Join(",", u.ChapterList.Select(p => $"{p.ChapterId} {p.ChapterName}")))));
            // Each chapter carries its unit's id.
            Assert.All(units.UnitList, u => Assert.All(u.ChapterList, p => Assert.Equal(u.UnitId, p.UnitId)));

            // No English textbook chosen yet: nothing to test.
            AppConfigDataInfo.CourseId = -1;
            var none = new SpeakingTestUnitViewModel();
            await Load(none, "LoadUnitList");
            Assert.False(none.IsSupportSpeakingTest);
            Assert.Empty(none.UnitList);
            // The text shown when the textbook has no speaking test.
            Assert.Equal("当前教材暂不支持口语测评", none.NoSupportText);
        }

        [Fact]
        public async Task OthersWorksOfABookListNewestFirstAndPage()
        {
            await SignIn();
            var place = new DynamicPlaceViewModel { CategoryId = 3101 };
            await Load(place, "LoadDynamicPlaceInfoList");
            Assert.True(place.IsExistsDynamicList);
            // All seven seeded works of book 3101 (five in 550101, two in 550102), newest record
            // id first.
            Assert.Equal(new[] { "10007", "10006", "10005", "10004", "10003", "10002", "10001" }, place.DynamicList.Select(p => p.RecordId));
            // The newest work, 10007, is Tom's 58 and not his best.
            Assert.Equal(("Tom", 58, 3101), (place.DynamicList[0].UserName, place.DynamicList[0].Score, place.DynamicList[0].CatId));
            Assert.All(place.DynamicList, p => Assert.False(string.IsNullOrEmpty(p.TimeString)));

            // One page only: the next scroll finds nothing more and marks everything loaded.
            await place.DynamicListDataLoading();
            // The second page is empty, so the count stays at 7 and the end flag is set.
            Assert.Equal(7, place.DynamicList.Count);
            Assert.True(place.IsAllDynamicDataLoaded);

            // A book nobody has spoken in shows the empty state.
            var empty = new DynamicPlaceViewModel { CategoryId = 9999 };
            await Load(empty, "LoadDynamicPlaceInfoList");
            // An empty book leaves DynamicList null, not an empty collection.
            Assert.Null(empty.DynamicList);
            Assert.False(empty.IsExistsDynamicList);
        }

        [Fact]
        public async Task MyWorksListOnlyMineTwentyAPageUpToTheLastPage()
        {
            // A fresh user, so the 21 works below are the only ones in the list.
            server.Store.AddUser("speaker7", "pass777");
            await SignIn("speaker7", "pass777");
            // i runs 1 to 21, giving chapters 33011 to 33031, scores 61 to 81 and times 75 to 95
            // s.
            var added = await CourseService.ServiceInstance.SetCourseFollowReadLogInfo(Enumerable.Range(1, 21).Select(i => Log(3301, 33010 + i, 60 + i, 74 + i)).ToList());
            Assert.Equal(21, added.Data.Count);

            var works = new SpeakingMyWorksViewModel();
            await Load(works, "LoadMyWorksList");
            Assert.Equal(20, works.WorkList.Count);
            // RequestUID is the signed-in user's id, so no other learner's work appears.
            Assert.All(works.WorkList, p => Assert.Equal(ServiceReqInfo.RequestUID, p.UserId));

            // Page 2 of 2 holds the last work; a further scroll only marks the end.
            await works.WorkListDataLoading();
            Assert.Equal(21, works.WorkList.Count);
            // The 21st work took 74 + 21 = 95 s, shown as minutes and seconds, 01:35.
            Assert.Contains(works.WorkList, p => p.CourseName == "耗时：01:35");
            // Page 2 still returned a work, so only the next, empty page marks the end.
            Assert.False(works.IsAllWorkDataLoaded);
            await works.WorkListDataLoading();
            Assert.Equal(21, works.WorkList.Count);
            Assert.True(works.IsAllWorkDataLoaded);
        }
        #endregion

        #region 听前准备与排行
        [Fact]
        public async Task ListenPrepareListsTheChaptersSentencesEachEndingWhereTheNextStarts()
        {
            await SignIn();
            var chapter = (await CourseService.ServiceInstance.GetArticleContentInfo(550101)).Data;
            var prepare = new SpeakingTestListenPrepareViewModel { BookId = 3101, ChapterId = 550101 };
            await Load(prepare, "LoadSentenceList");
            Assert.Equal(chapter.ChapterTitle, prepare.PrepareTitle);
            Assert.Equal(chapter.AudioPlayUrl, prepare.MediaPlayUrl);
            Assert.True(prepare.SentenceList.Count > 1);
            Assert.Equal(chapter.ContentList.Select(p => p.SentenceEnglish), prepare.SentenceList.Select(p => p.SentenceEnglish));
            // Each sentence's "min:sec.ms" start string is converted to milliseconds.
            Assert.Equal(chapter.ContentList.Select(p => p.SentenceStartTime.ConvertMinSecMilTimeString().TotalMilliseconds), prepare.SentenceList.Select(p => p.SentenceStartPoint));
            // Each end is the next sentence's start, and the last ends at 0; starts s1, s2, s3
            // give ends s2, s3, 0.
            Assert.Equal(prepare.SentenceList.Skip(1).Select(p => p.SentenceStartPoint).Append(0), prepare.SentenceList.Select(p => p.SentenceEndPoint));
            // Sentence ids count from 1 in list order.
            Assert.Equal(Enumerable.Range(1, prepare.SentenceList.Count), prepare.SentenceList.Select(p => p.SentenceId));
            Assert.Equal(("开启", "开启", true, true), (prepare.SlowPlayText, prepare.SingleSentenceText, prepare.IsShowSlowPlay, prepare.IsShowSingleLoop));
        }

        [Fact]
        public async Task ChapterRankTakesEachLearnersBestWork()
        {
            await SignIn();
            var rank = new SpeakingTestRankViewModel { BookId = 3101, ChapterId = 550101 };
            await Load(rank, "LoadRankDetailInfo");
            Assert.True(rank.IsExistsRank);
            // Best work per learner: Lily 92, student2 85, Tom 78 (not his 58), student1 66.
            Assert.Equal(new[] { ("Lily", "1"), ("student2", "2"), ("Tom", "3"), ("student1", "4") },
                rank.RankList.Select(p => (p.RankInfo.UserName, p.RankNo)));
            // Tom's entry points at his 78 work, 10002, not his newer 10007.
            Assert.Equal("10002", rank.RankList[2].RankInfo.RecordId);
            // Only the first three places show a rank image.
            Assert.Equal(new[] { true, true, true, false }, rank.RankList.Select(p => p.IsShowRankImg));
            // The default sign-in is fourth, with its best work 10004.
            Assert.Equal(("4", "10004"), (rank.MyRankInfo.RankNo, rank.MyRankInfo.RankInfo.RecordId));
            // Four learners, and the average is over their best works: (92 + 85 + 78 + 66) / 4 =
            // 80.25, shown as 80.
            Assert.Equal((4, 80, "Unit 1 Hello!"), (rank.AnswerTopicNum, rank.AvgPoint, rank.ChapterName));

            // A chapter without works: no list, and I am not ranked.
            var none = new SpeakingTestRankViewModel { BookId = 3101, ChapterId = 550106 };
            await Load(none, "LoadRankDetailInfo");
            Assert.False(none.IsExistsRank);
            Assert.Equal("未上榜", none.MyRankInfo.RankNo);
        }
        #endregion

        #region 录音与评分
        [Fact]
        public async Task RecordedSentenceIsScoredFromItsSoundAgainstTheText()
        {
            // Score records the samples, sends them with the reference text to GetAudioScoreInfo
            // and returns the parsed result; rType 0 scores English.
            const string text = "Hello! I'm Mike.";
            async Task<ReviewInfo.HivoiceReviewResultInfo> Score(short[] samples, string content = text, int rType = 0) =>
                (await CourseService.ServiceInstance.GetAudioScoreInfo(content, AppConfigDataInfo.UnisoundKey, "pc-1", Record(samples), rType)).ResultInfo;

            // Three words want 1.2 s of clear voice.
            var full = await Score(Tone(1.2, lead: 0.4));
            Assert.Equal(100, full.Score);
            var line = Assert.Single(full.SentenceList);
            Assert.Equal(new[] { "Hello", "I'm", "Mike" }, line.WordList.Select(p => p.Text));
            // The sentence span starts after the 0.4 s of silence and ends at 0.4 + 1.2 = 1.6 s.
            Assert.Equal((0.4, 1.6), (line.Begin, line.End));

            // Half the time reads half the text; a quiet voice is less clear; silence scores nothing.
            var half = await Score(Tone(0.6));
            Assert.Equal((3.5, 7.0), (half.SentenceList[0].Integrity, half.SentenceList[0].Fluency));
            // The full reading scored 100, and reading half of it scores 85.
            Assert.Equal(85, half.Score);
            var quiet = await Score(Tone(1.2, amplitude: 0.05));
            Assert.InRange(quiet.Score, 60, 80);
            // 16000 zero samples are one second of silence.
            Assert.Equal(0, (await Score(new short[16000])).Score);

            // Chinese (rType 1) is scored by characters, on the Chinese engine.
            var chinese = await Score(Tone(1.2), "你好，世界", 1);
            Assert.Equal("oral.zh_CH", chinese.EvalType);
            // The comma is not scored, so four characters remain.
            Assert.Equal(new[] { "你", "好", "世", "界" }, chinese.SentenceList[0].WordList.Select(p => p.Text));
            Assert.Equal(100, chinese.Score);

            // A device that fails to start leaves the recorder stopped, so the record button starts it again.
            Assert.Throws<NullReferenceException>(() => Record(null));
            Assert.False(MediaOperate.OperateInstance.IsStartRecord);
        }

        [Fact]
        public async Task ScoredReadingBecomesAWorkInMyListAndTheRank()
        {
            await SignIn();
            // Two words want 0.8 s, so this reading scores 100.
            var review = await CourseService.ServiceInstance.GetAudioScoreInfo("Good morning", AppConfigDataInfo.UnisoundKey, "pc-1", Record(Tone(0.8)), 0);
            var log = Log(3401, 34011, (int)review.ResultInfo.Score);
            var result = await CourseService.ServiceInstance.SetCourseFollowReadLogInfo(new List<CourseFollowReadLogUpInfo> { log });
            // The only reading of chapter 34011 beats everyone.
            Assert.Equal(100, Assert.Single(result.Data).BeatPercent);

            var mine = await CourseService.ServiceInstance.GetMyCourseWorkInfoList(1);
            Assert.Equal((result.Data[0].LogId, 34011, 100), (mine.Data[0].RecordId, mine.Data[0].NewsId, mine.Data[0].Score));
            var rank = await CourseService.ServiceInstance.GetCourseFollowReadRankInfo(3401, 34011);
            Assert.Equal((1, result.Data[0].LogId), (rank.Data.MyRank.Rank, rank.Data.MyRank.RecordId));

            // Another learner's lower reading beats nobody and ranks below.
            await SignIn("student2", "abc456");
            var second = await CourseService.ServiceInstance.SetCourseFollowReadLogInfo(new List<CourseFollowReadLogUpInfo> { Log(3401, 34011, 70) });
            // 70 is below the earlier 100, so this reading beats no one and ranks second.
            Assert.Equal(0, second.Data[0].BeatPercent);
            Assert.Equal(2, (await CourseService.ServiceInstance.GetCourseFollowReadRankInfo(3401, 34011)).Data.MyRank.Rank);

            // A log without its chapter or with a score over 100 is refused whole.
            var bad = await CourseService.ServiceInstance.SetCourseFollowReadLogInfo(new List<CourseFollowReadLogUpInfo> { Log(3401, 34011, 90), Log(3401, 34011, 120) });
            // Code 50701 and null data mark the whole batch as refused.
            Assert.Equal("50701", bad.Code);
            Assert.Null(bad.Data);
            Assert.Equal(2, (await CourseService.ServiceInstance.GetCourseFollowReadRankInfo(3401, 34011)).Data.PeopleNum);
        }

        [Fact]
        public async Task ReadAlongScoresEachRecordedSentenceAndSubmitsThemAsOneWork()
        {
            server.Store.AddUser("reader8", "pass888");
            // A fresh user, so the list's first work is the one submitted below.
            await SignIn("reader8", "pass888");
            // Chapter 550101 read along under a book of its own, so the seeded works of 3101 stay as they are.
            var read = new CourseFollowReadViewModel { MediaId = 550101, ProgramId = 3501, MediaName = "Unit 1 Hello!" };
            await Load(read, "LoadCourseSentenceList");

            // Nothing scored yet: nothing to submit.
            Assert.Null(await read.SubmitFollowReadLog());

            // Seven words want 2.8 s, eight 3.2 s: the first read in full, the second half.
            var (first, second) = (read.FollowReadSentenceList[0], read.FollowReadSentenceList[1]);
            // Recording to the sentence's own RecordFileName is what lets SentenceRecordCompleted
            // find and score it.
            Record(Tone(2.8), first.RecordFileName);
            await read.SentenceRecordCompleted(first);
            // 1.6 s is half of the 3.2 s the second sentence wants, giving the same 85 as a half
            // reading above.
            Record(Tone(1.6), second.RecordFileName);
            await read.SentenceRecordCompleted(second);
            Assert.Equal(("100", "85"), (first.ScoreText, second.ScoreText));

            var result = await read.SubmitFollowReadLog();
            var mine = await CourseService.ServiceInstance.GetMyCourseWorkInfoList(1);
            // The work's score is the mean of 100 and 85, 92.5, stored as 93.
            Assert.Equal((result.Data[0].LogId, 550101, 93), (mine.Data[0].RecordId, mine.Data[0].NewsId, mine.Data[0].Score));
            var work = (await CourseService.ServiceInstance.GetRecordScoreDetailInfo(3501, result.Data[0].LogId)).Data;
            Assert.Equal((100, 100, 75), (work.Accuracy, work.Fluency, work.Integrity));
            // The work keeps the scored sentences in reading order.
            Assert.Equal(new[] { first.SentenceEnglish, second.SentenceEnglish }, work.SentenceList.Select(p => p.SentenceEnglish));
        }

        [Fact]
        public async Task WordRecordingIsScoredByTheEngineAndCachedForThePopup()
        {
            await SignIn();
            // One engine handle serves both word reviews below.
            var engine = QuaroDor.Common.CreateEngine();
            var vm = new CourseFollowReadViewModel();
            foreach (var (word, seconds) in new[] { ("apple", 1.0), ("star", 0.5) })
            {
                // The popup's request: the word as refText.
                var para = JsonConvert.SerializeObject(new ReviewParameter
                {
                    AppInfo = new ReviewAPPInfo { UserId = AppConfigDataInfo.UserId.ToString() },
                    AudioInfo = new ReviewAudioInfo(),
                    RequestInfo = new ReviewRequestInfo { CoreType = "en.us.word.eval", RefText = word, PhonemeOutPut = 1 }
                });
                var result = await QuaroDor.Common.StartReview(engine, para, new byte[64], Record(Tone(seconds)));
                // The key is the one the word popup reads, one entry per word.
                await vm.SaveContentInfo(result, $"RowingWordTable_{word}");

                // Read back as the popup reads it: the word's score.
                var cached = await vm.GetContentInfo<ReviewResultDataInfo>($"RowingWordTable_{word}");
                // The cached result keeps the word as RefText and the engine's total score.
                Assert.Equal((word, result.ResultInfo.TotalScore), (cached.RefText, cached.ResultInfo.TotalScore));
            }

            // No engine (before the home screen creates one): the review does not start.
            await Assert.ThrowsAsync<Exception>(() => QuaroDor.Common.StartReview(IntPtr.Zero, "{}", new byte[64], Record(Tone(0.5))));
        }
        #endregion

        #region 作品结果
        [Fact]
        public async Task WorkResultShowsItsScoresAndSentencesAndCountsThePlay()
        {
            await SignIn();
            var work = new SpeakingWorkResultViewModel { CategoryId = 3101, RecordId = "10006" };
            await Load(work, "LoadDetailInfo");
            // Work 10006 is Lily's 71 in chapter 550102.
            Assert.Equal((71, 74, 68, 75), (work.Synthesis, work.Accuracy, work.Fluency, work.Integrity));
            // Scores from 68 to 75 get the green brush.
            Assert.Equal(new[] { "#FF00D47A", "#FF00D47A", "#FF00D47A", "#FF00D47A" },
                new[] { work.SynthesisForeground, work.AccuracyForeground, work.FluencyForeground, work.IntegrityForeground });
            Assert.Equal("Unit 2 Colours", work.ChapterName);
            // Sentence spans in milliseconds, each ending where the next starts.
            Assert.Equal(new[] { (0.0, 3100.0), (3100.0, 6000.0) }, work.SentenceList.Select(p => (p.SentenceStartPoint, p.SentenceEndPoint)));
            // Every sentence plays the same whole recording, addressed from the server's base
            // address.
            Assert.All(work.SentenceList, p => Assert.Equal(server.BaseAddress + "/media/speaking/10006.mp3", p.SentencePlayUrl));
            // The play count after the first load is the baseline for the second.
            var plays = work.PlayCount;

            var low = new SpeakingWorkResultViewModel { CategoryId = 3101, RecordId = "10007" };
            await Load(low, "LoadDetailInfo");
            // A 58 gets the red brush.
            Assert.Equal((58, "#FFFF3300"), (low.Synthesis, low.SynthesisForeground));

            await Load(work, "LoadDetailInfo");
            // Loading the same work again counts one more play.
            Assert.Equal(plays + 1, work.PlayCount);

            // A record id of another book finds nothing.
            var wrong = new SpeakingWorkResultViewModel { CategoryId = 3201, RecordId = "10006" };
            await Load(wrong, "LoadDetailInfo");
            // A work looked up under the wrong book has no sentences.
            Assert.Null(wrong.SentenceList);
        }

        [Fact]
        public async Task FollowReadWorkPlaysItsOwnRecordingSentenceBySentence()
        {
            await SignIn();
            var read = new CourseFollowReadViewModel { MediaId = 550101, ProgramId = 3601, MediaName = "Unit 1 Hello!" };
            await Load(read, "LoadCourseSentenceList");
            var (clear, silent) = (read.FollowReadSentenceList[0], read.FollowReadSentenceList[1]);
            // The second file is one second of silence for the second sentence.
            var files = new[] { Record(Tone(2.8), clear.RecordFileName), Record(new short[16000], silent.RecordFileName) };
            await read.SentenceRecordCompleted(clear);
            await read.SentenceRecordCompleted(silent);
            Assert.Equal(("100", "0"), (clear.ScoreText, silent.ScoreText));
            // The engine stand-in hears the same.
            var engine = QuaroDor.Common.CreateEngine();
            // Builds a review request with only the sentence as RefText and returns the engine's
            // total score.
            async Task<double> EngineScore(SentenceInfo p, string file) => (await QuaroDor.Common.StartReview(engine,
                JsonConvert.SerializeObject(new ReviewParameter { RequestInfo = new ReviewRequestInfo { RefText = p.SentenceEnglish } }), new byte[64], file)).ResultInfo.TotalScore;
            // The direct engine review agrees with the view model: 100 for the tone, 0 for the
            // silence.
            Assert.Equal((100.0, 0.0), (await EngineScore(clear, files[0]), await EngineScore(silent, files[1])));

            // The work plays one uploaded recording, the two reads back to back, each sentence its own span.
            var result = await read.SubmitFollowReadLog();
            // A submitted work is opened by the LogId the submit returns.
            var work = new SpeakingWorkResultViewModel { CategoryId = 3601, RecordId = result.Data[0].LogId };
            await Load(work, "LoadDetailInfo");
            // 2.8 s of tone, then 16000 silent samples (1000 ms), so the spans are 0 to 2800 and
            // 2800 to 3800.
            Assert.Equal(new[] { (0.0, 2800.0), (2800.0, 3800.0) }, work.SentenceList.Select(p => (p.SentenceStartPoint, p.SentenceEndPoint)));
            // Recording the two sample arrays joined gives the same bytes as the uploaded
            // recording.
            Assert.Equal(File.ReadAllBytes(Record(Tone(2.8).Concat(new short[16000]).ToArray())),
                await new HttpClient().GetByteArrayAsync(work.SentenceList[0].SentencePlayUrl));
        }

        [Fact]
        public async Task RedoingAWorkReadsAlongItsChapter()
        {
            await SignIn();
            var detail = (await CourseService.ServiceInstance.GetRecordScoreDetailInfo(3101, "10006")).Data;
            var chapter = (await CourseService.ServiceInstance.GetArticleContentInfo(detail.ChapterId)).Data;
            // What EnterWorkPrepare opens.
            var read = new CourseFollowReadViewModel { MediaId = detail.ChapterId, ProgramId = 3101, MediaName = detail.ChapterName };
            await Load(read, "LoadCourseSentenceList");
            Assert.Equal(chapter.ContentList.Select(p => p.SentenceEnglish), read.FollowReadSentenceList.Select(p => p.SentenceEnglish));
            // The chapter's audio URL is set for the read-along.
            Assert.False(string.IsNullOrEmpty(read.MediaPlayUrl));
        }

        [Fact]
        public async Task AWorkIsLikedOnceADay()
        {
            await SignIn();
            var work = new SpeakingWorkResultViewModel { CategoryId = 3101, RecordId = "10001" };
            // The like time WorksPraise keeps once the server accepts: two days ago allows another like.
            await work.SaveContentInfo(DateTime.Now.AddDays(-2).DateTimeToUnixTime(), "PraiseRecordTime_10001");
            await Load(work, "LoadDetailInfo");
            // A like kept two days ago allows a new one.
            Assert.True(work.IsCanPraiseRecord);
            var likes = work.PraiseCount;

            // WorksPraise ends with its notice in the window (WPF, absent here); the like and its time are kept before it.
            await Xunit.Record.ExceptionAsync(work.WorksPraise);
            // The like is blocked right away, before any reload.
            Assert.False(work.IsCanPraiseRecord);
            await Load(work, "LoadDetailInfo");
            Assert.Equal(likes + 1, work.PraiseCount);
            Assert.False(work.IsCanPraiseRecord);
            // A second like the same day is refused by the server.
            await Xunit.Record.ExceptionAsync(work.WorksPraise);
            await Load(work, "LoadDetailInfo");
            // The refused second like leaves the count at likes + 1.
            Assert.Equal(likes + 1, work.PraiseCount);

            // Someone else may still like it.
            await SignIn("student2", "abc456");
            // The once-a-day rule is per user, so student2's like is accepted.
            Assert.True(await CourseService.ServiceInstance.PraiseRecordRequestSubmit(3101, "10001"));
        }
        #endregion

        /// <summary>
        /// A recording source that hands over its samples when started.
        /// </summary>
        private sealed class SampleSource : IRecordAudioSource
        {
            private readonly short[] samples;

            public SampleSource(short[] samples) => this.samples = samples;

            /// <summary>
            /// The format matches what Record promises: 16 kHz, mono, 16 bits.
            /// </summary>
            public int SampleRate => 16000;

            public short Channels => 1;

            public short BitsPerSample => 16;

            public event Action<byte[], int> DataAvailable;

            public void Start()
            {
                // Two bytes per 16-bit sample; BlockCopy copies them in the machine's byte order.
                var bytes = new byte[samples.Length * 2];
                Buffer.BlockCopy(samples, 0, bytes, 0, bytes.Length);
                // One event hands over the whole recording, with its length in bytes.
                DataAvailable?.Invoke(bytes, bytes.Length);
            }

            /// <summary>
            /// Nothing to stop, as Start has already delivered everything.
            /// </summary>
            public void Stop()
            {
            }
        }
    }
}
