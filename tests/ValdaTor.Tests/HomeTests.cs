/*
 * Drives the program's service clients and view models against the one server fixture shared by
 * the "server" collection; each test signs in first, then calls services directly or runs a
 * screen's loader and checks what it produced. Private loaders and private fields are reached
 * through reflection, using Call from Steps and GetField. Some tests change shared state: the
 * server's store, the signed-in user's study level, the local database and the saved content logs.
 * They clear or restore what they touch, so the order the tests run in does not matter.
 */
using System.Reflection;
using Caliburn.Micro;
using Newtonsoft.Json.Linq;
using RaldaVel;
using RalletraControl.DataBase;
using RenraVex;
using RenraVex.Tables;
using ValdaTor.Server;
using ValdaTor.ViewModels;
using ZalriVik.ViewModels;

namespace ValdaTor.Tests
{
    /// <summary>
    /// Home, categories, programmes, media, word look-up, subscriptions, search, excellent courses and study level.
    /// The screens' loaders sit beneath OnInitialize, which first shows the loading text in the window (WPF): the
    /// tests call the loaders themselves.
    /// </summary>
    [Collection("server")]
    public class HomeTests
    {
        /// <summary>
        /// The collection fixture; its Store is the live data the server answers from, so tests can
        /// add entries to it or mark orders paid.
        /// </summary>
        private readonly ServerFixture server;

        /// <summary>
        /// xUnit passes in the one ServerFixture created for the "server" collection, so every test
        /// here shares the same server and settings.
        /// </summary>
        public HomeTests(ServerFixture server) => this.server = server;

        /// <summary>
        /// Builds the home request for study level 2: three articles per category, three latest,
        /// three boutique, Flag 1. Each given category becomes one entry with its id, name and
        /// IsChild and an article count of 3. An empty sequence gives an empty CategoryList, the
        /// case checked at the end of the first test.
        /// </summary>
        private static HomeCategoryDataPara HomePara(IEnumerable<StudyCategoryItemInfo> categories) => new()
        {
            CategoryLevel = 2,
            CategoryArtCount = 3,
            LatestCount = 3,
            BoutiqueCount = 3,
            CategoryList = categories.Select(p => new HomeCategoryItemPara { CategoryId = p.CatId, CategoryName = p.CatName, ArticleCount = 3, IsChild = p.IsChild }).ToList(),
            Flag = 1
        };

        [Fact]
        public async Task HomeRecommendsTodaysArticlesAndEachStudyCategorysProgrammes()
        {
            // Signs in as student1, the default in Steps.SignIn, and asserts that the sign-in
            // succeeded.
            await SignIn();
            // These level-2 categories feed both the request and the programme checks below.
            var categories = (await UserService.ServiceInstance.GetStudyCategoryByLevel(2)).Data.CategoryList;
            var rows = (await CourseService.ServiceInstance.GetHomeCategoryArticleList(HomePara(categories))).Data;

            // Single also checks that exactly one row has this title; its three articles match
            // LatestCount 3 in HomePara.
            var today = rows.Single(p => p.CategoryTitle == "今日更新");
            Assert.Equal(3, today.HomeDefaultArticleList.Count);
            Assert.All(today.HomeDefaultArticleList, p => Assert.Contains(p.CatId, new[] { 5301, 5302 }));
            // The video row is marked by IsVideo 1.
            Assert.Equal(1, rows.Single(p => p.CategoryTitle == "今日视频").IsVideo);
            // Row 201 lists its programmes in the order 5301, then 5302.
            var stories = rows.Single(p => p.CategoryId == 201);
            Assert.Equal(new[] { 5301, 5302 }, stories.HomeTypeArticleList.Select(p => p.CatId));

            // The recommend row keeps three slots, and the "newest" row (catid 1) opens the newest programmes.
            var home = new HomeRecommendViewModel();
            // Call finds the private method by name and argument count, awaits the task and
            // returns its Result as an object, hence the cast.
            var row = (RecommendDataInfo)await Call(home, "SetRecommendDataInfo", stories);
            // Two programmes fill two of the three slots, and the third slot is kept with a null
            // ProgramName.
            Assert.Equal(new[] { "英语小故事", "伊索寓言", null }, row.RecommendArticleList.Select(p => p.ProgramName));
            var newest = (RecommendDataInfo)await Call(home, "SetRecommendDataInfo", rows.Single(p => p.CategoryId == 1));
            // The row with category id 1 is mapped onto the 精听版 category of the enum.
            Assert.Equal((int)ECourseCategoryState.精听版, newest.CategoryId);

            // The screen asks only when the user has study categories.
            var none = await CourseService.ServiceInstance.GetHomeCategoryArticleList(HomePara(Array.Empty<StudyCategoryItemInfo>()));
            // With no categories the server sends no data, only a message.
            Assert.Null(none.Data);
            Assert.Equal("请先选择学习阶段", none.Msg);
        }

        [Fact]
        public async Task StudyLevelChoosesTheCategoriesOfTheNewestProgrammesPage()
        {
            await SignIn();
            // Changes student1's stored level on the server; the level read back confirms it.
            await UserService.ServiceInstance.SetStudyDifficultLevel(3, "高中英语");
            Assert.Equal(3, (await UserService.ServiceInstance.GetUserStudyDifficultyList()).Data.LevelId);
            var categories = (await UserService.ServiceInstance.GetStudyCategoryByLevel(3)).Data.CategoryList;
            // Level 3 has two categories, 301 and 302.
            Assert.Equal(new[] { 301, 302 }, categories.Select(p => p.CatId));
            // A level without categories answers none: the screens keep the categories they have.
            Assert.Null((await UserService.ServiceInstance.GetStudyCategoryByLevel(99)).Data);

            // The collection is supplied up front because the loader adds to it; IsTodayUpdate
            // false selects the newest-programmes list.
            var newest = new TodayListenViewModel { IsTodayUpdate = false, TodayList = new BindableCollection<ArticleItemInfo>() };
            // Stores the level-3 category ids in the private catIdList. If the field name stops
            // matching, GetField returns null and SetValue throws.
            typeof(TodayListenViewModel).GetField("catIdList", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(newest, categories.Select(p => p.CatId).ToList());
            await Call(newest, "LoadTodayDataList");
            // Programmes of both categories come back as one list; 5602 is the priced one and
            // shows its price as "￥30.0".
            Assert.Equal(new[] { 5601, 5501, 5602, 5502, 5503, 5603 }, newest.TodayList.Select(p => p.ProgramId));
            Assert.Equal("￥30.0", newest.TodayList.Single(p => p.ProgramId == 5602).PayShowText);
            // Loading more after the six programmes adds nothing and marks the list as fully
            // loaded.
            await newest.LoadMoreTodayList();
            Assert.Equal(6, newest.TodayList.Count);
            Assert.True(newest.IsAllLoaded);
        }

        [Fact]
        public async Task CategoryTreeSubcategoriesAndProgrammeList()
        {
            await SignIn();
            // LoadCategoryInfoList fills the supplied collection with the top-level categories.
            var tree = new CategoryViewModel { CategoryItemList = new BindableCollection<CategoryItemInfo>() };
            await Call(tree, "LoadCategoryInfoList");
            Assert.Equal(new[] { "少儿英语", "小学英语", "课本与听力" }, tree.CategoryItemList.Select(p => p.Title));
            var textbook = tree.CategoryItemList[2].CategoryList.Single(p => p.CatName == "课本同步");
            // IsChild arrives as a number and is cast to the enum to compare.
            Assert.Equal(IsChild.True, (IsChild)textbook.IsChild);

            // Subcategories show three slots; one holding only outside links (type 6) is left out, and an outside
            // link sorted first in 外研版 is not previewed.
            var programs = server.Store.Kind("programs");
            // DeepClone leaves the stored 5503 entry untouched; only the copy gets the new catid,
            // category and sort.
            var link = (JObject)programs.Single(p => (int)p["catid"] == 5503).DeepClone();
            link["catid"] = 5504;
            link["category"] = 3012;
            link["sort"] = 100;
            // Store.Sync is locked because the server reads the same list while handling requests.
            lock (server.Store.Sync)
                programs.Add(link);
            var sub = new CategorySubViewModel { CategoryId = textbook.CatId };
            // The finally block removes the copy even if the loader throws, so later tests see the
            // store unchanged.
            try
            {
                await Call(sub, "LoadSubCategoryList");
            }
            finally
            {
                lock (server.Store.Sync)
                    link.Remove();
            }
            // Only two subcategories are listed; the one holding only the outside link is dropped.
            Assert.Equal(new[] { "人教版", "外研版" }, sub.SubCategoryList.Select(p => p.CatName));
            // Each subcategory has three slots, and only the first is shown.
            Assert.All(sub.SubCategoryList, p => Assert.Equal(new[] { true, false, false }, p.CategoryList.Select(c => c.IsShow)));
            // The 外研版 preview points at 5502, not at the added 5504 that sorts first.
            Assert.Equal(5502, sub.SubCategoryList[1].CategoryList[0].SubItemInfo.CategoryId);

            var detail = new CategoryDetailViewModel { CategoryId = 3, ProgramDataList = new BindableCollection<ArticleItemInfo>() };
            // The loader returns a tuple; only its list is checked, which holds four programmes of
            // category 3.
            var (list, _) = ((IList<ArticleItemInfo>, bool))await Call(detail, "LoadCategoryDataList", "sort desc", 1, 20, 1);
            Assert.Equal(new[] { 5601, 5501, 5602, 5502 }, list.Select(p => p.ProgramId));
            // ProgramDataList ends empty and IsDataAllLoaded is true after the load-more.
            await detail.LoadMoreDataList();
            Assert.Empty(detail.ProgramDataList);
            Assert.True(detail.IsDataAllLoaded);

            var unknown = new CategoryDetailViewModel { CategoryId = 999 };
            // An unknown category gives an empty list rather than an error.
            Assert.Empty((((IList<ArticleItemInfo>, bool))await Call(unknown, "LoadCategoryDataList", "sort desc", 1, 20, 1)).Item1);
        }

        [Fact]
        public async Task ProgrammeDetailAsksToPayUntilTheProgrammeIsBought()
        {
            // student2 has not bought programme 5201, so its detail starts behind the pay gate.
            await SignIn("student2", "abc456");
            // The screen as OnInitialize leaves it; its loader sets the price and the pay gate, then starts the notice
            // timer (WPF, absent here).
            async Task<(ProgramDetailViewModel, PayContentInfo)> Opened()
            {
                var vm = new ProgramDetailViewModel { ProgramId = 5201, ProgramDetailType = 1 };
                var payInfo = new PayContentInfo { PayId = 5201 };
                // The test keeps its own PayContentInfo in the private payInfo field, so it can
                // read the TotalPrice the loader writes there when it builds the order.
                typeof(ProgramDetailViewModel).GetField("payInfo", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(vm, payInfo);
                // The exception from starting the notice timer is swallowed; the price and
                // IsWantPay are set before it.
                await Record.ExceptionAsync(() => Call(vm, "LoadProgramDetail"));
                return (vm, payInfo);
            }

            // Opened builds a fresh screen on each call, so the second call near the end reads the
            // pay state anew from the server.
            var (detail, payInfo) = await Opened();
            Assert.True(detail.IsWantPay);
            // Takes the newest article of 5201; its content stays null while the programme is
            // unpaid.
            var priced = (await CourseService.ServiceInstance.GetResourceDetailListInfo(5201, "inputtime desc", 1)).Data.ArticleList[0].ArticleId;
            Assert.Null(await CourseService.ServiceInstance.GetArticleContentInfo(priced));

            // PayCourse's prompt: an order for the programme's price, which the test's own call on the store marks paid.
            payInfo.PayType = 1;
            // Only the order id of the three returned values is used.
            var (orderId, _, _) = await detail.AlipayOp(payInfo.PayId, payInfo.TotalPrice, payInfo.PayType);
            // The order is unpaid until the store marks it, so the program's check fails at first.
            Assert.False(await detail.CheckPayIsSuccess(orderId, payInfo));
            // MarkPaid returns true because the order exists in the store.
            Assert.True(server.Store.MarkPaid(orderId));
            Assert.True(await detail.CheckPayIsSuccess(orderId, payInfo));
            // A newly opened screen no longer asks to pay.
            Assert.False((await Opened()).Item1.IsWantPay);
            Assert.NotNull(await CourseService.ServiceInstance.GetArticleContentInfo(priced));
        }

        [Fact]
        public async Task ProgrammeCommentsRepliesAndOneLikeEach()
        {
            await SignIn();
            var detail = new ProgramDetailViewModel { ProgramId = 5101 };
            await Call(detail, "LoadProgramCommentList");
            // Comments come back newest first.
            Assert.Equal(new[] { 3, 2, 1 }, detail.CommentList.Select(p => p.CommentInfo.CommentId));
            // Comment 3 carries the comment it replied to.
            Assert.Equal("请问有歌词吗？", detail.CommentList[0].CommentInfo.CommentReply.CommentContent);
            Assert.True(detail.IsExistsCommentList);

            // A reply goes with the text after "回复name:" and the id of the comment chosen.
            detail.SelectedCommentInfo(detail.CommentList[2]);
            Assert.Equal("回复student2:", detail.CommentContent);
            var written = await CourseService.ServiceInstance.WriteCommentContent(new ProgramCommentContentPara
            {
                ProgramId = 5101, CommentContent = "谢谢推荐", ReplyId = "1", CommentType = 1, UserName = AppConfigDataInfo.UserName
            });
            // The saved reply keeps the text and links back to comment 1.
            Assert.Equal(("谢谢推荐", 1), (written.Data.CommentContent, written.Data.CommentReply.CommentId));
            // An empty comment is refused with a message.
            var empty = await CourseService.ServiceInstance.WriteCommentContent(new ProgramCommentContentPara { ProgramId = 5101, CommentContent = "" });
            Assert.Equal("请输入评论信息", empty.Msg);

            // The first like on the new comment succeeds, and a second like from the same user is
            // refused.
            Assert.Equal("点赞成功", await CourseService.ServiceInstance.PointPraiseInfo(1, written.Data.CommentId));
            Assert.Equal("您已经赞过了", await CourseService.ServiceInstance.PointPraiseInfo(1, written.Data.CommentId));
        }

        [Fact]
        public async Task FirstCommentOnAProgrammeWithoutCommentsThenASecondGoOnTop()
        {
            await SignIn();
            var detail = new ProgramDetailViewModel { ProgramId = 5102 };
            await Call(detail, "LoadProgramCommentList");
            // With no comments the list stays null, not empty.
            Assert.Null(detail.CommentList);

            // What PublishComment does once the server took the post (its loading text and notice need WPF).
            foreach (var text in new[] { "第一条评论", "第二条评论" })
            {
                // CommentType 0 with an empty ReplyId makes a plain comment, not a reply.
                var written = await CourseService.ServiceInstance.WriteCommentContent(new ProgramCommentContentPara
                {
                    ProgramId = 5102, CommentContent = text, ReplyId = "", CommentType = 0, UserName = AppConfigDataInfo.UserName
                });
                // InsertCommentInfo creates the list on the first insert and puts each later
                // comment on top.
                await Call(detail, "InsertCommentInfo", written.Data);
            }
            Assert.Equal(new[] { "第二条评论", "第一条评论" }, detail.CommentList.Select(p => p.CommentInfo.CommentContent));
            Assert.True(detail.IsExistsCommentList);
        }

        [Fact]
        public async Task MediaContentSentencesWordsAndFollowRead()
        {
            await SignIn();
            var media = new CourseMediaViewModel();
            // The chapter of media 510101 in programme 5101 has two content items, and its audio
            // address is built from PlayAudioHost, the programme id and the media id.
            var chapter = await media.GetChapterDataInfo(1, 510101, 5101);
            Assert.Equal((3, 1, 2), (chapter.Type, chapter.Ting, chapter.ContentList.Count));
            Assert.Equal(ServiceReqInfo.PlayAudioHost + "audio/5101/510101.mp3", chapter.AudioPlayUrl);
            Assert.NotNull(chapter.ExplainList);

            // Words of article 510103, each with a play address made of ENPronunciationUrl and the
            // word.
            var words = await CourseService.ServiceInstance.GetArticleContentWordsList(510103);
            Assert.Equal(new[] { "bus", "farm" }, words.Data.Select(p => p.Word));
            Assert.Equal(ServiceReqInfo.ENPronunciationUrl + "bus", words.Data[0].PlayUrl);
            // An unknown article id gives a message instead of words.
            Assert.Equal("文章不存在", (await CourseService.ServiceInstance.GetArticleContentWordsList(1)).Msg);

            // Read-along: start points from the sentence times, the media on the play host.
            var follow = new CourseFollowReadViewModel { MediaId = 510102, ProgramId = 5101 };
            await Call(follow, "LoadCourseSentenceList");
            // Each sentence start point is taken from that sentence's time.
            Assert.Equal(new[] { 2200d, 7800d }, follow.FollowReadSentenceList.Select(p => p.SentenceStartPoint));
            Assert.Equal(ServiceReqInfo.PlayAudioHost + "audio/5101/510102.mp3", follow.MediaPlayUrl);
        }

        [Fact]
        public async Task TappedWordLooksUpPronouncesAndGoesToTheWordBook()
        {
            await SignIn();
            // The tapped text "Apples," is looked up as "apple": the comma, capital and plural are
            // dropped.
            var apple = (await CourseService.ServiceInstance.GetArticleContentRowingWordsInfo("Apples,")).Data;
            Assert.Equal(("apple", "n. 苹果；苹果树"), (apple.Word, apple.Desc));
            Assert.Equal("n. 星星", (await CourseService.ServiceInstance.GetArticleContentRowingWordsInfo("star")).Data.Desc);
            // An unknown word gives no data and a message that names the word.
            var none = await CourseService.ServiceInstance.GetArticleContentRowingWordsInfo("xyzzy");
            Assert.Null(none.Data);
            Assert.Contains("xyzzy", none.Msg);

            // The flag chooses the British or American voice. Both are WAV data with a RIFF header
            // and the same length but different bytes, and a longer word gives a longer file.
            var en = await FileService.ServiceInstance.GetWordsVoiceFileInfo("apple", false);
            var us = await FileService.ServiceInstance.GetWordsVoiceFileInfo("apple", true);
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(en, 0, 4));
            Assert.Equal(en.Length, us.Length);
            Assert.NotEqual(en, us);
            Assert.True((await FileService.ServiceInstance.GetWordsVoiceFileInfo("elephant", false)).Length > en.Length);

            // The popup's add, then delete: the pending log entry cancels out.
            var vm = new CourseMediaViewModel();
            // Removes any apple left by earlier runs, then clears the log so the test starts from
            // an empty word book.
            await vm.WordInfoOperate(2, apple.Word, isLocal: false);
            await vm.DeleteContentData("WordOpLog");
            // Adding writes a local UserWordTable row with the meaning and one log entry with
            // status 0.
            await vm.WordInfoOperate(1, apple.Word, apple.Spell, apple.Desc);
            Assert.Equal(apple.Desc, (await UserDBContext.Instance.GetEntityByWhere<UserWordTable>(p => p.WordName == "apple")).WordMeaning);
            Assert.Equal(0, Assert.Single(await vm.GetContentInfo<List<WordSyncInfo>>("WordOpLog")).OperateStatus);
            // Deleting removes the row, and the pending add is cancelled out of the log rather
            // than followed by a delete entry.
            await vm.WordInfoOperate(2, apple.Word);
            Assert.Null(await UserDBContext.Instance.GetEntityByWhere<UserWordTable>(p => p.WordName == "apple"));
            Assert.Empty(await vm.GetContentInfo<List<WordSyncInfo>>("WordOpLog"));
        }

        [Fact]
        public async Task SubscriptionsSyncListAndUnsubscribeSeveral()
        {
            await SignIn();
            var vm = new ProgramSubscribeViewModel();
            // Clears the local subscriptions and the sync log, then pulls the server's
            // subscriptions back before listing them.
            await vm.ClearSyncProgramDataInfo();
            await vm.DeleteContentData("ProgramSyncLog");
            await vm.SyncProgramDataInfo();
            await Call(vm, "LoadProgramSubscribe");
            Assert.Equal(new[] { 5101, 5401 }, vm.ProgramList.Select(p => p.ProgramId));
            Assert.Equal(2, vm.TotalCount);

            // Delete with nothing checked changes nothing; the reload after it shows the loading text in the
            // window (WPF, absent here).
            vm.DelSubstribeOp();
            await Assert.ThrowsAsync<FileNotFoundException>(vm.DeleteSubstribe);
            // With nothing checked, no sync log is written.
            Assert.Null(await vm.GetContentInfo<List<ProgramSyncPara>>("ProgramSyncLog"));

            vm.DelSubstribeOp();
            vm.ProgramList[0].IsChecked = true;
            await Assert.ThrowsAsync<FileNotFoundException>(vm.DeleteSubstribe);
            // One checked programme gives one log entry: programme 5101 with status 2.
            var log = Assert.Single(await vm.GetContentInfo<List<ProgramSyncPara>>("ProgramSyncLog"));
            Assert.Equal((5101, 2), (log.ProgramId, log.ProgramOpStatus));

            // The next sync sends the log: the server drops 5101, the log is emptied and the local
            // row is marked as not subscribed.
            await vm.SyncProgramDataInfo();
            await Call(vm, "LoadProgramSubscribe");
            Assert.Equal(5401, Assert.Single(vm.ProgramList).ProgramId);
            Assert.Empty(await vm.GetContentInfo<List<ProgramSyncPara>>("ProgramSyncLog"));
            Assert.False((await UserDBContext.Instance.GetEntityByWhere<ProgramInfoTable>(p => p.ProgramId == 5101)).IsSubscribe);
        }

        [Fact]
        public async Task SearchFindsProgrammesCoursesArticlesAndCountsHotWords()
        {
            await SignIn();
            var res = (await CourseService.ServiceInstance.GetSearchDataList(new SearchDataPara { KeyWord = "英语", SearchType = 2, Flag = 1 })).Data;
            // Each programme result is parsed with Parse(false) before its id and price text are
            // read; free programmes show "免费".
            Assert.Equal(new[] { 5601, 5602, 5301 }, res.ProgramList.Select(p => p.Parse(false).ProgramId));
            Assert.Equal(new[] { "免费", "￥30.0", "免费" }, res.ProgramList.Select(p => p.Parse(false).PayShowText));
            // Course ids are sorted before the comparison, so their order is not checked.
            Assert.Equal(new[] { 6501, 6502 }, res.CourseList.Select(p => p.CatId).OrderBy(p => p));
            // Finished courses show their total, others how far they are.
            Assert.Equal((int)IsFinish.完结, res.CourseList.Single(p => p.CatId == 6502).IsFinish);
            Assert.Equal(2, (await CourseService.ServiceInstance.GetSearchDataList(new SearchDataPara { KeyWord = "fox", SearchType = 2, Flag = 1 })).Data.ArticleList.Count);
            // A keyword of only whitespace is refused.
            Assert.Equal("请输入关键字", (await CourseService.ServiceInstance.GetSearchDataList(new SearchDataPara { KeyWord = " ", SearchType = 2, Flag = 1 })).Msg);

            // The hot list starts with "儿歌", contains the keyword searched above and lacks the
            // refused blank one.
            var hot = await UserService.ServiceInstance.GetHotKeywordsList();
            Assert.Equal("儿歌", hot[0]);
            Assert.Contains("英语", hot);
            Assert.DoesNotContain(" ", hot);
        }

        [Fact]
        public async Task SearchHistoryOfKeywordsAndWords()
        {
            await SignIn();
            var vm = new SearchViewModel();
            // Empties any history left by other runs before the keywords are added.
            await vm.ClearHistoryClick();
            foreach (var keyword in new[] { "儿歌", "VOA" })
                await UserDBContext.Instance.AddEntity(new KeywordsTable { KeywordsName = keyword });
            await Call(vm, "LoadHisKeywordsList");
            Assert.Equal(new[] { "儿歌", "VOA" }, vm.HisWordList);
            // Clearing empties both the on-screen list flag and the table.
            await vm.ClearHistoryClick();
            Assert.False(vm.IsExistsHisKeywordList);
            Assert.Empty(await UserDBContext.Instance.GetAllEntity<KeywordsTable>());

            // Word mode lists the words looked up before (kept by the word detail); choosing one opens it.
            await vm.SaveContentInfo(new Dictionary<string, string> { { "apple", "n. 苹果 " }, { "river", "n. 河" } }, "WordCacheListLog");
            // Type 2 switches the screen to word mode.
            await vm.SelectedTypeInfo(2);
            Assert.True(vm.IsShowWordSearch && vm.IsExistsRecord);
            Assert.Equal(new[] { "n. 苹果", "n. 河" }, vm.WordList.Select(p => p.Value));
            // Choosing a cached word sets it as the search word, opens its detail and hides the
            // record list.
            vm.SelectedCacheWord(vm.WordList[1]);
            Assert.Equal(("river", true, false), (vm.SearchWord, vm.IsShowWordDetail, vm.IsExistsRecord));
        }

        [Fact]
        public async Task ExcellentCoursesByKindFilterAndTopic()
        {
            await SignIn();
            var home = (await CourseService.ServiceInstance.GetBoutiqueCourseHomeInfo()).Data;
            Assert.Equal(new[] { "同步课", "英语提升" }, home.CategoryList.Select(p => p.CategoryName));
            Assert.Equal(2, home.TopicList.Count);
            // The hot list is already ordered by hits, highest first.
            Assert.Equal(home.HotList.Select(p => p.Hits).OrderByDescending(p => p), home.HotList.Select(p => p.Hits));

            // The first filter is the kind itself ("全部"), so later pages of the first load ask for the same courses.
            var sync = await CourseService.ServiceInstance.GetBoutiqueCategoryCourseList(10, 1);
            Assert.Equal(new[] { "全部", "数学", "语文" }, sync.Data.FilterList.Select(p => p.KindName));
            // The "全部" filter carries the kind's own id, 10.
            Assert.Equal(10, sync.Data.FilterList[0].KindId);
            Assert.Equal(4, sync.Data.CourseList.Count);
            var maths = await CourseService.ServiceInstance.GetBoutiqueCategoryCourseList(11, 1);
            Assert.Equal(new[] { 6101, 6201, 6102 }, maths.Data.CourseList.Select(p => p.CatId));
            // Every course under kind 11 has DirType 2.
            Assert.All(maths.Data.CourseList, p => Assert.Equal(2, p.DirType));
            Assert.Equal(3, (await CourseService.ServiceInstance.GetBoutiqueTopicCourseList(1, 1)).Data.Count);
            // An unknown kind gives no data.
            Assert.Null((await CourseService.ServiceInstance.GetBoutiqueCategoryCourseList(99, 1)).Data);

            // On the kind's screen a chosen filter stays chosen through the reload of the first page.
            var screen = new ExcellentCourseCategoryViewModel { CategoryId = 10, IsWantFilter = true, CourseList = new BindableCollection<BoutiqueCourseItemInfoEx>() };
            // The loader's error from sizing the course items is swallowed; the lists are filled
            // before it.
            await Record.ExceptionAsync(() => Load(screen, "LoadCourseCategoryList"));   // the course items' width is WPF
            // The current list is kept so the loop below can see when the reload replaces it.
            var shown = screen.FilterList;
            // The loading notice is WPF; the reload it wraps goes on and replaces the filter list.
            await Record.ExceptionAsync(() => screen.SelectedCategoryInfo(screen.FilterList[1]));
            // The reload goes on after the call returns, so the loop polls for up to 250 × 20 ms =
            // 5 s until FilterList is a new list.
            for (var i = 0; i < 250 && screen.FilterList == shown; i++)
                await Task.Delay(20);
            // The screen moves to the filter's kind, 11, names it as the current filter and keeps
            // it selected in the new list.
            Assert.Equal((11, "数学", true), (screen.CategoryId, screen.CurrentFilter, screen.FilterList[1].IsSelected));
        }

        [Fact]
        public async Task CourseCommentsListReplyLikeOnceAndDeleteOnlyOwn()
        {
            await SignIn();
            var list = await CourseService.ServiceInstance.GetCourseCommentList(7001, (object)70011, 2, 1);
            // The two comments on target 70011 come newest first.
            Assert.Equal(new[] { 6, 5 }, list.Data.Select(p => p.CommentId));
            var busy = list.Data[1];
            // Comment 5 has three replies, but the list shows only two; its detail returns all
            // three.
            Assert.Equal((2, 3), (busy.ReplyList.Count, busy.ReplyCount));
            Assert.Equal(3, (await CourseService.ServiceInstance.GetCourseCommentDetailInfo(5)).Data.ReplyList.Count);

            var mine = (await CourseService.ServiceInstance.WriteCommentRequestSubmit(new CommentRequestInfo
            {
                CommentType = 2, ProgramId = 7001, TargetId = 70011, UserName = AppConfigDataInfo.UserName, Content = "字幕很清楚"
            })).Data;
            // The new comment heads the list when it is read again.
            Assert.Equal(mine.CommentId, (await CourseService.ServiceInstance.GetCourseCommentList(7001, (object)70011, 2, 1)).Data[0].CommentId);
            // A reply to comment 5 is addressed to that comment's author, student2.
            Assert.Equal("student2", (await CourseService.ServiceInstance.ReplyCommentRequestSubmit(5, AppConfigDataInfo.UserName, "我也觉得")).Data.ToUserName);

            // The first praise returns 1 and a repeat returns 0.
            Assert.Equal(1, await CourseService.ServiceInstance.PraiseCommentRequestSubmit(5));
            Assert.Equal(0, await CourseService.ServiceInstance.PraiseCommentRequestSubmit(5));
            // Comment 5 belongs to another user and cannot be deleted; the user's own comment can.
            Assert.False(await CourseService.ServiceInstance.DeleteCommentInfo(5));
            Assert.True(await CourseService.ServiceInstance.DeleteCommentInfo(mine.CommentId));
        }
    }
}
