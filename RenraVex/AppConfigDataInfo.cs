namespace RenraVex
{
    using System;
    using System.IO;

    /// <summary>
    /// 应用配置列表信息
    /// </summary>
    public class AppConfigDataInfo
    {
        /// <summary>
        /// 应用基础目录
        /// </summary>
        public static string BaseDirectory { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AllUser");
        /// <summary>
        /// APP更新下载地址
        /// </summary>
        public static string AppUpdateDownload { get; set; }
        /// <summary>
        /// APP更新版本号
        /// </summary>
        public static int AppUpdateVersion { get; set; }
        /// <summary>
        /// 应用合作方类型: 0 自有版本, 1 合作方版本(支付提示框按它取高度)
        /// </summary>
        public static int AppPartterType { get; set; }
        /// <summary>
        /// 用户标识
        /// </summary>
        public static int UserId { get; set; }
        /// <summary>
        /// 用户名称
        /// </summary>
        public static string UserName { get; set; }
        /// <summary>
        /// 用户头像
        /// </summary>
        public static string UserHeadImage { get; set; }
        /// <summary>
        /// 是否是会员
        /// </summary>
        public static bool UserIsVIP { get; set; }
        /// <summary>
        /// 用户年级标识
        /// </summary>
        public static int UserGradeId { get; set; } = -1;
        /// <summary>
        /// 课程标识
        /// </summary>
        public static int CourseId { get; set; } = -1;
        /// <summary>
        /// 课程名称
        /// </summary>
        public static string CourseName { get; set; }
        /// <summary>
        /// 课程图片
        /// </summary>
        public static string CourseImage { get; set; }
        /// <summary>
        /// 数学课程标识
        /// </summary>
        public static int MathsCourseId { get; set; } = -1;
        /// <summary>
        /// 数学课程名称
        /// </summary>
        public static string MathsCourseName { get; set; }
        /// <summary>
        /// 数学课程图片
        /// </summary>
        public static string MathsCourseImage { get; set; }
        /// <summary>
        /// 数学课程出版社图片
        /// </summary>
        public static string MathsPressName { get; set; }
        /// <summary>
        /// 语文课程标识
        /// </summary>
        public static int ChineseCourseId { get; set; } = -1;
        /// <summary>
        /// 语文课程名称
        /// </summary>
        public static string ChineseCourseName { get; set; }
        /// <summary>
        /// 语文课程图片
        /// </summary>
        public static string ChineseCourseImage { get; set; }
        /// <summary>
        /// 语文课程出版社图片
        /// </summary>
        public static string ChinesePressName { get; set; }
        /// <summary>
        /// 可可豆数量
        /// </summary>
        public static int UserSolnoRoBeans { get; set; }
        /// <summary>
        /// 默认下载路径
        /// </summary>
        public static string DownloadDirectory { get; set; }
        /// <summary>
        /// 用户校验码
        /// </summary>
        public static string DataToken { get; set; }
        /// <summary>
        /// 用户数据库密钥
        /// </summary>
        public static string DataDecryptKey { get; set; }
        /// <summary>
        /// 用户数据库解密钥匙
        /// </summary>
        public static string DataDecryptPassword { get; } = "YOUR_DATA_DECRYPT_PASSWORD";
        /// <summary>
        /// 用户数据库解密钥匙参考
        /// </summary>
        public static string DataDecryptIvSign { get; } = "YOUR_DATA_DECRYPT_IV_SIGN";
        /// <summary>
        /// 展示私有部分,私有库密匙
        /// </summary>
        public static string UnisoundKey { get; } = "YOUR_UNISOUND_KEY";
        /// <summary>
        /// Native handle kept for the whole process; it is IntPtr.Zero until assigned.
        /// </summary>
        public static IntPtr ReviewEngine { set; get; }
        /// <summary>
        /// 获取跟读录音存放地址
        /// </summary>
        /// <returns></returns>
        public static string GetSpokenTestRecordPath()
        {
            // Uses UserId at call time, so before login it gives the folder of user 0; for user 42
            // the path is BaseDirectory\42\Record, that is the AllUser folder under the app folder
            // by default.
            return Path.Combine(AppConfigDataInfo.BaseDirectory, AppConfigDataInfo.UserId.ToString(), "Record");
        }
        /// <summary>
        /// 课程音频字幕字体大小
        /// </summary>
        public static int AudioContentFontSize { get; set; }
        /// <summary>
        /// 课程音频字幕显示类型,0全部显示、1高亮显示
        /// </summary>
        public static int AudioContentShowType { get; set; }
        /// <summary>
        /// 课程音频字幕播放速度（0.5、1、1.2）
        /// </summary>
        public static double AudioContentSpeed { get; set; }
    }
}
