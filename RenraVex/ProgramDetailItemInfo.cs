using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 栏目详情中的单项内容
    /// </summary>
    public class ProgramDetailItemInfo : PropertyChangedBase
    {
        /// <summary>
        /// 所属分组ID
        /// </summary>
        private int groupId;
        /// <summary>
        /// 所属分组ID
        /// </summary>
        public int GroupId
        {
            get { return groupId; }
            set { Set(ref groupId, value); }
        }

        /// <summary>
        /// 内容ID
        /// </summary>
        private int itemId;
        /// <summary>
        /// 内容ID
        /// </summary>
        public int ItemId
        {
            get { return itemId; }
            set { Set(ref itemId, value); }
        }

        /// <summary>
        /// 内容标题
        /// </summary>
        private string itemTitle;
        /// <summary>
        /// 内容标题
        /// </summary>
        public string ItemTitle
        {
            get { return itemTitle; }
            set { Set(ref itemTitle, value); }
        }

        /// <summary>
        /// 播放地址
        /// </summary>
        private string itemPlayUrl;
        /// <summary>
        /// 播放地址
        /// </summary>
        public string ItemPlayUrl
        {
            get { return itemPlayUrl; }
            set { Set(ref itemPlayUrl, value); }
        }

        /// <summary>
        /// 下载地址
        /// </summary>
        private string itemDownloadUrl;
        /// <summary>
        /// 下载地址
        /// </summary>
        public string ItemDownloadUrl
        {
            get { return itemDownloadUrl; }
            set { Set(ref itemDownloadUrl, value); }
        }

        /// <summary>
        /// 内容类型
        /// </summary>
        private int itemType;
        /// <summary>
        /// 内容类型
        /// </summary>
        public int ItemType
        {
            get { return itemType; }
            set { Set(ref itemType, value); }
        }

        /// <summary>
        /// 内容图片
        /// </summary>
        private string itemImgUrl;
        /// <summary>
        /// 内容图片
        /// </summary>
        public string ItemImgUrl
        {
            get { return itemImgUrl; }
            set { Set(ref itemImgUrl, value); }
        }

        /// <summary>
        /// 点击量
        /// </summary>
        private int itemHits;
        /// <summary>
        /// 点击量
        /// </summary>
        public int ItemHits
        {
            get { return itemHits; }
            set { Set(ref itemHits, value); }
        }

        /// <summary>
        /// 时长文本
        /// </summary>
        private string itemDuration;
        /// <summary>
        /// 时长文本
        /// </summary>
        public string ItemDuration
        {
            get { return itemDuration; }
            set { Set(ref itemDuration, value); }
        }

        /// <summary>
        /// 更新时间
        /// </summary>
        private string updateTime;
        /// <summary>
        /// 更新时间
        /// </summary>
        public string UpdateTime
        {
            get { return updateTime; }
            set { Set(ref updateTime, value); }
        }

        /// <summary>
        /// 列表项高度
        /// </summary>
        private double itemHeight = double.NaN;
        /// <summary>
        /// 列表项高度
        /// </summary>
        public double ItemHeight
        {
            get { return itemHeight; }
            // NaN (the default) lets the layout size the row; items with an image use 92.
            set { Set(ref itemHeight, value); }
        }

        /// <summary>
        /// 是否付费内容
        /// </summary>
        private bool isPay;
        /// <summary>
        /// 是否付费内容
        /// </summary>
        public bool IsPay
        {
            get { return isPay; }
            set { Set(ref isPay, value); }
        }

        /// <summary>
        /// 是否可以试听
        /// </summary>
        private bool isEnableAudition;
        /// <summary>
        /// 是否可以试听
        /// </summary>
        public bool IsEnableAudition
        {
            get { return isEnableAudition; }
            set { Set(ref isEnableAudition, value); }
        }

        /// <summary>
        /// 是否显示时长
        /// </summary>
        private bool isShowDuration;
        /// <summary>
        /// 是否显示时长
        /// </summary>
        public bool IsShowDuration
        {
            get { return isShowDuration; }
            set { Set(ref isShowDuration, value); }
        }

        /// <summary>
        /// 是否显示点击量
        /// </summary>
        private bool isShowHits;
        /// <summary>
        /// 是否显示点击量
        /// </summary>
        public bool IsShowHits
        {
            get { return isShowHits; }
            set { Set(ref isShowHits, value); }
        }

        /// <summary>
        /// 是否显示图片
        /// </summary>
        private bool isShowImage;
        /// <summary>
        /// 是否显示图片
        /// </summary>
        public bool IsShowImage
        {
            get { return isShowImage; }
            set { Set(ref isShowImage, value); }
        }

        /// <summary>
        /// 是否显示下载选择框
        /// </summary>
        private bool isShowCheckBox;
        /// <summary>
        /// 是否显示下载选择框
        /// </summary>
        public bool IsShowCheckBox
        {
            get { return isShowCheckBox; }
            set { Set(ref isShowCheckBox, value); }
        }

        /// <summary>
        /// 是否选中下载
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// 是否选中下载
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set { Set(ref isSelected, value); }
        }

        /// <summary>
        /// 是否已下载
        /// </summary>
        private bool isDownloaded;
        /// <summary>
        /// 是否已下载
        /// </summary>
        public bool IsDownloaded
        {
            get { return isDownloaded; }
            set { Set(ref isDownloaded, value); }
        }

        /// <summary>
        /// 是否有测试
        /// </summary>
        private bool isTest;
        /// <summary>
        /// 是否有测试
        /// </summary>
        public bool IsTest
        {
            get { return isTest; }
            set { Set(ref isTest, value); }
        }

        /// <summary>
        /// 是否加深背景（隔行显示）
        /// </summary>
        private bool isDeepenBackgroun;
        /// <summary>
        /// 是否加深背景（隔行显示）
        /// </summary>
        public bool IsDeepenBackgroun
        {
            get { return isDeepenBackgroun; }
            // The name is missing its final d; callers use it as written.
            set { Set(ref isDeepenBackgroun, value); }
        }

        /// <summary>
        /// 是否练习完成
        /// </summary>
        private bool isPraciteFinish;
        /// <summary>
        /// 是否练习完成
        /// </summary>
        public bool IsPraciteFinish
        {
            get { return isPraciteFinish; }
            set { Set(ref isPraciteFinish, value); }
        }

        /// <summary>
        /// 第一朵花图片
        /// </summary>
        private string imgFlower1;
        /// <summary>
        /// 第一朵花图片
        /// </summary>
        public string ImgFlower1
        {
            get { return imgFlower1; }
            set { Set(ref imgFlower1, value); }
        }

        /// <summary>
        /// 第二朵花图片
        /// </summary>
        private string imgFlower2;
        /// <summary>
        /// 第二朵花图片
        /// </summary>
        public string ImgFlower2
        {
            get { return imgFlower2; }
            set { Set(ref imgFlower2, value); }
        }

        /// <summary>
        /// 第三朵花图片
        /// </summary>
        private string imgFlower3;
        /// <summary>
        /// 第三朵花图片
        /// </summary>
        public string ImgFlower3
        {
            get { return imgFlower3; }
            set { Set(ref imgFlower3, value); }
        }
    }
}
