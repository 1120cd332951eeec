/*
 * Drives a two-tab vocabulary-book screen. Tab 0 lists user-made word categories with their word
 * counts, and tab 1 groups saved words by the day they were created. On initialization it builds
 * the tab headers and loads categories by reconciling the local UserDBContext tables against the
 * server list from UserService. It then runs a word sync, at most once a day unless the user
 * starts one by hand. Create, rename, delete and set-default actions go to the server first and
 * only touch the local tables and bound lists after it answers. The field operateCId carries the
 * category being created (-1) or edited from the action that opens a dialog to the action that
 * completes it.
 */
using Caliburn.Micro;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RalletraControl.Common;
using RalletraControl.DataBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ValdaTor.ViewModels
{
    public class UserWordBookViewModel : ViewModelBase, IHandle<WordManagerTran>
    {
        /// <summary>
        /// Subscribing on the published thread means HandleAsync runs on whichever thread publishes
        /// a WordManagerTran. The aggregator does not marshal it to the UI thread.
        /// </summary>
        public UserWordBookViewModel()
        {
            EventAggregator.SubscribeOnPublishedThread(this);
        }

        /// <summary>
        /// The category the open dialog acts on: -1 means the create dialog is open, and any other
        /// value is the id being renamed or deleted. It is only reassigned when a dialog opens, so
        /// it keeps the last id after the dialog closes.
        /// </summary>
        private int operateCId = 0;

        /// <summary>
        /// 是否显示删除分类对话框
        /// </summary>
        private bool isShowDeleteCategory = false;
        public bool IsShowDeleteCategory
        {
            get => isShowDeleteCategory;
            set => Set(ref isShowDeleteCategory, value);
        }


        private string categoryOpTitle;
        public string CategoryOpTitle
        {
            get => categoryOpTitle;
            set => Set(ref categoryOpTitle, value);
        }

        private bool isShowCreateCategory = false;
        /// <summary>
        /// 是否显示新增生词本对话框
        /// </summary>
        public bool IsShowCreateCategory
        {
            get => isShowCreateCategory;
            set => Set(ref isShowCreateCategory, value);
        }

        private string newCategoryName;
        /// <summary>
        /// 新分类名称
        /// </summary>
        public string NewCategoryName
        {
            get => newCategoryName;
            set => Set(ref newCategoryName, value);
        }

        private string wordSyncText;
        /// <summary>
        /// 生词本同步文本
        /// </summary>
        public string WordSyncText
        {
            get => wordSyncText;
            set => Set(ref wordSyncText, value);
        }


        private bool isExistsDateCategoryList = false;
        /// <summary>
        /// 是否存在日期分类列表
        /// </summary>
        public bool IsExistsDateCategoryList
        {
            get => isExistsDateCategoryList;
            set => Set(ref isExistsDateCategoryList, value);
        }

        private bool isExistsCategoryList = false;
        public bool IsExistsCategoryList
        {
            get => isExistsCategoryList;
            set => Set(ref isExistsCategoryList, value);
        }


        private BindableCollection<WordDateCategoryInfo> wordDateCategoryList;
        public BindableCollection<WordDateCategoryInfo> WordDateCategoryList
        {
            get => wordDateCategoryList;
            set => Set(ref wordDateCategoryList, value);
        }

        private BindableCollection<WordCategoryInfoEx> wordCategoryList;
        /// <summary>
        /// Bound list for tab 0. An empty list is what makes SelectedHeader reload from the
        /// database and server, so clearing it forces a refresh.
        /// </summary>
        public BindableCollection<WordCategoryInfoEx> WordCategoryList
        {
            get => wordCategoryList;
            set => Set(ref wordCategoryList, value);
        }

        private bool isShowDateCategoryList = false;
        public bool IsShowDateCategoryList
        {
            get => isShowDateCategoryList;
            set => Set(ref isShowDateCategoryList, value);
        }



        private bool isShowCategoryList = false;
        public bool IsShowCategoryList
        {
            get => isShowCategoryList;
            set => Set(ref isShowCategoryList, value);
        }

        private int selectedHeaderIndex = 0;
        /// <summary>
        /// 0 selects the custom-category tab and 1 the date tab, matching the entry order in
        /// LoadHeaderList. -1 (no selection) makes SelectedHeader do nothing.
        /// </summary>
        public int SelectedHeaderIndex
        {
            get => selectedHeaderIndex;
            set => Set(ref selectedHeaderIndex, value);
        }

        private BindableCollection<HeaderInfo> headerList;
        public BindableCollection<HeaderInfo> HeaderList
        {
            get => headerList;
            set => Set(ref headerList, value);
        }

        /// <summary>
        /// Opens a separate window listing the words saved on the clicked day. The yyyy-MM-dd key
        /// is parsed back into a DateTime at midnight of that day and passed on as Unix time, with
        /// CategoryId -1 in place of a real category.
        /// </summary>
        public async Task SelectedDateCategoryInfo(WordDateCategoryInfo info)
        {
            if (info != null)
            {
                // The new window starts maximized only when the window hosting this view is wider
                // than 920 device-independent units.
                await NavigationToWindow(new OtherContentViewModel()
                {
                    ShowViewModel = new UserWordBookManagerViewModel()
                    {
                        CategoryId = -1,
                        DateCategoryTime = Convert.ToDateTime(info.WordDate).DateTimeToUnixTime(),
                        Title = info.WordDate,
                        IsShowCEWord = true,
                        IsShowLetterSort = true,
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow((DependencyObject)CurrentView).ActualWidth > 920
                }, true);
            }
        }

        /// <summary>
        /// Opens the same manager view as the date tab, but filtered by the clicked category's id
        /// and titled with its name.
        /// </summary>
        public async Task SelectedCategoryInfo(WordCategoryInfoEx info)
        {
            if (info != null)
            {
                await NavigationToWindow(new OtherContentViewModel()
                {
                    ShowViewModel = new UserWordBookManagerViewModel()
                    {
                        CategoryId = info.CategoryId,
                        Title = info.CategoryName,
                        IsShowCEWord = true,
                        IsShowLetterSort = true,
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow((DependencyObject)CurrentView).ActualWidth > 920
                }, true);
            }
        }

        /// <summary>
        /// 删除此分类并且删除单词
        /// </summary>
        /// <returns></returns>
        public async Task DeleteAllWord()
        {
            // Flag 1 asks the server to drop the category's words along with it. The dialog is
            // closed after the loading indicator clears, whether or not the delete succeeded.
            LoadingOperate("删除中");
            await DeleteWordCategoryInfo(1);
            LoadingOperate("");
            CloseDelCategory();
        }

        /// <summary>
        /// 删除此分类并将单词保存到默认分类
        /// </summary>
        /// <returns></returns>
        public async Task SaveWordToDefaultCategroy()
        {
            // Same sequence as DeleteAllWord, but flag 0 keeps the category's words by moving them
            // into the default category.
            LoadingOperate("删除中");
            await DeleteWordCategoryInfo(0);
            LoadingOperate("");
            CloseDelCategory();
        }

        public void CloseDelCategory()
        {
            IsShowDeleteCategory = false;
        }

        /// <summary>
        /// 保存分类信息
        /// </summary>
        /// <returns></returns>
        public async Task OKOp()
        {
            // An empty name stops here with the dialog still open so the user can type one.
            // Otherwise the dialog closes after the request, even if it failed.
            if (string.IsNullOrEmpty(NewCategoryName))
            {
                NotifyInfo("分类名称不能为空");
                return;
            }
            LoadingOperate("正在处理");
            if (await AddOrModifyWordCategoryInfo())
            {
                // operateCId is still -1 only when the dialog was opened by AddWordCategory, so
                // the message tells creation apart from renaming.
                NotifyInfo(operateCId == -1 ? "分类添加成功" : "分类修改成功");
            }
            LoadingOperate("");
            CancelOp();
        }

        /// <summary>
        /// 关闭分类操作窗口
        /// </summary>
        public void CancelOp()
        {
            // Clearing the name keeps the next create or rename dialog from showing the previous
            // text.
            NewCategoryName = "";
            IsShowCreateCategory = false;
        }

        /// <summary>
        /// 添加生词本
        /// </summary>
        public void AddWordCategory()
        {
            // -1 is passed to the server call and makes AddOrModifyWordCategoryInfo append the
            // returned category to the list instead of renaming one.
            operateCId = -1;
            CategoryOpTitle = "创建生词本";
            IsShowCreateCategory = true;
        }

        public async Task WordBookSyncClick()
        {
            // A manual sync skips the once-a-day check in SyncWordOperate.
            await SyncWordOperate(true);
        }

        public async Task SelectedHeader()
        {
            // Both visibility flags are derived from the index, so exactly one tab's list is shown
            // for index 0 or 1.
            if (SelectedHeaderIndex > -1)
            {
                IsShowCategoryList = SelectedHeaderIndex == 0;
                IsShowDateCategoryList = SelectedHeaderIndex == 1;
                LoadingOperate("加载中");
                // The lists are created before loading because the load methods add into them
                // without null checks.
                if (WordCategoryList == null)
                {
                    WordCategoryList = new BindableCollection<WordCategoryInfoEx>();
                }
                if (WordDateCategoryList == null)
                {
                    WordDateCategoryList = new BindableCollection<WordDateCategoryInfo>();
                }
                // Loading happens only while the category list is empty, so switching tabs after
                // the first load reuses both lists. SyncWordOperate clears them to force this
                // branch. One load fills both lists, and the IsExists flags are refreshed only
                // here.
                if (WordCategoryList?.Count <= 0)
                {
                    await LoadWordCatetoryList();
                    IsExistsCategoryList = WordCategoryList?.Count > 0;
                    IsExistsDateCategoryList = WordDateCategoryList?.Count > 0;
                }
                LoadingOperate("");
            }
        }

        /// <summary>
        /// 设置为默认分类
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private async Task SetDefaultCatgory(WordCategoryInfoEx info)
        {
            if (info != null)
            {
                // Selects the current default row plus the chosen row, then flips each flag.
                // Example: with default 0 and chosen 5, row 0 goes from true to false and row 5
                // from false to true.
                var dbList = await UserDBContext.Instance.GetEntityListByWhere<UserWordCategoryTable>(p => p.IsDefault || p.CategoryId == info.CategoryId);
                dbList.ForEach(p =>
                {
                    p.IsDefault = !p.IsDefault;
                });
                await UserDBContext.Instance.UpdateMultipleEntity(dbList);
                // List items store the inverse of the table flag, as ConvertCategoryInfo does, so
                // IsDefault true means not the default. The chosen item gets the default image and
                // the others get the other image.
                WordCategoryList.ForEach(p =>
                {
                    p.IsDefault = p.CategoryId != info.CategoryId;
                    p.CategoryImgUrl = $"/Images/{(p.IsDefault ? "other" : "default")}category.png";
                });
            }
        }

        /// <summary>
        /// Context-menu handler for a category item; the tag string picks the action. An unknown
        /// tag, or a context that is not a WordCategoryInfoEx, is ignored. Rename and delete only
        /// record the id and open a dialog; the work happens when that dialog is confirmed.
        /// </summary>
        public override async Task MenuItemClick(object context, object tag)
        {
            if (context is WordCategoryInfoEx info)
            {
                switch (tag as string)
                {
                    case "ModCat":
                        operateCId = info.CategoryId;
                        CategoryOpTitle = "修改分类名称";
                        IsShowCreateCategory = true;
                        break;
                    case "DelCat":
                        operateCId = info.CategoryId;
                        IsShowDeleteCategory = true;
                        break;
                    case "SetDefCat":
                        await SetDefaultCatgory(info);
                        break;
                }
            }
        }

        /// <summary>
        /// Order matters here. The headers must exist before SelectedHeader runs, and the sync runs
        /// last so a successful sync can clear and reload the lists that SelectedHeader just
        /// filled.
        /// </summary>
        protected override async Task OnInitialize()
        {
            LoadHeaderList();
            await SelectedHeader();
            await SyncWordOperate();
        }

        /// <summary>
        /// 删除分类
        /// </summary>
        /// <param name="flag">1 删除此分类并且删除单词 0 删除此分类并将单词保存到默认分类</param>
        /// <returns></returns>
        private async Task DeleteWordCategoryInfo(int flag)
        {
            // The server is asked first. Its reply text must contain the success marker 成功 before
            // anything local changes, and the same text is shown to the user either way.
            var res = await UserService.ServiceInstance.DeleteWordCategory(operateCId, flag);
            if (!string.IsNullOrEmpty(res) && res.Contains("成功"))
            {
                var dbItem = await UserDBContext.Instance.GetEntityByWhere<UserWordCategoryTable>(p => p.CategoryId == operateCId);
                //找到分类下的单词处理方式
                if (dbItem != null)
                {
                    var wList = await UserDBContext.Instance.GetEntityListByWhere<UserWordTable>(p => p.CategoryId == dbItem.CategoryId);
                    foreach (var w in wList)
                    {
                        // Each local word of the category goes through WordInfoOperate, one
                        // awaited call per word, with operation code 3 for flag 0 and 2 for flag
                        // 1.
                        await WordInfoOperate(flag == 0 ? 3 : 2, w.WordName, "", "", "", 0, w.WordLevel, 0, true);
                    }
                    // If the deleted category held the default, category 0 takes it over.
                    // LoadWordCatetoryList creates row 0 before the list that offers the delete
                    // menu is filled.
                    if (dbItem.IsDefault)
                    {
                        var defCategory = await UserDBContext.Instance.GetEntityByWhere<UserWordCategoryTable>(p => p.CategoryId == 0);
                        defCategory.IsDefault = true;
                        await UserDBContext.Instance.UpdateEntity(defCategory);
                    }
                    await UserDBContext.Instance.DeleteEntity(dbItem);
                }
                // The bound item is removed whenever the server reported success, even when no
                // local row was found.
                var item = WordCategoryList.SingleOrDefault(p => p.CategoryId == operateCId);
                if (item != null)
                {
                    WordCategoryList.Remove(item);
                }
            }
            NotifyInfo(string.IsNullOrEmpty(res) ? "删除分类失败" : res);
        }

        /// <summary>
        /// 添加或修改分类信息
        /// </summary>
        /// <returns></returns>
        private async Task<bool> AddOrModifyWordCategoryInfo()
        {
            // DataHandle wraps the server call. A null result or null Data counts as failure and
            // returns false with nothing changed locally.
            var res = await DataHandle(() => UserService.ServiceInstance.WordCategoryOperate(operateCId, NewCategoryName));
            if (res?.Data != null)
            {
                // The local row is created or renamed with the id and name the server returned, so
                // a new category gets the server-assigned id.
                await WordCategoryOperate(res.Data.CategoryId, res.Data.CategoryName);
                if (operateCId == -1)
                {
                    WordCategoryList.Add(ConvertCategoryInfo(res.Data.CategoryId, res.Data.CategoryName));
                }
                else
                {
                    // On rename, the bound item keeps its id and takes the typed name.
                    var item = WordCategoryList.SingleOrDefault(p => p.CategoryId == operateCId);
                    if (item != null)
                    {
                        item.CategoryName = NewCategoryName;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 转换分类信息
        /// </summary>
        /// <param name="cId"></param>
        /// <param name="cName"></param>
        /// <param name="isDefault"></param>
        /// <param name="wordNum"></param>
        /// <returns></returns>
        private WordCategoryInfoEx ConvertCategoryInfo(int cId, string cName, bool isDefault = false, int wordNum = 0)
        {
            // IsDefault is stored inverted, so a default category yields IsDefault false and the
            // default image. Rename and delete are hidden by matching the name 默认分类, which
            // LoadWordCatetoryList gives category 0, not by matching the id.
            return new WordCategoryInfoEx()
            {
                CategoryId = cId,
                CategoryName = cName,
                CategoryImgUrl = $"/Images/{(isDefault ? "default" : "other")}category.png",
                CategoryWordNum = wordNum,
                IsDefault = !isDefault,
                IsShowModCategory = cName != "默认分类",
                IsShowDelCategory = cName != "默认分类"
            };
        }

        /// <summary>
        /// 读取分类列表
        /// </summary>
        /// <returns></returns>
        private async Task LoadLocalWordCategoryInfoList()
        {
            // Fills both bound lists from the local tables. It only appends, so the lists are
            // expected to be empty when it runs.
            var list = await UserDBContext.Instance.GetAllEntity<UserWordCategoryTable>();
            if (list != null && list.Count() > 0)
            {
                foreach (var item in list)
                {
                    // Word counts come from one query per category over the word table, and a null
                    // query result counts as 0.
                    var catCount = (await UserDBContext.Instance.GetEntityListByWhere<UserWordTable>(p => p.CategoryId == item.CategoryId))?.Count() ?? 0;
                    WordCategoryList.Add(ConvertCategoryInfo(item.CategoryId, item.CategoryName, item.IsDefault, catCount));
                }
            }
            var dateList = await UserDBContext.Instance.GetAllEntity<UserWordTable>();
            if (dateList != null && dateList.Count() > 0)
            {
                // Words are grouped by creation day in yyyy-MM-dd form. Because that format is
                // zero-padded, sorting the keys as strings in descending order puts the newest day
                // first.
                WordDateCategoryList.AddRange(dateList?.GroupBy(p => p.CreateTime.UnixTimeToDataTime().ToString("yyyy-MM-dd")).OrderByDescending(p => p.Key).Select(p => new WordDateCategoryInfo()
                {
                    WordDate = p.Key,
                    WordCount = p.Count()
                }));
            }
        }

        /// <summary>
        /// 本地分类处理
        /// </summary>
        /// <param name="dbItem"></param>
        /// <returns></returns>
        private async Task LocalCatOp(UserWordCategoryTable dbItem)
        {
            // Removes one local category row. If that row was the default, category 0 is marked
            // default first so a default row is kept.
            if (dbItem.IsDefault)
            {
                var defCategory = await UserDBContext.Instance.GetEntityByWhere<UserWordCategoryTable>(p => p.CategoryId == 0);
                defCategory.IsDefault = true;
                await UserDBContext.Instance.UpdateEntity(defCategory);
            }
            await UserDBContext.Instance.DeleteEntity(dbItem);
        }

        /// <summary>
        /// 生词分类操作
        /// </summary>
        /// <param name="cId"></param>
        /// <param name="cName"></param>
        /// <returns></returns>
        private async Task WordCategoryOperate(int cId, string cName, bool isDefault = false)
        {
            // Inserts or renames by id. A missing row is added with the current time as creation
            // time, and it is the default when the id is 0 or isDefault is set. An existing row is
            // updated only if its name differs, and its default flag is never changed here.
            var item = await UserDBContext.Instance.GetEntityByWhere<UserWordCategoryTable>(p => p.CategoryId == cId);
            if (item == null)
            {
                await UserDBContext.Instance.AddEntity(new UserWordCategoryTable()
                {
                    CategoryId = cId,
                    CategoryName = cName,
                    CreateTime = DateTime.Now.DateTimeToUnixTime(),
                    IsDefault = cId == 0 ? true : isDefault
                });
            }
            else if (item.CategoryName != cName)
            {
                item.CategoryName = cName;
                await UserDBContext.Instance.UpdateEntity(item);
            }
        }

        /// <summary>
        /// 加载生词分类列表
        /// </summary>
        /// <returns></returns>
        private async Task LoadWordCatetoryList(bool isReadLocal = true)
        {
            // Ensures row 0, the built-in default category, exists locally before reconciliation,
            // because LocalCatOp and DeleteWordCategoryInfo look it up. Row 0 is left out of
            // dbList, so reconciliation never deletes it.
            await WordCategoryOperate(0, "默认分类");
            var dbList = await UserDBContext.Instance.GetEntityListByWhere<UserWordCategoryTable>(p => p.CategoryId != 0);
            var res = await DataHandle(() => UserService.ServiceInstance.GetWordCategoryList());
            // When the server call fails, local rows stay unchanged and the screen is filled from
            // them.
            if (res?.Data != null)
            {
                // An empty server list removes every local category except 0.
                if (res.Data.Count <= 0)
                {
                    foreach (var item in dbList)
                    {
                        await LocalCatOp(item);
                    }
                }
                else if (dbList.Count() > res.Data.Count)
                {
                    // With more local rows than server rows, each local row is deleted if the
                    // server lacks its id, or renamed to the server name otherwise.
                    foreach (var dbItem in dbList)
                    {
                        var item = res.Data.SingleOrDefault(p => p.CategoryId == dbItem.CategoryId);
                        if (item == null)
                        {
                            await LocalCatOp(dbItem);
                        }
                        else
                        {
                            await WordCategoryOperate(item.CategoryId, item.CategoryName);
                        }
                    }
                }
                else
                {
                    // Otherwise, local rows missing on the server are deleted, then every server
                    // category is inserted or renamed. Example: with local {3,5} and server {5,7},
                    // 3 is deleted, 5 is renamed if needed, and 7 is added.
                    foreach (var dbItem in dbList)
                    {
                        if (!res.Data.Any(p => p.CategoryId == dbItem.CategoryId))
                        {
                            await LocalCatOp(dbItem);
                        }
                    }
                    foreach (var item in res.Data)
                    {
                        await WordCategoryOperate(item.CategoryId, item.CategoryName);
                    }
                }
            }
            // Passing false reconciles the tables without touching the bound lists.
            if (isReadLocal)
            {
                await LoadLocalWordCategoryInfoList();
            }
        }

        /// <summary>
        /// 加载头部信息
        /// </summary>
        private void LoadHeaderList()
        {
            // The order of these entries defines SelectedHeaderIndex: 0 is the custom categories
            // and 1 the date groups.
            HeaderList = new BindableCollection<HeaderInfo>
            {
                new HeaderInfo()
                {
                    Title = "自建分类",
                    TitleMargin = "2,0,2,0",
                },
                new HeaderInfo()
                {
                    Title = "日期分类",
                    TitleMargin = "2,0,2,0",
                }
            };
        }

        /// <summary>
        /// 生词同步
        /// </summary>
        /// <param name="isManual"></param>
        /// <returns></returns>
        private async Task SyncWordOperate(bool isManual = false)
        {
            LoadingOperate("正在同步...");
            var isStartSync = false;
            var sTime = await GetContentInfo<long>(nameof(SolnoroConstant.WordBookSyncTime));
            var cTime = DateTime.Now.DateTimeToUnixTime();
            // A sync runs once more than 24*60*60 seconds have passed since the stored time, or
            // whenever isManual is set. Example: a last sync 90000 seconds ago exceeds 86400 and
            // syncs, while one 3600 seconds ago is skipped.
            if ((cTime - sTime) > (24 * 60 * 60) || isManual)
            {
                isStartSync = true;
                // Item1 reports success and Item2 holds the synced word records. The sync time is
                // saved only on success, so a failed sync is retried at the next check.
                var syncData = await WordSyncDataOperate(true);
                if (syncData.Item1)
                {
                    await SaveContentInfo(cTime, nameof(SolnoroConstant.WordBookSyncTime));
                    var cList = await UserDBContext.Instance.GetAllEntity<UserWordCategoryTable>();
                    // Each record becomes a word row that keeps the record's category id. An
                    // OperateTime of 0 is replaced by the current time for both CreateTime and
                    // OperateTime.
                    var wList = syncData.Item2?.Select(p =>
                    {
                        if (p.WordCategoryId != 0)
                        {
                            var item = cList.SingleOrDefault(c => c.CategoryId == p.WordCategoryId);
                        }
                        else
                        {
                            var item = cList.SingleOrDefault(c => c.IsDefault);
                        }
                        return new UserWordTable()
                        {
                            WordName = p.Word,
                            WordSpell = p.Spell,
                            WordMeaning = p.Desc,
                            PlayUrl = p.PlayUrl,
                            WordLevel = p.WordLevel,
                            CreateTime = p.OperateTime == 0 ? DateTime.Now.DateTimeToUnixTime() : p.OperateTime,
                            OperateTime = p.OperateTime == 0 ? DateTime.Now.DateTimeToUnixTime() : p.OperateTime,
                            CategoryId = p.WordCategoryId
                        };
                    });
                    // After the rows are added, the stored WordOpLog content is deleted.
                    await UserDBContext.Instance.AddMultipleEntity(wList);
                    await DeleteContentData("WordOpLog");
                    // Emptying both lists makes SelectedHeader take its reload branch, so the
                    // screen and the IsExists flags reflect the synced words.
                    WordCategoryList?.Clear();
                    WordDateCategoryList?.Clear();
                    await SelectedHeader();
                }
                else
                {
                    NotifyInfo("同步失败,请稍后重试");
                }
            }
            // Shows the current time when this call attempted a sync, otherwise the stored time of
            // the last successful sync.
            WordSyncText = $"上次同步时间：{((isStartSync ? cTime : sTime)).UnixTimeToDataTime():yyyy-MM-dd HH:mm:ss}";
            LoadingOperate("");
        }

        public Task HandleAsync(WordManagerTran message, CancellationToken cancellationToken)
        {
            if (message != null)
            {
                // The message reports either words removed from a category (WordNum above 0) or
                // words moved between categories (MoveNum from CategoryId to NewCategoryId).
                // Counts are adjusted in place without querying the database.
                var item = WordCategoryList?.SingleOrDefault(p => p.CategoryId == message.CategoryId);
                if (message.WordNum > 0)
                {
                    if (item != null)
                    {
                        // Counts are clamped at 0. Example: 3 words minus a WordNum of 5 gives -2,
                        // which is stored as 0.
                        item.CategoryWordNum -= message.WordNum;
                        if (item.CategoryWordNum < 0)
                        {
                            item.CategoryWordNum = 0;
                        }
                    }
                }
                else
                {
                    var newItem = WordCategoryList?.SingleOrDefault(p => p.CategoryId == message.NewCategoryId);
                    // A move changes counts only when both categories are in the list. The target
                    // count is increased without a clamp.
                    if (item != null && newItem != null)
                    {
                        item.CategoryWordNum -= message.MoveNum;
                        if (item.CategoryWordNum < 0)
                        {
                            item.CategoryWordNum = 0;
                        }
                        newItem.CategoryWordNum += message.MoveNum;
                    }
                }
            }
            // The handler does no asynchronous work; the returned Task.Delay(1) only completes
            // after a short timer.
            return Task.Delay(1);
        }
    }
}
