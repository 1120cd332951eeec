using SQLite;

namespace RenraVex.Tables
{
    /// <summary>
    /// 用户信息表
    /// </summary>
    [Table("UserInfo")]
    public class UserInfoTable : IUserTableMapping
    {
        /// <summary>
        /// This row uses the server's user id as key and holds the token that authenticated calls
        /// need.
        /// </summary>
        [PrimaryKey]
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public string UserHeadImage { get; set; }
        public string UserMobile { get; set; }

        public string UserWeibo { get; set; }
        public string UserQQ { get; set; }
        public string UserWeiXin { get; set; }
        /// <summary>
        /// VIPTime is stored separately from the flag, and the two are not kept in step here.
        /// </summary>
        public bool UserIsVIP { get; set; }
        public long VIPTime { get; set; }
        public int UserGradeId { get; set; }

        public string UserKey { get; set; }
        public string UserToken { get; set; }

        /// <summary>
        /// 当前选择的书籍ID
        /// </summary>
        public int PracticeBookId { get; set; }

        /// <summary>
        /// 当前选择的书籍名称
        /// </summary>
        public string PracticeBookName { get; set; }

        /// <summary>
        /// 当前选择的书籍封面
        /// </summary>
        public string PracticeBookImage { get; set; }

        /// <summary>
        /// 选择的英语书籍ID
        /// </summary>
        public int EnglishBookId { get; set; }

        /// <summary>
        /// 选择的英语书名称
        /// </summary>
        public string EnglishBookName { get; set; }

        /// <summary>
        /// 选择的英语书封面
        /// </summary>
        public string EnglishBookImage { get; set; }

        /// <summary>
        /// 选择的数学书籍ID
        /// </summary>
        public int MathsBookId { get; set; }

        /// <summary>
        /// 选择的数学书籍名称
        /// </summary>
        public string MathsBookName { get; set; }

        /// <summary>
        /// 选择的数学书籍封面
        /// </summary>
        public string MathsBookImage { get; set; }

        /// <summary>
        /// 选择的数学出版社名称
        /// </summary>
        public string MathsPressName { get; set; }

        /// <summary>
        /// 选择的语文书籍ID
        /// </summary>
        public int ChineseBookId { get; set; }

        /// <summary>
        /// 选择的语文书籍名称
        /// </summary>
        public string ChineseBookName { get; set; }

        /// <summary>
        /// 选择的语文书籍封面
        /// </summary>
        public string ChineseBookImage { get; set; }

        /// <summary>
        /// 选择的语文出版社名称
        /// </summary>
        public string ChinesePressName { get; set; }
    }
}
