using QuaroDor;
using RenraVex;
using RenraVexEnglish;
using RaldaVel;
using RalletraControl.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ValdaTor.ViewModels
{
    public class CourseFollowReadViewModel : ViewModelBase
    {
        public string MediaName { get; set; }

        public int ProgramId { get; set; }

        public int MediaId { get; set; }

        private string mediaPlayUrl;
        public string MediaPlayUrl
        {
            get
            {
                return mediaPlayUrl;
            }
            set
            {
                Set(ref mediaPlayUrl, value);
            }
        }

        private List<SentenceInfo> followReadSentenceList;
        public List<SentenceInfo> FollowReadSentenceList
        {
            get
            {
                return followReadSentenceList;
            }
            set
            {
                Set(ref followReadSentenceList, value);
            }
        }

        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadCourseSentenceList(), "加载中");
        }

        private async Task LoadCourseSentenceList()
        {
            var cDataInfo = await GetChapterDataInfo(1, MediaId, ProgramId);
            if (cDataInfo != null)
            {
                var (host, _) = CourseService.ServiceInstance.GetRequestHost();
                // A relative path gets the host prefixed after its leading slashes are trimmed, so
                // "/v/a.mp4" joins as host + "v/a.mp4"; the host is expected to end with a slash.
                // The "http" test already covers "https".
                if (!cDataInfo.VideoPlayUrl.StartsWith("http") && !cDataInfo.VideoPlayUrl.StartsWith("https"))
                    cDataInfo.VideoPlayUrl = host + cDataInfo.VideoPlayUrl?.TrimStart('/');
                MediaPlayUrl = cDataInfo.VideoPlayUrl;

                FollowReadSentenceList = cDataInfo.ContentList?.Select(p =>
                {
                    // Only types 3 and 4 derive the start point from the text time, and only when
                    // no positive point was supplied; other types keep the value as given.
                    if ((new int[] { 3, 4 }).Contains(cDataInfo.Type) && p.SentenceStartPoint <= 0)
                    {
                        var timeSplits = p.SentenceStartTime?.Split('.');
                        if (timeSplits != null && timeSplits.Length > 1)
                        {
                            // Zero-pads the fraction to three digits so it reads as milliseconds:
                            // "1:02.5" becomes "1:02.005", not half a second.
                            timeSplits[1] = timeSplits[1].PadLeft(3, '0');
                            p.SentenceStartTime = string.Join(".", timeSplits);
                        }
                        // A null or empty time yields a start of 0 ms.
                        p.SentenceStartPoint = string.IsNullOrEmpty(p.SentenceStartTime) ? 0 : p.SentenceStartTime.ConvertMinSecMilTimeString().TotalMilliseconds;
                    }

                    return new SentenceInfo
                    {
                        SentenceEnglish = p.SentenceEnglish,
                        SentenceChinese = p.SentenceChinese,
                        SentenceStartPoint = p.SentenceStartPoint == 0 ? 0 : p.SentenceStartPoint,
                        SentenceFontSize = AppConfigDataInfo.AudioContentFontSize == 0 ? 18 : AppConfigDataInfo.AudioContentFontSize,
                        SentenceType = cDataInfo.Type == 3 ? (int)SentenceShowType.MP4Content : (cDataInfo.Type == 4 ? (int)SentenceShowType.MP3Content : (int)SentenceShowType.MP4_NoShowVideoContent),
                        OperateList = p.SentenceOperate?.Select(so => new TextOperateInfo
                        {
                            StartPosition = so.StartPosition,
                            OperateLength = so.OperateLength,
                            TextColor =  string.IsNullOrEmpty(so.TextColor) ? "#FF26292C" : (so.TextColor.First() == '#' ? (so.TextColor.Length == 7? so.TextColor.Replace("#","#FF") : so.TextColor) : "#" + (so.TextColor.Length == 6 ? "FF" : "") + so.TextColor),
                            IsBold = so.IsBold == 1
                        }).ToBindableCollection(),
                        ImageUrl = p.ImageInfo?.Url,
                        IsShowImg = !String.IsNullOrEmpty(p.ImageInfo?.Url),
                        IsShowChineseTranslation = !(AppConfigDataInfo.AudioContentShowType == 1),
                        IsShowEnglishTranslation = !(AppConfigDataInfo.AudioContentShowType == 2)
                    };
                })?.ToList();
            }
        }
    }
}
