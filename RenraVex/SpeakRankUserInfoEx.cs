using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 口语排行榜的单个用户扩展信息
    /// </summary>
    public class SpeakRankUserInfoEx : PropertyChangedBase
    {
        /// <summary>
        /// 排行信息
        /// </summary>
        private SpeakRankUserInfo rankInfo;
        /// <summary>
        /// 排行信息
        /// </summary>
        public SpeakRankUserInfo RankInfo
        {
            get { return rankInfo; }
            set { Set(ref rankInfo, value); }
        }

        /// <summary>
        /// 名次文本，未进前50显示未上榜
        /// </summary>
        private string rankNo;
        /// <summary>
        /// 名次文本，未进前50显示未上榜
        /// </summary>
        public string RankNo
        {
            get { return rankNo; }
            set { Set(ref rankNo, value); }
        }

        /// <summary>
        /// 点赞次数
        /// </summary>
        private int praiseNum;
        /// <summary>
        /// 点赞次数
        /// </summary>
        public int PraiseNum
        {
            get { return praiseNum; }
            set { Set(ref praiseNum, value); }
        }

        /// <summary>
        /// 是否可以点赞
        /// </summary>
        private bool isPraise;
        /// <summary>
        /// 是否可以点赞
        /// </summary>
        public bool IsPraise
        {
            get { return isPraise; }
            set { Set(ref isPraise, value); }
        }

        /// <summary>
        /// 是否显示名次图片（前三名）
        /// </summary>
        private bool isShowRankImg;
        /// <summary>
        /// 是否显示名次图片（前三名）
        /// </summary>
        public bool IsShowRankImg
        {
            get { return isShowRankImg; }
            set { Set(ref isShowRankImg, value); }
        }

        /// <summary>
        /// 名次图片
        /// </summary>
        private string rankImg;
        /// <summary>
        /// 名次图片
        /// </summary>
        public string RankImg
        {
            get { return rankImg; }
            set { Set(ref rankImg, value); }
        }
    }
}
