// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using Utils;

namespace Print.Printers
{
    /// <summary>
    /// A printer whose device is a folder: each task writes its labels as numbered PNG files and a
    /// job.json into a new job folder inside it.
    /// </summary>
    public abstract class FolderPrinter : IPrinter
    {
        private readonly string _vPath;
        private readonly string _name;

        protected FolderPrinter(string vPath, string name)
        {
            _vPath = vPath;
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public string VPath
        {
            get { return _vPath; }
        }

        public abstract double DefaultMargin { get; }

        public abstract string IconPath { get; }

        public bool IsOnline
        {
            get { return Directory.Exists(_vPath); }
        }

        public PrintTask CreatePrintTask(PrintItem item)
        {
            return new PrintTask(this, item);
        }

        public void Do(PrintTask task)
        {
            Start(task, PrintTaskState.Waiting);
        }

        public void ContinueTask(PrintTask task)
        {
            // A task that ended in Fault goes on as a paused one does.
            Start(task, task.State == PrintTaskState.Fault ? PrintTaskState.Fault : PrintTaskState.Paused);
        }

        /// <summary>
        /// Sets Ready on the caller's thread and starts a worker, unless one still owns the task
        /// (it was paused in the middle of a label); that one then simply goes on. An earlier error
        /// is cleared.
        /// </summary>
        private void Start(PrintTask task, PrintTaskState expectedState)
        {
            lock (task.SyncRoot)
            {
                if (task.State != expectedState)
                {
                    return;
                }
                task.PrinterError = null;
                task.State = PrintTaskState.Ready;
                if (task.IsRunning)
                {
                    return;
                }
                task.IsRunning = true;
            }
            Thread thread = new Thread(new ThreadStart(() =>
            {
                Run(task);
            }));
            thread.IsBackground = true;
            thread.Start();
        }

        private void Run(PrintTask task)
        {
            List<ParagraphIndexInfo> labels = task.PrintItem.Paragraphs;
            while (true)
            {
                lock (task.SyncRoot)
                {
                    if (task.State == PrintTaskState.Paused)
                    {
                        task.IsRunning = false;
                        return;
                    }
                    if (task.PrintedPageCount >= labels.Count)
                    {
                        task.IsRunning = false;
                        break;
                    }
                }

                PrinterError error = PrintLabel(task, labels[task.PrintedPageCount]);
                if (error != PrinterError.Success)
                {
                    lock (task.SyncRoot)
                    {
                        task.IsRunning = false;
                        task.PrinterError = error;
                        task.State = PrintTaskState.Fault;
                    }
                    return;
                }
                task.OnLabelPrinted();
            }
            task.PrinterError = PrinterError.Success;
            task.State = PrintTaskState.OK;
        }

        private PrinterError PrintLabel(PrintTask task, ParagraphIndexInfo info)
        {
            if (!IsOnline)
            {
                LogUtil.Info("Printer folder is gone: " + _vPath);
                return PrinterError.Offline;
            }

            Bitmap bitmap = null;
            try
            {
                if (task.GetPrintImageHandler != null)
                {
                    bitmap = task.GetPrintImageHandler(info);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
            }
            if (bitmap == null)
            {
                LogUtil.Info(string.Format("No image for label {0} (paragraph {1}).", task.PrintedPageCount + 1, info.Index));
                return PrinterError.ImageMissing;
            }

            try
            {
                if (task.JobFolder == null)
                {
                    task.JobFolder = Path.Combine(_vPath, "Job_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff"));
                }
                // Made again after the printer folder was removed and put back.
                Directory.CreateDirectory(task.JobFolder);
                bitmap.Save(Path.Combine(task.JobFolder, GetImageFileName(task.PrintedPageCount)), ImageFormat.Png);
                WriteJobFile(task);
                return PrinterError.Success;
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
                return PrinterError.WriteFailed;
            }
            finally
            {
                bitmap.Dispose();
            }
        }

        private static string GetImageFileName(int labelIndex)
        {
            return (labelIndex + 1).ToString("0000") + ".png";
        }

        /// <summary>
        /// Rewrites job.json with the settings and the labels printed so far, the current one included.
        /// </summary>
        private void WriteJobFile(PrintTask task)
        {
            PrintItem item = task.PrintItem;
            List<object> labels = new List<object>();
            for (int i = 0; i <= task.PrintedPageCount; i++)
            {
                ParagraphIndexInfo info = item.Paragraphs[i];
                labels.Add(new
                {
                    File = GetImageFileName(i),
                    Index = info.Index,
                    SerialNumberIndex = info.SerialNumberIndex,
                    SplitLineLength = info.SplitLineLength,
                    SplitLineOffset = info.SplitLineOffset
                });
            }
            object job = new
            {
                Printer = GetType().Name,
                PrinterName = _name,
                Density = item.Density,
                Material = item.Material.ToString(),
                HalfCutMode = item.HalfCutMode.ToString(),
                HalfCutDepth = item.HalfCutDepth,
                MarginLeft = item.MarginLeft,
                MarginTop = item.MarginTop,
                LabelCount = item.Paragraphs.Count,
                Labels = labels
            };
            File.WriteAllText(Path.Combine(task.JobFolder, "job.json"), JsonUtil.ToJsonString(job));
        }
    }
}
