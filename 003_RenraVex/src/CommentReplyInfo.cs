namespace RenraVex
{
    /// <summary>
    /// 课程评论的回复信息
    /// </summary>
    public class CommentReplyInfo
    {
        // The code only passes this object around (service replies, CommentReplyInfoEx); it reads
        // no member of it, so none is declared.
    }
}
