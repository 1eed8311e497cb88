/*
 * Gives the TubeMarking folder under the user's temp path, creating it only on request.
 */
using System.IO;

namespace Utils
{
    public static class EnvironmentUtil
    {
        /// <summary>
        /// 文档使用的临时目录（%TEMP%\TubeMarking），create 为 true 时目录不存在则创建。
        /// </summary>
        public static string GetDocTempDir(bool create)
        {
            string dir = Path.Combine(Path.GetTempPath(), "TubeMarking");
            // With create false, the path is returned whether or not the folder exists.
            if (create && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }
    }
}
