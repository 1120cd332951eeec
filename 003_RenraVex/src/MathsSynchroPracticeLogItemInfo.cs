namespace RenraVex
{
    /// <summary>
    /// 数学单元练习的上传日志项（math_setsyntestlog 的 log_list）；现有代码不读也不写任何成员
    /// </summary>
    public class MathsSynchroPracticeLogItemInfo
    {
    }
}
