/*
 * Shows the course report for one explanation chapter. Initialization loads the report from the
 * service under the loading indicator. When data arrives it is stored, the total used time is
 * formatted, and IsExistsReport turns on; a null response leaves the flag false and the fields
 * empty.
 */
using System;
using System.Threading.Tasks;
using RenraVex;
using RaldaVel;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 同步讲解课的课程报告（通过本课测试后查看）
    /// </summary>
    public class SynchroExplainTestingReportViewModel : ViewModelBase
    {
        #region 属性

        /// <summary>
        /// 讲解课（章节）Id
        /// </summary>
        public int ChapterId { get; set; }

        /// <summary>
        /// 课程Id
        /// </summary>
        public int ProgramId { get; set; }

        /// <summary>
        /// 讲解课名称
        /// </summary>
        private string chapterName;
        public string ChapterName
        {
            get => chapterName;
            set => Set(ref chapterName, value);
        }

        /// <summary>
        /// 报告内容
        /// </summary>
        private CourseReportInfo reportInfo;
        public CourseReportInfo ReportInfo
        {
            get => reportInfo;
            set => Set(ref reportInfo, value);
        }

        /// <summary>
        /// 学习总用时
        /// </summary>
        private string usedTimeText;
        public string UsedTimeText
        {
            get => usedTimeText;
            set => Set(ref usedTimeText, value);
        }

        /// <summary>
        /// 是否已加载报告
        /// </summary>
        private bool isExistsReport;
        public bool IsExistsReport
        {
            get => isExistsReport;
            set => Set(ref isExistsReport, value);
        }

        #endregion

        #region 初始化

        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadReportInfo(), "加载中");
        }

        /// <summary>
        /// 加载课程报告
        /// </summary>
        async Task LoadReportInfo()
        {
            var res = await DataHandle(() => CourseService.ServiceInstance.GetCourseReportDataInfo(ChapterId, ProgramId));
            if (res.Data != null)
            {
                // ReportInfo and the time text are set before the flag, so everything bound to the
                // report is filled by the time IsExistsReport turns true.
                ReportInfo = res.Data;
                // The time is in seconds, like the used_time of the test logs; 75 shows as 01:15.
                var ts = TimeSpan.FromSeconds(res.Data.UsedTimeAll);
                // An hours field is prefixed only when the hours component is non-zero, and it
                // then uses TotalHours: 3725 seconds gives 01:02:05, while 75 gives 01:15.
                UsedTimeText = $"{(ts.Hours > 0 ? $"{(int)ts.TotalHours:D2}:" : "")}{ts.Minutes:D2}:{ts.Seconds:D2}";
                IsExistsReport = true;
            }
        }

        #endregion
    }
}
