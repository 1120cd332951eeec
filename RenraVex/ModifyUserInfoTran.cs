namespace RenraVex
{
    /// <summary>
    /// 修改用户资料后传递的消息
    /// </summary>
    public class ModifyUserInfoTran
    {
        /// <summary>
        /// 新手机号，不为空时忽略昵称
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 新昵称
        /// </summary>
        public string NickName { get; set; }
    }
}
