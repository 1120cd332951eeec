using SQLite;

namespace RenraVex.Tables
{
    /// <summary>
    /// 用户产品 实体
    /// </summary>
    [Table("Program")]
    public class UserProgramTable : IUserTableMapping
    {

        /// <summary>
        /// 产品主键
        /// </summary>
        [PrimaryKey]
        public int ProgramId { get; set; }

        /// <summary>
        /// 产品标题
        /// </summary>
        public string ProgramName { get; set; }

        /// <summary>
        /// 产品图片
        /// </summary>
        public string ProgramImage { get; set; }

        /// <summary>
        /// 课程数量
        /// </summary>
        public int ArticleNum { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public double ProgramPrice { get; set; }
    }
}
