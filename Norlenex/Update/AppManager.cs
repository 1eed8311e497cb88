using System;
using System.IO;
using Utils;

namespace Norlenex.Update
{
    public static class AppManager
    {
        /// <summary>
        /// 读程序目录下的 Data/AppInfo.json；没有或读不出时返回 null
        /// </summary>
        public static AppInfo GetLocalAppInfo()
        {
            try
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "AppInfo.json");
                if (!File.Exists(path))
                {
                    return null;
                }
                return JsonUtil.Deserialize<AppInfo>(File.ReadAllText(path));
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
                return null;
            }
        }
    }
}
