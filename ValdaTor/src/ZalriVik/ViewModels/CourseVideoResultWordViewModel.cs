/*
 * Plays one clip of a word's video between StartTime and EndTime, both in milliseconds, from a
 * file in the local Temp folder. It also shows the English sentence with the word highlighted.
 * LoadPlayUrl must run first: it keeps the media element that PlayVideoContent and MediaPositionOp
 * use. MediaPositionOp stops playback at EndTime, PlayVideoContent replays from StartTime, and
 * BackPageOperate closes the media before leaving the page.
 */
using Caliburn.Micro;
using ValdaTor;
using RenraVex;
using RalletraControl.Common;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Controls;
using Unosquare.FFME;
using Unosquare.FFME.Common;
using MediaElement = Unosquare.FFME.MediaElement;

namespace ZalriVik.ViewModels
{
    public class CourseVideoResultWordViewModel : ViewModelBase
    {
        MediaElement media;

        bool isPause;
        double endTime, startTime;
        string sentenceCn, sentenceEn, videoFileName, explain, phonetic, word;
        public bool IsPause { get => isPause; set => Set(ref isPause, value); }
        public double EndTime { get => endTime; set => Set(ref endTime, value); }
        public double StartTime { get => startTime; set => Set(ref startTime, value); }
        public string SentenceCn { get => sentenceCn; set => Set(ref sentenceCn, value); }
        public string SentenceEn { get => sentenceEn; set => Set(ref sentenceEn, value); }
        public string VideoFileName { get => videoFileName; set => Set(ref videoFileName, value); }
        public string Explain { get => explain; set => Set(ref explain, value); }
        public string Phonetic { get => phonetic; set => Set(ref phonetic, value); }
        public string Word { get => word; set => Set(ref word, value); }

        public void LoadSenetenceEN(TextBlock tb)
        {
            if (!string.IsNullOrEmpty(SentenceEn))
            {
                Regex.Split(SentenceEn, "(" + Regex.Escape(Word ?? string.Empty) + ")").ForEach(p =>
                {
                    var newLine = new System.Windows.Documents.Run
                    {
                        Text = p
                    };
                    // Only pieces exactly equal to Word are colored; the other pieces keep the
                    // TextBlock's default color.
                    if (p == Word)
                    {
                        newLine.Foreground = new System.Windows.Media.SolidColorBrush("#FFFF3300".StringToHexStringToColor());
                    }
                    tb.Inlines.Add(newLine);
                });
            }
        }
        public async Task PlayVideoContent()
        {
            if (media != null)
            {
                // Replays from the start of the clip. MediaPositionOp stops it again at EndTime.
                await media.Seek(TimeSpan.FromMilliseconds(StartTime));
                // Waits 200 ms between seeking and playing, the same as LoadPlayUrl.
                await Task.Delay(200);
                await media.Play();
                IsPause = false;
            }
        }
        /// <summary>
        /// Runs on each position change. Once the position reaches EndTime, every later event
        /// pauses playback and sets IsPause.
        /// </summary>
        public async void MediaPositionOp(PositionChangedEventArgs e)
        {
            if (e != null && media != null)
            {
                if (e.Position.TotalMilliseconds >= EndTime)
                {
                    await media.Pause();
                    IsPause = true;
                }
            }
        }
        /// <summary>
        /// With no file name the method returns before media is set, so PlayVideoContent and
        /// MediaPositionOp do nothing afterwards.
        /// </summary>
        public async Task LoadPlayUrl(MediaElement m)
        {
            if (string.IsNullOrEmpty(VideoFileName))
            {
                NotifyInfo("单词视频不存在", false);
                return;
            }
            this.LoadingOperate("加载中");
            media = m;
            // The file is BaseDirectory/Temp/ followed by "tcv" and VideoFileName.
            var specificStream = new MediaInputStream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", $"tcv{VideoFileName}"));
            await media.Open(specificStream);
            await media.Seek(TimeSpan.FromMilliseconds(StartTime));
            await Task.Delay(200);
            await media.Play();
            this.LoadingOperate("");
        }
        /// <summary>
        /// Closes the media element before the base class navigates back.
        /// </summary>
        protected override async Task BackPageOperate()
        {
            if (media != null) await media.Close();
            await base.BackPageOperate();
        }
        protected override Task OnInitialize()
        {
            return base.OnInitialize();
        }
    }
}
