namespace Norlenex.Update
{
    /// <summary>
    /// 程序的版本信息，本地的在 Data/AppInfo.json，最新的由更新服务以同样的格式返回
    /// </summary>
    public class AppInfo
    {
        public string VersionName { get; set; }

        /// <summary>
        /// 更新服务的地址
        /// </summary>
        public string UpdateUrl { get; set; }

        /// <summary>
        /// 新版本的下载地址
        /// </summary>
        public string DownloadUrl { get; set; }
    }
}
