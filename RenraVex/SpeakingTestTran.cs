namespace RenraVex
{
    /// <summary>
    /// 口语测试传递的消息
    /// </summary>
    public class SpeakingTestTran
    {
        // SpeakingTestUnitViewModel subscribes to this message but reads nothing from it, and no
        // code publishes it yet, so it carries no member.
    }
}
