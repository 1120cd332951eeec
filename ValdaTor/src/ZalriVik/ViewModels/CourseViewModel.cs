/*
 * Runs the course section shell: two side menu entries, excellent and practice, and under practice
 * three sub tabs for video, attention and dynamic, each tracked by a bound flag. A click clears
 * its group's flags and sets its own. It then removes any child of the target type from Items and
 * navigates to a new instance, so every click reloads that page. Initialization opens the
 * excellent course page, and the practice entry selects its menu and then opens the video tab.
 */
using Caliburn.Micro;
using ValdaTor;
using ValdaTor.ViewModels;
using Serilog;
using RalletraControl.Common;
using RalletraControl.Converter;
using System.Linq;
using System.Threading.Tasks;

namespace ZalriVik.ViewModels
{
    public class CourseViewModel : ViewModelBase
    {
        private bool isSelectedDynamic;
        /// <summary>
        /// 是否选中的课程动态
        /// </summary>
        public bool IsSelectedDynamic
        {
            get { return isSelectedDynamic; }
            set
            {
                Set(ref isSelectedDynamic, value);
            }
        }

        private bool isSelectedAttention;
        /// <summary>
        /// 是否选中关注
        /// </summary>
        public bool IsSelectedAttention
        {
            get { return isSelectedAttention; }
            set
            {
                Set(ref isSelectedAttention, value);
            }
        }

        private bool isSelectedVideo;
        /// <summary>
        /// 是否选中视频
        /// </summary>
        public bool IsSelectedVideo
        {
            get { return isSelectedVideo; }
            set
            {
                Set(ref isSelectedVideo, value);
            }
        }

        private bool isSelectedPracticeCourseSub;
        /// <summary>
        /// 是否选中练习课程子菜单
        /// </summary>
        public bool IsSelectedPracticeCourseSub
        {
            get { return isSelectedPracticeCourseSub; }
            set
            {
                Set(ref isSelectedPracticeCourseSub, value);
            }
        }

        private bool isSelectedPracticeCourse;
        /// <summary>
        /// 是否选中练习课程
        /// </summary>
        public bool IsSelectedPracticeCourse
        {
            get { return isSelectedPracticeCourse; }
            set
            {
                Set(ref isSelectedPracticeCourse, value);
            }
        }

        private bool isSelectedExcellentCourse;
        /// <summary>
        /// 是否选中精品课程
        /// </summary>
        public bool IsSelectedExcellentCourse
        {
            get { return isSelectedExcellentCourse; }
            set
            {
                Set(ref isSelectedExcellentCourse, value);
            }
        }

        /// <summary>
        /// 课程动态
        /// </summary>
        /// <returns></returns>
        public async Task DynamicClick(System.Windows.Input.MouseButtonEventArgs args)
        {
            // args is null when the call comes from code, as in PracticeCourseClick; a real mouse
            // event is marked handled so it stops routing.
            if (args != null)
                args.Handled = true;
            ClearSubSelected();
            IsSelectedDynamic = true;
            // SingleOrDefault yields null when no such child exists and throws if more than one
            // does.
            await DeleteView(Items.SingleOrDefault(p => p is CourseDynamicViewModel), true);
            await NavigationToView(new CourseDynamicViewModel(), true);
        }

        /// <summary>
        /// 课程关注
        /// </summary>
        /// <returns></returns>
        public async Task AttentionClick(System.Windows.Input.MouseButtonEventArgs args)
        {
            if (args != null)
                args.Handled = true;
            ClearSubSelected();
            IsSelectedAttention = true;
            await DeleteView(Items.SingleOrDefault(p => p is CourseAttentionViewModel), true);
            await NavigationToView(new CourseAttentionViewModel(), true);
        }

        /// <summary>
        /// 视频课程
        /// </summary>
        /// <returns></returns>
        public async Task VideoClick(System.Windows.Input.MouseButtonEventArgs args)
        {
            if (args != null)
                args.Handled = true;
            ClearSubSelected();
            IsSelectedVideo = true;
            // The new instance runs its own initialization, so clock-in and section data are
            // loaded again on each click.
            await DeleteView(Items.SingleOrDefault(p => p is CourseVideoViewModel), true);
            await NavigationToView(new CourseVideoViewModel(), true);
        }

        /// <summary>
        /// 练习课程
        /// </summary>
        /// <returns></returns>
        public async Task PracticeCourseClick()
        {
            // Only the side menu flags are cleared here; VideoClick then clears and sets the sub
            // tab flags.
            ClearSideMenuSelected();
            IsSelectedPracticeCourse = true;
            IsSelectedPracticeCourseSub = true;
            await VideoClick(null);
        }

        /// <summary>
        /// 精品课程
        /// </summary>
        /// <returns></returns>
        public async Task ExcellentCourseClick()
        {
            // Sub tab flags are not cleared, so one stays set while the excellent course page is
            // shown.
            ClearSideMenuSelected();
            IsSelectedExcellentCourse = true;
            await DeleteView(Items.SingleOrDefault(p => p is ExcellentCourseViewModel), true);
            await NavigationToView(new ExcellentCourseViewModel(), true);
        }

        protected override async Task OnInitialize()
        {
            // The excellent course page is the default page when this shell first initializes.
            await ExcellentCourseClick();
        }

        /// <summary>
        /// Clears the three sub tab flags under practice; the side menu flags are left as they are.
        /// </summary>
        private void ClearSubSelected()
        {
            IsSelectedVideo = false;
            IsSelectedAttention = false;
            IsSelectedDynamic = false;
        }

        /// <summary>
        /// Clears the side menu flags, including the practice sub flag; the sub tab flags are left
        /// as they are.
        /// </summary>
        private void ClearSideMenuSelected()
        {
            IsSelectedExcellentCourse = false;
            IsSelectedPracticeCourse = false;
            IsSelectedPracticeCourseSub = false;
        }
    }
}
