namespace RenraVex
{
    /// <summary>
    /// 语文、数学同步测试日志上传的回复项；现有代码不读任何成员
    /// </summary>
    public class TestingUpResultInfo
    {
    }
}
