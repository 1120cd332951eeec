namespace RenraVex
{
    /// <summary>
    /// 语文教材的出版社列表（yuwen_getcourselist）；现有代码不读任何成员
    /// </summary>
    public class ChineseCoursePressInfo
    {
    }
}
