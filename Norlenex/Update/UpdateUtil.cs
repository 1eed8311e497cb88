using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using Utils;
using WPF.Windows;

namespace Norlenex.Update
{
    public static class UpdateUtil
    {
        /// <summary>
        /// 在后台向本地版本信息中的 UpdateUrl 查询最新版本，有新版本时提示下载地址；
        /// showAll 为 true 时也提示已是最新或检查失败
        /// </summary>
        public static void StartCheckUpdate(bool showAll)
        {
            Task.Run(() => CheckUpdate(showAll));
        }

        private static void CheckUpdate(bool showAll)
        {
            try
            {
                AppInfo local = AppManager.GetLocalAppInfo();
                AppInfo latest = GetLatestAppInfo(local);
                string message = null;
                if (latest == null || string.IsNullOrWhiteSpace(latest.VersionName))
                {
                    if (showAll)
                    {
                        message = ResourceUtil.GetString("Update.Failed");
                    }
                }
                else if (IsNewer(latest.VersionName, local.VersionName))
                {
                    message = string.Format(ResourceUtil.GetString("Update.NewVersion"), latest.VersionName, latest.DownloadUrl);
                }
                else if (showAll)
                {
                    message = ResourceUtil.GetString("Update.IsLatest");
                }
                if (message != null)
                {
                    UIAction.Run(() => CustomMessageBox.Show(message, MessageBoxButton.OK));
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
            }
        }

        private static AppInfo GetLatestAppInfo(AppInfo local)
        {
            if (local == null || string.IsNullOrWhiteSpace(local.UpdateUrl))
            {
                return null;
            }
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(5);
                    string json = client.GetStringAsync(local.UpdateUrl).GetAwaiter().GetResult();
                    return JsonUtil.Deserialize<AppInfo>(json);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
                return null;
            }
        }

        private static bool IsNewer(string latest, string current)
        {
            Version latestVersion;
            Version currentVersion;
            if (Version.TryParse(latest, out latestVersion) && Version.TryParse(current, out currentVersion))
            {
                return latestVersion > currentVersion;
            }
            return string.CompareOrdinal(latest, current) != 0;
        }
    }
}
