/*
 * Static helpers for the UI: a DispatcherTimer factory, sentence normalization that splits
 * punctuation from words, English-word and mainland mobile-number checks, phone masking, and
 * saving a stream to disk. ReplaceAssignFormatString decides character by character and relies on
 * IsWordJoiner to keep apostrophes, hyphens and decimal points that sit inside a word.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace RalletraControl.Common
{
    /// <summary>
    /// 常用帮助方法
    /// </summary>
    public static class CommonHelper
    {
        #region 计时器
        /// <summary>
        /// 创建并立即启动一个计时器(在当前线程的 Dispatcher 上触发)
        /// </summary>
        /// <param name="action">每次触发执行的方法</param>
        /// <param name="seconds">间隔秒数</param>
        /// <param name="isOnce">true: 只触发一次(触发时先停止计时器); false: 一直重复, 由调用方 Stop</param>
        /// <returns>计时器</returns>
        public static DispatcherTimer CreateTimeKeeping(Action action, double seconds, bool isOnce = false)
        {
            // A negative interval is clamped to zero, and ticks run on the Dispatcher of the
            // calling thread.
            var timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(seconds > 0 ? seconds : 0)
            };
            timer.Tick += (sender, e) =>
            {
                // Stopping before the action runs lets the action start the same timer again if it
                // needs another tick.
                if (isOnce)
                {
                    timer.Stop();
                }
                action?.Invoke();
            };
            timer.Start();
            return timer;
        }
        #endregion

        #region 字符串处理
        /// <summary>
        /// 处理句子中的标点符号, 便于按空格分词:
        /// 单词内部的撇号与连字符(don't、well-known)和数字中的小数点保留在词内, 空白统一为一个空格
        /// </summary>
        /// <param name="str">句子</param>
        /// <param name="isKeepSign">true: 保留标点, 每个标点前后加空格成为单独的词("Hi, Tom." → "Hi , Tom .");
        /// false: 去掉标点("Hi, Tom." → "Hi Tom")</param>
        /// <returns>处理后的句子(首尾无空格); null 时为空字符串</returns>
        public static string ReplaceAssignFormatString(string str, bool isKeepSign = false)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            var sb = new StringBuilder(str.Length + 8);
            for (var i = 0; i < str.Length; i++)
            {
                var c = str[i];
                // Trace for "Hi, it's 3.5!" with isKeepSign false: the loop builds "Hi  it's 3.5
                // ", and collapsing plus Trim gives "Hi it's 3.5". With isKeepSign true, the
                // result is "Hi , it's 3.5 !".
                if (char.IsLetterOrDigit(c))
                {
                    sb.Append(c);
                }
                else if (char.IsWhiteSpace(c))
                {
                    sb.Append(' ');
                }
                else if (IsWordJoiner(str, i))
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append(' ');
                    if (isKeepSign)
                    {
                        sb.Append(c).Append(' ');
                    }
                }
            }
            // Every character was either kept or turned into a space, so only runs of spaces need
            // collapsing to leave single spaces between words.
            return Regex.Replace(sb.ToString(), " {2,}", " ").Trim();
        }

        /// <summary>
        /// 是否为英文单词: 由英文字母(及数字)组成, 可含词内的撇号或连字符, 如 "Tom"、"don't"、"well-known"、"12";
        /// 空白、标点与汉字都不是
        /// </summary>
        /// <param name="str">文本</param>
        /// <returns></returns>
        public static bool ValidateEnglishLetter(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            // Matches groups of ASCII letters or digits joined by single apostrophes (straight or
            // curly) or hyphens. "don't" matches, while "-a", "a--b" and "café" do not.
            return Regex.IsMatch(str, @"^[A-Za-z0-9]+(?:['’\-][A-Za-z0-9]+)*$");
        }

        /// <summary>
        /// 手机号码部分隐藏, 如 PhoneNumberEncipher("13812345678", 3, 7) → "138****5678"
        /// </summary>
        /// <param name="phone">手机号码</param>
        /// <param name="start">开始隐藏的位置(从 0 起, 含)</param>
        /// <param name="end">结束位置(不含)</param>
        /// <returns></returns>
        public static string PhoneNumberEncipher(string phone, int start, int end)
        {
            if (string.IsNullOrEmpty(phone))
            {
                return phone;
            }
            // Bounds are clamped, so for an 11-digit number, start -2 and end 20 become 0 and 11
            // and mask every digit. If start is not before end, the number is returned unchanged.
            start = Math.Max(0, start);
            end = Math.Min(phone.Length, end);
            if (start >= end)
            {
                return phone;
            }
            return phone.Substring(0, start) + new string('*', end - start) + phone.Substring(end);
        }

        /// <summary>
        /// 是否为中国大陆手机号码(11 位, 1 开头, 第二位为 3-9)
        /// </summary>
        /// <param name="mobile">手机号码</param>
        /// <returns></returns>
        public static bool ValidateMobilePhone(string mobile)
        {
            if (string.IsNullOrWhiteSpace(mobile))
            {
                return false;
            }
            // Trimming first allows surrounding spaces, but inner spaces or a +86 prefix fail.
            return Regex.IsMatch(mobile.Trim(), @"^1[3-9]\d{9}$");
        }
        #endregion

        #region 文件
        /// <summary>
        /// 把流的全部内容保存到文件(目录不存在时创建, 文件已存在时覆盖);
        /// 可定位的流从头读取, 读完后恢复原位置
        /// </summary>
        /// <param name="stream">流</param>
        /// <param name="filePath">文件路径</param>
        /// <returns>保存成功时为 true</returns>
        public static async Task<bool> SaveStreamToFile(Stream stream, string filePath)
        {
            if (stream == null || !stream.CanRead || string.IsNullOrEmpty(filePath))
            {
                return false;
            }
            // GetFullPath resolves a relative path against the current directory, so a bare file
            // name still yields a directory to check.
            var dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // The position is recorded before seeking so the finally block can restore it even
            // when the copy throws. The exception is not caught, so true means the copy finished.
            var position = stream.CanSeek ? stream.Position : 0;
            try
            {
                if (stream.CanSeek)
                {
                    stream.Seek(0, SeekOrigin.Begin);
                }
                using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    // ConfigureAwait(false) lets the rest of the method continue off the caller's
                    // thread.
                    await stream.CopyToAsync(fs).ConfigureAwait(false);
                }
                return true;
            }
            finally
            {
                if (stream.CanSeek)
                {
                    stream.Seek(position, SeekOrigin.Begin);
                }
            }
        }
        #endregion

        #region 内部方法
        /// <summary>
        /// 位置 i 的字符是否连接两边的词: 撇号、连字符在两个字母数字之间, 或小数点在两个数字之间
        /// </summary>
        private static bool IsWordJoiner(string str, int i)
        {
            // The first and last characters cannot join two words, and this check keeps str[i - 1]
            // and str[i + 1] inside the string.
            if (i == 0 || i == str.Length - 1)
            {
                return false;
            }
            var c = str[i];
            var prev = str[i - 1];
            var next = str[i + 1];
            if (c == '\'' || c == '’' || c == '-')
            {
                return char.IsLetterOrDigit(prev) && char.IsLetterOrDigit(next);
            }
            if (c == '.')
            {
                return char.IsDigit(prev) && char.IsDigit(next);
            }
            return false;
        }
        #endregion
    }
}
