// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Print.Printers;
using Utils;

namespace Print
{
    /// <summary>
    /// Finds the virtual printers: each subfolder "&lt;class name&gt; &lt;name&gt;" of the printers folder
    /// (the environment variable TUBEMARKING_PRINTERS, else Printers in the program folder) is a
    /// connected printer of that class. The folder is polled once a second for printers that come
    /// or go.
    /// </summary>
    public class PrinterManager : IPrinterManager
    {
        private const int PollInterval = 1000;

        private readonly string _printersFolder;
        private readonly object _lock = new object();
        private readonly Dictionary<string, IPrinter> _printers = new Dictionary<string, IPrinter>(StringComparer.OrdinalIgnoreCase);
        private readonly Timer _timer;

        public PrinterManager()
        {
            _printersFolder = GetPrintersFolder();
            try
            {
                Directory.CreateDirectory(_printersFolder);
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
            }
            LogUtil.Info("Virtual printers folder: " + _printersFolder);
            // The printers present now are reported by GetPrinters, not as inserted.
            Scan(false);
            _timer = new Timer(new TimerCallback(Timer_Tick), null, PollInterval, PollInterval);
        }

        public event PrinterChangedEventHandler PrinterInserted;

        public event PrinterChangedEventHandler PrinterRemoved;

        /// <summary>
        /// The printers connected now. Changes found here are not raised as events, because the
        /// caller takes the whole list.
        /// </summary>
        public List<IPrinter> GetPrinters()
        {
            Scan(false);
            lock (_lock)
            {
                List<IPrinter> printers = new List<IPrinter>(_printers.Values);
                printers.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
                return printers;
            }
        }

        private static string GetPrintersFolder()
        {
            string folder = Environment.GetEnvironmentVariable("TUBEMARKING_PRINTERS");
            if (string.IsNullOrWhiteSpace(folder))
            {
                folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Printers");
            }
            return folder;
        }

        private void Timer_Tick(object state)
        {
            Scan(true);
        }

        /// <summary>
        /// Brings the known printers in line with the subfolders and, when raiseEvents is true,
        /// reports each change.
        /// </summary>
        private void Scan(bool raiseEvents)
        {
            List<IPrinter> inserted = new List<IPrinter>();
            List<IPrinter> removed = new List<IPrinter>();
            try
            {
                lock (_lock)
                {
                    string[] folders = Directory.Exists(_printersFolder) ? Directory.GetDirectories(_printersFolder) : new string[0];
                    HashSet<string> present = new HashSet<string>(folders, StringComparer.OrdinalIgnoreCase);
                    foreach (string path in new List<string>(_printers.Keys))
                    {
                        if (!present.Contains(path))
                        {
                            removed.Add(_printers[path]);
                            _printers.Remove(path);
                        }
                    }
                    foreach (string path in folders)
                    {
                        if (!_printers.ContainsKey(path))
                        {
                            IPrinter printer = CreatePrinter(path);
                            _printers.Add(path, printer);
                            inserted.Add(printer);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
            }

            if (!raiseEvents)
            {
                return;
            }
            foreach (IPrinter printer in removed)
            {
                LogUtil.Info("Printer removed: " + printer.Name);
                PrinterChangedEventHandler handler = PrinterRemoved;
                if (handler != null)
                {
                    handler(this, printer);
                }
            }
            foreach (IPrinter printer in inserted)
            {
                LogUtil.Info("Printer inserted: " + printer.Name);
                PrinterChangedEventHandler handler = PrinterInserted;
                if (handler != null)
                {
                    handler(this, printer);
                }
            }
        }

        /// <summary>
        /// The class is the folder name up to the first space; an unknown class gives a P800.
        /// The printer's Name is the whole folder name.
        /// </summary>
        private static IPrinter CreatePrinter(string path)
        {
            string name = Path.GetFileName(path);
            int space = name.IndexOf(' ');
            string className = space < 0 ? name : name.Substring(0, space);
            switch (className)
            {
                case "P900":
                    return new P900(path, name);
                case "NewP800":
                    return new NewP800(path, name);
                case "HalfNewP800":
                    return new HalfNewP800(path, name);
                case "NewNewP800":
                    return new NewNewP800(path, name);
                case "PT1020":
                    return new PT1020(path, name);
                case "P990":
                    return new P990(path, name);
                case "MaxTubeV":
                    return new MaxTubeV(path, name);
                default:
                    return new P800(path, name);
            }
        }
    }
}
