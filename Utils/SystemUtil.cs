using System;

namespace Utils
{
    public static class SystemUtil
    {
        /// <summary>
        /// 是否为 Windows XP (NT 5.x)。
        /// </summary>
        public static bool IsXp()
        {
            return OperatingSystem.IsWindows() && Environment.OSVersion.Version.Major == 5;
        }
    }
}
