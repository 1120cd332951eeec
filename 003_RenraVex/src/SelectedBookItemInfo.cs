namespace RenraVex
{
    /// <summary>
    /// 可选教材列表项；现有代码只声明了列表字段，不读任何成员
    /// </summary>
    public class SelectedBookItemInfo
    {
    }
}
