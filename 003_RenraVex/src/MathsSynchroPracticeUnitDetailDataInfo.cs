namespace RenraVex
{
    /// <summary>
    /// 数学单元练习的关卡详情（math_getunitsynexampeoplecount）；现有代码不读任何成员
    /// </summary>
    public class MathsSynchroPracticeUnitDetailDataInfo
    {
    }
}
