/*
 * Lets the user pick a Chinese textbook and keeps them on the page until one is chosen. On
 * initialize, the course list and press name are loaded from the course service. A pick is written
 * to the in-memory app config and to the current user's row, and a book message is published so
 * other screens can react. Leaving then goes through BackPageOperate, which refuses while
 * ChineseCourseId is not positive.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RalletraControl.DataBase;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 选择语文教材
    /// </summary>
    public class ChineseCourseSelectionViewModel : ViewModelBase
    {
        #region 属性

        /// <summary>
        /// 是否显示返回按钮（没有选过教材时必须先选一本）
        /// </summary>
        private bool isExistsBack;
        public bool IsExistsBack
        {
            get => isExistsBack;
            set => Set(ref isExistsBack, value);
        }

        /// <summary>
        /// 出版社名称
        /// </summary>
        private string pressName;
        public string PressName
        {
            get => pressName;
            set => Set(ref pressName, value);
        }

        /// <summary>
        /// 是否有教材
        /// </summary>
        private bool isExistsCourseList;
        public bool IsExistsCourseList
        {
            get => isExistsCourseList;
            set => Set(ref isExistsCourseList, value);
        }

        /// <summary>
        /// 可选的教材列表
        /// </summary>
        private BindableCollection<SelectedBookItemInfo> courseList;
        public BindableCollection<SelectedBookItemInfo> CourseList
        {
            get => courseList;
            set => Set(ref courseList, value);
        }

        #endregion

        #region 选择教材

        /// <summary>
        /// 选择了教材：记下选择，然后关闭
        /// </summary>
        public async Task SelectedCourseInfo(SelectedBookItemInfo info)
        {
            if (info != null)
            {
                // The choice is saved before leaving, so the check in BackPageOperate sees the new
                // course id; a pick whose CourseId is 0 or less is saved but still blocks leaving.
                await SaveCourseChoice(info);
                await BackPageOperate();
            }
        }

        /// <summary>
        /// 记下选择的教材：记到配置与用户记录上，通知语文菜单
        /// </summary>
        public async Task SaveCourseChoice(SelectedBookItemInfo info)
        {
            AppConfigDataInfo.ChineseCourseId = info.CourseId;
            AppConfigDataInfo.ChineseCourseName = info.CourseName;
            AppConfigDataInfo.ChineseCourseImage = info.CourseImage;
            // PressName is the press returned with the course list, not a field of the chosen
            // item, so every course on this page is saved with the same press.
            AppConfigDataInfo.ChinesePressName = PressName;
            var udt = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
            // The config is updated even when no user row matches UserId; only the database write
            // is skipped.
            if (udt != null)
            {
                udt.ChineseBookId = info.CourseId;
                udt.ChineseBookName = info.CourseName;
                udt.ChineseBookImage = info.CourseImage;
                udt.ChinesePressName = PressName;
                await UserDBContext.Instance.UpdateEntity(udt);
            }
            await EventAggregator.PublishOnUIThreadAsync(new BookMessageTran { BookSubjectType = 2, IsSelectBook = true });
        }

        #endregion

        #region 初始化

        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadCourseList(), "加载中");
        }

        /// <summary>
        /// 没有选过教材时不能离开
        /// </summary>
        protected override async Task BackPageOperate()
        {
            // A course id of 0 or less counts as no textbook chosen, so back navigation stays
            // blocked until a real course is saved.
            if (AppConfigDataInfo.ChineseCourseId <= 0)
            {
                NotifyInfo("请先选择一本教材", false);
                return;
            }
            await base.BackPageOperate();
        }

        /// <summary>
        /// 加载语文教材列表
        /// </summary>
        async Task LoadCourseList()
        {
            var res = await DataHandle(() => CourseService.ServiceInstance.GetChineseCourseDataInfo());
            // When the service returns no data, nothing changes: CourseList stays null and
            // IsExistsCourseList stays false, so the page shows no courses.
            if (res.Data != null)
            {
                PressName = res.Data.PressName;
                CourseList = res.Data.CourseList.ToBindableCollection();
                IsExistsCourseList = CourseList.Count > 0;
            }
        }

        #endregion
    }
}
