/*
 * Shows the user's subscribed programs from the local ProgramInfoTable and lets them unsubscribe
 * several at once. DelSubstribeOp turns on edit mode with checkboxes, and CancelSubstribeOp turns
 * it off and clears the checks. DeleteSubstribe marks the checked programs as unsubscribed in the
 * database and records them with status 2 in the "ProgramSyncLog" list. It then leaves edit mode
 * and reloads the list through LoadProgramSubscribe. Opening a program also leaves edit mode
 * first.
 */
using QuaroDor;
using ValdaTor;
using ValdaTor.ViewModels;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RalletraControl.Common;
using RalletraControl.DataBase;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ZalriVik.ViewModels
{
    /// <summary>
    /// 节目订阅 ViewModel
    /// </summary>
    public class ProgramSubscribeViewModel : ViewModelBase
    {
        #region 绑定参数
        /// <summary>
        /// True while the delete checkboxes are shown. Only DelSubstribeOp sets it, and
        /// CancelSubstribeOp clears it.
        /// </summary>
        private bool isShowDelOp;
        /// <summary>
        /// 是否显示删除操作
        /// </summary>
        public bool IsShowDelOp
        {
            get { return isShowDelOp; }
            set { Set(ref isShowDelOp, value); }
        }

        private int totalCount;
        /// <summary>
        /// 订阅节目总数
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set { Set(ref totalCount, value); }
        }

        /// <summary>
        /// Set by LoadProgramSubscribe, and false when the list is null or empty.
        /// </summary>
        private bool isExistsSubscribeProgram;
        /// <summary>
        /// 是否存在订阅节目
        /// </summary>
        public bool IsExistsSubscribeProgram
        {
            get { return isExistsSubscribeProgram; }
            set { Set(ref isExistsSubscribeProgram, value); }
        }

        private BindableCollection<ProgramSubscribeInfo> programList;
        /// <summary>
        ///  节目列表
        /// </summary>
        public BindableCollection<ProgramSubscribeInfo> ProgramList
        {
            get { return programList; }
            set { Set(ref programList, value); }
        }
        #endregion

        #region 绑定方法
        /// <summary>
        /// 选中节目信息触发方法
        /// </summary>
        public async Task SelectedProgramInfo(ProgramSubscribeInfo info)
        {
            if (info is not null)
            {
                // Leaves edit mode so the list is back to normal when the user returns from the
                // detail window.
                CancelSubstribeOp();
                await NavigationToWindow(new OtherContentViewModel()
                {
                    ShowViewModel = new ProgramDetailViewModel
                    {
                        ProgramId = info.ProgramId,
                        ProgramType = info.ProgramType,
                        ProgramDetailType = info.DirType == 0 ? 1 : 2,
                        IsDesc = !info.IsBook,
                        IsDouble = info.DirType == 2,
                        IsNewWindow = true,
                    },
                    IsMaximize = Window.GetWindow(CurrentView).ActualWidth > 920
                });
            }
        }

        /// <summary>
        /// 删除订阅触发方法
        /// </summary>
        public async Task DeleteSubstribe()
        {
            // pList is a deferred query over the checked items. Each later use, including Count,
            // Select and the log loop, re-reads IsChecked at that moment.
            var pList = ProgramList?.Where(p => p.IsChecked);
            if (pList is not null && pList.Count() > 0)
            {
                var pIdList = pList.Select(p => p.ProgramId);
                // pIdList is also deferred, so the lookup matches whichever programs are still
                // checked when the query runs.
                IEnumerable<ProgramInfoTable> lists = await DBExtension.GetEntityListByWhere<ProgramInfoTable>(UserDBContext.Instance, p => pIdList.Contains(p.ProgramId));

                if (lists is not null && lists.Count() > 0)
                {
                    lists.ForEach(p =>
                    {
                        // ProgramSort is reset along with the subscription flag.
                        p.IsSubscribe = false;
                        p.ProgramSort = 0;
                    });
                    await DBExtension.UpdateMultipleEntity(UserDBContext.Instance, lists);
                }

                // The pending sync log is loaded, or started empty, so this deletion can be merged
                // into it.
                var logList = await GetContentInfo<List<ProgramSyncPara>>("ProgramSyncLog");
                logList ??= new();

                IEnumerable<ProgramInfoTable> list = await DBExtension.GetEntityListByWhere<ProgramInfoTable>(UserDBContext.Instance, p => p.IsSubscribe);
                // Counted after the update, so only programs still subscribed are included. New
                // log entries take sortCount, then count down; once it reaches 0, num counts up
                // from 1. For example, 2 remaining and 3 new deletions give sorts 2, 1 and 1. With
                // 0 remaining, they give 1, 2 and 3.
                int sortCount = list.Count();
                int num = 1;

                pList.ForEach(p =>
                {
                    // A program already in the log only has its status changed to 2, and its
                    // earlier sort is kept.
                    var pLogModel = logList.SingleOrDefault(l => l.ProgramId == p.ProgramId);
                    if (pLogModel is null)
                        logList.Add(new()
                        {
                            ProgramId = p.ProgramId,
                            ProgramOpStatus = 2,
                            ProgramSort = sortCount > 0 ? sortCount-- : num++
                        });
                    else
                        pLogModel.ProgramOpStatus = 2;
                });
                await SaveContentInfo(logList, "ProgramSyncLog");
            }

            // This must run after the log loop, because clearing IsChecked would empty the
            // deferred pList. It also runs when nothing was checked, so the button always exits
            // edit mode and reloads.
            CancelSubstribeOp();
            await LoadingDataOperateInfo(LoadProgramSubscribe());
        }

        /// <summary>
        /// 取消删除订阅节目
        /// </summary>
        public void CancelSubstribeOp()
        {
            // Clears every check so that a later delete starts with nothing selected.
            IsShowDelOp = false;
            ProgramList?.ForEach(p =>
            {
                p.IsChecked = false;
                p.IsShowCheckBox = false;
            });
        }

        /// <summary>
        /// 删除订阅节目
        /// </summary>
        public void DelSubstribeOp()
        {
            // Existing checks are left as they are, and only the checkboxes are shown.
            IsShowDelOp = true;
            ProgramList?.ForEach(p =>
            {
                p.IsShowCheckBox = true;
            });
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected override Task OnInitialize() => LoadingDataOperateInfo(LoadProgramSubscribe());
        #endregion

        /// <summary>
        /// 加载节目订阅
        /// </summary>
        private async Task LoadProgramSubscribe()
        {
            // Only rows flagged IsSubscribe are loaded.
            IEnumerable<ProgramInfoTable> list = await DBExtension.GetEntityListByWhere<ProgramInfoTable>(UserDBContext.Instance, p => p.IsSubscribe);
            // The second OrderByDescending replaces the first as the main key. Because LINQ
            // ordering is stable, programs with equal ProgramSort stay ordered by publish time,
            // newest first. Programs without a name are dropped.
            ProgramList = list?.OrderByDescending(p => Convert.ToDateTime(p.ProgramPubTime))?.
                Where(p => !string.IsNullOrEmpty(p.ProgramName))?.OrderByDescending(p => p.ProgramSort)?.Select(p => new ProgramSubscribeInfo
                {
                    ProgramId = p.ProgramId,
                    ProgramName = p.ProgramName,
                    ProgramImgUrl = p.ProgramImgUrl,
                    ProgramType = p.ProgramType,
                    ProgramTime = DateTime.Parse(p.ProgramPubTime).ToString("yyyy-MM-dd"),
                    IsBook = p.ProgramIsBook,
                    DirType = p.ProgramDirType,
                })?.ToBindableCollection();
            // A null list gives a count of 0.
            TotalCount = ProgramList?.Count ?? 0;
            IsExistsSubscribeProgram = ProgramList?.Count > 0;
        }
    }
}
