/*
 * Drives the Chinese textbook side menu. On initialization, and whenever a BookMessageTran with
 * subject type 2 reports a selected book, it resets the menu. It then either shows the stored
 * Chinese textbook or opens the textbook selection window. Textbook details are read from
 * AppConfigDataInfo at that moment, so the header shows whatever is stored there when the message
 * is handled. Clearing the side menu unsubscribes every child screen in Items from the
 * EventAggregator and removes it.
 */
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using RenraVex;
using RalletraControl.Common;

namespace ValdaTor.ViewModels
{
    public class SolnoRoChineseCourseViewModel : ViewModelBase,IHandle<BookMessageTran>
    {
        public SolnoRoChineseCourseViewModel()
        {
            // The subscription is made in the constructor, so messages can arrive before
            // OnInitialize; each is handled on the thread that publishes it.
            EventAggregator.SubscribeOnPublishedThread(this);
        }

        /// <summary>
        /// 同步测试点击
        /// </summary>
        private bool isSelectedSyncTest;

        /// <summary>
        /// 同步测试点击
        /// </summary>
        public bool IsSelectedSyncTest
        {
            get => isSelectedSyncTest;
            set => Set(ref isSelectedSyncTest, value);
        }

        /// <summary>
        /// 同步讲解点击
        /// </summary>
        private bool isSelectedSyncExplain;

        /// <summary>
        /// 同步讲解点击
        /// </summary>
        public bool IsSelectedSyncExplain
        {
            get => isSelectedSyncExplain;
            set => Set(ref isSelectedSyncExplain, value);
        }

        /// <summary>
        /// 课文朗读击
        /// </summary>
        private bool isSelectedCourseRead;

        /// <summary>
        /// 课文朗读击
        /// </summary>
        public bool IsSelectedCourseRead
        {
            get => isSelectedCourseRead;
            set => Set(ref isSelectedCourseRead, value);
        }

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
        /// 是否显示语文菜单
        /// </summary>
        private bool isShowChineseMenu;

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
        /// 是否显示语文菜单
        /// </summary>
        public bool IsShowChineseMenu
        {
            get => isShowChineseMenu;
            set => Set(ref isShowChineseMenu, value);
        }

        /// <summary>
        /// 课文朗读击
        /// </summary>
        public async Task CourseReadClick()
        {
            // Flags are reset and child screens discarded before any new state is set, so at most
            // one side item ends up selected.
            ClearSideMenuSelected();
            await CloseMediaView();
            // A ChineseCourseId of zero or below means no textbook is stored, and the selection
            // window is opened instead.
            if (AppConfigDataInfo.ChineseCourseId > 0)
            {
                IsShowChineseMenu = true;
                IsSelectedCourseRead = true;
                PressName = AppConfigDataInfo.ChinesePressName;
                CourseName = AppConfigDataInfo.ChineseCourseName;
                CourseImage = AppConfigDataInfo.ChineseCourseImage;
                // The flag is true only when the stored image is null or empty, so it follows a
                // missing cover image rather than the press name.
                IsShowPress = string.IsNullOrEmpty(AppConfigDataInfo.ChineseCourseImage);
            }
            else
            {
                // After a 50 ms delay the selection window opens without a back button.
                await Task.Delay(50);
                await SwitchCourse(false);
            }
        }

        /// <summary>
        /// 切换教材
        /// </summary>
        public async Task SwitchCourse(bool isBackButton)
        {
            // CurrentView?.ActualWidth is null when there is no view, and null > 920 is false, so
            // the window is then not maximized; a width of 1000 maximizes it.
            await NavigationToWindow(new OtherContentViewModel
            {
                ShowViewModel = new ChineseCourseSelectionViewModel
                {
                    IsExistsBack = isBackButton, IsNewWindow = true
                },
                IsMaximize = CurrentView?.ActualWidth > 920
            }, true);
        }

        protected override Task OnInitialize()
        {
            // Initialization reuses the menu click, so the first display runs the same
            // stored-textbook check.
            return CourseReadClick();
        }

        /// <summary>
        /// 教材完成
        /// </summary>
        public async Task HandleAsync(BookMessageTran message, CancellationToken cancellationToken)
        {
            // Only subject type 2 with IsSelectBook true refreshes the menu; a null message or any
            // other subject is ignored.
            if (message?.BookSubjectType == 2)
            {
                if (message?.IsSelectBook == true)
                {
                    await CourseReadClick();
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
            // removed screens stop receiving messages.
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
        /// 清除Side菜单选择状态
        /// </summary>
        private void ClearSideMenuSelected()
        {
            IsSelectedCourseRead = false;
            IsSelectedSyncExplain = false;
            IsSelectedSyncTest = false;
            // Clearing the selection also drops every child screen.
            DeleteAllView();
        }
        
        #endregion
    }
}
