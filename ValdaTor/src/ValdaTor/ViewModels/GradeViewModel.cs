using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using RalletraControl.DataBase;
using RenraVex.Tables;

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
                // The choice is saved to the server and the user's record first; the study
                // categories of the grade are then loaded for the home screens.
                if (await SaveGradeChoice())
                {
                    await SetStudyDifficultLevelInfo(AppConfigDataInfo.UserGradeId, GradeList[CurrentGradeIndex].GradeName, false);
                    await NavigationToWindow(new MainViewModel(), false);
                }
                else
                {
                    NotifyInfo("设置年级失败,请稍后再试");
                }
            }
        }

        /// <summary>
        /// 保存选择的年级: 服务器的用户等级、用户记录的 UserGradeId 与 AppConfigDataInfo.UserGradeId
        /// </summary>
        /// <returns>是否保存成功</returns>
        public async Task<bool> SaveGradeChoice()
        {
            if (GradeList == null || CurrentGradeIndex < 0 || CurrentGradeIndex >= GradeList.Count)
            {
                return false;
            }
            var gradeId = GradeList[CurrentGradeIndex].GradeId;
            if (!await UserService.ServiceInstance.SetUserLevelInfo(gradeId, 0))
            {
                return false;
            }
            var user = await UserDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
            if (user == null)
            {
                return false;
            }
            user.UserGradeId = gradeId;
            await UserDBContext.Instance.UpdateEntity(user);
            AppConfigDataInfo.UserGradeId = gradeId;
            return true;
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

                // The position of the user's level in GradeList, -1 when the server returns no
                // user level.
                CurrentGradeIndex = GradeList.FindIndex(p => p.GradeId == (response.Data.UserLevelInfo?.LevelId ?? -1));
            }
        }

        #endregion
    }
}
