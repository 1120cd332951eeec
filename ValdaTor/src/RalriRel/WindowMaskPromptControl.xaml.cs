/*
 * Shows the window-level notices, loading text, word lookup, payment, VIP and close prompts of the
 * window's ViewModelBase, which it takes from the DataContext. It listens to PropertyChanged:
 * NotifyText shows a two-second notice, RowingWordInfo refreshes the phoneme text, and PayInfo
 * clears the previous order. Word evaluation records the word, scores it through
 * QuaroDor.Common.StartReview, caches the result under "RowingWordTable_" plus the word, and reads
 * it back to update the score and phonemes. Payment checks the mobile binding, copies the chosen
 * plan's id and price into PayInfo, and requests an order. It then opens a payment page or shows a
 * QR image, and later checks the saved order id. Payment success and VIP trial are passed to the
 * innermost active page found through ActiveItem.
 */
using Newtonsoft.Json;
using RenraVex;
using RalletraControl.Common;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ValdaTor;

namespace RalriRel
{
    /// <summary>
    /// 窗口的遮罩与提示: 显示窗口视图模型(ViewModelBase)上的通知(NotifyText)、加载(LoadingText)、
    /// 单词查询(RowingWordInfo)、支付(PayInfo)、VIP体验次数(VIPCountPrompt)、VIP专享(IsShowVIP)与关闭窗口提示
    /// </summary>
    public partial class WindowMaskPromptControl : UserControl
    {
        #region 声明变量

        /// <summary>
        /// 窗口的视图模型
        /// </summary>
        private ViewModelBase vm;

        /// <summary>
        /// 通知隐藏计时
        /// </summary>
        private DispatcherTimer notifyTimer;

        /// <summary>
        /// 单词发音播放
        /// </summary>
        private readonly MediaPlayer wordPlayer = new MediaPlayer();

        /// <summary>
        /// 当前支付订单号
        /// </summary>
        private string orderId;

        #endregion

        public WindowMaskPromptControl()
        {
            InitializeComponent();
            // The view model is subscribed to when the DataContext changes, not at construction.
            DataContextChanged += MaskDataContextChanged;
        }

        #region 单词查询

        /// <summary>
        /// 重新检查单词查询信息: 窗口再次显示时, 单词提示按缓存的评测结果刷新得分与音素
        /// (用户可能已在其它窗口中对该单词录音评测)
        /// </summary>
        public async Task CheckRowingWordInfo()
        {
            var info = vm?.RowingWordInfo;
            if (info == null || string.IsNullOrEmpty(info.Word))
            {
                return;
            }
            // This key matches the one WordRecordCompleted saves under, so a recording made in any
            // window is picked up here.
            var ttsRes = await vm.GetContentInfo<ReviewInfo.ReviewResultDataInfo>($"RowingWordTable_{info.Word}");
            // A missing cached result or score gives 0.
            info.ScoreText = (ttsRes?.ResultInfo?.TotalScore ?? 0).ChinaRound(0).ToString();
            info.PhonemeList = ttsRes?.ResultInfo?.WordList?.FirstOrDefault()?.PhonicsList?.Select(p =>
            {
                // Each phonics entry contributes its first phoneme and its Overall score cut to an
                // int; an entry without phonemes gives ("", 0).
                return p.PhonemeList?.Count > 0 ? (p.PhonemeList[0], (int)p.Overall) : ("", 0);
            })?.ToList();
            // 信息对象不通知变更, 重新赋值使提示刷新
            vm.RowingWordInfo = null;
            // Going through null makes the view model raise a change, and through
            // ViewModelPropertyChanged this also refreshes the phoneme text.
            vm.RowingWordInfo = info;
        }

        /// <summary>
        /// 单词录音完成: 以评测引擎评测录音, 缓存评测结果后刷新得分与音素
        /// </summary>
        private async void WordRecordCompleted(object sender, EventArgs e)
        {
            var info = vm?.RowingWordInfo;
            if (info == null || string.IsNullOrEmpty(info.Word))
            {
                return;
            }
            try
            {
                // The request asks for a word evaluation with the word as reference text and with
                // phoneme output turned on.
                var para = JsonConvert.SerializeObject(new ReviewInfo.ReviewParameter
                {
                    AppInfo = new ReviewInfo.ReviewAPPInfo { UserId = AppConfigDataInfo.UserId.ToString() },
                    AudioInfo = new ReviewInfo.ReviewAudioInfo(),
                    RequestInfo = new ReviewInfo.ReviewRequestInfo { CoreType = "en.us.word.eval", RefText = info.Word, PhonemeOutPut = 1 }
                });
                // The recording is read from the word's SaveFileName with ".wav" appended.
                var result = await QuaroDor.Common.StartReview(AppConfigDataInfo.ReviewEngine, para, new byte[64], info.SaveFileName + ".wav");
                // The result is cached before the refresh, because CheckRowingWordInfo reads it
                // back from the cache.
                await vm.SaveContentInfo(result, $"RowingWordTable_{info.Word}");
                await CheckRowingWordInfo();
            }
            catch (Exception ex)
            {
                // A failure is logged and a notice shown; the cached score is left as it was.
                vm.Logger.Error(ex, $"{this}___{ex.Message}");
                vm.NotifyInfo("评测失败,请稍后再试");
            }
        }

        /// <summary>
        /// 显示单词的音素得分
        /// </summary>
        private void ShowPhonemes(ContentRowingWordsInfo info)
        {
            // Example: phonemes ("h", 80) and ("i", 92) show as "h 80  i 92", joined by two
            // spaces.
            tbPhonemes.Text = info?.PhonemeList?.Count > 0
                ? string.Join("  ", info.PhonemeList.Select(p => $"{p.letter} {p.point}"))
                : "";
        }

        private void PlayWordClick(object sender, RoutedEventArgs e)
        {
            var url = vm?.RowingWordInfo?.PlayUrl;
            if (string.IsNullOrEmpty(url))
            {
                vm?.NotifyInfo("暂无发音");
                return;
            }
            // RelativeOrAbsolute lets the address be either a full URL or a relative path.
            wordPlayer.Open(new Uri(url, UriKind.RelativeOrAbsolute));
            wordPlayer.Play();
        }

        /// <summary>
        /// 把查询的单词加入生词本(本地单词表与同步日志)
        /// </summary>
        private async void AddWordClick(object sender, RoutedEventArgs e)
        {
            var info = vm?.RowingWordInfo;
            if (info == null || string.IsNullOrEmpty(info.Word))
            {
                return;
            }
            await vm.WordInfoOperate(ParaphraseWordOper.Add, info.Word, info.Spell, info.Desc, info.PlayUrl);
            vm.NotifyInfo("添加单词成功");
        }

        private void CloseWordClick(object sender, RoutedEventArgs e)
        {
            // Pronunciation stops when the lookup panel closes.
            wordPlayer.Stop();
            if (vm != null)
            {
                vm.RowingWordInfo = null;
            }
        }

        #endregion

        #region 支付

        private async void AliPayClick(object sender, RoutedEventArgs e)
        {
            await PayOperate("ali");
        }

        private async void WxPayClick(object sender, RoutedEventArgs e)
        {
            await PayOperate("wx");
        }

        /// <summary>
        /// 下单: 先确认已绑定手机, 再取支付宝页面或微信二维码
        /// </summary>
        /// <param name="method">ali/wx</param>
        private async Task PayOperate(string method)
        {
            var info = vm?.PayInfo;
            if (info == null)
            {
                return;
            }
            // Without a bound mobile, the bind panel is shown and no order is made; after
            // BindMobileClick succeeds, the user pays again.
            if (!await vm.IsBindMobile())
            {
                spBindMobile.Visibility = Visibility.Visible;
                return;
            }
            // A VIP order is for the chosen plan: its id and price are the product and price of the order.
            if (info.PriceList?.ElementAtOrDefault(info.SelectedTypeIndex) is PayPriceInfo price)
            {
                info.PayId = price.Id;
                info.TotalPrice = price.Price;
            }
            // The call returns the order id, a display name and an address, which is a payment
            // page or a QR image depending on the method.
            var (oid, name, url) = await vm.PayQrCodeView(method, info);
            if (string.IsNullOrEmpty(oid) || string.IsNullOrEmpty(url))
            {
                vm.NotifyInfo("下单失败,请稍后再试");
                return;
            }
            // The order id is kept for PayCheckClick; ResetPay clears it when PayInfo changes.
            orderId = oid;
            if (method == "ali")
            {
                imgQrCode.Visibility = Visibility.Collapsed;
                tbPayPrompt.Text = $"已在浏览器中打开{name}支付页面, 支付完成后请点击\"我已完成支付\"";
                try
                {
                    // UseShellExecute has the shell open the address with its default handler; a
                    // failure is only logged, and the prompt text is already set.
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    vm.Logger.Error(ex, $"{this}___{ex.Message}");
                }
            }
            else
            {
                try
                {
                    // For the other method, the address is loaded as the QR image itself.
                    imgQrCode.Source = new BitmapImage(new Uri(url, UriKind.RelativeOrAbsolute));
                    imgQrCode.Visibility = Visibility.Visible;
                }
                catch (Exception ex)
                {
                    vm.Logger.Error(ex, $"{this}___{ex.Message}");
                }
                tbPayPrompt.Text = $"请使用{name}扫码支付, 支付完成后请点击\"我已完成支付\"";
            }
        }

        private async void PayCheckClick(object sender, RoutedEventArgs e)
        {
            var info = vm?.PayInfo;
            if (info == null)
            {
                return;
            }
            // An order must first come from PayOperate.
            if (string.IsNullOrEmpty(orderId))
            {
                vm.NotifyInfo("请先选择支付方式");
                return;
            }
            // The call with text shows the loading prompt, and the call without text after the
            // query hides it again.
            vm.LoadingOperate("查询中");
            var isSuccess = await vm.CheckPayIsSuccess(orderId, info);
            vm.LoadingOperate();
            if (isSuccess)
            {
                // Clearing PayInfo closes the payment prompt; if the view model raises the change,
                // ResetPay also clears the order.
                vm.PayInfo = null;
                vm.NotifyInfo("支付成功");
                ActiveScreen()?.PaySuccessOperate();
            }
            else
            {
                vm.NotifyInfo("尚未完成支付");
            }
        }

        private async void BeansPayClick(object sender, RoutedEventArgs e)
        {
            var info = vm?.PayInfo;
            if (info == null)
            {
                return;
            }
            vm.LoadingOperate("支付中");
            var (isSuccess, msg) = await vm.SolnoRoBeansPayOperate(info);
            vm.LoadingOperate();
            // A message from the view model is shown in preference to the generic success or
            // failure text.
            vm.NotifyInfo(string.IsNullOrEmpty(msg) ? (isSuccess ? "支付成功" : "支付失败") : msg);
            if (isSuccess)
            {
                vm.PayInfo = null;
                ActiveScreen()?.PaySuccessOperate();
            }
        }

        private void PayCloseClick(object sender, RoutedEventArgs e)
        {
            if (vm != null)
            {
                vm.PayInfo = null;
            }
        }

        private async void SendBindCodeClick(object sender, RoutedEventArgs e)
        {
            if (vm != null && CommonHelper.ValidateMobilePhone(tbBindMobile.Text))
            {
                await vm.SendCodeIsSuccess(tbBindMobile.Text.Trim(), 4);
            }
            else
            {
                vm?.NotifyInfo("请输入正确的手机号码");
            }
        }

        private async void BindMobileClick(object sender, RoutedEventArgs e)
        {
            if (vm == null)
            {
                return;
            }
            // The mobile, the code and the password must all be filled before binding is tried.
            if (!CommonHelper.ValidateMobilePhone(tbBindMobile.Text) || string.IsNullOrWhiteSpace(tbBindCode.Text) || string.IsNullOrEmpty(pbBindPassword.Password))
            {
                vm.NotifyInfo("请填写手机号、验证码和密码");
                return;
            }
            if (await vm.BindMobileInfo(tbBindMobile.Text.Trim(), pbBindPassword.Password, tbBindCode.Text.Trim()))
            {
                spBindMobile.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 支付提示变更时清除上一次的订单
        /// </summary>
        private void ResetPay()
        {
            orderId = null;
            imgQrCode.Source = null;
            imgQrCode.Visibility = Visibility.Collapsed;
            tbPayPrompt.Text = "";
            spBindMobile.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region VIP

        private async void CountOpenVIPClick(object sender, RoutedEventArgs e)
        {
            if (vm != null)
            {
                // The prompt is cleared before the VIP view opens, so it does not remain behind
                // it.
                vm.VIPCountPrompt = null;
                await vm.OpenVIPView();
            }
        }

        private void CountTrialClick(object sender, RoutedEventArgs e)
        {
            if (vm != null)
            {
                vm.VIPCountPrompt = null;
                ActiveScreen()?.VIPCountOperate(true);
            }
        }

        private void CountCloseClick(object sender, RoutedEventArgs e)
        {
            if (vm != null)
            {
                vm.VIPCountPrompt = null;
            }
        }

        private async void VIPOpenClick(object sender, RoutedEventArgs e)
        {
            if (vm != null)
            {
                vm.IsShowVIP = false;
                await vm.OpenVIPView();
            }
        }

        private void VIPTrialClick(object sender, RoutedEventArgs e)
        {
            if (vm != null)
            {
                vm.IsShowVIP = false;
                ActiveScreen()?.TrialVIP();
            }
        }

        private void VIPCloseClick(object sender, RoutedEventArgs e)
        {
            if (vm != null)
            {
                vm.IsShowVIP = false;
            }
        }

        #endregion

        #region 通知

        /// <summary>
        /// 显示通知, 两秒后隐藏
        /// </summary>
        private void ShowNotify(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            tbNotify.Text = text;
            bdNotify.Visibility = Visibility.Visible;
            // The earlier timer is stopped, so it cannot hide this newer notice early.
            notifyTimer?.Stop();
            notifyTimer = CommonHelper.CreateTimeKeeping(() => bdNotify.Visibility = Visibility.Collapsed, 2, true);
        }

        #endregion

        #region 视图模型

        /// <summary>
        /// 最内层的当前页面(支付成功、体验等由页面处理)
        /// </summary>
        private ViewModelBase ActiveScreen()
        {
            var current = vm;
            // Example: window model, then a page in ActiveItem, then a sub-page in that page's
            // ActiveItem returns the sub-page; the walk stops at the first ActiveItem that is not
            // a ViewModelBase.
            while (current?.ActiveItem is ViewModelBase child)
            {
                current = child;
            }
            return current;
        }

        private void MaskDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (vm != null)
            {
                // Unsubscribing first stops an old view model's changes from updating this
                // control.
                vm.PropertyChanged -= ViewModelPropertyChanged;
            }
            vm = e.NewValue as ViewModelBase;
            if (vm != null)
            {
                vm.PropertyChanged += ViewModelPropertyChanged;
                // The phoneme text is shown at once for the new model; notices and payment state
                // are not replayed.
                ShowPhonemes(vm.RowingWordInfo);
            }
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these three properties are handled here; other property names are ignored.
            switch (e.PropertyName)
            {
                case nameof(ViewModelBase.NotifyText):
                    ShowNotify(vm?.NotifyText);
                    break;
                case nameof(ViewModelBase.RowingWordInfo):
                    ShowPhonemes(vm?.RowingWordInfo);
                    break;
                case nameof(ViewModelBase.PayInfo):
                    ResetPay();
                    break;
            }
        }

        #endregion
    }
}
