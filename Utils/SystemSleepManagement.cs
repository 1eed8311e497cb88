/*
 * Wraps SetThreadExecutionState. PreventSleep sets a continuous request that keeps the system, and
 * optionally the display, awake, and ResotreSleep clears it by sending the continuous flag alone.
 */
using System;
using System.Runtime.InteropServices;

namespace Utils
{
    /// <summary>
    /// 打印时阻止系统休眠，结束后恢复。
    /// </summary>
    public static class SystemSleepManagement
    {
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;
        private const uint ES_CONTINUOUS = 0x80000000;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        public static void PreventSleep(bool includeDisplay)
        {
            // With ES_CONTINUOUS the request stays in force until the next call, instead of only
            // resetting the idle timer once.
            uint flags = ES_CONTINUOUS | ES_SYSTEM_REQUIRED;
            if (includeDisplay)
            {
                flags |= ES_DISPLAY_REQUIRED;
            }
            SetThreadExecutionState(flags);
        }

        public static void ResotreSleep()
        {
            try
            {
                SetThreadExecutionState(ES_CONTINUOUS);
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
            }
        }
    }
}
