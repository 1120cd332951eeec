namespace RenraVex
{
    /// <summary>
    /// 图片服务器 token 信息
    /// </summary>
    public class ImageServerTokenInfo
    {
        // Only returned by UserService.GetImageServerToken, which nobody calls; no member is read.
    }
}
