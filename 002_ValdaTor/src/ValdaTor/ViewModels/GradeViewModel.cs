using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RaldaVel;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// Grade picker; a grade index of -1 means no grade is known for the user yet.
    /// </summary>
    public class GradeViewModel : ViewModelBase
    {
        /// <summary>
        /// 当前年级
        /// </summary>
        private int currentGradeIndex;

        /// <summary>
        /// 年级列表
        /// </summary>
        private BindableCollection<GradeLevelInfo> gradeList;

        /// <summary>
        /// 是否启用返回按钮
        /// </summary>
        private bool isEnableBack;

        /// <summary>
        /// 当前年级
        /// </summary>
        public int CurrentGradeIndex
        {
            get => currentGradeIndex;
            set => Set(ref currentGradeIndex, value);
        }

        /// <summary>
        /// 年级列表
        /// </summary>
        public BindableCollection<GradeLevelInfo> GradeList
        {
            get => gradeList;
            set => Set(ref gradeList, value);
        }

        /// <summary>
        /// 是否启用返回按钮
        /// </summary>
        public bool IsEnableBack
        {
            get => isEnableBack;
            set => Set(ref isEnableBack, value);
        }

        /// <summary>
        /// 开始学习
        /// </summary>
        public async Task StartStudy()
        {
            // Blocks entering the main screen until a grade is set; the index starts at 0 and
            // becomes -1 only when a list loads without a user level.
            if (CurrentGradeIndex > -1)
            {
                await NavigationToWindow(new MainViewModel(), false);
            }
        }

        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadGradeList());
        }

        #region 年级数据加载

        /// <summary>
        /// 年级数据
        /// </summary>
        private async Task LoadGradeList()
        {
            var flag = 0;
            var response = await DataHandle(() => UserService.ServiceInstance.GetLevelDataInfo(flag, true));
            if (response.Data?.LevelList?.Count > 0)
            {
                GradeList = response.Data.LevelList.Select(p=> new GradeLevelInfo
                {
                    GradeId = p.LevelId
                }).ToBindableCollection();

                // Holds the user's level id, not a position in GradeList, and falls back to -1
                // when the server returns no user level.
                CurrentGradeIndex = response.Data.UserLevelInfo?.LevelId ?? -1;
            }
        }

        #endregion
    }
}
