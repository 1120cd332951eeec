namespace RenraVex
{
    /// <summary>
    /// 数学单元练习的单元列表项（math_getsynexamunitlist）；现有代码不读任何成员
    /// </summary>
    public class MathSynchroPracticeUnitDataInfo
    {
    }
}
