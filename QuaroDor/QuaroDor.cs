/*
 * Wraps native libraries for a speech-evaluation engine, string and file encryption, the cursor
 * position and connectivity, and adds small regex, file and DPI helpers plus 7z extraction with
 * progress events. A review calls CreateEngine, then StartReview, which starts the engine with
 * ReviewCallBack, streams the audio file, stops the engine, and polls a static flag that the
 * callback sets before parsing the JSON the callback saved. That flag, the saved text and the
 * delegate are static, so reviews share them and must not overlap. CompressManager keeps
 * per-archive fields that its progress handler and path builder read during extraction.
 */
using ReviewInfo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SharpCompress.Readers;

namespace QuaroDor
{
    /// <summary>
    /// Two ints, X then Y, in struct order, so GetCursorPos can fill it directly.
    /// </summary>
    public struct MPoint
    {
        public MPoint(int x, int y)
        { X = x; Y = y; }

        public int X;
        public int Y;
    }
    public class Common
    {
        /// <summary>
        /// The native side passes the message as a byte array whose length comes from the fifth
        /// argument, size.
        /// </summary>
        public delegate int SkegnCallback(IntPtr usrdata, [MarshalAs(UnmanagedType.LPStr)] string id, int type,
           [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 4)] byte[] message, int size);

        /// <summary>
        /// Each native call writes its result into the StringBuilder, so the managed wrappers below
        /// size its capacity before calling.
        /// </summary>
        [DllImport("SolnoRoSecurity.dll", EntryPoint = "EncryptStr", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr EncryptString(int type, string text, bool isHex, StringBuilder outText);

        [DllImport("SolnoRoSecurity.dll", EntryPoint = "DecryptStr", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DecryptString(int type, string text, bool isHex, StringBuilder outText);

        [DllImport("SolnoRoSecurity.dll", EntryPoint = "AESEncryptStr", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr EncryptString(string key,string iv,string text, bool isHex, StringBuilder outText);

        [DllImport("SolnoRoSecurity.dll", EntryPoint = "AESDecryptStr", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DecryptString(string key,string iv,string text, bool isHex,StringBuilder outText);

        [DllImport("SolnoRoSecurity.dll", EntryPoint = "MD5EncryptStr", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr MD5EncryptString(string text,StringBuilder outText);

        [DllImport("wininet.dll")]
        public extern static bool InternetGetConnectedState(out int conState, int reder);

        [DllImport("SolnoRoSecurity.dll", EntryPoint = "EncryptLocalFile", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr EncryptFile(string fileName, StringBuilder outFileName);

        [DllImport("SolnoRoSecurity.dll", EntryPoint = "DecryptLocalFile", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr DecryptFile(string fileName, StringBuilder outFileName);

        /// <summary>
        /// Engine lifecycle: create once, then for each review start, feed audio chunks and stop,
        /// in that order.
        /// </summary>
        [DllImport("skegn.dll", EntryPoint = "skegn_new")]
        public static extern IntPtr CreateSkegn(string cfg);
        [DllImport("skegn.dll", EntryPoint = "skegn_start")]
        public static extern int StartSkegn(IntPtr engine, string param, byte[] id, [MarshalAs(UnmanagedType.FunctionPtr)]SkegnCallback callback, IntPtr usrdata);
        [DllImport("skegn.dll", EntryPoint = "skegn_feed")]
        public static extern int FeedSkegn(IntPtr engine, byte[] data, int size);
        [DllImport("skegn.dll", EntryPoint = "skegn_stop")]
        public static extern int StopSkegn(IntPtr engine);

        [DllImport("User32.dll")]
        private static extern bool GetCursorPos(out MPoint mpt);

        public static Point GetMousePoint()
        {
            MPoint mpt;
            GetCursorPos(out mpt);
            return new Point(mpt.X, mpt.Y);
        }

        /// <summary>
        /// Resets the saved result first, so text from an earlier review cannot be returned. Throws
        /// if the engine refuses to start.
        /// </summary>
        public static async Task<ReviewResultDataInfo> StartReview(IntPtr engine, string para, byte[] rId, string path)
        {
            resStr = "";
            // Kept in a static field so the delegate stays alive while native code may still call
            // it.
            callback = new SkegnCallback(ReviewCallBack);
            GCHandle gch = GCHandle.Alloc("this-is-usrdata");
            int r = StartSkegn(engine, para, rId, callback, GCHandle.ToIntPtr(gch));
            if (r != 0)
            {
                throw new Exception("start skegn failed");
            }
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                int len;
                byte[] buffer = new byte[4096];
                // Skips the first 44 bytes, the size of a canonical RIFF/WAVE header, so only
                // sample data is fed.
                fs.Seek(44, SeekOrigin.Begin);
                while ((len = fs.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // A failed feed stops sending, but the engine is still stopped and the result
                    // is still awaited.
                    r = FeedSkegn(engine, buffer, len);
                    if (r != 0)
                    {
                        Console.WriteLine($"feed failed");
                        break;
                    }
                }
            }
            StopSkegn(engine);

            // Waits until ReviewCallBack runs for any message type. The flag is then cleared so
            // the next review waits again.
            while (!isTest) { await Task.Delay(10); }//等到测评结束
            isTest = false;

            // If no type-1 message arrived, the caller gets an empty result object rather than
            // null.
            return string.IsNullOrEmpty(resStr) ? new ReviewResultDataInfo() : JsonConvert.DeserializeObject<ReviewResultDataInfo>(resStr);
        }

        public static IntPtr CreateEngine()
        {
           // Builds the engine config as compact JSON with two keys read through DecryptString and
           // cloud evaluation enabled.
           return CreateSkegn(new JObject()
            {
                ["appKey"] = DecryptString(0,"",true),
                ["secretKey"] = DecryptString(0, "", true),
                ["cloud"] = new JObject
                {
                    ["enable"] = 1
                }
            }.ToString(Formatting.None));
        }

        #region 加密与解密
        public static string EncryptString(int type,string text,bool isHex)
        {
            // Capacity is twice the input length, the size of hex output that is as long as the
            // input in bytes.
            StringBuilder encStr = new StringBuilder((text?.Length ?? 0) * 2);
            EncryptString(type, text??"", isHex, encStr);
            return encStr.ToString().Trim();
        }

        public static string DecryptString(int type, string text, bool isHex)
        {
            // Null input is sent as an empty string, and surrounding whitespace is trimmed from
            // the result.
            StringBuilder decStr = new StringBuilder((text?.Length ?? 0));
            DecryptString(type, text ?? "", isHex, decStr);
            return decStr.ToString().Trim();
        }

        public static string EncryptString(string key, string iv, string text, bool isHex)
        {
            // AES pads to whole 16-byte blocks, and hex takes two characters a byte.
            StringBuilder encStr = new StringBuilder(((text?.Length ?? 0) / 16 + 1) * 32);
            EncryptString(key,iv,text??"",isHex,encStr);
            return encStr.ToString().Trim();
        }

        public static string DecryptString(string key, string iv, string text, bool isHex,bool isDecPwdIv=false)
        {
            // With isDecPwdIv set, key and iv are first decrypted with type 0 in hex mode, then
            // used for the AES call.
            if (isDecPwdIv)
            {
                key = DecryptString(0, key, true);
                iv = DecryptString(0, iv, true);
            }
            StringBuilder decStr = new StringBuilder(text?.Length ?? 0);
            DecryptString(key,iv,text??"",isHex, decStr);
            return decStr.ToString().Trim();
        }

        public static async Task EncryptFile(string fileName,string outFile)
        {
            // The output name is passed in through the builder. The native return value is
            // ignored, and the task completes after a fixed one-second delay.
            StringBuilder encFile = new StringBuilder(outFile);
            EncryptFile(fileName,encFile);
            await Task.Delay(1000);
        }

        public static async Task DecryptFile(string fileName, string outFile)
        {
            StringBuilder decFile = new StringBuilder(outFile);
            DecryptFile(fileName, decFile);
            await Task.Delay(1000);
        }

        public static string MD5EncryptString(string text)
        {
            // 32 characters hold an MD5 digest written as hex, two characters for each of its 16
            // bytes.
            StringBuilder encText = new StringBuilder(32);
            MD5EncryptString(text??"",encText);
            return encText.ToString().Trim();
        }
        #endregion

        /// <summary>
        /// 检测网络是否有连接
        /// </summary>
        /// <returns></returns>
        public static bool CheckNetWorkConnection()
        {
            int connState;
            // Only the boolean result is returned; the connection flags in connState are
            // discarded.
            bool isConnected = InternetGetConnectedState(out connState, 0);


            return isConnected;
        }

        /// <summary>
        /// 删除某个文件夹
        /// </summary>
        /// <param name="path"></param>
        public static void DirectoryDelete(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// Returns the larger of the horizontal and vertical DPI, or 0 if the visual is not shown.
        /// For example, an M11 of 1.25 gives 96 × 1.25 = 120.
        /// </summary>
        public static double GetScreenDPI(Visual visual)
        {
            PresentationSource source = PresentationSource.FromVisual(visual);
            double nDpiX = 0.0;
            double nDpiY = 0.0;
            if (source != null)
            {
                nDpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11;
                nDpiY = 96.0 * source.CompositionTarget.TransformToDevice.M22;
            }
            return nDpiX >= nDpiY ? nDpiX : nDpiY;
        }

        /// <summary>
        /// 分隔字符串
        /// </summary>
        /// <param name="str"></param>
        /// <param name="patter"></param>
        /// <returns></returns>
        public static IEnumerable<string> SplitString(string str, string patter)
        {
            // Empty pieces are dropped, so splitting "a,,b" on "," yields "a" and "b".
            var strArray = Regex.Split(str, patter);

            return strArray?.Where(p => !string.IsNullOrEmpty(p));
        }

        public static bool IsMatchString(string str, string patter)
        {
            // The pattern is unanchored, so a match anywhere in str counts.
            if (Regex.IsMatch(str, patter))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Only a type-1 message is kept as the result text. Every message, of any type, ends the
        /// wait in StartReview.
        /// </summary>
        private static int ReviewCallBack(IntPtr usrdata, string id, int type, byte[] message, int size)
        {
            if (type == 1)
                resStr = Encoding.UTF8.GetString(message);

            isTest = true;
            return 0;
        }

        public static bool IsFileInUse(string fileName)
        {
            // Any failure to open the file exclusively, including a missing file or denied access,
            // is reported as in use.
            bool inUse = true;

            FileStream fs = null;
            try
            {
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read,
                FileShare.None);

                inUse = false;
            }
            catch
            { }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
            return inUse;//true表示正在使用,false没有使用  
        }

        /// <summary>
        /// 是否是标点或特殊符号
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsMarkSign(string str)
        {
            // True if at least one listed punctuation mark appears anywhere in str. For example,
            // "hi," matches.
            return Regex.IsMatch(str, @"[,，.。;；:：""“”!！?？……《》—]");
        }

        public static bool ValidateWord(string word)
        {
            // Requires a lowercase a–z first letter followed by at least three word characters.
            // "abcd" passes, while "abc" and "Abcd" fail.
            Regex regex = new Regex("^[a-z]\\w{3,}$");
            if (!string.IsNullOrEmpty(word))
            {
                if (regex.IsMatch(word))
                    return true;
            }

            return false;
        }

        private static SkegnCallback callback;
        private static volatile bool isTest = false;
        private static string resStr = "";
    }

    /// <summary>
    /// Used through the shared Manager instance. Extraction fields are set at the start of each
    /// archive and read by the progress handler and GetFileFullPath.
    /// </summary>
    public class CompressManager
    {
        public CompressManager()
        { }

        public static CompressManager Manager => manager;

        public event EventHandler<object> UnCompressProgress;
        public event EventHandler<object> UnCompressComplated;

        private static readonly CompressManager manager = new CompressManager();
        private string unCompressFileName = "";
        private string unComDir = "";

        private long totalFilesSize;
        private long compressFilesSize;

        /// <summary>
        /// Adds an entry's byte count only once it is fully read, then reports the rounded
        /// percentage. For example, 500,000 of 2,000,000 bytes gives 25. The progress argument is a
        /// boxed (int, string) tuple.
        /// </summary>
        private void ReaderEntryExtractionProgress(object sender, SharpCompress.Common.ReaderExtractionEventArgs<SharpCompress.Common.IEntry> e)
        {
            if (e.Item is SharpCompress.Archives.SevenZip.SevenZipArchiveEntry)
            {
                if (((e.Item as SharpCompress.Archives.SevenZip.SevenZipArchiveEntry).Archive.Entries?.Count() == 1 
                    && e.ReaderProgress?.PercentageRead >= 100) || (e.ReaderProgress!=null && e.ReaderProgress.PercentageReadExact>=100))
                    compressFilesSize += e.ReaderProgress.BytesTransferred;
            }

            int index = Convert.ToInt32(((double)compressFilesSize / totalFilesSize) * 100);
            UnCompressProgress?.Invoke(this, (index, unCompressFileName));

            // At 100 the counters reset, the handler detaches from the reader, and the completion
            // event carries the archive name without its extension.
            if (index >= 100)
            {
                compressFilesSize = 0;
                totalFilesSize = 0;
                (sender as SharpCompress.Readers.IReader).EntryExtractionProgress -= ReaderEntryExtractionProgress;
                UnCompressComplated?.Invoke(this, unCompressFileName);
            }
        }

        public void SevenZipUnCompress(string filePath, string name = "", bool isWantFileName = false)
        {
            // Names starting with "ms-" or "http" are treated as already downloaded, and the
            // archive is read from BaseDirectory\Download\name.
            string file = filePath.StartsWith("ms-") || filePath.StartsWith("http") || filePath.StartsWith("https")
                ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Download", name)
                : filePath;

            SevenZipUnCompress(new FileInfo(file), name, isWantFileName);
        }

        public void SevenZipUnCompress(FileInfo file, string name = "", bool isWantFileName = false)
        {
            try
            {
                if (file != null)
                {
                    using (SharpCompress.Archives.SevenZip.SevenZipArchive zip = SharpCompress.Archives.SevenZip.SevenZipArchive.Open(file))
                    {
                        // These fields must be set before extraction, because the progress handler
                        // and GetFileFullPath read them during it.
                        unComDir = file.DirectoryName;
                        unCompressFileName = Path.GetFileNameWithoutExtension(file.Name);
                        totalFilesSize = zip.TotalUncompressSize;
                        using (var reader = zip.ExtractAllEntries())
                        {
                            // Removing the handler before adding it keeps it from being attached
                            // twice.
                            reader.EntryExtractionProgress -= ReaderEntryExtractionProgress;
                            reader.EntryExtractionProgress += ReaderEntryExtractionProgress;
                            while (reader.MoveToNextEntry())
                            {
                                // Directory entries are skipped, and parent folders are created
                                // for each file written.
                                if (!reader.Entry.IsDirectory)
                                {
                                    string path = GetFileFullPath(reader.Entry.Key, name, isWantFileName);
                                    if (!string.IsNullOrEmpty(path))
                                    {
                                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                                        reader.WriteEntryToFile(path);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The caller learns of the failure, and the next archive counts its progress from zero.
                compressFilesSize = 0;
                throw;
            }
        }

        private string GetFileFullPath(string path, string name, bool isWantFileName)
        {
            // Drops the entry's extension and turns forward slashes into backslashes.
            var key = Path.ChangeExtension(path, null).Replace("/", "\\");
            // The folder is the archive's directory, or BaseDirectory\Download if none is set,
            // plus a subfolder named by name or by its MD5. For example, the key "audio/a1.mp3"
            // with name "L1", isWantFileName set and directory "D:\x" becomes "D:\x\L1\audio\a1".
            var dir=Path.Combine(string.IsNullOrEmpty(unComDir) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Download") : unComDir, isWantFileName?name:Common.MD5EncryptString(name));
            // Each entry goes to its own file in the folder; one whose key leads outside it is skipped.
            var full = Path.GetFullPath(Path.Combine(dir, key));
            return full.StartsWith(Path.GetFullPath(dir) + Path.DirectorySeparatorChar) ? full : "";
        }
    }
}
