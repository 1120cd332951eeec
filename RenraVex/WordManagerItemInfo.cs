/*
 * Holds two bindable collections of WordBookItemInfo plus two flags, each notifying through Set
 * when it changes. IsExistsWordList is not computed from either collection, so an empty or null
 * list does not clear it and callers keep it in step.
 */
using Caliburn.Micro;

namespace RenraVex
{
    public class WordManagerItemInfo : PropertyChangedBase
    {
        private BindableCollection<WordBookItemInfo> letterWordList;
        /// <summary>
        /// 按字母划分的单词
        /// </summary>
        public BindableCollection<WordBookItemInfo> LetterWordList
        {
            get { return letterWordList; }
            set { Set(ref letterWordList, value); }
        }

        private BindableCollection<WordBookItemInfo> dateWordList;

        public BindableCollection<WordBookItemInfo> DateWordList
        {
            get { return dateWordList; }
            set { Set(ref dateWordList, value); }
        }

        private bool isExistsWordList;

        /// <summary>
        /// 是否存在单词
        /// </summary>
        public bool IsExistsWordList
        {
            get { return isExistsWordList; }
            set { Set(ref isExistsWordList, value); }
        }

        /// <summary>
        /// IsShowDateList only records a choice; neither list is filled or cleared when it changes.
        /// </summary>
        private bool isShowDateList;

        public bool IsShowDateList
        {
            get { return isShowDateList; }
            set { Set(ref isShowDateList, value); }
        }

    }
}
