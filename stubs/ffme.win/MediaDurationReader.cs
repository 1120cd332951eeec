// Part of the stand-in for Unosquare.FFME's MediaElement, written from the program's callers
// (MediaOpening handlers size their progress slider from MediaInfo.Duration and look for the key
// tag "kei" in MediaInfo.Metadata, and the player reads NaturalDuration). Reads only the headers
// that give a length and the MP4 metadata tags; decodes nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Unosquare.FFME
{
    /// <summary>
    /// The length of WAV, MP3 and MP4/MOV media, from their headers (null for anything else or
    /// when the headers do not say), and the metadata tags of MP4 media.
    /// </summary>
    internal static class MediaDurationReader
    {
        public static TimeSpan? Read(Stream stream)
        {
            try
            {
                var head = new byte[12];
                stream.Seek(0, SeekOrigin.Begin);
                var count = ReadFully(stream, head, 0, head.Length);
                if (count < 4)
                    return null;

                if (count >= 12 && Ascii(head, 0, 4) == "RIFF" && Ascii(head, 8, 4) == "WAVE")
                    return ReadWave(stream);
                if (count >= 8 && IsMp4Box(Ascii(head, 4, 4)))
                    return ReadMp4(stream);
                if (Ascii(head, 0, 3) == "ID3" || (head[0] == 0xFF && (head[1] & 0xE0) == 0xE0))
                    return ReadMp3(stream);
                return null;
            }
            catch (Exception ex) when (ex is IOException || ex is NotSupportedException || ex is ArgumentException || ex is OverflowException)
            {
                return null;
            }
        }

        #region WAV
        /// <summary>The data chunk's size over the byte rate of the fmt chunk.</summary>
        static TimeSpan? ReadWave(Stream stream)
        {
            long offset = 12;
            uint byteRate = 0;
            var header = new byte[8];
            while (offset + 8 <= stream.Length)
            {
                stream.Seek(offset, SeekOrigin.Begin);
                if (ReadFully(stream, header, 0, 8) < 8)
                    return null;
                var id = Ascii(header, 0, 4);
                long size = BitConverter.ToUInt32(header, 4);
                if (id == "fmt ")
                {
                    var fmt = new byte[12];
                    if (ReadFully(stream, fmt, 0, 12) < 12)
                        return null;
                    byteRate = BitConverter.ToUInt32(fmt, 8);
                }
                else if (id == "data")
                {
                    if (byteRate == 0)
                        return null;
                    var available = Math.Min(size, stream.Length - offset - 8);
                    return TimeSpan.FromSeconds((double)available / byteRate);
                }
                offset += 8 + size + (size & 1);
            }
            return null;
        }
        #endregion

        #region MP4
        static bool IsMp4Box(string type) =>
            type == "ftyp" || type == "moov" || type == "mdat" || type == "free" || type == "wide" || type == "skip";

        /// <summary>The duration and time scale of the movie header (moov/mvhd).</summary>
        static TimeSpan? ReadMp4(Stream stream)
        {
            var moov = FindBox(stream, 0, stream.Length, "moov");
            if (moov == null)
                return null;
            var mvhd = FindBox(stream, moov.Value.start, moov.Value.end, "mvhd");
            if (mvhd == null)
                return null;

            stream.Seek(mvhd.Value.start, SeekOrigin.Begin);
            var body = new byte[32];
            var count = ReadFully(stream, body, 0, body.Length);
            if (count < 20)
                return null;

            uint timeScale;
            ulong duration;
            if (body[0] == 1)
            {
                if (count < 32)
                    return null;
                timeScale = BigEndian32(body, 20);
                duration = ((ulong)BigEndian32(body, 24) << 32) | BigEndian32(body, 28);
            }
            else
            {
                timeScale = BigEndian32(body, 12);
                duration = BigEndian32(body, 16);
            }
            if (timeScale == 0 || duration == uint.MaxValue || duration == ulong.MaxValue)
                return null;
            return TimeSpan.FromSeconds((double)duration / timeScale);
        }

        /// <summary>The body (start, end) of the first box of the type between start and end.</summary>
        static (long start, long end)? FindBox(Stream stream, long start, long end, string type)
        {
            foreach (var box in Boxes(stream, start, end))
            {
                if (box.type == type)
                    return (box.start, box.end);
            }
            return null;
        }

        /// <summary>The type and body (start, end) of each box between start and end.</summary>
        static IEnumerable<(string type, long start, long end)> Boxes(Stream stream, long start, long end)
        {
            var header = new byte[16];
            var offset = start;
            while (offset + 8 <= end)
            {
                stream.Seek(offset, SeekOrigin.Begin);
                if (ReadFully(stream, header, 0, 8) < 8)
                    yield break;
                long size = BigEndian32(header, 0);
                var headerSize = 8L;
                if (size == 1)
                {
                    if (ReadFully(stream, header, 8, 8) < 8)
                        yield break;
                    size = (long)(((ulong)BigEndian32(header, 8) << 32) | BigEndian32(header, 12));
                    headerSize = 16;
                }
                else if (size == 0)
                {
                    size = end - offset;
                }
                if (size < headerSize)
                    yield break;

                yield return (Ascii(header, 4, 4), offset + headerSize, Math.Min(offset + size, end));
                offset += size;
            }
        }

        /// <summary>
        /// The iTunes-style tags of MP4 media (moov/udta/meta/ilst), as FFmpeg reports them: a
        /// freeform item ("----") under its name, any other under its type, each with the text of
        /// its data. Empty for anything else.
        /// </summary>
        public static IReadOnlyDictionary<string, string> ReadTags(Stream stream)
        {
            var tags = new Dictionary<string, string>();
            try
            {
                var head = new byte[8];
                stream.Seek(0, SeekOrigin.Begin);
                if (ReadFully(stream, head, 0, 8) < 8 || !IsMp4Box(Ascii(head, 4, 4)))
                    return tags;
                var moov = FindBox(stream, 0, stream.Length, "moov");
                var udta = moov == null ? null : FindBox(stream, moov.Value.start, moov.Value.end, "udta");
                var meta = udta == null ? null : FindBox(stream, udta.Value.start, udta.Value.end, "meta");
                // meta is a full box: its items follow four bytes of version and flags.
                var ilst = meta == null ? null : FindBox(stream, meta.Value.start + 4, meta.Value.end, "ilst");
                if (ilst == null)
                    return tags;
                foreach (var item in Boxes(stream, ilst.Value.start, ilst.Value.end))
                {
                    var name = item.type == "----" ? BoxText(stream, item.start, item.end, "name", 4) : item.type;
                    // data: four bytes of type and four of locale before the value
                    var value = BoxText(stream, item.start, item.end, "data", 8);
                    if (name != null && value != null)
                        tags[name] = value;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is NotSupportedException || ex is ArgumentException || ex is OverflowException)
            {
            }
            return tags;
        }

        /// <summary>The UTF-8 text of the first box of the type between start and end, after skip bytes of its body.</summary>
        static string BoxText(Stream stream, long start, long end, string type, int skip)
        {
            var box = FindBox(stream, start, end, type);
            if (box == null || box.Value.end - box.Value.start < skip)
                return null;
            var text = new byte[box.Value.end - box.Value.start - skip];
            stream.Seek(box.Value.start + skip, SeekOrigin.Begin);
            return Encoding.UTF8.GetString(text, 0, ReadFully(stream, text, 0, text.Length));
        }
        #endregion

        #region MP3
        static readonly int[] Mpeg1Layer3Kbps = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
        static readonly int[] Mpeg2Layer3Kbps = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };
        static readonly int[][] SampleRates = { new[] { 11025, 12000, 8000 }, null, new[] { 22050, 24000, 16000 }, new[] { 44100, 48000, 32000 } };

        /// <summary>
        /// From the first MPEG layer III frame after any ID3v2 tag: the frame count of a
        /// Xing/Info header when there is one, else the audio bytes at the frame's bit rate.
        /// </summary>
        static TimeSpan? ReadMp3(Stream stream)
        {
            long audioStart = 0;
            var tag = new byte[10];
            stream.Seek(0, SeekOrigin.Begin);
            if (ReadFully(stream, tag, 0, 10) == 10 && Ascii(tag, 0, 3) == "ID3")
            {
                var size = (tag[6] & 0x7F) << 21 | (tag[7] & 0x7F) << 14 | (tag[8] & 0x7F) << 7 | (tag[9] & 0x7F);
                audioStart = 10 + size + ((tag[5] & 0x10) != 0 ? 10 : 0);
            }

            // The first frame header within a short distance of the tag.
            var window = new byte[8192];
            stream.Seek(audioStart, SeekOrigin.Begin);
            var count = ReadFully(stream, window, 0, window.Length);
            for (var i = 0; i + 4 <= count; i++)
            {
                if (window[i] != 0xFF || (window[i + 1] & 0xE0) != 0xE0)
                    continue;

                var version = (window[i + 1] >> 3) & 3;   // 3 MPEG1, 2 MPEG2, 0 MPEG2.5
                var layer = (window[i + 1] >> 1) & 3;     // 1 layer III
                var bitrateIndex = (window[i + 2] >> 4) & 0xF;
                var rateIndex = (window[i + 2] >> 2) & 3;
                if (version == 1 || layer != 1 || bitrateIndex == 0 || bitrateIndex == 15 || rateIndex == 3)
                    continue;

                var mono = ((window[i + 3] >> 6) & 3) == 3;
                var sampleRate = SampleRates[version][rateIndex];
                var samplesPerFrame = version == 3 ? 1152 : 576;
                var kbps = (version == 3 ? Mpeg1Layer3Kbps : Mpeg2Layer3Kbps)[bitrateIndex];

                var sideInfo = version == 3 ? (mono ? 17 : 32) : (mono ? 9 : 17);
                var xing = i + 4 + sideInfo;
                if (xing + 12 <= count)
                {
                    var id = Ascii(window, xing, 4);
                    if ((id == "Xing" || id == "Info") && (BigEndian32(window, xing + 4) & 1) != 0)
                    {
                        var frames = BigEndian32(window, xing + 8);
                        return TimeSpan.FromSeconds((double)frames * samplesPerFrame / sampleRate);
                    }
                }

                var audioBytes = stream.Length - (audioStart + i);
                return TimeSpan.FromSeconds(audioBytes * 8d / (kbps * 1000d));
            }
            return null;
        }
        #endregion

        #region Bytes
        static int ReadFully(Stream stream, byte[] buffer, int offset, int count)
        {
            var total = 0;
            while (total < count)
            {
                var read = stream.Read(buffer, offset + total, count - total);
                if (read <= 0)
                    break;
                total += read;
            }
            return total;
        }

        static string Ascii(byte[] bytes, int offset, int count) => Encoding.ASCII.GetString(bytes, offset, count);

        static uint BigEndian32(byte[] b, int i) => (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]);
        #endregion
    }
}
