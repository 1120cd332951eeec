/*
 * Holds one word category for display: an id, a name, an image URL, a stored word count and
 * several booleans a view can bind to. Each property raises PropertyChanged through Set only when
 * its value changes.
 */
using Caliburn.Micro;

namespace RenraVex
{
    public class WordCategoryInfoEx : PropertyChangedBase
    {
        private int categoryId;

        public int CategoryId
        {
            get { return categoryId; }
            set { Set(ref categoryId, value); }
        }

        private string categoryName;

        public string CategoryName
        {
            get { return categoryName; }
            set { Set(ref categoryName, value); }
        }

        private string categoryImgUrl;

        public string CategoryImgUrl
        {
            get { return categoryImgUrl; }
            set { Set(ref categoryImgUrl, value); }
        }

        /// <summary>
        /// CategoryWordNum is assigned by callers rather than counted from any word list, so it
        /// stays as set until someone updates it.
        /// </summary>
        private int categoryWordNum;

        public int CategoryWordNum
        {
            get { return categoryWordNum; }
            set { Set(ref categoryWordNum, value); }
        }

        private bool isDefault;

        public bool IsDefault
        {
            get { return isDefault; }
            set { Set(ref isDefault, value); }
        }

        /// <summary>
        /// IsOpenRightMenu, IsShowModCategory and IsShowDelCategory are independent; nothing here
        /// ties the two show flags to IsDefault or to each other.
        /// </summary>
        private bool isOpenRightMenu;

        public bool IsOpenRightMenu
        {
            get { return isOpenRightMenu; }
            set { Set(ref isOpenRightMenu, value); }
        }

        private bool isShowModCategory;

        public bool IsShowModCategory
        {
            get { return isShowModCategory; }
            set { Set(ref isShowModCategory, value); }
        }

        private bool isShowDelCategory;

        public bool IsShowDelCategory
        {
            get { return isShowDelCategory; }
            set { Set(ref isShowDelCategory, value); }
        }

    }

    
}
