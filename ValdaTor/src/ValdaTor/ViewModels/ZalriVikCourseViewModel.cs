/*
 * Keeps the English textbook header in step with the shared settings. It copies the course name
 * and image from AppConfigDataInfo on initialization and whenever a BookMessageTran with subject
 * type 1 reports a selected book. The view model subscribes itself to the EventAggregator in its
 * constructor so that those messages reach HandleAsync.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using RenraVex;
using RalletraControl.Common;

namespace ValdaTor.ViewModels
{
    public class ZalriVikCourseViewModel : ViewModelBase,IHandle<BookMessageTran>
    {
        /// <summary>
        /// 选择的教材信息列表
        /// </summary>
        private List<SelectedBookItemInfo> allBookList;

        /// <summary>
        /// 教材图片
        /// </summary>
        private string courseImage;

        /// <summary>
        /// 教材名称
        /// </summary>
        private string courseName;

        /// <summary>
        /// 同步练习类型展开标识
        /// </summary>
        private bool isShowSynchroPracticeSub;

        /// <summary>
        /// 同步练习
        /// </summary>
        private bool isSelectedSynchroPractice;

        public ZalriVikCourseViewModel()
        {
            // Subscribed on the publishing thread, so the header refresh runs on whichever thread
            // publishes the message.
            EventAggregator.SubscribeOnPublishedThread(this);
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
        /// 同步练习类型展开标识
        /// </summary>
        public bool IsShowSynchroPracticeSub
        {
            get => isShowSynchroPracticeSub;
            set => Set(ref isShowSynchroPracticeSub, value);
        }

        /// <summary>
        /// 同步练习
        /// </summary>
        public bool IsSelectedSynchroPractice
        {
            get => isSelectedSynchroPractice;
            set => Set(ref isSelectedSynchroPractice, value);
        }

        protected override Task OnInitialize()
        {
            // The header is filled before the base initialization runs.
            ShowCourseHeader();
            return base.OnInitialize();
        }

        /// <summary>
        /// 教材消息接受事件
        /// </summary>
        public async Task HandleAsync(BookMessageTran message, CancellationToken cancellationToken)
        {
            // Null messages and other subjects are ignored, as are messages where IsSelectBook is
            // not true.
            if (message?.BookSubjectType == 1)
            {
                if (message?.IsSelectBook == true)
                {
                    // A confirmed English selection refreshes the textbook header, as the Chinese
                    // and maths menus do.
                    ShowCourseHeader();
                    // The header has already been updated synchronously; this short delay is the
                    // method's only await.
                    await Task.Delay(1);
                }
            }
        }

        /// <summary>
        /// 显示当前英语教材
        /// </summary>
        private void ShowCourseHeader()
        {
            // Values are read at call time, so the header reflects whatever AppConfigDataInfo
            // holds when the message arrives.
            CourseName = AppConfigDataInfo.CourseName;
            CourseImage = AppConfigDataInfo.CourseImage;
        }
    }
}
