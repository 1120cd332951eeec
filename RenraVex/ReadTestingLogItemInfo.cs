namespace RenraVex
{
    /// <summary>
    /// 课外阅读测试的上传日志项（xueba_setreadtestlog 的 log_list）；现有代码不读也不写任何成员
    /// </summary>
    public class ReadTestingLogItemInfo
    {
    }
}
