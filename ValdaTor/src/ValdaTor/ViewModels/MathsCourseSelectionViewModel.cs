/*
 * Shows the maths textbooks grouped by publisher and stores the one the user picks as the current
 * maths book. The choice is written to AppConfigDataInfo and the local user record, and a
 * BookMessageTran is published to the maths menu. Loading preselects the publisher that holds the
 * current book. Leaving the page is refused until a book id above zero is stored.
 */
using System.Linq;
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
    /// 选择数学教材：先选出版社，再选教材
    /// </summary>
    public class MathsCourseSelectionViewModel : ViewModelBase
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
        /// 出版社列表
        /// </summary>
        private BindableCollection<MathsCoursePressInfo> pressList;
        public BindableCollection<MathsCoursePressInfo> PressList
        {
            get => pressList;
            set => Set(ref pressList, value);
        }

        /// <summary>
        /// 选中的出版社；切换时换成它的教材
        /// </summary>
        private MathsCoursePressInfo selectedPress;
        public MathsCoursePressInfo SelectedPress
        {
            get => selectedPress;
            set
            {
                Set(ref selectedPress, value);
                // A null press clears the book list; picking another press replaces the list
                // rather than merging into it.
                CourseList = value?.CourseList.ToBindableCollection();
            }
        }

        /// <summary>
        /// 选中出版社的教材列表
        /// </summary>
        private BindableCollection<MathsCourseInfo> courseList;
        public BindableCollection<MathsCourseInfo> CourseList
        {
            get => courseList;
            set => Set(ref courseList, value);
        }

        #endregion

        #region 选择教材

        /// <summary>
        /// 选择了教材：记下选择，然后关闭
        /// </summary>
        public async Task SelectedCourseInfo(MathsCourseInfo info)
        {
            if (info != null)
            {
                LoadingOperate("加载中");
                // The choice is saved before BackPageOperate because the override below blocks
                // leaving while MathsCourseId is still zero or less.
                await SaveCourseChoice(info);
                LoadingOperate();
                await BackPageOperate();
            }
        }

        /// <summary>
        /// 记下选择的教材：取教材详情，记到配置与用户记录上，通知数学菜单
        /// </summary>
        public async Task SaveCourseChoice(MathsCourseInfo info)
        {
            // The detail fills what the list item lacks; without it the list item is used.
            var res = await DataHandle(() => CourseService.ServiceInstance.GetSingleMathsCourseDataInfo(info.CourseId), false);
            // The id always comes from the list item. Name, image and press name use the detail
            // value when it is non-empty, otherwise the list item's value, or for the press the
            // selected publisher's name.
            var book = res.Data ?? info;
            AppConfigDataInfo.MathsCourseId = info.CourseId;
            AppConfigDataInfo.MathsCourseName = string.IsNullOrEmpty(book.CourseName) ? info.CourseName : book.CourseName;
            AppConfigDataInfo.MathsCourseImage = string.IsNullOrEmpty(book.CourseImage) ? info.CourseImage : book.CourseImage;
            AppConfigDataInfo.MathsPressName = string.IsNullOrEmpty(book.PressName) ? SelectedPress?.PressName : book.PressName;
            // If the user record is missing, the choice stays only in AppConfigDataInfo and is not
            // written to the database.
            var udt = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
            if (udt != null)
            {
                udt.MathsBookId = AppConfigDataInfo.MathsCourseId;
                udt.MathsBookName = AppConfigDataInfo.MathsCourseName;
                udt.MathsBookImage = AppConfigDataInfo.MathsCourseImage;
                udt.MathsPressName = AppConfigDataInfo.MathsPressName;
                await UserDBContext.Instance.UpdateEntity(udt);
            }
            // Published last, after both the config and the database are updated.
            await EventAggregator.PublishOnUIThreadAsync(new BookMessageTran { BookSubjectType = 3, IsSelectBook = true });
        }

        #endregion

        #region 初始化

        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadPressList(), "加载中");
        }

        /// <summary>
        /// 没有选过教材时不能离开
        /// </summary>
        protected override async Task BackPageOperate()
        {
            // Example: a user who has not chosen a book yet has id 0 and gets this notice instead
            // of going back.
            if (AppConfigDataInfo.MathsCourseId <= 0)
            {
                NotifyInfo("请先选择一本教材", false);
                return;
            }
            await base.BackPageOperate();
        }

        /// <summary>
        /// 加载出版社与教材；先选中当前教材所在的出版社
        /// </summary>
        async Task LoadPressList()
        {
            var res = await DataHandle(() => CourseService.ServiceInstance.GetMathsCourseDataInfo());
            // An empty or failed result leaves PressList and SelectedPress unset.
            if (res.Data?.Count > 0)
            {
                PressList = res.Data.ToBindableCollection();
                // Falls back to the first publisher when none lists the current book, for example
                // while the id is still 0.
                SelectedPress = PressList.FirstOrDefault(p => p.CourseList?.Any(c => c.CourseId == AppConfigDataInfo.MathsCourseId) == true) ?? PressList[0];
            }
        }

        #endregion
    }
}
