/*
 * Pairs a date held as a plain string with a word count, both notifying through Set; the string is
 * not parsed or validated here.
 */
using Caliburn.Micro;

namespace RenraVex
{
    public class WordDateCategoryInfo : PropertyChangedBase
    {
        private string wordDate;

        public string WordDate
        {
            get { return wordDate; }
            set { Set(ref wordDate, value); }
        }

        private int wordCount;

        public int WordCount
        {
            get { return wordCount; }
            set { Set(ref wordCount, value); }
        }

    }
}
