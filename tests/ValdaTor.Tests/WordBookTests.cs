/*
 * Drives the word book view models against a test server shared through the "server" collection:
 * category add, rename, delete and counts; the operation log that carries local adds, moves and
 * deletes up and brings another device's words down; the manager's mastery headers, sorting and
 * ticking; and the word detail entry. Most tests sign in a fresh "words" account, act through a
 * view model, then check the local database through UserDBContext and the server through
 * UserService. The helpers build a book with empty lists, reload it from scratch, and read back
 * the server's category names and whole word list so local and remote state can be compared.
 */
using System.Reflection;
using Caliburn.Micro;
using RaldaVel;
using RalletraControl.Common;
using RalletraControl.DataBase;
using RenraVex;
using RenraVex.Tables;
using ValdaTor.ViewModels;

namespace ValdaTor.Tests
{
    /// <summary>
    /// The word book: categories, the op-log sync, a category's words, the word detail.
    /// Screen methods that show a notice or the loading mask need WPF; the methods beneath them are called instead.
    /// </summary>
    [Collection("server")]
    public class WordBookTests
    {
        /// <summary>
        /// Fixture given by xUnit to every test in the "server" collection; tests in one collection
        /// run one after another, so they don't race over the signed-in account.
        /// </summary>
        private readonly ServerFixture server;

        public WordBookTests(ServerFixture server) => this.server = server;

        /// <summary>
        /// The book gets empty bindable lists up front so the loads have collections to fill and
        /// the assertions have lists to read.
        /// </summary>
        private static UserWordBookViewModel NewWordBook() => new()
        {
            WordCategoryList = new BindableCollection<WordCategoryInfoEx>(),
            WordDateCategoryList = new BindableCollection<WordDateCategoryInfo>()
        };

        private static async Task Reload(UserWordBookViewModel vm)
        {
            // Both lists are emptied first so the load rebuilds them rather than adding to what an
            // earlier load left.
            vm.WordCategoryList.Clear();
            vm.WordDateCategoryList.Clear();
            await Call(vm, "LoadWordCatetoryList", true);
        }

        /// <summary>
        /// Category names as the server holds them, in server order; the default category is not
        /// among them, as the later assertions show.
        /// </summary>
        private static async Task<List<string>> ServerCategories() =>
            (await UserService.ServiceInstance.GetWordCategoryList()).Data.Select(p => p.CategoryName).ToList();

        /// <summary>
        /// A sync request with IsSyncWord = 1 and no operations, used only to read back the
        /// server's current word list.
        /// </summary>
        private static async Task<List<WordSyncInfo>> ServerBook() =>
            (await UserService.ServiceInstance.WordSyncInfo(new WordOperationDataInfoPara { IsSyncWord = 1 })).Data.AllWordList;

        #region 单词本: 分类
        [Fact]
        public async Task CategoriesAreCreatedRenamedAndCountedWithTheServer()
        {
            await server.SignInNew("words");
            var vm = NewWordBook();
            await Call(vm, "LoadWordCatetoryList", true);
            Assert.Equal("默认分类", Assert.Single(vm.WordCategoryList).CategoryName);

            // Each pass opens a new-category entry, names it and saves it; the third name repeats
            // the first.
            foreach (var name in new[] { "单元一", "单元二", "单元一" })
            {
                vm.AddWordCategory();
                vm.NewCategoryName = name;
                await Call(vm, "AddOrModifyWordCategoryInfo");
            }
            // The second 单元一 is refused by the server and not added.
            Assert.Equal(new[] { "单元一", "单元二" }, await ServerCategories());
            // Index 0 is the default category, so the two new ones sit at 1 and 2 in the order
            // they were added.
            var (one, two) = (vm.WordCategoryList[1], vm.WordCategoryList[2]);

            await vm.WordInfoOperate(1, "apple", cId: one.CategoryId);
            await vm.WordInfoOperate(1, "banana", cId: one.CategoryId);
            await vm.WordInfoOperate(1, "cherry", cId: two.CategoryId);
            // No cId, so orange lands in the default category and later counts there.
            await vm.WordInfoOperate(1, "orange");
            // "ModCat" puts the book into rename mode for that category, so the next save modifies
            // it instead of adding one.
            await vm.MenuItemClick(one, "ModCat");
            vm.NewCategoryName = "第一单元";
            await Call(vm, "AddOrModifyWordCategoryInfo");
            Assert.Equal(new[] { "第一单元", "单元二" }, await ServerCategories());

            // On the reload a category added on another device comes down, and one the server no longer has goes.
            await UserService.ServiceInstance.WordCategoryOperate(-1, "单元三");
            // A local-only category under an id the server never gave out, which the reload must
            // drop.
            await UserDBContext.Instance.AddEntity(new UserWordCategoryTable { CategoryId = 99999, CategoryName = "旧分类" });
            await Reload(vm);
            // The counts trace back to the adds: 第一单元 holds apple and banana (2), 单元二 cherry (1),
            // the default orange (1), and 单元三 came from the server with none.
            Assert.Equal(new[] { ("默认分类", 1), ("第一单元", 2), ("单元二", 1), ("单元三", 0) }, vm.WordCategoryList.Select(p => (p.CategoryName, p.CategoryWordNum)));
            var day = Assert.Single(vm.WordDateCategoryList);
            // All four words were added today, so the date list has one group of 4.
            Assert.Equal((DateTime.Now.ToString("yyyy-MM-dd"), 4), (day.WordDate, day.WordCount));

            // A word added without a category goes to the default one.
            await vm.MenuItemClick(vm.WordCategoryList[2], "SetDefCat");
            await vm.WordInfoOperate(1, "library");
            Assert.Equal(two.CategoryId, (await UserDBContext.Instance.GetEntityByWhere<UserWordTable>(p => p.WordName == "library")).CategoryId);
        }

        [Fact]
        public async Task DeletingACategoryMovesItsWordsToTheDefaultOrDeletesThem()
        {
            await server.SignInNew("words");
            var vm = NewWordBook();
            await Call(vm, "LoadWordCatetoryList", true);
            foreach (var name in new[] { "保留单词", "删除单词" })
            {
                vm.AddWordCategory();
                vm.NewCategoryName = name;
                await Call(vm, "AddOrModifyWordCategoryInfo");
            }
            var (keep, drop) = (vm.WordCategoryList[1], vm.WordCategoryList[2]);
            await vm.WordInfoOperate(1, "apple", cId: keep.CategoryId);
            await vm.WordInfoOperate(1, "banana", cId: keep.CategoryId);
            await vm.WordInfoOperate(1, "cherry", cId: drop.CategoryId);
            await vm.WordInfoOperate(1, "orange", cId: drop.CategoryId);
            // The four words go up to the server; the op log is then cleared so the two deletes
            // below are checked against a clean server book.
            await vm.WordSyncDataOperate(false);
            await vm.DeleteContentData("WordOpLog");

            // Both end with the notice, which needs WPF; the deleting is done before it.
            await vm.MenuItemClick(keep, "DelCat");
            await Assert.ThrowsAsync<FileNotFoundException>(() => Call(vm, "DeleteWordCategoryInfo", 0));
            await vm.MenuItemClick(drop, "DelCat");
            await Assert.ThrowsAsync<FileNotFoundException>(() => Call(vm, "DeleteWordCategoryInfo", 1));

            Assert.Equal("默认分类", Assert.Single(vm.WordCategoryList).CategoryName);
            Assert.Empty(await ServerCategories());
            var local = await UserDBContext.Instance.GetAllEntity<UserWordTable>();
            // apple and banana now sit in category 0, while cherry and orange are gone locally and
            // on the server.
            Assert.Equal(new[] { ("apple", 0), ("banana", 0) }, local.Select(p => (p.WordName, p.CategoryId)).OrderBy(p => p.WordName));
            Assert.Equal(new[] { ("apple", 0), ("banana", 0) }, (await ServerBook()).Select(p => (p.Word, p.WordCategoryId)).OrderBy(p => p.Word));
        }

        [Fact]
        public async Task HandledMovesAndDeletesKeepTheCategoryCounts()
        {
            // No sign-in: these messages only adjust the counts held in memory.
            var vm = NewWordBook();
            vm.WordCategoryList.AddRange(new[] { new WordCategoryInfoEx { CategoryId = 1, CategoryWordNum = 3 }, new WordCategoryInfoEx { CategoryId = 2, CategoryWordNum = 1 } });

            // Moving 2 words from category 1 to 2 turns 3 and 1 into 1 and 3.
            await vm.HandleAsync(new WordManagerTran { CategoryId = 1, NewCategoryId = 2, MoveNum = 2 }, default);
            Assert.Equal(new[] { 1, 3 }, vm.WordCategoryList.Select(p => p.CategoryWordNum));
            // Removing 5 words from a category holding 3 leaves 0, not -2.
            await vm.HandleAsync(new WordManagerTran { CategoryId = 2, WordNum = 5 }, default);
            Assert.Equal(new[] { 1, 0 }, vm.WordCategoryList.Select(p => p.CategoryWordNum));
            // A move to a category the book doesn't list changes nothing.
            await vm.HandleAsync(new WordManagerTran { CategoryId = 1, NewCategoryId = 9, MoveNum = 1 }, default);
            Assert.Equal(new[] { 1, 0 }, vm.WordCategoryList.Select(p => p.CategoryWordNum));
        }
        #endregion

        #region 单词本: 同步
        [Fact]
        public async Task TheSeededBookComesDownWithItsCategoriesAndLevels()
        {
            // Signs in the seeded account rather than a fresh one.
            await SignIn();
            // Local words, categories and op log are wiped so everything checked below must come
            // down from the server.
            await UserDBContext.Instance.DeleteAllEntity<UserWordTable>();
            await UserDBContext.Instance.DeleteAllEntity<UserWordCategoryTable>();
            await UserDBContext.Instance.DeleteEntity<UserDataCacheTable, string>("WordOpLog");
            var vm = NewWordBook();
            await Call(vm, "LoadWordCatetoryList", true);
            Assert.Equal(new[] { "默认分类", "考试词汇", "课本生词" }, vm.WordCategoryList.Select(p => p.CategoryName));

            // true asks the sync to return the server's words for the book.
            var (ok, words) = await vm.WordSyncDataOperate(true);
            Assert.True(ok);
            var banana = words.Single(p => p.Word == "banana");
            Assert.Equal((3, 1, "n. 香蕉", "bəˈnɑːnə"), (banana.WordLevel, banana.WordCategoryId, banana.Desc, banana.Spell));
            Assert.Equal(new[] { 1, 3, 5 }, words.Select(p => p.WordLevel).Distinct().OrderBy(p => p));
            // The play link is the English pronunciation base with the word appended.
            Assert.Equal(ServiceReqInfo.ENPronunciationUrl + "banana", banana.PlayUrl);
        }

        [Fact]
        public async Task OpLogCarriesOurWordsUpAndAnotherDevicesWordsDown()
        {
            await server.SignInNew("words");
            var vm = NewWordBook();
            await vm.WordInfoOperate(1, "apple");
            await vm.WordInfoOperate(1, "orange");
            // An add and then a delete of orange cancel out in the log, so orange never reaches
            // it.
            await vm.WordInfoOperate(2, "orange");
            // Deleting a word the book doesn't hold is logged, and the server passes over it.
            await vm.WordInfoOperate(2, "mountain");
            // Status 0 is an add and 2 a delete; the log holds one entry for each word that still
            // has a pending change.
            Assert.Equal(new[] { ("apple", 0), ("mountain", 2) }, (await vm.GetContentInfo<List<WordSyncInfo>>("WordOpLog")).Select(p => (p.Word, p.OperateStatus)));

            // The other device adds "garden" and "river" and syncs first.
            var other = new WordOperationDataInfoPara
            {
                DeviceNum = "device-b",
                OperateLogList = new List<WordSyncInfo>
                {
                    new() { Word = "garden", OperateStatus = 0, WordLevel = 1, OperateTime = 1709287200 },
                    new() { Word = "river", OperateStatus = 0, WordLevel = 1, OperateTime = 1709287300 }
                }
            };
            // The other device syncs first, so its two words are on the server before our upload.
            Assert.Equal("200", (await UserService.ServiceInstance.WordSyncInfo(other)).Code);

            // Our sync uploads apple and brings garden and river down; mountain's delete changes
            // nothing on the server.
            var (ok, words) = await vm.WordSyncDataOperate(true);
            Assert.True(ok);
            Assert.Equal(new[] { "apple", "garden", "river" }, words.Select(p => p.Word).OrderBy(p => p));
            Assert.Equal("n. 花园 v. 从事园艺", words.Single(p => p.Word == "garden").Desc);
            // Clearing the log here means the next sync carries only the delete of apple.
            await vm.DeleteContentData("WordOpLog");

            // A delete in the manager goes up with the next sync.
            await vm.WordInfoOperate(2, "apple");
            Assert.True((await vm.WordSyncDataOperate(false)).IsSuccess);
            Assert.Equal(new[] { "garden", "river" }, (await ServerBook()).Select(p => p.Word).OrderBy(p => p));
        }

        [Fact]
        public async Task OpLogKeepsOneMergedEntryPerWord()
        {
            await server.SignInNew("words");
            var vm = NewWordBook();
            // Arguments go word, status, level, time and then category, as the tuple checked below
            // shows.
            await vm.SetWordOperateLog("apple", 0, 1, 100, 4);
            await vm.SetWordOperateLog("apple", 3, 3, 200, 5);
            await vm.SetWordOperateLog("banana", 3, 1, 100, 4);
            await vm.SetWordOperateLog("banana", 2, 1, 300, 4);
            await vm.SetWordOperateLog("cherry", 0, 1, 100);
            await vm.SetWordOperateLog("cherry", 2, 1, 300);

            var log = await vm.GetContentInfo<List<WordSyncInfo>>("WordOpLog");
            // An add then a move stays an add in the new category; a move then a delete is a delete; an add then a delete is nothing.
            Assert.Equal(new[] { ("apple", 0, 5, 3, 200L), ("banana", 2, 4, 1, 100L) },
                log.Select(p => (p.Word, p.OperateStatus, p.WordCategoryId, p.WordLevel, p.OperateTime)));
        }
        #endregion

        #region 单词管理
        [Fact]
        public async Task CategoryOrDayWordsListByMasterySortAndSelect()
        {
            await server.SignInNew("words");
            // The day's midnight as Unix seconds, the base for every creation time below.
            var day = new DateTime(2024, 3, 2).DateTimeToUnixTime();
            await UserDBContext.Instance.AddMultipleEntity(new[]
            {
                new UserWordCategoryTable { CategoryId = 0, CategoryName = "默认分类", IsDefault = true },
                new UserWordCategoryTable { CategoryId = 7, CategoryName = "考试词汇" },
                new UserWordCategoryTable { CategoryId = 8, CategoryName = "课本生词" }
            });
            // Relative to midnight: cherry an hour before, apple at it, banana a minute after,
            // elephant exactly one day after, and dolphin two minutes after but in another
            // category.
            await UserDBContext.Instance.AddMultipleEntity(new[]
            {
                new UserWordTable { WordName = "cherry", WordLevel = 1, CategoryId = 7, CreateTime = day - 3600 },
                new UserWordTable { WordName = "apple", WordLevel = 1, CategoryId = 7, CreateTime = day },
                new UserWordTable { WordName = "banana", WordLevel = 3, CategoryId = 7, CreateTime = day + 60 },
                new UserWordTable { WordName = "elephant", WordLevel = 5, CategoryId = 7, CreateTime = day + 86400 },
                new UserWordTable { WordName = "dolphin", WordLevel = 1, CategoryId = 8, CreateTime = day + 120 }
            });

            // Category 7 holds levels 1, 1, 3 and 5, which fill the three mastery headers as 2, 1
            // and 1.
            var vm = new UserWordBookManagerViewModel { CategoryId = 7, IsShowCEWord = true, IsShowLetterSort = true };
            await Call(vm, "LoadWordMangerList");
            // With the header index left at its first value, both lists show only the level-1
            // words.
            vm.SelectedHeader();
            Assert.Equal(new[] { "陌生(2)", "模糊(1)", "掌握(1)" }, vm.HeaderList.Select(p => p.Title));
            Assert.Equal(new[] { "apple", "cherry" }, vm.WordItemManager.LetterWordList.Select(p => p.WordName));
            // apple (at midnight) comes before cherry (an hour earlier), so the date list puts the
            // newer word first.
            Assert.Equal(new[] { "apple", "cherry" }, vm.WordItemManager.DateWordList.Select(p => p.WordName));

            vm.ShowWordTimeSort();
            // Mode 2 hides the word and its spelling and shows only the meaning.
            vm.ShowWordInfo(2);
            Assert.All(vm.WordItemManager.DateWordList, p => Assert.Equal((false, false, true), (p.IsShowWord, p.IsShowSpell, p.IsShowMeaning)));

            // A click outside edit mode selects nothing; in edit mode it ticks, and select-all ticks every row.
            var apple = vm.WordItemManager.DateWordList[0];
            // Outside edit mode a click leaves the word unticked.
            await vm.SelectedWordInfo(apple);
            Assert.False(apple.IsSelected);
            vm.WordManagerEdit();
            await vm.SelectedWordInfo(apple);
            Assert.True(apple.IsSelected);
            vm.IsAllSelected = true;
            vm.AllCheckClick();
            Assert.All(vm.WordItemManager.DateWordList, p => Assert.True(p.IsSelected));
            // Back to letter order: the date list's ticks are dropped.
            vm.ShowWordLetterSort();
            Assert.All(vm.WordItemManager.DateWordList, p => Assert.False(p.IsSelected || p.IsShowCheckBox));

            // Index 2 is the mastered header, which in category 7 holds only elephant.
            vm.SelectedHeaderIndex = 2;
            vm.SelectedHeader();
            Assert.Equal("elephant", Assert.Single(vm.WordItemManager.LetterWordList).WordName);
            // Offered targets leave out the current category 7 and the default 0, so only 8
            // remains.
            await vm.MoveToCategoryClick();
            Assert.Equal(new[] { 8 }, vm.CategoryList.Select(p => p.Key));

            // A day's words: from its midnight up to the next one.
            var byDay = new UserWordBookManagerViewModel { CategoryId = -1, DateCategoryTime = day };
            await Call(byDay, "LoadWordMangerList");
            // apple and dolphin are level 1 and banana level 3, so nothing is mastered.
            Assert.Equal(new[] { "陌生(2)", "模糊(1)", "掌握(0)" }, byDay.HeaderList.Select(p => p.Title));
        }

        [Fact]
        public async Task MovedWordsLeaveTheCategoryAndReachTheServer()
        {
            await server.SignInNew("words");
            var book = NewWordBook();
            await Call(book, "LoadWordCatetoryList", true);
            foreach (var name in new[] { "甲", "乙" })
            {
                book.AddWordCategory();
                book.NewCategoryName = name;
                await Call(book, "AddOrModifyWordCategoryInfo");
            }
            var (from, to) = (book.WordCategoryList[1].CategoryId, book.WordCategoryList[2].CategoryId);
            foreach (var w in new[] { "apple", "banana", "cherry" })
                await book.WordInfoOperate(1, w, cId: from);

            var vm = new UserWordBookManagerViewModel { CategoryId = from };
            await Call(vm, "LoadWordMangerList");
            vm.SelectedHeader();
            // What SelectedCategory does beneath its loading mask, for the ticked words.
            foreach (var w in vm.WordItemManager.LetterWordList.Take(2))
                await vm.WordInfoOperate(3, w.WordName, cId: to, wLevel: w.WordMastery);
            // Reloading after the moves leaves only cherry among the unfamiliar words.
            await Call(vm, "LoadWordMangerList");
            Assert.Equal("陌生(1)", vm.HeaderList[0].Title);

            Assert.True((await vm.WordSyncDataOperate(false)).IsSuccess);
            var onServer = (await ServerBook()).OrderBy(p => p.Word).Select(p => (p.Word, p.WordCategoryId));
            // Only the two moved words change category on the server; cherry stays where it was
            // added.
            Assert.Equal(new[] { ("apple", to), ("banana", to), ("cherry", from) }, onServer);
        }
        #endregion

        #region 单词详情
        [Fact]
        public async Task WordDetailShowsTheEntryAndAddsOrRemovesTheWord()
        {
            await server.SignInNew("words");
            // The lookup is made with a capital letter; the entry comes back as "apple", but the
            // US voice link is built from the query as it was typed.
            var res = await UserService.ServiceInstance.GetWordAllInfo("Apple");
            var info = res.Data;
            Assert.Equal(("apple", "ˈæpl", "ˈæpəl", "n. 苹果；苹果树"), (info.DetailInfo.Word, info.DetailInfo.EnSpell, info.DetailInfo.USSpell, info.DetailInfo.Desc));
            Assert.Equal(ServiceReqInfo.USPronunciationUrl + "Apple", info.DetailInfo.USVoice);
            Assert.Equal(2, info.ExampleSentence.Count);
            Assert.Equal(2, info.CenturyWordInfo[0].CenturyExampleList.Count);
            Assert.Equal("He bit into a red apple.", info.CollinsWordInfo[0].ExampleList[0].EnExample);
            Assert.Equal(2, info.EnMeaningInfo[0].TitleList.Count);
            Assert.Empty(info.AntonymInfo);
            Assert.Equal(2, (await UserService.ServiceInstance.GetWordAllInfo("orange")).Data.CenturyWordInfo.Count);

            // An unknown word yields no data and a "not found" message rather than an empty entry.
            var missing = await UserService.ServiceInstance.GetWordAllInfo("qwzx");
            Assert.Null(missing.Data);
            Assert.Equal("未找到该单词", missing.Msg);

            // The + and - of the entry.
            var vm = new UserWordDetailViewModel { SearchWord = "apple" };
            // Add stores spelling, meaning and play link locally, and the word starts at level 1.
            await vm.WordInfoOperate(ParaphraseWordOper.Add, "apple", info.DetailInfo.EnSpell, info.DetailInfo.Desc, info.DetailInfo.PlayUrl, 0, 1, 0, true);
            await vm.WordInfoOperate(ParaphraseWordOper.Add, "orange", "ˈɒrɪndʒ", "n. 橙子", null, 0, 1, 0, true);
            var apple = await UserDBContext.Instance.GetEntityByWhere<UserWordTable>(p => p.WordName == "apple");
            Assert.Equal(("ˈæpl", "n. 苹果；苹果树", 1), (apple.WordSpell, apple.WordMeaning, apple.WordLevel));
            // After the delete, apple's add and delete cancel out in the op log, leaving only
            // orange's add.
            await vm.WordInfoOperate(ParaphraseWordOper.Del, "apple", "", "", "", 0, 1, 0, true);
            Assert.False(await UserDBContext.Instance.IsContainsEntity<UserWordTable>(p => p.WordName == "apple"));
            Assert.Equal("orange", Assert.Single(await vm.GetContentInfo<List<WordSyncInfo>>("WordOpLog")).Word);
        }
        #endregion
    }
}
