namespace RenraVex
{
    /// <summary>
    /// 生词操作类型: 值即 ViewModelBase.WordInfoOperate 的 type 参数(1 添加, 2 删除),
    /// 故为整型常量而非枚举(枚举不能隐式转为 int)
    /// </summary>
    public static class ParaphraseWordOper
    {
        /// <summary>
        /// 添加生词
        /// </summary>
        public const int Add = 1;

        /// <summary>
        /// 删除生词
        /// </summary>
        public const int Del = 2;
    }
}
