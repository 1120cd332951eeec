namespace RenraVex.Tables
{
    /// <summary>
    /// 标记App表
    /// </summary>
    public interface IAppTableMapping
    {
    }

    /// <summary>
    /// 标记用户数据表
    /// </summary>
    public interface IUserTableMapping { }
}
