/*
 * Hosts the application shell: it sets the window margin and title, opens the login view first,
 * and keeps child views in Items for back navigation. Closing the window only raises a
 * confirmation prompt. The application exits through CloseApp, which first closes the app database
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using RenraVex;
using RenraVex.Tables;
using SQLite;
using RalletraControl.DataBase;
using System.Windows;

namespace ValdaTor.ViewModels
{
    public class PrepareViewModel : ViewModelBase
    {
        private string quitPromptText;
        /// <summary>
        /// 退出提示文本
        /// </summary>
        public string QuitPromptText
        {
            get { return quitPromptText; }
            set { Set(ref quitPromptText, value); }
        }
        private string promptText;
        /// <summary>
        /// 提示文本
        /// </summary>
        public string PromptText
        {
            get { return promptText; }
            set { Set(ref promptText, value); }
        }
        private bool isNotifyPrompt;
        /// <summary>
        /// 是否显示消息
        /// </summary>
        public bool IsNotifyPrompt
        {
            get { return isNotifyPrompt; }
            set { Set(ref isNotifyPrompt, value); }
        }
        private bool isShowLoadingMask;
        /// <summary>
        /// 是否显示加载遮罩
        /// </summary>
        public bool IsShowLoadingMask
        {
            get { return isShowLoadingMask; }
            set { Set(ref isShowLoadingMask, value); }
        }
        private bool isShowClosePrompt;
        /// <summary>
        /// 是否显示关闭提示
        /// </summary>
        public bool IsShowClosePrompt
        {
            get { return isShowClosePrompt; }
            set { Set(ref isShowClosePrompt, value); }
        }
        private string windowMargin;
        /// <summary>
        /// 窗口外边距
        /// </summary>
        public string WindowMargin
        {
            get { return windowMargin; }
            set { Set(ref windowMargin, value); }
        }
        private string appTitle;
        /// <summary>
        /// 应用标题
        /// </summary>
        public string APPTitle
        {
            get { return appTitle; }
            set { Set(ref appTitle, value); }
        }
        public PrepareViewModel()
        {
            EventAggregator.SubscribeOnPublishedThread(this);
        }
        /// <summary>
        /// 返回最后一页
        /// </summary>
        /// <returns></returns>
        public async Task BackLastView()
        {
            // The active child is unsubscribed and removed only when it derives from
            // ViewModelBase; navigation then goes to the last remaining item, which is null when
            // Items is empty.
            if (ActiveItem is ViewModelBase viewModel)
            {
                EventAggregator.Unsubscribe(viewModel);
                Items.Remove(ActiveItem);
            }
            await NavigationToView(Items.LastOrDefault(), false);
        }
        /// <summary>
        /// 关闭应用
        /// </summary>
        public void CloseApp()
        {
            // The shared app database connection is closed and disposed before
            // Application.Current.Shutdown ends the application.
            var conn = AppDBContext.Instance.DbContext.GetConnection();
            conn.Close();
            conn.Dispose();
            Application.Current.Shutdown();
        }
        /// <summary>
        /// 关闭关闭提示框
        /// </summary>
        public void CloseShow()
        {
            IsShowClosePrompt = false;
        }
        /// <summary>
        /// 窗口关闭
        /// </summary>
        public void WindowClose()
        {
            // The window's close action does not exit; it shows the confirmation prompt, which
            // CloseApp or CloseShow then resolve.
            IsShowClosePrompt = true;
        }
        /// <summary>
        /// 窗口最小化
        /// </summary>
        public void WindowMinimum()
        {
            CurrentWindow.WindowState = WindowState.Minimized;
        }
        protected override Task OnInitialize()
        {
            // The shell margin, title and quit text are set before the login view is activated as
            // the first child.
            WindowMargin = "10";
            APPTitle = "可可英语";
            QuitPromptText = "您确定退出可可英语吗?";
            return ActivateLoginView();
        }
        /// <summary>
        /// 激活登录页面
        /// </summary>
        private async Task ActivateLoginView()
        {
            await NavigationToView(new LoginViewModel(), false);
        }
    }
}
