namespace RenraVex
{
    /// <summary>
    /// 课外阅读测试的内容（xueba_getoutsidereadexaminfo）；现有代码不读任何成员
    /// </summary>
    public class ReadTestingContentDataInfo
    {
    }
}
