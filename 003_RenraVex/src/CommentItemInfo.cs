namespace RenraVex
{
    /// <summary>
    /// 课程评论信息
    /// </summary>
    public class CommentItemInfo
    {
        // The code only passes this object around (service replies, CommentItemInfoEx); it reads
        // no member of it, so none is declared.
    }
}
