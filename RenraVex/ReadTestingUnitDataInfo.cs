namespace RenraVex
{
    /// <summary>
    /// 课外阅读测试的年级单元列表（xueba_getoutsidereadlist）；现有代码不读任何成员
    /// </summary>
    public class ReadTestingUnitDataInfo
    {
    }
}
