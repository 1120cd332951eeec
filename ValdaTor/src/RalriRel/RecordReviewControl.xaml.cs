/*
 * A WPF control for a read-aloud exercise: it plays a reference voice, records the user's own
 * reading, plays that recording back and shows a score. The host drives it through dependency
 * properties. Setting IsAutoStartRecord, IsFinishRecordAudio or IsReset to true calls the same
 * handlers as the buttons, so host actions and clicks share one path. Recording goes through the
 * shared MediaOperate.OperateInstance object: RecordMouseLeftClick initializes and starts it and
 * may arm a stop timer, and RecordFinishedMouseLeftButtonUp stops it and waits for it to finish.
 * The visibility of the buttons and borders holds the control's current state. Whether
 * RecordSaveFileName plus ".wav" exists decides whether the score and the own-voice button appear.
 */
using QuaroDor;
using RenraVex;
using Serilog;
using RalletraControl.Common;
using RalletraControl.Controls;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace RalriRel
{
    /// <summary>
    /// 朗读与复读控件
    /// </summary>
    public partial class RecordReviewControl : UserControl
    {
        /// <summary>
        /// 自动停止时间控制
        /// </summary>
        private DispatcherTimer autoTime;
        /// <summary>
        /// 已朗读次数
        /// </summary>
        private int rCount;
        /// <summary>
        /// 构造
        /// </summary>
        public RecordReviewControl()
        {
            // The generated part of the class builds the named elements here, so they must exist
            // before any property callback or handler touches them.
            InitializeComponent();

            // RecordReviewControlLoaded runs on every Loaded event. By then the host's property
            // values are set, so the file check and mode flags it reads are current.
            Loaded += RecordReviewControlLoaded;
        }

        /// <summary>
        /// 朗读录制次数
        /// </summary>
        public int RecordCount
        {
            get { return (int)GetValue(RecordCountProperty); }
            set { SetValue(RecordCountProperty, value); }
        }
        /// <summary>
        /// 是否存在使用次数限制
        /// </summary>
        public bool IsRecordCount
        {
            get { return (bool)GetValue(IsRecordCountProperty); }
            set { SetValue(IsRecordCountProperty, value); }
        }
        /// <summary>
        /// 是否不可控仅录音
        /// </summary>
        public bool IsOnlyRecord
        {
            get { return (bool)GetValue(IsOnlyRecordProperty); }
            set { SetValue(IsOnlyRecordProperty, value); }
        }
        /// <summary>
        /// 是否自动开始录制
        /// </summary>
        public bool IsAutoStartRecord
        {
            get { return (bool)GetValue(IsAutoStartRecordProperty); }
            set { SetValue(IsAutoStartRecordProperty, value); }
        }

        /// <summary>
        /// 是否需要重置控件状态
        /// </summary>
        public bool IsReset
        {
            get { return (bool)GetValue(IsResetProperty); }
            set { SetValue(IsResetProperty, value); }
        }
        /// <summary>
        /// 评分文本
        /// </summary>
        public string ScoreText
        {
            get { return (string)GetValue(ScoreTextProperty); }
            set { SetValue(ScoreTextProperty, value); }
        }
        /// <summary>
        /// 是否显示评分
        /// </summary>
        public bool IsShowScore
        {
            get { return (bool)GetValue(IsShowScoreProperty); }
            set { SetValue(IsShowScoreProperty, value); }
        }
        /// <summary>
        /// 朗读结果，参考1：Good，2：Try Again，0：无显示
        /// </summary>
        public int RecordIsCorrect
        {
            get { return (int)GetValue(RecordIsCorrectProperty); }
            set { SetValue(RecordIsCorrectProperty, value); }
        }
        /// <summary>
        /// 是否自动播放朗读声音
        /// </summary>
        public bool IsPlayVoice
        {
            get { return (bool)GetValue(IsPlayVoiceProperty); }
            set { SetValue(IsPlayVoiceProperty, value); }
        }
        /// <summary>
        /// 是否朗读录音已播放完毕
        /// </summary>
        public bool IsVoicePlayFinished
        {
            get { return (bool)GetValue(IsVoicePlayFinishedProperty); }
            set { SetValue(IsVoicePlayFinishedProperty, value); }
        }
        /// <summary>
        /// 朗读录音保存文件名
        /// </summary>
        public string RecordSaveFileName
        {
            get { return (string)GetValue(RecordSaveFileNameProperty); }
            set { SetValue(RecordSaveFileNameProperty, value); }
        }
        /// <summary>
        /// 是否仅复读已录音
        /// </summary>
        public bool IsOnlyReview
        {
            get { return (bool)GetValue(IsOnlyReviewProperty); }
            set { SetValue(IsOnlyReviewProperty, value); }
        }
        /// <summary>
        /// 是否开始录音完成
        /// </summary>
        public bool IsFinishRecordAudio
        {
            get { return (bool)GetValue(IsFinishRecordAudioProperty); }
            set { SetValue(IsFinishRecordAudioProperty, value); }
        }
        /// <summary>
        /// 是否自动停止录音
        /// </summary>
        public bool IsAutoFinished
        {
            get { return (bool)GetValue(IsAutoFinishedProperty); }
            set { SetValue(IsAutoFinishedProperty, value); }
        }
        /// <summary>
        /// 自动停止录音时间
        /// </summary>
        public double AutoFinishedTime
        {
            get { return (double)GetValue(AutoFinishedTimeProperty); }
            set { SetValue(AutoFinishedTimeProperty, value); }
        }
        /// <summary>
        /// The default of 6.0 is passed unchanged as the interval to CommonHelper.CreateTimeKeeping
        /// when a recording starts with IsAutoFinished set.
        /// </summary>
        public static readonly DependencyProperty AutoFinishedTimeProperty =
            DependencyProperty.Register("AutoFinishedTime", typeof(double), typeof(RecordReviewControl), new PropertyMetadata(6.0));

        /// <summary>
        /// This defaults to true, so every recording start arms a stop timer unless the host turns
        /// this off. It has no change callback and is read only when recording starts.
        /// </summary>
        public static readonly DependencyProperty IsAutoFinishedProperty =
            DependencyProperty.Register("IsAutoFinished", typeof(bool), typeof(RecordReviewControl), new PropertyMetadata(true, null));

        /// <summary>
        /// A change to true stops recording through the finish handler. If the property is already
        /// true at Loaded, the finish path also runs there. When a recording was actually running,
        /// a true value also stops RecordCompleted from being raised.
        /// </summary>
        public static readonly DependencyProperty IsFinishRecordAudioProperty =
            DependencyProperty.Register("IsFinishRecordAudio", typeof(bool), typeof(RecordReviewControl), new PropertyMetadata(false, OnIsFinishRecordAudioChanged));

        /// <summary>
        /// There is no change callback. The value is read only at Loaded and when a recording
        /// finishes, so a later change takes effect at those points.
        /// </summary>
        public static readonly DependencyProperty IsOnlyReviewProperty =
            DependencyProperty.Register("IsOnlyReview", typeof(bool), typeof(RecordReviewControl), new PropertyMetadata(false));

        /// <summary>
        /// The name is kept without an extension. Every file check and the reset delete append
        /// ".wav", while InitializeRecordAudio receives the value as stored.
        /// </summary>
        public static readonly DependencyProperty RecordSaveFileNameProperty =
            DependencyProperty.Register("RecordSaveFileName", typeof(string), typeof(RecordReviewControl), new PropertyMetadata(null));

        /// <summary>
        /// Like the other flag callbacks, this acts only on a change to true. WPF raises the
        /// callback only when the value really changes, so the host must set the property back to
        /// false before it can signal again.
        /// </summary>
        public static readonly DependencyProperty IsVoicePlayFinishedProperty =
            DependencyProperty.Register("IsVoicePlayFinished", typeof(bool), typeof(RecordReviewControl), new PropertyMetadata(false, OnIsVoicePlayFinishedChanged));

        /// <summary>
        /// Both true and false are passed through to voicePlay.IsStart, so the host can start and
        /// stop the reference voice.
        /// </summary>
        public static readonly DependencyProperty IsPlayVoiceProperty =
            DependencyProperty.Register("IsPlayVoice", typeof(bool), typeof(RecordReviewControl), new PropertyMetadata(false, OnIsPlayVoiceChanged));

        /// <summary>
        /// Only 1 and 2 change the media clip. 0 and any other value leave the current source
        /// untouched.
        /// </summary>
        public static readonly DependencyProperty RecordIsCorrectProperty =
            DependencyProperty.Register("RecordIsCorrect", typeof(int), typeof(RecordReviewControl), new PropertyMetadata(0, OnRecordIsCorrectChanged));

        /// <summary>
        /// Only a change to true shows the score border. Setting it back to false does not hide the
        /// border.
        /// </summary>
        public static readonly DependencyProperty IsShowScoreProperty =
            DependencyProperty.Register("IsShowScore", typeof(bool), typeof(RecordReviewControl), new PropertyMetadata(false, OnIsShowScoreChanged));

        //  声明一个ScoreText依赖属性
        public static readonly DependencyProperty ScoreTextProperty =
            DependencyProperty.Register("ScoreText", typeof(string), typeof(RecordReviewControl), new PropertyMetadata(null, OnScoreTextChanged));

        /// <summary>
        /// The reset needs a change to true, so the host must clear the flag between resets.
        /// </summary>
        public static readonly DependencyProperty IsResetProperty =
            DependencyProperty.Register("IsReset", typeof(bool), typeof(RecordReviewControl), new PropertyMetadata(false, OnIsResetChanged));

        /// <summary>
        /// A change to true starts a recording as if the record button had been clicked. The finish
        /// handler and the failure path set it back to false, which lets it fire again.
        /// </summary>
        public static readonly DependencyProperty IsAutoStartRecordProperty =
            DependencyProperty.Register("IsAutoStartRecord", typeof(bool), typeof(RecordReviewControl), new PropertyMetadata(false, OnIsAutoStartRecordChanged));

        /// <summary>
        /// This is read only when a recording finishes. It hides the own-recording area and the
        /// own-voice button, and it keeps the record button visible even in review-only mode.
        /// </summary>
        public static readonly DependencyProperty IsOnlyRecordProperty =
            DependencyProperty.Register("IsOnlyRecord", typeof(bool), typeof(RecordReviewControl), new PropertyMetadata(false));

        /// <summary>
        /// This only turns the limit check on. The limit itself is RecordCount, compared against
        /// the private attempt counter.
        /// </summary>
        public static readonly DependencyProperty IsRecordCountProperty =
            DependencyProperty.Register("IsRecordCount", typeof(bool), typeof(RecordReviewControl), new PropertyMetadata(false));

        /// <summary>
        /// The default 0 means that once IsRecordCount is enabled, even the first click raises
        /// RecordLimited.
        /// </summary>
        public static readonly DependencyProperty RecordCountProperty =
            DependencyProperty.Register("RecordCount", typeof(int), typeof(RecordReviewControl), new PropertyMetadata(0));

        /// <summary>
        /// 依赖属性改变后触发的事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void OnIsAutoStartRecordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The click handler is called directly with null event arguments. That is why every
            // handler checks e before it sets Handled.
            if (e.NewValue is bool bol && bol)
            {
                (d as RecordReviewControl).RecordMouseLeftClick((d as RecordReviewControl).btnRecord, null);
            }
        }

        /// <summary>
        /// 依赖属性改变后触发的事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void OnIsResetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool bol && bol)
            {
                var ctl = d as RecordReviewControl;
                // Removing the file first matters: the Loaded logic below then finds no recording
                // and hides the score and own-voice button.
                if (File.Exists($"{ctl.RecordSaveFileName}.wav"))
                {
                    File.Delete($"{ctl.RecordSaveFileName}.wav");
                }
                // If IsFinishRecordAudio is still true, rerunning the Loaded logic also runs the
                // finish path again.
                ctl.RecordReviewControlLoaded(ctl, null);
                ctl.btnRecord.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 依赖属性改变后触发的事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void OnScoreTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null value fails this pattern, so clearing ScoreText leaves the previous text and
            // colour in place.
            if (e.NewValue is string text)
            {
                var ctl = d as RecordReviewControl;
                bool isHave = File.Exists(ctl.RecordSaveFileName + ".wav");
                // The score is shown only when a recording file exists, whatever text is assigned.
                ctl.bdScore.Visibility = isHave ? Visibility.Visible : Visibility.Hidden;

                ctl.tbScore.Text = text;
                int score = 0;
                // Text that is not an integer keeps the score at 0 and so gets the red background.
                // For example, "75" gives green, while "59" and "n/a" give red.
                if (int.TryParse(text, out int i))
                {
                    score = i;
                }
                ctl.bdScore.Background = new SolidColorBrush(CommonExtension.StringToHexStringToColor(score >= 60 ? "#FF00CC66" : "#FFFF3300"));
            }
        }

        /// <summary>
        /// 依赖属性改变后触发的事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void OnIsShowScoreChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a true value reaches this branch, so the ternary always resolves to Visible
            // here.
            if (e.NewValue is bool isVisibility && isVisibility)
            {
                var ctl = d as RecordReviewControl;
                ctl.bdScore.Visibility = isVisibility ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// 依赖属性改变后触发的事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void OnIsFinishRecordAudioChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool isFinishRecord && isFinishRecord)
            {
                var ctl = d as RecordReviewControl;
                // The finish handler is called with gdFinished as sender and null arguments, the
                // same way the Loaded logic calls it.
                ctl.RecordFinishedMouseLeftButtonUp(ctl.gdFinished, null);
            }
        }

        /// <summary>
        /// 依赖属性改变后触发的事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void OnRecordIsCorrectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is int result)
            {
                var ctl = d as RecordReviewControl;
                switch (result)
                {
                    case 1:
                        // Only the source is assigned here. The XAML setup of the media element
                        // decides whether it plays.
                        ctl.media.Source = new Uri("./Audio/good_listen.mp3", UriKind.RelativeOrAbsolute);
                        break;
                    case 2:
                        ctl.media.Source = new Uri("./Audio/tryagain_listen.mp3", UriKind.RelativeOrAbsolute);
                        break;
                }
            }
        }

        /// <summary>
        /// 依赖属性改变后触发的事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void OnIsPlayVoiceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool isResult)
            {
                var ctl = d as RecordReviewControl;
                // IsStart on voicePlay is what starts or stops the reference playback, here and in
                // VoicePlayMouseLeftClick.
                ctl.voicePlay.IsStart = isResult;
            }
        }

        /// <summary>
        /// 依赖属性改变后触发的事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void OnIsVoicePlayFinishedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool isFinish && isFinish)
            {
                var ctl = d as RecordReviewControl;
                // The own-recording playback is stopped and its border hidden, which returns the
                // control to the score view.
                ctl.myRecord.IsStart = false;
                ctl.bdMyVoice.Visibility = Visibility.Hidden;
                // The ScoreText value "-1" keeps the score hidden. Any other value, including
                // null, shows it.
                ctl.bdScore.Visibility = ctl.ScoreText == "-1" ? Visibility.Hidden : Visibility.Visible;
            }
        }

        /// <summary>
        /// 朗读完毕事件实例
        /// </summary>
        public event EventHandler RecordCompleted;

        /// <summary>
        /// 朗读事件示例
        /// </summary>
        public event EventHandler Recording;

        /// <summary>
        /// 朗读已达上限事件示例
        /// </summary>
        public event EventHandler RecordLimited;

        /// <summary>
        /// 播放朗读录音事件示例
        /// </summary>
        public event EventHandler<SolnoroBaseEventArgs> PlayRecordVoicing;

        /// <summary>
        /// 播放朗读录音事件示例
        /// </summary>
        public event EventHandler<SolnoroBaseEventArgs> PlayVoicing;

        /// <summary>
        /// 开启或停止播放朗读已录音
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MyVoicePlayMouseLeftClick(object sender, RoutedEventArgs e)
        {
            if (e != null)
            {
                e.Handled = true;
            }
            // The visibility of bdMyVoice serves as the play state. Hidden means the own recording
            // is not playing, so this click starts it.
            if (this.bdMyVoice.Visibility == Visibility.Hidden)
            {
                // The reference voice is stopped before the own recording starts, so the two never
                // play together from this path.
                this.voicePlay.IsStart = false;
                this.bdScore.Visibility = Visibility.Hidden;
                this.bdMyVoice.Visibility = Visibility.Visible;
                this.myRecord.IsStart = true;
            }
            else
            {
                this.myRecord.IsStart = false;
                this.bdMyVoice.Visibility = Visibility.Hidden;
                this.bdScore.Visibility = Visibility.Visible;
            }

            // The event carries the new state of myRecord.IsStart: true after starting, false
            // after stopping.
            PlayRecordVoicing?.Invoke(this, new SolnoroBaseEventArgs { BoolValue = this.myRecord.IsStart });
        }

        /// <summary>
        /// 录音完毕允许操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void RecordFinishedMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e != null)
            {
                e.Handled = true;
            }
            // The timer is cleared because RecordMouseLeftClick only creates a new one while
            // autoTime is null.
            autoTime?.Stop();
            autoTime = null;
            // In the auto-start flow the buttons stay as the start step left them. Otherwise they
            // are restored by mode: for example, IsOnlyReview true with IsOnlyRecord false hides
            // btnRecord and btnVoicePlay but shows gdMyRecord and btnMyVoice.
            if (!IsAutoStartRecord)
            {
                gdFinished.Visibility = Visibility.Hidden;
                btnRecord.Visibility = IsOnlyReview && !IsOnlyRecord ? Visibility.Hidden : Visibility.Visible;
                btnVoicePlay.Visibility = IsOnlyReview ? Visibility.Hidden : Visibility.Visible;
                gdMyRecord.Visibility = IsOnlyRecord ? Visibility.Hidden : Visibility.Visible;
                btnMyVoice.Visibility = IsOnlyRecord ? Visibility.Hidden : Visibility.Visible;
            }
            // The flag is cleared so that the next true assignment from the host triggers a new
            // automatic start.
            IsAutoStartRecord = false;

            if (MediaOperate.OperateInstance.IsStartRecord)
            {
                StartStopStoaryboard(true);

                // Stopping and polling IsFinishRecord run on a pool thread, so the UI thread stays
                // free. The code after the await continues on the dispatcher thread.
                await Task.Run(() =>
                {
                    MediaOperate.OperateInstance.StopRecordAudio();
                    do
                    {
                    } while (!MediaOperate.OperateInstance.IsFinishRecord);
                });

                // A finish triggered through IsFinishRecordAudio does not raise RecordCompleted
                // once a real recording was stopped.
                if (!IsFinishRecordAudio)
                {
                    RecordCompleted?.Invoke(this, EventArgs.Empty);
                }
            }
            else
            {
                // When no recording is active, RecordCompleted is raised whatever
                // IsFinishRecordAudio holds, for example when Loaded runs the finish path.
                RecordCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 开始朗读
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RecordMouseLeftClick(object sender, RoutedEventArgs e)
        {
            if (e != null)
            {
                e.Handled = true;
            }
            // rCount counts every attempt that does not fail to start recording, and is only
            // reset when the control is rebuilt; RecordCount is compared only while
            // IsRecordCount is true. With RecordCount 3, the fourth click raises RecordLimited and
            // changes nothing.
            if (IsRecordCount && rCount >= RecordCount)
            {
                RecordLimited?.Invoke(this, EventArgs.Empty);
                return;
            }

            rCount++;
            // The current visibility of the three controls is saved so the failure path can
            // restore exactly what was shown.
            var shown = (btnVoicePlay.Visibility, gdMyRecord.Visibility, btnRecord.Visibility);
            // The start cue clip is assigned before the other players are stopped and the finish
            // area is shown.
            media.Source = new Uri("./Audio/start_listen.mp3", UriKind.RelativeOrAbsolute);
            voicePlay.IsStart = false;
            myRecord.IsStart = false;
            btnVoicePlay.Visibility = Visibility.Hidden;
            gdMyRecord.Visibility = Visibility.Hidden;
            btnRecord.Visibility = Visibility.Hidden;
            gdFinished.Visibility = Visibility.Visible;
            StartStopStoaryboard(false);
            try
            {
                // If the recorder is already running, setup and the timer are skipped, but
                // Recording is still raised below.
                if (!MediaOperate.OperateInstance.IsStartRecord)
                {
                    MediaOperate.OperateInstance.InitializeRecordAudio(RecordSaveFileName, false);
                    if (IsAutoFinished && autoTime == null)
                    {
                        autoTime = CommonHelper.CreateTimeKeeping(() =>
                        {
                            // The timer callback passes the original sender with null arguments,
                            // so an automatic stop takes the same path as a click on the finish
                            // area.
                            RecordFinishedMouseLeftButtonUp(sender, null);
                        }, AutoFinishedTime, true);
                    }
                    MediaOperate.OperateInstance.StartRecordAudio();
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to start recording");
                autoTime?.Stop();
                autoTime = null;
                // The failure path undoes every earlier step: it stops the timer and animation,
                // returns the attempt to the limit count, hides the finish area and restores the
                // saved button visibility.
                StartStopStoaryboard(true);
                rCount--;
                gdFinished.Visibility = Visibility.Hidden;
                (btnVoicePlay.Visibility, gdMyRecord.Visibility, btnRecord.Visibility) = shown;
                // Clearing this lets the host retry an automatic start by setting the property to
                // true again.
                IsAutoStartRecord = false;
                return;
            }
            // This is reached only when no exception occurred, including when the recorder was
            // already running.
            Recording?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 播放朗读录音
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VoicePlayMouseLeftClick(object sender, RoutedEventArgs e)
        {
            if (e != null)
            {
                e.Handled = true;
            }
            // There is no other check, so every click flips the reference playback. The event
            // reports the new state.
            voicePlay.IsStart = !voicePlay.IsStart;

            PlayVoicing?.Invoke(this, new SolnoroBaseEventArgs { BoolValue = voicePlay.IsStart });
        }

        /// <summary>
        /// 初始话状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RecordReviewControlLoaded(object sender, RoutedEventArgs e)
        {
            // The state is rebuilt only from the file on disk: both the score border and the
            // own-voice button depend on whether the recording exists.
            bool isHave = File.Exists(RecordSaveFileName + ".wav");
            bdScore.Visibility = isHave ? Visibility.Visible : Visibility.Hidden;
            btnMyVoice.Visibility = isHave ? Visibility.Visible : Visibility.Hidden;
            // In review-only mode the reference-play button and the own-recording area are hidden.
            // They are not made visible again here when the mode is off.
            if (IsOnlyReview)
            {
                btnVoicePlay.Visibility = Visibility.Hidden;
                gdMyRecord.Visibility = Visibility.Hidden;
            }
            if (IsFinishRecordAudio)
            {
                // A host that sets IsFinishRecordAudio before load gets the finished layout as
                // soon as the control loads.
                RecordFinishedMouseLeftButtonUp(gdFinished, null);
            }
        }


        /// <summary>
        /// 停止或开始动画
        /// </summary>
        /// <param name="isStop"></param>
        public void StartStopStoaryboard(bool isStop)
        {
            // The storyboard is looked up by key in the control's own resources. A missing key
            // gives null, and then nothing happens.
            var storyboard = Resources["ExpandStoryboard"] as Storyboard;//获取动画实例
            if (storyboard != null)
            {
                // Any exception from Begin or Stop is caught and dropped, so a failure in the
                // animation never breaks out of the recording handlers that call this method.
                try
                {
                    if (isStop)
                    {
                        storyboard.Stop();
                    }
                    else
                    {
                        storyboard.Begin();
                    }

                }
                catch (Exception)
                {

                }
            }
        }
    }
}
