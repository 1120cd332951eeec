/*
 * Drives the maths textbook menu. It has a synchronized-explanation entry with base and raised
 * sub-items, a unit-practice entry, an error-book window and textbook switching. Initialization,
 * and any BookMessageTran with subject type 3 and a selected book, rerun SynchroExplainClick. That
 * method reads the stored maths textbook from AppConfigDataInfo and opens the base explanation
 * view, or opens the selection window when no textbook is stored. Side-menu clicks clear all flags
 * and child screens, while sub-item clicks clear only the base and raised flags. Both sub-items
 * open a MathsSynchroExplainUnitViewModel, told apart by CourseType.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using RenraVex;
using RalletraControl.Common;

namespace ValdaTor.ViewModels
{
    public class SolnoRoMathsCourseViewModel : ViewModelBase,IHandle<BookMessageTran>
    {
        public SolnoRoMathsCourseViewModel()
        {
            // Subscribed in the constructor on the publishing thread, so book messages can reach
            // HandleAsync before initialization.
            EventAggregator.SubscribeOnPublishedThread(this);
        }

        /// <summary>
        /// 单元练习点击
        /// </summary>
        private bool isSelectedSynchroPractice;

        /// <summary>
        /// 拔高题目点击
        /// </summary>
        private bool isSelectedRaiseExplain;

        /// <summary>
        /// 基础题目点击
        /// </summary>
        private bool isSelectedBaseExplain;

        /// <summary>
        /// 同步练习点击
        /// </summary>
        private bool isSelectedSynchroExplain;

        /// <summary>
        /// 是否显示出版社信息
        /// </summary>
        private bool isShowPress;

        /// <summary>
        /// 教材图片
        /// </summary>
        private string courseImage;

        /// <summary>
        /// 教材名称
        /// </summary>
        private string courseName;

        /// <summary>
        /// 出版社名称
        /// </summary>
        private string pressName;

        /// <summary>
        /// 是否显示数学教材菜单
        /// </summary>
        private bool isShowMathsMenu;

        /// <summary>
        /// 单元练习点击
        /// </summary>
        public bool IsSelectedSynchroPractice
        {
            get => isSelectedSynchroPractice;
            set => Set(ref isSelectedSynchroPractice, value);
        }

        /// <summary>
        /// 拔高题目点击
        /// </summary>
        public bool IsSelectedRaiseExplain
        {
            get => isSelectedRaiseExplain;
            set => Set(ref isSelectedRaiseExplain, value);
        }

        /// <summary>
        /// 基础题目点击
        /// </summary>
        public bool IsSelectedBaseExplain
        {
            get => isSelectedBaseExplain;
            set => Set(ref isSelectedBaseExplain, value);
        }

        /// <summary>
        /// 同步练习点击
        /// </summary>
        public bool IsSelectedSynchroExplain
        {
            get => isSelectedSynchroExplain;
            set => Set(ref isSelectedSynchroExplain, value);
        }

        /// <summary>
        /// 是否显示出版社信息
        /// </summary>
        public bool IsShowPress
        {
            get => isShowPress;
            set => Set(ref isShowPress, value);
        }
        
        /// <summary>
        /// 教材图片
        /// </summary>
        public string CourseImage
        {
            get => courseImage;
            set => Set(ref courseImage, value);
        }

        /// <summary>
        /// 教材名称
        /// </summary>
        public string CourseName
        {
            get => courseName;
            set => Set(ref courseName, value);
        }
        
        /// <summary>
        /// 出版社名称
        /// </summary>
        public string PressName
        {
            get => pressName;
            set => Set(ref pressName, value);
        }

        /// <summary>
        /// 是否显示数学教材菜单
        /// </summary>
        public bool IsShowMathsMenu
        {
            get => isShowMathsMenu;
            set => Set(ref isShowMathsMenu, value);
        }

        /// <summary>
        /// 切换教材
        /// </summary>
        public async Task SwitchCourse(bool isBackButton)
        {
            // Maximization follows the width of CurrentView: a null view gives false, and a width
            // over 920 gives true.
            await NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel = new MathsCourseSelectionViewModel
                {
                    IsExistsBack = isBackButton, IsNewWindow = true
                },
                IsMaximize = CurrentView?.ActualWidth > 920
            }, true);
        }
        
        /// <summary>
        /// 错题本点击
        /// </summary>
        public async Task ErrorTopicBookClick()
        {
            // Unlike SwitchCourse, maximization here follows the application's main window width,
            // and a missing window means no maximization.
            await NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel = new TestingErrorBookViewModel
                {
                    SelectedHeaderIndex = 2, IsNewWindow = true
                },
                IsMaximize = Application.Current?.MainWindow?.ActualWidth > 920
            }, true);
        }

        /// <summary>
        /// 单元练习点击
        /// </summary>
        public async Task SynchroPracticeClick()
        {
            // ClearSideMenuSelected has already unsubscribed and cleared every child through
            // DeleteAllView before the practice flag is set and its view is added.
            ClearSideMenuSelected();
            IsSelectedSynchroPractice = true;
            await DeleteView(Items.SingleOrDefault(p => p is MathsSynchroPracticeUnitViewModel), true);
            await NavigationToView(new MathsSynchroPracticeUnitViewModel(), true);
        }

        /// <summary>
        /// 拔高题目点击
        /// </summary>
        public async Task ExplainRaiseCourseClick()
        {
            // Only the sub-item flags are reset, so IsSelectedSynchroExplain and IsShowMathsMenu
            // stay set while switching between base and raised questions.
            ClearSubSelected();
            IsSelectedRaiseExplain = true;
            // The current explanation view, or null, is passed to DeleteView before the new one is
            // navigated to; SingleOrDefault would throw if Items held two views of this type.
            await DeleteView(Items.SingleOrDefault(p => p is MathsSynchroExplainUnitViewModel), true);
            // CourseType 2 opens the raised-question view; the base click uses 1.
            await NavigationToView(new MathsSynchroExplainUnitViewModel {CourseType = 2}, true);
        }

        /// <summary>
        /// 基础题目点击
        /// </summary>
        public async Task ExplainBaseCourseClick()
        {
            ClearSubSelected();
            IsSelectedBaseExplain = true;
            await DeleteView(Items.SingleOrDefault(p => p is MathsSynchroExplainUnitViewModel), true);
            // Same replacement as the raised click, but with CourseType 1.
            await NavigationToView(new MathsSynchroExplainUnitViewModel {  CourseType = 1}, true);
        }

        /// <summary>
        /// 同步练习点击
        /// </summary>
        public async Task SynchroExplainClick()
        {
            ClearSideMenuSelected();
            await CloseMediaView();
            // A MathsCourseId of zero or below means no textbook is stored, and the selection
            // window is opened instead.
            if (AppConfigDataInfo.MathsCourseId > 0)
            {
                IsShowMathsMenu = true;
                IsSelectedSynchroExplain = true;
                PressName = AppConfigDataInfo.MathsPressName;
                CourseName = AppConfigDataInfo.MathsCourseName;
                CourseImage = AppConfigDataInfo.MathsCourseImage;
                // True only when the stored image is null or empty.
                IsShowPress = string.IsNullOrEmpty(AppConfigDataInfo.MathsCourseImage);
                
                // With a textbook stored, the base questions open by default, which also sets
                // IsSelectedBaseExplain.
                await ExplainBaseCourseClick();
            }
            else
            {
                // After a 50 ms delay the selection window opens without a back button.
                await Task.Delay(50);
                await SwitchCourse(false);
            }
        }

        protected override Task OnInitialize()
        {
            // Initialization reuses the synchronized-explanation click, so the first screen is the
            // base questions or the selection window.
            return SynchroExplainClick();
        }

        /// <summary>
        /// 教材消息接受事件
        /// </summary>
        public async Task HandleAsync(BookMessageTran message, CancellationToken cancellationToken)
        {
            // Only subject type 3 with IsSelectBook true reloads the menu; a null message or any
            // other subject is ignored.
            if (message?.BookSubjectType == 3)
            {
                if (message?.IsSelectBook == true)
                {
                    await SynchroExplainClick();
                }
            }
        }

        #region 公共资源

        /// <summary>
        /// 清除assignment窗口
        /// </summary>
        private void DeleteAllView()
        {
            // Each child is unsubscribed from the EventAggregator before Items is cleared, so
            // discarded screens stop receiving messages.
            Items.ForEach(vm =>
            {
                EventAggregator.Unsubscribe(vm);
            });
            Items.Clear();
        }

        /// <summary>
        /// 删除窗口
        /// </summary>
        private void DeleteView(IScreen vm)
        {
            // Null, or a screen that does not derive from ViewModelBase, is left in Items
            // untouched.
            if (vm is ViewModelBase assignmentVm)
            {
                EventAggregator.Unsubscribe(assignmentVm);
                Items.Remove(vm);
            }
        }
        
        /// <summary>
        /// 清除子级菜单选择状态
        /// </summary>
        private void ClearSubSelected()
        {
            // Only the two sub-item flags are reset; the side-menu state and child screens are
            // kept.
            IsSelectedBaseExplain = false;
            IsSelectedRaiseExplain = false;
        }

        /// <summary>
        /// 清除Side菜单选择状态
        /// </summary>
        private void ClearSideMenuSelected()
        {
            // Both side entries are reset and every child screen is discarded, while
            // IsShowMathsMenu and the textbook details keep their values.
            IsSelectedSynchroExplain = false;
            IsSelectedSynchroPractice = false;
            DeleteAllView();
        }
        
        #endregion
    }
}
