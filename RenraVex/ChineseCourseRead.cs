/*
 * Binding models for reading Chinese texts. Unit groups each hold a BindableCollection of items,
 * and sentences each hold a BindableCollection of words with pinyin and a display color. Every
 * setter goes through Caliburn.Micro's Set, which notifies only when the value changes. Replacing
 * a whole collection notifies the owning property, while adding or removing inside it raises the
 * collection's own change events instead. The sentence and word classes mark their properties with
 * JsonProperty so Json.NET reads and writes them by property name.
 */
using Caliburn.Micro;
using Newtonsoft.Json;

namespace RenraVex
{
    public class ChineseCourseReadUnitGroupInfo : PropertyChangedBase
    {
        private int groupId;

        public int GroupId
        {
            get { return groupId; }
            set { this.Set(ref groupId, value); }
        }

        private string groupTitle;

        public string GroupTitle
        {
            get { return groupTitle; }
            set { this.Set(ref groupTitle, value); }
        }

        /// <summary>
        /// Starts null, so a group has no item list until one is assigned.
        /// </summary>
        private BindableCollection<ChineseCourseReadUnitItemInfo> itemList;

        public BindableCollection<ChineseCourseReadUnitItemInfo> ItemList
        {
            get { return itemList; }
            set { this.Set(ref itemList, value); }
        }
    }

    public class ChineseCourseReadUnitItemInfo : PropertyChangedBase
    {
        private int itemId;

        public int ItemId
        {
            get { return itemId; }
            set { this.Set(ref itemId, value); }
        }

        private string itemTitle;

        public string ItemTitle
        {
            get { return itemTitle; }
            set { this.Set(ref itemTitle, value); }
        }

        /// <summary>
        /// The item carries its own GroupId alongside the one on its group; nothing here keeps the
        /// two equal.
        /// </summary>
        private int groupId;

        public int GroupId
        {
            get { return groupId; }
            set { this.Set(ref groupId, value); }
        }
    }

    /// <summary>
    /// 课文句子信息
    /// </summary>
    public class ChineseReadSentenceInfo : PropertyChangedBase
    {
        private int sentenceId;

        [JsonProperty]
        public int SentenceId
        {
            get { return sentenceId; }
            set { this.Set(ref sentenceId, value); }
        }

        private string sentenceContent;
        [JsonProperty]
        public string SentenceContent
        {
            get { return sentenceContent; }
            set { this.Set(ref sentenceContent, value); }
        }

        /// <summary>
        /// Null until assigned, so code that walks the words must check for null first.
        /// </summary>
        private BindableCollection<ChineseReadSentenceWordInfo> sentenceWordList;

        [JsonProperty]
        public BindableCollection<ChineseReadSentenceWordInfo> SentenceWordList
        {
            get { return sentenceWordList; }
            set { this.Set(ref sentenceWordList, value); }
        }

        /// <summary>
        /// SentenceStart and SentenceEnd are plain ints with no check that start is at most end.
        /// </summary>
        private int sentenceStart;

        [JsonProperty]
        public int SentenceStart
        {
            get { return sentenceStart; }
            set { this.Set(ref sentenceStart, value); }
        }

        private int sentenceEnd;

        [JsonProperty]
        public int SentenceEnd
        {
            get { return sentenceEnd; }
            set { this.Set(ref sentenceEnd, value); }
        }
    }

    /// <summary>
    /// 课文句子的词汇信息
    /// </summary>
    public class ChineseReadSentenceWordInfo : PropertyChangedBase
    {
        private string word;

        [JsonProperty]
        public string Word
        {
            get { return word; }
            set { this.Set(ref word, value); }
        }

        private string pinYin;

        [JsonProperty]
        public string PinYin
        {
            get { return pinYin; }
            set { this.Set(ref pinYin, value); }
        }

        private bool isShowPinYin;

        [JsonProperty]
        public bool IsShowPinYin
        {
            get { return isShowPinYin; }
            set { this.Set(ref isShowPinYin, value); }
        }

        /// <summary>
        /// The color is stored as text, so it serializes as a plain JSON string.
        /// </summary>
        private string textColor;

        [JsonProperty]
        public string TextColor
        {
            get { return textColor; }
            set { this.Set(ref textColor, value); }
        }
    }
}
