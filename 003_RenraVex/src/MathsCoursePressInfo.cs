namespace RenraVex
{
    /// <summary>
    /// 数学教材的出版社列表项（math_getcourselist）；现有代码不读任何成员
    /// </summary>
    public class MathsCoursePressInfo
    {
    }
}
