/*
 * Looks up a string in the application resources and falls back to the key.
 */
using System.Windows;

namespace Utils
{
    public static class ResourceUtil
    {
        /// <summary>
        /// 取应用程序资源中的字符串，找不到时返回键本身，从不返回 null。
        /// </summary>
        public static string GetString(string key)
        {
            if (string.IsNullOrEmpty(key) || Application.Current == null)
            {
                return key ?? string.Empty;
            }
            object value = null;
            // The lookup goes through UIAction.Run, so it happens on the UI thread even when
            // called from a worker; a resource that is not a string comes back through ToString.
            UIAction.Run(() => value = Application.Current.TryFindResource(key));
            return value == null ? key : value.ToString();
        }
    }
}
