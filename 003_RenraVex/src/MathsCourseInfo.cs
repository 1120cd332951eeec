namespace RenraVex
{
    /// <summary>
    /// 单本数学教材详情（math_getbookdetailinfo）；现有代码不读任何成员
    /// </summary>
    public class MathsCourseInfo
    {
    }
}
