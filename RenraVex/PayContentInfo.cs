using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 支付内容信息（购买课程、开通VIP的提示框内容）
    /// </summary>
    public class PayContentInfo
    {
        /// <summary>
        /// 支付类型：1 精品课，2 VIP会员；2、4、10 (VIP) 支付成功后本地设为VIP
        /// </summary>
        public int PayType { get; set; }

        /// <summary>
        /// 商品ID，如课程ID
        /// </summary>
        public int PayId { get; set; }

        /// <summary>
        /// 提示框标题
        /// </summary>
        public string PayTitle { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string ProTitle { get; set; }

        /// <summary>
        /// 总价
        /// </summary>
        public double TotalPrice { get; set; }

        /// <summary>
        /// 所需可可豆
        /// </summary>
        public double TotalBeans { get; set; }

        /// <summary>
        /// 已更新期数
        /// </summary>
        public int Num { get; set; }

        /// <summary>
        /// 预计更新期数文本
        /// </summary>
        public string ArticleTotalNumText { get; set; }

        /// <summary>
        /// 是否已完结
        /// </summary>
        public bool IsFinished { get; set; }

        /// <summary>
        /// 价格区间列表
        /// </summary>
        public BindableCollection<PayPriceInfo> PriceList { get; set; }

        /// <summary>
        /// 选中的价格区间索引，指向 PriceList
        /// </summary>
        public int SelectedTypeIndex { get; set; }

        /// <summary>
        /// VIP 到期时间（Unix 时间），0 表示没有
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// 提示框高度
        /// </summary>
        public double PromptHeight { get; set; }

        /// <summary>
        /// 是否只用于英语
        /// </summary>
        public bool IsOnlyEnglish { get; set; }

        /// <summary>
        /// 是否支持可可豆支付
        /// </summary>
        public bool IsSupportKeKebeans { get; set; }

        /// <summary>
        /// 用户的可可豆
        /// </summary>
        public int SolnoRoBeans { get; set; }

        /// <summary>
        /// 是否显示可可豆
        /// </summary>
        public bool IsShowSolnoroBeans { get; set; }
    }
}
