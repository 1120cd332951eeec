// Stand-in for the program's backend: the server side of the client's string encoding. It calls the same native
// SolnoRoSecurity.dll as the client (declared as in QuaroDor/QuaroDor.cs), so what the client
// encodes with EncryptStr(0, …, false) decodes here, and what this encodes the client decodes with DecryptStr.

using System.Runtime.InteropServices;
using System.Text;

namespace ValdaTor.Server
{
    /// <summary>
    /// 原生编码库 SolnoRoSecurity.dll 的文本编码(类型 0, 非十六进制)
    /// </summary>
    public static class SolnoRoSecurity
    {
        [DllImport("SolnoRoSecurity.dll", EntryPoint = "EncryptStr", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EncryptString(int type, string text, bool isHex, StringBuilder outText);

        [DllImport("SolnoRoSecurity.dll", EntryPoint = "DecryptStr", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DecryptString(int type, string text, bool isHex, StringBuilder outText);

        /// <summary>
        /// 编码, 同客户端的 QuaroDor.Common.EncryptString(0, text, false)
        /// </summary>
        public static string Encrypt(string text)
        {
            var outText = new StringBuilder((text?.Length ?? 0) * 2);
            EncryptString(0, text ?? "", false, outText);
            return outText.ToString().Trim();
        }

        /// <summary>
        /// 解码, 同客户端的 QuaroDor.Common.DecryptString(0, text, false)
        /// </summary>
        public static string Decrypt(string text)
        {
            var outText = new StringBuilder(text?.Length ?? 0);
            DecryptString(0, text ?? "", false, outText);
            return outText.ToString().Trim();
        }
    }
}
