/*
 * Parses colour strings, converts between DateTime and Unix timestamps, parses "min:sec.ms"
 * strings into TimeSpan, formats relative times, rounds midpoints away from zero, and splits,
 * matches or title-cases strings. The methods share no state. ToCalculateTime is built on
 * UnixTimeToDataTime. Most empty or null input returns a neutral value (Transparent,
 * TimeSpan.Zero, an empty sequence, false) rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace RalletraControl.Common
{
    /// <summary>
    /// 常用扩展方法
    /// </summary>
    public static class CommonExtension
    {
        #region 颜色
        /// <summary>
        /// 十六进制颜色字符串转颜色: "#AARRGGBB"、"#RRGGBB"、"#ARGB"、"#RGB"(# 可省略), 也接受颜色名(如 "White")
        /// </summary>
        /// <param name="hex">颜色字符串</param>
        /// <returns>颜色; 空字符串为透明</returns>
        public static Color StringToHexStringToColor(this string hex)
        {
            // Null, empty or whitespace-only input returns Transparent before any parsing.
            if (string.IsNullOrWhiteSpace(hex))
            {
                return Colors.Transparent;
            }
            var str = hex.Trim();
            // The leading "#" is optional. The regex accepts only 3, 4, 6 or 8 hex digits, and
            // anything else falls through to the colour-name converter with the trimmed string.
            var digits = str.StartsWith("#") ? str.Substring(1) : str;
            if (Regex.IsMatch(digits, "^([0-9A-Fa-f]{3}|[0-9A-Fa-f]{4}|[0-9A-Fa-f]{6}|[0-9A-Fa-f]{8})$"))
            {
                // A 4-digit short form such as "8F80" becomes "88FF8800", which already carries
                // alpha.
                if (digits.Length <= 4)
                {
                    // 简写: 每位重复一次, 如 "F80" → "FF8800"
                    digits = string.Concat(digits.Select(c => new string(c, 2)));
                }
                // Six digits have no alpha, so prefixing "FF" makes them opaque, e.g. "FF8800"
                // becomes "FFFF8800".
                if (digits.Length == 6)
                {
                    digits = "FF" + digits;
                }
                var value = uint.Parse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                // The value is packed as AARRGGBB, and each shift plus byte cast takes one
                // channel: 0xFFFF8800 gives A=255, R=255, G=136, B=0.
                return Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
            }
            // 颜色名(如 "Transparent"); 无法识别时抛出 FormatException
            return (Color)ColorConverter.ConvertFromString(str);
        }
        #endregion

        #region 时间
        /// <summary>
        /// 时间转 Unix 时间戳(未指定 Kind 的时间按本地时间处理)
        /// </summary>
        /// <param name="dateTime">时间</param>
        /// <param name="isMilliseconds">true: 毫秒; false: 秒</param>
        /// <returns></returns>
        public static long DateTimeToUnixTime(this DateTime dateTime, bool isMilliseconds = false)
        {
            // Only Utc keeps its kind. Both Local and Unspecified are read as local time, so the
            // machine's offset is taken off.
            var offset = dateTime.Kind == DateTimeKind.Utc ? new DateTimeOffset(dateTime) : new DateTimeOffset(DateTime.SpecifyKind(dateTime, DateTimeKind.Local));
            return isMilliseconds ? offset.ToUnixTimeMilliseconds() : offset.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Unix 时间戳转本地时间
        /// </summary>
        /// <param name="unixTime">时间戳</param>
        /// <param name="isMilliseconds">true: 时间戳为毫秒; false: 秒</param>
        /// <returns></returns>
        public static DateTime UnixTimeToDataTime(this long unixTime, bool isMilliseconds = false)
        {
            var offset = isMilliseconds ? DateTimeOffset.FromUnixTimeMilliseconds(unixTime) : DateTimeOffset.FromUnixTimeSeconds(unixTime);
            // LocalDateTime shifts the UTC instant into the machine's time zone, so one timestamp
            // can show different wall-clock times on different machines.
            return offset.LocalDateTime;
        }

        /// <summary>
        /// 时间字符串 "分:秒.毫秒" 转时间段, 如 "01:02.005" → 62005 毫秒;
        /// 也接受 "秒.毫秒" 与 "时:分:秒.毫秒", 小数部分按秒的小数计("1:02.5" 为 62.5 秒)
        /// </summary>
        /// <param name="time">时间字符串</param>
        /// <returns>时间段; 空或无法识别时为 0</returns>
        public static TimeSpan ConvertMinSecMilTimeString(this string time)
        {
            if (string.IsNullOrWhiteSpace(time))
            {
                return TimeSpan.Zero;
            }
            // A comma is accepted as the decimal separator, and splitting on ':' allows at most
            // hours, minutes and seconds.
            var parts = time.Trim().Replace(',', '.').Split(':');
            if (parts.Length > 3)
            {
                return TimeSpan.Zero;
            }
            // Only the last part may carry a fraction. AllowDecimalPoint permits no sign, so a
            // negative value returns zero.
            if (!decimal.TryParse(parts[parts.Length - 1], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var seconds))
            {
                return TimeSpan.Zero;
            }
            decimal total = seconds;
            decimal unit = 60;
            // Parts are read from right to left, and the unit grows by 60 at each step:
            // "1:02:03.5" gives 3.5 + 2*60 + 1*3600 = 3723.5 seconds.
            for (var i = parts.Length - 2; i >= 0; i--)
            {
                // NumberStyles.None accepts plain digits only. An empty part, as in ":05", fails
                // to parse, so the whole result is zero.
                if (!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out var value))
                {
                    return TimeSpan.Zero;
                }
                total += value * unit;
                unit *= 60;
            }
            // Seconds are scaled to milliseconds and rounded away from zero in decimal before the
            // conversion to double, so "0.0005" gives 1 ms.
            return TimeSpan.FromMilliseconds((double)Math.Round(total * 1000, MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// Unix 时间戳(秒)转为距今的时间说明: 1 分钟内 "刚刚", 1 小时内 "x分钟前", 24 小时内 "x小时前",
        /// 更早的今年内为 "MM-dd HH:mm", 往年为 "yyyy-MM-dd"
        /// </summary>
        /// <param name="unixTime">时间戳(秒)</param>
        /// <returns></returns>
        public static string ToCalculateTime(this long unixTime)
        {
            var time = unixTime.UnixTimeToDataTime(false);
            var now = DateTime.Now;
            // A future timestamp gives a negative span, which is under one minute, so it shows as
            // "刚刚".
            var span = now - time;
            if (span.TotalMinutes < 1)
            {
                return "刚刚";
            }
            if (span.TotalHours < 1)
            {
                // The cast truncates, so 59.9 minutes shows "59分钟前" and 90 minutes reaches the
                // hour branch as "1小时前".
                return $"{(int)span.TotalMinutes}分钟前";
            }
            if (span.TotalHours < 24)
            {
                return $"{(int)span.TotalHours}小时前";
            }
            // The comparison uses calendar years, so anything more than 24 hours old from last
            // year shows the full date.
            return time.Year == now.Year ? time.ToString("MM-dd HH:mm") : time.ToString("yyyy-MM-dd");
        }
        #endregion

        #region 数值
        /// <summary>
        /// 四舍五入(中点远离 0: 2.5 → 3, -2.5 → -3, 2.675 保留两位 → 2.68)
        /// </summary>
        /// <param name="value">数值</param>
        /// <param name="digits">保留小数位数</param>
        /// <returns></returns>
        public static double ChinaRound(this double value, int digits)
        {
            // Digits are clamped to 0..15 because Math.Round on double throws outside that range,
            // so -1 or 20 never throws.
            digits = Math.Max(0, Math.Min(15, digits));
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }
            // 十进制下取舍, 避免 2.675 这类在二进制中略小于中点的数被舍掉
            if (Math.Abs(value) < 7.9e27)
            {
                // The bound keeps the cast to decimal inside decimal's range. Larger magnitudes
                // are rounded as double instead.
                return (double)Math.Round((decimal)value, digits, MidpointRounding.AwayFromZero);
            }
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }
        #endregion

        #region 字符串
        /// <summary>
        /// 按正则分隔字符串并去掉空项(正则含分组时, 分组匹配的内容也作为一项保留)
        /// </summary>
        /// <param name="str">字符串</param>
        /// <param name="pattern">正则</param>
        /// <returns></returns>
        public static IEnumerable<string> SplitString(this string str, string pattern)
        {
            if (string.IsNullOrEmpty(str))
            {
                // Null or empty input returns an empty sequence, not null, so callers can
                // enumerate the result directly.
                return Enumerable.Empty<string>();
            }
            if (string.IsNullOrEmpty(pattern))
            {
                return new[] { str };
            }
            // Empty pieces come from adjacent or edge matches, so ",a,,b" split on "," gives "a"
            // and "b". ToList keeps the split from running again on each enumeration.
            return Regex.Split(str, pattern).Where(p => !string.IsNullOrEmpty(p)).ToList();
        }

        /// <summary>
        /// 字符串是否匹配正则
        /// </summary>
        /// <param name="str">字符串</param>
        /// <param name="pattern">正则</param>
        /// <returns></returns>
        public static bool IsMatchString(this string str, string pattern)
        {
            if (str == null || pattern == null)
            {
                return false;
            }
            // Regex.IsMatch throws ArgumentException for a malformed pattern.
            return Regex.IsMatch(str, pattern);
        }

        /// <summary>
        /// 是否为可听写的单词: 小写英文字母开头, 共 4 个以上的字母数字(与 QuaroDor.Common.ValidateWord 同一规则)
        /// </summary>
        /// <param name="word">单词</param>
        /// <returns></returns>
        public static bool ValidateWord(this string word)
        {
            if (string.IsNullOrEmpty(word))
            {
                return false;
            }
            // \w also matches underscores and non-ASCII letters, so "a_b1" passes. The total
            // length must be at least 4.
            return Regex.IsMatch(word, @"^[a-z]\w{3,}$");
        }

        /// <summary>
        /// 每个单词首字母大写, 其余小写, 如 "hELLO world" → "Hello World"
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns>null 时为 null</returns>
        public static string ToTitleCase(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            // Lowercasing first is needed because ToTitleCase leaves all-caps words unchanged, so
            // "HELLO" would otherwise stay "HELLO".
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(str.ToLowerInvariant());
        }
        #endregion
    }
}
