namespace RenraVex
{
    /// <summary>
    /// 同步讲解测试成绩上传的回复项；调用方只看回复列表是否非空，不读任何成员
    /// </summary>
    public class SynchroExplainTestingUpResultInfo
    {
    }
}
