/*
 * Runs a search page with two modes, program search and word search, which the user switches
 * through a type list shown over a mask. Program search sends the keyword to the course service
 * and fills program and course result lists behind two header tabs. It also stores the trimmed
 * keyword in the local KeywordsTable, which feeds the history list shown next to the hot keywords
 * fetched at start. Word search only sets SearchWord and shows a detail view; its history is a
 * dictionary kept under the "WordCacheListLog" key through GetContentInfo and SaveContentInfo.
 * Back closes an open result or detail view before leaving the page.
 */
using Caliburn.Micro;
using QuaroDor;
using ValdaTor;
using ValdaTor.ViewModels;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RalletraControl.CEventArgs;
using RalletraControl.DataBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ZalriVik.ViewModels
{
    public class SearchViewModel : ViewModelBase
    {
        /// <summary>
        /// Backs IsShowMask, which is always set together with IsShowTypeList: SelectedTypeFilter
        /// sets both to true and MaskCloseClick sets both to false.
        /// </summary>
        private bool isShowMask;

        public bool IsShowMask
        {
            get { return isShowMask; }
            set { Set(ref isShowMask, value); }
        }

        /// <summary>
        /// True while a word's detail is shown. SearchContent and SelectedCacheWord set it; a mode
        /// switch or Back clears it.
        /// </summary>
        private bool isShowWordDetail = false;

        public bool IsShowWordDetail
        {
            get { return isShowWordDetail; }
            set { Set(ref isShowWordDetail, value); }
        }

        /// <summary>
        /// The word chosen for detail display. It is kept apart from SearchText, the text box
        /// content, and SelectedCacheWord sets both.
        /// </summary>
        private string searchWord;

        public string SearchWord
        {
            get { return searchWord; }
            set { Set(ref searchWord, value); }
        }

        private bool isExistsRecord;
        /// <summary>
        /// 是否存在搜索记录
        /// </summary>
        public bool IsExistsRecord
        {
            get { return isExistsRecord; }
            set { Set(ref isExistsRecord, value); }
        }
        /// <summary>
        /// Cached words as key and trimmed value pairs, rebuilt from storage by LoadWordCacheList.
        /// It is null when nothing is stored.
        /// </summary>
        private BindableCollection<KeyValuePair<string, string>> wordList;

        public BindableCollection<KeyValuePair<string, string>> WordList
        {
            get { return wordList; }
            set { Set(ref wordList, value); }
        }

        /// <summary>
        /// 选择缓存的单词
        /// </summary>
        /// <param name="info"></param>
        public void SelectedCacheWord(KeyValuePair<string, string> info)
        {
            // Hides the record list and turns on the detail flag, so the history is replaced by
            // the chosen word's detail.
            IsExistsRecord = false;
            SearchWord = SearchText = info.Key;
            IsShowWordDetail = true;
        }

        /// <summary>
        /// 删除缓存的单词信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task DeleteCacheWord(KeyValuePair<string, string> info, MouseButtonEventArgs args)
        {
            // Marks the routed mouse event handled so the delete click does not also bubble to
            // enclosing elements, such as the list item that selects the word.
            if (args != null)
                args.Handled = true;
            var wordDic = await GetContentInfo<Dictionary<string, string>>("WordCacheListLog");
            // Uses a nullable pair because a default KeyValuePair is never null. The Key != null
            // test below tells a miss (default pair, null key) from a hit. A null dictionary gives
            // null, and nothing is changed.
            KeyValuePair<string, string>? dicInfo = wordDic?.SingleOrDefault(p => p.Key == info.Key);
            if (dicInfo.HasValue && dicInfo.Value.Key != null)
            {
                wordDic.Remove(dicInfo.Value.Key);
                // Saves the reduced dictionary and then reloads it from storage, so WordList and
                // IsExistsRecord show what was actually persisted.
                await SaveContentInfo(wordDic, "WordCacheListLog");
                await LoadWordCacheList();
            }
        }

        private async Task LoadWordCacheList()
        {
            var wordDic = await GetContentInfo<Dictionary<string, string>>("WordCacheListLog");
            // A null dictionary gives a null WordList. The lifted comparison null > 0 is false, so
            // IsExistsRecord becomes false in that case as well.
            WordList = wordDic?.Select(p => new KeyValuePair<string, string>(p.Key, p.Value.Trim())).ToBindableCollection();
            IsExistsRecord = WordList?.Count > 0;
        }

        private bool isExistsSearchCourseResult;

        public bool IsExistsSearchCourseResult
        {
            get { return isExistsSearchCourseResult; }
            set { Set(ref isExistsSearchCourseResult, value); }
        }

        private bool isExistsSearchProgramResult;

        public bool IsExistsSearchProgramResult
        {
            get { return isExistsSearchProgramResult; }
            set { Set(ref isExistsSearchProgramResult, value); }
        }

        private bool isSelectedCourse;

        public bool IsSelectedCourse
        {
            get { return isSelectedCourse; }
            set { Set(ref isSelectedCourse, value); }
        }

        private bool isSelectedProgram;

        public bool IsSelectedProgram
        {
            get { return isSelectedProgram; }
            set { Set(ref isSelectedProgram, value); }
        }

        private BindableCollection<BoutiqueCourseItemInfoEx> courseDataList;

        public BindableCollection<BoutiqueCourseItemInfoEx> CourseDataList
        {
            get { return courseDataList; }
            set { Set(ref courseDataList, value); }
        }

        private BindableCollection<ArticleItemInfo> programDataList;

        public BindableCollection<ArticleItemInfo> ProgramDataList
        {
            get { return programDataList; }
            set { Set(ref programDataList, value); }
        }

        /// <summary>
        /// 选择课程
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task SelectedCourseInfo(BoutiqueCourseItemInfoEx info)
        {
            if (info != null)
            {
                // Opens the course in a new window. ProgramDetailType is 1 for DirType.纯音频 and 2
                // otherwise, IsDesc is true when IsBook is 0, and the window opens maximized when
                // the host window is wider than 920.
                await NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new ProgramDetailViewModel
                    {
                        ProgramId = info.CourseInfo.CatId,
                        ProgramType = info.CourseInfo.Type,
                        ProgramDetailType = info.CourseInfo.DirType == (int)DirType.纯音频 ? 1 : 2,
                        IsDesc = info.CourseInfo.IsBook == 0,
                        IsDouble = info.CourseInfo.DirType == 2,
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                });
            }
        }

        /// <summary>
        /// 选择节目
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task SelectedProgramInfo(ArticleItemInfo info)
        {
            if (info != null)
            {
                // Same mapping from a program item, except that ArticleSort 0 sets IsDesc and
                // IsDouble is true when DirType equals DirType.文稿音频同步.
                await NavigationToWindow(new OtherContentViewModel
                {
                    ShowViewModel = new ProgramDetailViewModel
                    {
                        ProgramId = info.ProgramId,
                        ProgramType = info.ArticleType,
                        ProgramDetailType = info.DirType == (int)DirType.纯音频 ? 1 : 2,
                        IsDesc = info.ArticleSort == 0,
                        IsDouble = info.DirType == (int)DirType.文稿音频同步,
                        IsNewWindow = true
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                });
            }
        }

        private int selectedHeaderIndex;

        public int SelectedHeaderIndex
        {
            get { return selectedHeaderIndex; }
            set { Set(ref selectedHeaderIndex, value); }
        }

        private BindableCollection<HeaderInfo> headerList;

        public BindableCollection<HeaderInfo> HeaderList
        {
            get { return headerList; }
            set { Set(ref headerList, value); }
        }

        /// <summary>
        /// Index 0 is the program tab and 1 the course tab, matching the HeaderList order built in
        /// LoadSearchDataResult. -1 (no selection) leaves both flags untouched, and any other index
        /// clears both.
        /// </summary>
        public void SelectedHeader()
        {
            if (SelectedHeaderIndex > -1)
            {
                IsSelectedProgram = SelectedHeaderIndex == 0;
                IsSelectedCourse = SelectedHeaderIndex == 1;
            }
        }

        private bool isShowSearchResult;

        public bool IsShowSearchResult
        {
            get { return isShowSearchResult; }
            set { Set(ref isShowSearchResult, value); }

        }

        private BindableCollection<string> hotWordList;

        public BindableCollection<string> HotWordList
        {
            get { return hotWordList; }
            set { Set(ref hotWordList, value); }
        }

        private bool isExistsHisKeywordList;

        public bool IsExistsHisKeywordList
        {
            get { return isExistsHisKeywordList; }
            set { Set(ref isExistsHisKeywordList, value); }
        }

        private BindableCollection<string> hisWordList;

        public BindableCollection<string> HisWordList
        {
            get { return hisWordList; }
            set { Set(ref hisWordList, value); }
        }

        /// <summary>
        /// 清理搜索历史
        /// </summary>
        public async Task ClearHistoryClick()
        {
            // Deletes every stored keyword row and hides the history section. HisWordList itself
            // keeps its items until it is next reloaded.
            await UserDBContext.Instance.DeleteAllEntity<KeywordsTable>();
            IsExistsHisKeywordList = false;
        }

        /// <summary>
        /// 选择历史关键字
        /// </summary>
        /// <param name="kword"></param>
        /// <returns></returns>
        public async Task SelectedKeywordInfo(string kword)
        {
            // Runs a full search on a history keyword. The keyword is already stored, so no
            // duplicate row is added.
            await LoadSearchDataResult(kword);
        }


        #region legao

        private bool isShowWordSearch;

        public bool IsShowWordSearch
        {
            get { return isShowWordSearch; }
            set { Set(ref isShowWordSearch, value); }
        }

        private bool isShowProgramSearch;

        public bool IsShowProgramSearch
        {
            get { return isShowProgramSearch; }
            set { Set(ref isShowProgramSearch, value); }
        }

        private bool isShowTypeList = false;

        public bool IsShowTypeList
        {
            get { return isShowTypeList; }
            set { Set(ref isShowTypeList, value); }
        }

        private string defaultWartermark;

        public string DefaultWartermark
        {
            get { return defaultWartermark; }
            set { Set(ref defaultWartermark, value); }
        }

        private string searchText;

        public string SearchText
        {
            get { return searchText; }
            set { Set(ref searchText, value); }
        }

        private string currentFilterText;

        public string CurrentFilterText
        {
            get { return currentFilterText; }
            set { Set(ref currentFilterText, value); }
        }

        public void MaskCloseClick()
        {
            IsShowMask = IsShowTypeList = false;
        }

        public async Task SearchContent(FunctionEventArgs<string> args)
        {
            if (args != null)
            {
                // Each branch requires exactly one mode flag, so nothing happens when both or
                // neither are set. Program mode passes the raw text on, and LoadSearchDataResult
                // trims and validates it. Word mode rejects only null or empty input, not
                // whitespace.
                if (IsShowProgramSearch && !IsShowWordSearch)
                    await LoadSearchDataResult(args.Info);
                else if (IsShowWordSearch && !IsShowProgramSearch)
                {
                    if (string.IsNullOrEmpty(args.Info))
                    {
                        NotifyInfo("请输入单词");
                        return;
                    }
                    SearchWord = args.Info;
                    IsShowWordDetail = true;

                }
            }
        }

        /// <summary>
        /// Type 1 selects program mode and 2 selects word mode. Values of 0 or less are ignored.
        /// Any other positive value closes the mask and clears the text but leaves the mode flags
        /// as they were.
        /// </summary>
        public async Task SelectedTypeInfo(int type)
        {
            if (type > 0)
            {
                MaskCloseClick();
                SearchWord = SearchText = "";
                IsShowWordDetail = false;
                switch (type)
                {
                    case 1:
                        CurrentFilterText = "节目";
                        DefaultWartermark = "请输入节目关键字";
                        IsShowProgramSearch = true;
                        IsShowWordSearch = false;
                        // Hiding old results brings program mode back to the history and hot
                        // keyword view. Word mode leaves this flag untouched.
                        IsShowSearchResult = false;
                        break;
                    case 2:
                        CurrentFilterText = "单词";
                        DefaultWartermark = "请输入单词";
                        IsShowWordSearch = true;
                        IsShowProgramSearch = false;
                        // Word history is reloaded each time word mode is chosen, not only once.
                        await LoadWordCacheList();//加载单词历史记录
                        break;
                }
            }
        }

        public void SelectedTypeFilter()
        {
            IsShowMask = IsShowTypeList = true;
        }

        /// <summary>
        /// Back closes one level at a time. In program mode with results visible, it hides them and
        /// clears the text. In word mode with a detail open, it clears both words, refreshes the
        /// cached list and hides the detail. Otherwise the base handler leaves the page.
        /// </summary>
        protected async override Task BackPageOperate()
        {
            if (IsShowProgramSearch && !IsShowWordSearch)
            {
                if (IsShowSearchResult)
                {
                    SearchText = "";
                    IsShowSearchResult = false;
                    return;
                }
            }

            if (IsShowWordSearch && !IsShowProgramSearch && IsShowWordDetail)
            {
                SearchWord = SearchText = "";
                await LoadWordCacheList();
                IsShowWordDetail = false;
                return;
            }
            await base.BackPageOperate();
        }

        #endregion

        protected async override Task OnInitialize()
        {
            // Switches to program mode first, so the flags and watermark are set before the lists
            // load.
            await SelectedTypeInfo(1);//默认节目搜索
            // The matching call with an empty string follows the loads, the same pairing used
            // around the service call in LoadSearchDataResult.
            LoadingOperate("加载中");
            await LoadHisKeywordsList();
            await LoadHotKeywordsList();
            LoadingOperate("");
        }


        private async Task LoadSearchDataResult(string keywords)
        {
            // Whitespace-only input is rejected as well as empty input, because the test runs on
            // the trimmed text.
            if (string.IsNullOrEmpty(keywords.Trim()))
            {
                // Assigning null and then "" makes two different assignments, so a setter that
                // skips equal values still reports a change even when the box was already empty.
                SearchText = null; //先恢复为空
                SearchText = "";
                NotifyInfo("请输入关键字");
                return;
            }
            // Clears the old program results before the result panel appears. The course list is
            // replaced only when new data arrives.
            ProgramDataList?.Clear();
            IsShowSearchResult = true;
            SearchText = keywords.Trim();
            // The two tabs are rebuilt on every search, and the index is reset to 0, the program
            // tab.
            HeaderList = new BindableCollection<HeaderInfo>
                {
                    new HeaderInfo{Title="节目",TitleMargin="4,0,4,0" },
                    new HeaderInfo{Title="课程",TitleMargin="4,0,4,0" }
                };
            SelectedHeaderIndex = 0;
            LoadingOperate("加载中");
            // Sends the keyword as typed, not trimmed, with SearchType 2 and Flag 1 fixed. If the
            // wrapped result or its Data is null, the lists are not refilled.
            var appPara = await DataHandle(() => CourseService.ServiceInstance.GetSearchDataList(new SearchDataPara { KeyWord = keywords, SearchType = 2, Flag = 1 }));
            if (appPara?.Data != null)
            {
                // Parse(false) turns each program entry into an ArticleItemInfo. A null
                // ProgramList gives a null collection and a false existence flag.
                ProgramDataList = appPara.Data.ProgramList?.Select(p => p.Parse(false)).ToBindableCollection();
                IsExistsSearchProgramResult = ProgramDataList?.Count > 0;
                // Each course is wrapped for display. Price goes through the "{0:C2}" currency
                // format of the current culture, so 9.9 becomes two decimals with the culture's
                // symbol. Finished courses show the total issue count, others the issue reached so
                // far. Width is fixed at 360.
                CourseDataList = appPara.Data.CourseList?.Select(p =>
                new BoutiqueCourseItemInfoEx
                {
                    CourseInfo = p,
                    PayShowText = string.Format("{0:C2}", p.Price),
                    UpdateText = p.IsFinish == (int)IsFinish.完结 ? string.Format("共{0}期", p.Num) : string.Format("更新至{0}期", p.Num),
                    ItemWidth = 360
                }
                ).ToBindableCollection();
                IsExistsSearchCourseResult = CourseDataList?.Count > 0;
            }
            LoadingOperate("");

            // The stored keyword is trimmed, so " abc " and "abc" share one history row. The
            // existence check comes before the insert so a repeated search adds nothing.
            keywords = keywords.Trim();
            if (!await UserDBContext.Instance.IsContainsEntity<KeywordsTable>(p => p.KeywordsName == keywords))
            {
                await UserDBContext.Instance.AddEntity(new KeywordsTable { KeywordsName = keywords });
            }
            // Reloads the history so a newly added keyword appears at once.
            await LoadHisKeywordsList();
        }

        /// <summary>
        /// 获取搜索的历史关键字list
        /// </summary>
        /// <returns></returns>
        private async Task LoadHisKeywordsList()
        {
            var list = await UserDBContext.Instance.GetAllEntity<KeywordsTable>();
            // Updates the list and flag only when rows exist. An empty table leaves the previous
            // list and flag as they were.
            if (list != null && list.Count() > 0)
            {
                HisWordList = list.Select(p => p.KeywordsName).ToBindableCollection();
                IsExistsHisKeywordList = true;
            }
        }

        /// <summary>
        /// 加载热门关键字
        /// </summary>
        /// <returns></returns>
        private async Task LoadHotKeywordsList()
        {
            var dataResonse = await UserService.ServiceInstance.GetHotKeywordsList();
            // A null or empty response leaves HotWordList unchanged.
            if (dataResonse?.Count > 0)
            {
                HotWordList = dataResonse.ToBindableCollection();
            }
        }
    }
}
