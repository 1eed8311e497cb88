/*
 * Imports Windows' numeric-aware string comparison; negative, zero or positive results order the
 * two strings.
 */
using System.Runtime.InteropServices;

namespace Utils.PInvoke
{
    public static class Shlwapi
    {
        /// <summary>
        /// 按自然顺序比较文件名（2.png 在 10.png 之前）。
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrCmpLogicalW(string psz1, string psz2);
    }
}
