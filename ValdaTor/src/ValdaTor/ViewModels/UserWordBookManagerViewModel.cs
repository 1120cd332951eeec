/*
 * Manages one user word book: it loads the stored words for either a category or a single day,
 * splits them into three tabs by mastery level, and lets the user sort, select, delete, move and
 * play those words. LoadWordMangerList fills the shared wbList and the tab titles, and
 * SelectedHeader then turns the rows of the chosen tab into WordItemManager, which holds a
 * letter-sorted and a date-sorted copy. Whether the date list or the letter list is active decides
 * which list every later action reads and changes. After a delete or a move, the list is reloaded
 * and SelectedHeader is called again, then a WordManagerTran message is published so other views
 * can update their counts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RenraVex.Tables;
using RalletraControl.Common;
using RalletraControl.DataBase;

namespace ValdaTor.ViewModels;

public class UserWordBookManagerViewModel : ViewModelBase
{
    /// <summary>
    /// Raw rows for the current category or day. It is the single source for the tab counts and for
    /// GetWordList, and it is replaced on each reload.
    /// </summary>
    private IEnumerable<UserWordTable> wbList;

    /// <summary>
    /// Start of the day window in date mode, in the same unit as CreateTime, which GetWordList
    /// converts from Unix time.
    /// </summary>
    public long DateCategoryTime { get; set; }

    /// <summary>
    /// Besides choosing what to load, this id is left out of the move targets and is sent in every
    /// WordManagerTran message.
    /// </summary>
    public int CategoryId { get; set; }

    private bool isShowDelPrompt;

    /// <summary>
    /// Set by DeleteWordClick to ask for confirmation, and cleared through CancelDelWord once
    /// OKDelWord ends, whatever the outcome.
    /// </summary>
    public bool IsShowDelPrompt
    {
        get => isShowDelPrompt;
        set => Set(ref isShowDelPrompt, value);
    }

    private BindableCollection<KeyValuePair<int, string>> categoryList;

    /// <summary>
    /// Move targets as id/name pairs, filled by MoveToCategoryClick and set back to null by
    /// WordCategoryClose.
    /// </summary>
    public BindableCollection<KeyValuePair<int, string>> CategoryList
    {
        get => categoryList;
        set => Set(ref categoryList, value);
    }

    private bool isShowCategoryList;

    public bool IsShowCategoryList
    {
        get => isShowCategoryList;
        set => Set(ref isShowCategoryList, value);
    }

    private bool isAllSelected;

    /// <summary>
    /// Target state read by AllCheckClick, which copies it onto every item of the active list only.
    /// </summary>
    public bool IsAllSelected
    {
        get => isAllSelected;
        set => Set(ref isAllSelected, value);
    }

    private bool isShowSelected;

    /// <summary>
    /// Edit mode, in which checkboxes are shown. WordManagerEdit toggles it, while the sort
    /// switches and SelectedHeader turn it off.
    /// </summary>
    public bool IsShowSelected
    {
        get => isShowSelected;
        set => Set(ref isShowSelected, value);
    }

    /// <summary>
    /// 掌握
    /// </summary>
    private WordManagerItemInfo masterWordItem;

    public WordManagerItemInfo MasterWordItem
    {
        get => masterWordItem;
        set => Set(ref masterWordItem, value);
    }

    /// <summary>
    /// 模糊
    /// </summary>
    private WordManagerItemInfo blurWordItem;

    public WordManagerItemInfo BlurWordItem
    {
        get => blurWordItem;
        set => Set(ref blurWordItem, value);
    }

    /// <summary>
    /// 陌生
    /// </summary>
    private WordManagerItemInfo strangeWordItem;

    public WordManagerItemInfo StrangeWordItem
    {
        get => strangeWordItem;
        set => Set(ref strangeWordItem, value);
    }

    /// <summary>
    /// 当前操作的
    /// </summary>
    private WordManagerItemInfo wordItemManager;

    /// <summary>
    /// Rebuilt from scratch by SelectedHeader. Selection, visibility and sorting actions all work
    /// on whichever of its two lists IsShowDateList marks as active.
    /// </summary>
    public WordManagerItemInfo WordItemManager
    {
        get => wordItemManager;
        set => Set(ref wordItemManager, value);
    }

    private int selectedHeaderIndex;

    /// <summary>
    /// Tab index: 0, 1 and 2 map to word levels 1, 3 and 5 in SelectedHeader. Most actions do
    /// nothing while it is -1.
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

    private string masterHeader;

    public string MasterHeader
    {
        get => masterHeader;
        set => Set(ref masterHeader, value);
    }

    private string blurHeader;

    public string BlurHeader
    {
        get => blurHeader;
        set => Set(ref blurHeader, value);
    }

    private string strangeHeader;

    public string StrangeHeader
    {
        get => strangeHeader;
        set => Set(ref strangeHeader, value);
    }

    private bool isFirst = true;

    private bool isShowLetterSort;

    public bool IsShowLetterSort
    {
        get => isShowLetterSort;
        set => Set(ref isShowLetterSort, value);
    }

    private bool isShowTimeSort;

    public bool IsShowTimeSort
    {
        get => isShowTimeSort;
        set => Set(ref isShowTimeSort, value);
    }

    private bool isShowCnWord;

    /// <summary>
    /// Together with IsShowEnWord and IsShowCEWord this forms a one-of-three display mode, which
    /// only ShowWordInfo sets.
    /// </summary>
    public bool IsShowCnWord
    {
        get => isShowCnWord;
        set => Set(ref isShowCnWord, value);
    }

    private bool isShowEnWord;

    public bool IsShowEnWord
    {
        get => isShowEnWord;
        set => Set(ref isShowEnWord, value);
    }

    private bool isShowCEWord;

    public bool IsShowCEWord
    {
        get => isShowCEWord;
        set => Set(ref isShowCEWord, value);
    }

    private string mediaPlayUrl;

    /// <summary>
    /// File path handed to the media player. ImageSoundClick clears it before setting it, so a
    /// second click on the same word still changes the value from null to the path.
    /// </summary>
    public string MediaPlayUrl
    {
        get => mediaPlayUrl;
        set => Set(ref mediaPlayUrl, value);
    }

    private string title;

    public string Title
    {
        get => title;
        set => Set(ref title, value);
    }

    #region Operate
    /// <summary>
    /// 确定删除单词
    /// </summary>
    /// <returns></returns>
    public async Task OKDelWord()
    {
        LoadingOperate("删除中...");

        // Only the active list is read, which is why the sort switches clear the checkboxes and
        // selection of the list they hide.
        var list = WordItemManager.IsShowDateList
            ? WordItemManager.DateWordList?.Where(p => p.IsSelected)
            : WordItemManager.LetterWordList?.Where(p => p.IsSelected);

        if (list?.Count() > 0)
        {
            var ids = list.Select(p => p.WordName).ToArray();
            foreach (var item in ids)
            {
                // Each word is deleted locally one at a time; the sync below then decides whether
                // the change counts as a success.
                await WordInfoOperate(2, item, isLocal: true);
            }
            var rev = await WordSyncDataOperate(false);
            // The reload, the message and the log cleanup run only when the first item of the sync
            // result is true; otherwise only a failure notice is shown.
            if (rev.Item1)
            {
                await LoadWordMangerList();
                SelectedHeader();

                await EventAggregator.PublishOnUIThreadAsync(new WordManagerTran() { CategoryId = CategoryId, WordNum = list.Count() });
                await DeleteContentData("WordOpLog");

                NotifyInfo("删除单词成功");
            }
            else
            {
                NotifyInfo("删除单词失败");
            }

        }

        // Reached on every path, including an empty selection, so the loading state and the prompt
        // are always cleared.
        LoadingOperate();
        CancelDelWord();
    }

    public void CancelDelWord()
    {
        IsShowDelPrompt = false;
    }

    public void DeleteWordClick()
    {
        IsShowDelPrompt = true;
    }

    public async Task SelectedCategory(KeyValuePair<int, string> kv)
    {
        if (WordItemManager != null)
        {
            LoadingOperate("移动中...");
            IEnumerable<WordBookItemInfo> list = null;
            if (WordItemManager.IsShowDateList)
            {
                list = WordItemManager.DateWordList?.Where(p => p.IsSelected);
            }
            else
            {
                list = WordItemManager.LetterWordList?.Where(p => p.IsSelected);
            }
            // The selected words are looked up again in the database so that each one keeps its
            // own stored WordLevel when it is moved to kv.Key.
            if (list != null && list.Count() > 0)
            {
                var ids = list.Select(p => p.WordName).ToArray();
                var wDbItemList = await RaldaVel.UserDBContext.Instance.GetEntityListByWhere<UserWordTable>(p => ids.Contains(p.WordName));
                if (wDbItemList.Count() > 0)
                {
                    foreach (var o in wDbItemList)
                    {
                        await WordInfoOperate(3, o.WordName, cId: kv.Key, wLevel: o.WordLevel, isLocal: true);
                    }

                    await LoadWordMangerList();
                    SelectedHeader();

                    // MoveNum counts the database rows that were found, which can be fewer than
                    // the words selected if some names no longer exist.
                    await EventAggregator.PublishOnUIThreadAsync(new WordManagerTran() { CategoryId = CategoryId, NewCategoryId = kv.Key, MoveNum = wDbItemList.Count() });
                }
            }

            // Loading is cleared and the picker closed even when nothing was moved. When
            // WordItemManager is null, none of this runs.
            LoadingOperate();

            WordCategoryClose();
        }

    }

    public void WordCategoryClose()
    {
        IsShowCategoryList = false;
        CategoryList = null;
    }

    public async Task MoveToCategoryClick()
    {
        IsShowCategoryList = true;

        // Category 0 and the current category are left out as targets. If no other category
        // exists, CategoryList stays as it was, which is null after WordCategoryClose.
        var list = await RaldaVel.UserDBContext.Instance.GetEntityListByWhere<UserWordCategoryTable>(p => p.CategoryId != 0 && p.CategoryId != CategoryId);
        if (list != null && list.Count() > 0)
        {
            CategoryList = list.Select(p => new KeyValuePair<int, string>(p.CategoryId, p.CategoryName)).ToBindableCollection();
        }
    }

    public async Task SelectedWordInfo(WordBookItemInfo info)
    {
        if (info != null)
        {
            // A click toggles the selection only in edit mode, when the checkbox is visible.
            if (info.IsShowCheckBox)
            {
                info.IsSelected = !info.IsSelected;
            }
        }
    }

    public async Task ImageSoundClick(WordBookItemInfo info)
    {
        if (info != null)
        {
            MediaPlayUrl = null;
            // The cached audio file name comes from Common.EncryptString applied to the word. A
            // word that is already cached is played without any network call.
            var tFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", $"{Common.EncryptString(0, info.WordName, true)}.mp3");
            if (!File.Exists(tFile))
            {
                var mFile = await GetAndSaveWordPronouncePath(info.WordName, false);
                if (string.IsNullOrEmpty(mFile))
                {
                    NotifyInfo("获取单词读音失败,请检查网络");
                    return;
                }
                // The downloaded file is copied into Temp so that later clicks find it through
                // File.Exists.
                File.Copy(mFile, tFile);
            }
            MediaPlayUrl = tFile;
        }
    }

    public void AllCheckClick()
    {
        if (SelectedHeaderIndex > -1)
        {
            if (WordItemManager != null)
            {
                if (WordItemManager.IsShowDateList)
                {
                    WordItemManager.DateWordList?.ForEach(p => { p.IsSelected = IsAllSelected; });
                }
                else
                {
                    WordItemManager.LetterWordList?.ForEach(p => { p.IsSelected = IsAllSelected; });
                }
            }
        }
    }

    public void ShowWordInfo(int flag)
    {
        if (SelectedHeaderIndex > -1)
        {
            if (WordItemManager != null)
            {
                // Flag 1 shows only the word, 2 only the meaning, and 3 shows word, spelling and
                // meaning. Any other flag keeps the current mode but still applies it again to the
                // list below.
                switch (flag)
                {
                    case 1:
                        IsShowCEWord = false;
                        IsShowCnWord = false;
                        IsShowEnWord = true;
                        break;
                    case 2:
                        IsShowCEWord = false;
                        IsShowEnWord = false;
                        IsShowCnWord = true;
                        break;
                    case 3:
                        IsShowEnWord = false;
                        IsShowCnWord = false;
                        IsShowCEWord = true;
                        break;
                }

                // Example: flag 2 gives IsShowSpell false, IsShowMeaning true and IsShowWord false
                // for every item of the active list.
                if (WordItemManager.IsShowDateList)
                {
                    WordItemManager.DateWordList?.ForEach(p =>
                    {
                        p.IsShowSpell = IsShowCEWord;
                        p.IsShowMeaning = IsShowCEWord || IsShowCnWord;
                        p.IsShowWord = IsShowCEWord || IsShowEnWord;
                    });
                }
                else
                {
                    WordItemManager.LetterWordList?.ForEach(p =>
                    {
                        p.IsShowSpell = IsShowCEWord;
                        p.IsShowMeaning = IsShowCEWord || IsShowCnWord;
                        p.IsShowWord = IsShowCEWord || IsShowEnWord;
                    });
                }
            }
        }
    }

    public void ShowWordLetterSort()
    {
        if (SelectedHeaderIndex > -1)
        {
            IsShowSelected = false;
            IsShowLetterSort = true;
            IsShowTimeSort = false;

            if (WordItemManager != null)
            {
                // The date list is about to be hidden, so its checkboxes and selection are cleared
                // to keep hidden items out of a later delete or move.
                WordItemManager.DateWordList?.ForEach(p =>
                {
                    p.IsShowCheckBox = false;
                    p.IsSelected = false;
                });
                WordItemManager.IsShowDateList = false;
            }
        }
    }

    public void ShowWordTimeSort()
    {
        if (SelectedHeaderIndex > -1)
        {
            IsShowSelected = false;
            IsShowTimeSort = true;
            IsShowLetterSort = false;

            if (WordItemManager != null)
            {
                // This mirrors ShowWordLetterSort: the letter list is hidden here, so its
                // checkboxes and selection are reset.
                WordItemManager.LetterWordList?.ForEach(p =>
                {
                    p.IsShowCheckBox = false;
                    p.IsSelected = false;
                });

                WordItemManager.IsShowDateList = true;
            }
        }
    }

    public void WordManagerEdit()
    {
        if (SelectedHeaderIndex > -1)
        {
            if (WordItemManager != null)
            {
                IsShowSelected = !IsShowSelected;

                if (WordItemManager.IsShowDateList)
                {
                    // Only the active list gets checkboxes; the hidden list keeps its previous
                    // checkbox state.
                    WordItemManager.DateWordList?.ForEach(p => { p.IsShowCheckBox = IsShowSelected; });
                }
                else
                {
                    WordItemManager.LetterWordList?.ForEach(p => { p.IsShowCheckBox = IsShowSelected; });
                }
            }
        }
    }

    public void SelectedHeader()
    {
        IEnumerable<WordBookItemInfo> list = null;
        if (SelectedHeaderIndex > -1)
        {
            IsShowSelected = false;

            // Any index other than 0, 1 or 2 leaves list null, which gives null word lists and an
            // IsExistsWordList of false, since a null count is not greater than 0.
            switch (SelectedHeaderIndex)
            {
                case 0:
                    list = GetWordList(1);
                    break;
                case 1:
                    list = GetWordList(3);
                    break;
                case 2:
                    list = GetWordList(5);
                    break;
            }

            WordItemManager = default;
            // Because GetWordList is lazy, each enumeration here builds new items, so the letter
            // and date lists hold separate objects and a selection in one never shows in the
            // other. Date sorting compares strings, which in yyyy-MM-dd form orders the same way
            // as the dates themselves, for example 2023-09-30 before 2023-10-01.
            WordItemManager = new WordManagerItemInfo
            {
                LetterWordList = list?.OrderBy(p => p.WordName).ToBindableCollection(),
                DateWordList = list?.OrderByDescending(p => p.WordAddDate).ToBindableCollection(),
                IsExistsWordList = list?.Count() > 0
            };
        }
    }

    private IEnumerable<WordBookItemInfo> GetWordList(int mastery)
    {
        // Only rows whose WordLevel equals the given level are used. The result is deferred, so it
        // reflects wbList at the time it is enumerated. FirstLetter expects a non-empty WordName,
        // because First throws on an empty string.
        return wbList?.Where(p => p.WordLevel == mastery).Select(p => new WordBookItemInfo
        {
            WordName = p.WordName,
            WordSpell = p.WordSpell,
            WordDesc = p.WordMeaning?.Trim(),
            WordVoice = p.PlayUrl,
            WordMastery = p.WordLevel,
            WordAddDate = p.CreateTime.UnixTimeToDataTime().ToString("yyyy-MM-dd"),
            IsShowWord = true,
            IsShowSpell = true,
            IsShowMeaning = true,
            FirstLetter = p.WordName.ToUpper().First().ToString(),
        });
    }
    #endregion

    protected override Task OnInitialize()
    {
        // Loading on initialize fills wbList and the tab titles before the view shows any tab.
        return LoadWordMangerList();
    }

    private async Task LoadWordMangerList()
    {
        // A value of 0 or more loads one category.
        if (CategoryId > -1)
        {
            var list = await RaldaVel.UserDBContext.Instance.GetEntityListByWhere<UserWordTable>(p => p.CategoryId == CategoryId);
            wbList = list;
        }
        else
        {
            // The day window runs from DateCategoryTime (midnight) up to, but not including,
            // DateCategoryTime plus 86400 seconds, and a CategoryId of -1 or below selects this
            // date mode instead of a category.
            var mDate = DateCategoryTime + 24 * 3600;
            var list = await RaldaVel.UserDBContext.Instance.GetEntityListByWhere<UserWordTable>(p => p.CreateTime >= DateCategoryTime && p.CreateTime < mDate);
            wbList = list;
        }

        // The tab order here, levels 1, 3 and 5, must match the index mapping in SelectedHeader.
        // When wbList is null, every count shows 0.
        HeaderList = new BindableCollection<HeaderInfo>
        {
            new HeaderInfo { Title = string.Format("陌生({0})",wbList?.Count(p=>p.WordLevel==1) ?? 0),TitleMargin="0,0,0,0"},
            new HeaderInfo {Title=string.Format("模糊({0})",wbList?.Count(p=>p.WordLevel==3) ?? 0),TitleMargin="0,0,0,0"},
            new HeaderInfo { Title = string.Format("掌握({0})",wbList?.Count(p=>p.WordLevel==5) ?? 0),TitleMargin="0,0,0,0" }
        };

        // This method resets the tab but never calls SelectedHeader itself, so the delete and move
        // paths call SelectedHeader explicitly after it.
        SelectedHeaderIndex = 0;
    }

}
