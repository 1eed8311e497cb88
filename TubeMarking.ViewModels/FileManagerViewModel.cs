/*
 * Keeps the application's lists of recently opened files and directories as one shared instance,
 * and stores each list as JSON in the Data folder beside the executable. The static constructor
 * sets the record file names and then builds the instance. Its constructor loads both lists before
 * it subscribes to their change events, so loading never writes back. After that, each change to
 * either collection saves that whole list. ReadFile records a path after a successful read through
 * AddLatestFile, which moves the file and its directory to the front of their lists;
 * GetLatestDirectory then offers the newest directory, or a default Files folder under Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using TubeMarking.ViewModels;
using Utils;
using Utils.MVVM;

namespace TubeMarking.ViewModels
{
    public class FileManagerViewModel : ObservableObject
    {
        private static readonly string LastestFilesRecordFileName;
        private static readonly string LastestDirectorysRecordFileName;

        /// <summary>
        /// The names are assigned before the instance is built because the constructor's loading
        /// combines them into paths, and Path.Combine throws on a null argument.
        /// </summary>
        static FileManagerViewModel()
        {
            LastestFilesRecordFileName = "LatestFiles.json";
            LastestDirectorysRecordFileName = "LatestDirectorys.json";
            Instance = new FileManagerViewModel();
        }

        private FileManagerViewModel()
        {       
            LatestFiles = new ObservableCollection<string>();
            LatestDirectorys = new ObservableCollection<string>();
            LoadLatestDirectorys();
            LoadLatestFiles();
            LatestFiles.CollectionChanged += LatestFiles_CollectionChanged;
            LatestDirectorys.CollectionChanged += LatestDirectorys_CollectionChanged;
        }

        /// <summary>
        /// Fires once per Remove, Insert or RemoveAt that changes the list, so a single
        /// AddLatestFile call can rewrite the record file several times.
        /// </summary>
        private void LatestDirectorys_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SaveLatestDirectorys();
        }

        private void LatestFiles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SaveLatestFiles();
        }

        /// <summary>
        /// 实例
        /// </summary>
        public static FileManagerViewModel Instance { get; private set; }

        /// <summary>
        /// 最近的文件
        /// </summary>
        public ObservableCollection<string> LatestFiles { get; private set; }

        /// <summary>
        /// 最近的目录
        /// </summary>
        public ObservableCollection<string> LatestDirectorys { get; private set; }

        /// <summary>
        /// 加载最近使用文件
        /// </summary>
        private void LoadLatestFiles()
        {
            var filePath = GetRecordFilePath();
            // Clear runs before the existence check, so a missing record file leaves the list
            // empty; a JSON null does the same through the early return below.
            LatestFiles.Clear();
            if (File.Exists(filePath))
            {
                var jsonString = File.ReadAllText(filePath, Encoding.UTF8);
                var files = JsonUtil.Deserialize<List<string>>(jsonString);
                if (files == null) return;
                foreach (var filePath1 in files)
                {
                    // Duplicate entries in the record are kept once, in first-seen order; no
                    // MaxFileRecordCount cap is applied here, only in AddLatestFile.
                    if (!LatestFiles.Contains(filePath1))
                        LatestFiles.Add(filePath1);
                }
            }
        }

        /// <summary>
        /// 加载最近使用路径
        /// </summary>
        private void LoadLatestDirectorys()
        {
            // Same steps as LoadLatestFiles, applied to the directory record.
            var filePath = GetDirectoryRecordsFilePath();
            LatestDirectorys.Clear();
            if (File.Exists(filePath))
            {
                var jsonString = File.ReadAllText(filePath, Encoding.UTF8);
                var directorys = JsonUtil.Deserialize<List<string>>(jsonString);
                if (directorys == null) return;
                foreach (var directorys1 in directorys)
                {
                    if (!LatestDirectorys.Contains(directorys1))
                        LatestDirectorys.Add(directorys1);
                }
            }
        }

        /// <summary>
        /// 保存最近的文件
        /// </summary>
        private void SaveLatestFiles()
        {
            var filePath = GetRecordFilePath();
            var jsonString = JsonUtil.ToJsonString(LatestFiles);
            // The record file's directory is the Data folder, which is created on the first save
            // if it does not exist yet.
            var dirName = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(dirName))
                Directory.CreateDirectory(dirName);

            File.WriteAllText(filePath, jsonString, Encoding.UTF8);
        }

        /// <summary>
        /// 保存最近的文件路径
        /// </summary>
        private void SaveLatestDirectorys()
        {
            var filePath =GetDirectoryRecordsFilePath();
            var jsonString = JsonUtil.ToJsonString(LatestDirectorys);
            var dirName = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(dirName))
                Directory.CreateDirectory(dirName);

            File.WriteAllText(filePath, jsonString, Encoding.UTF8);
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="filePath">目标文件路径</param>
        /// <param name="content">文件内容</param>
        public void SaveFile(string filePath, string content)
        {
            // Missing parent directories of the target are created first; an existing file is
            // overwritten with UTF-8 text.
            var fileInfo = new FileInfo(filePath);
            if (!fileInfo.Directory.Exists)
            {
                Directory.CreateDirectory(fileInfo.Directory.FullName);
            }
            File.WriteAllText(filePath, content, Encoding.UTF8);
        }

        /// <summary>
        /// 读取文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="isRecorded">whether the path joins the recent lists</param>
        public string ReadFile(string filePath, bool isRecorded = true)
        {
            // An empty string is returned both when the file is missing and when reading fails, so
            // callers cannot tell an empty file from an error. Only a successful read of a
            // recorded file adds the path to the recent lists.
            if (File.Exists(filePath))
                try
                {
                    var content = File.ReadAllText(filePath, Encoding.UTF8);
                    if (isRecorded)
                        AddLatestFile(filePath);
                    return content;
                }
                catch (Exception ex)
                {
                    LogUtil.Log(ex, "");
                }
            return string.Empty;
        }

        /// <summary>
        /// Upper bound on LatestFiles only; LatestDirectorys has no count limit.
        /// </summary>
        public const int MaxFileRecordCount = 10;

        /// <summary>
        /// 添加打开过的文件
        /// </summary>
        /// <param name="filePath"></param>
        public  void AddLatestFile(string filePath)
        {
            UIAction.Run(() =>
            {
                // Remove followed by Insert at 0 moves an existing entry to the front instead of
                // duplicating it: with [a, b, c], adding b gives [b, a, c].
                LatestFiles.Remove(filePath);
                LatestFiles.Insert(0, filePath);
                // At most one entry is added per call, so dropping the last item once brings the
                // count back to 10.
                if (LatestFiles.Count > MaxFileRecordCount)
                {
                    LatestFiles.RemoveAt(LatestFiles.Count - 1);
                }
                // The file's directory gets the same move-to-front step, with no limit on how many
                // directories build up.
                var dirName = Path.GetDirectoryName(filePath);
                LatestDirectorys.Remove(dirName);
                LatestDirectorys.Insert(0, dirName);
            });
        }       

        /// <summary>
        /// 获取默认的打开文件目录
        /// </summary>
        /// <returns></returns>
        public string GetDefaultDirectory()
        {
            // The folder is BaseDirectory\Data\Files and is created if missing before the path is
            // returned.
            var dirName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Files");
            if (!Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
            }
            return dirName;
        }

        /// <summary>
        /// 获取最近打开过的目录
        /// </summary>
        /// <returns></returns>
        public string GetLatestDirectory()
        {
            // The newest directory sits at index 0 because AddLatestFile inserts there; the stored
            // path is returned without checking that it still exists.
            if (LatestDirectorys.Count > 0)
            {
                return LatestDirectorys.First();
            }
            else return GetDefaultDirectory();
        }

        /// <summary>
        /// Both record files sit in the Data folder beside the executable, which is also the parent
        /// of the default Files directory.
        /// </summary>
        private string GetRecordFilePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "Data", LastestFilesRecordFileName);
        }

        private string GetDirectoryRecordsFilePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "Data", LastestDirectorysRecordFileName);
        }
    }
}
