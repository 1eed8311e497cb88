// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
namespace Print
{
    public interface IPrinter
    {
        string Name { get; }

        /// <summary>
        /// Identifies the device; here the printer's folder.
        /// </summary>
        string VPath { get; }

        /// <summary>
        /// Margin in mm for a new document of this printer's series.
        /// </summary>
        double DefaultMargin { get; }

        /// <summary>
        /// Pack URI of the printer's icon.
        /// </summary>
        string IconPath { get; }

        bool IsOnline { get; }

        PrintTask CreatePrintTask(PrintItem item);

        /// <summary>
        /// Returns at once; the task prints on a worker thread.
        /// </summary>
        void Do(PrintTask task);

        /// <summary>
        /// Resumes a Paused or Fault task from the first label not yet printed.
        /// </summary>
        void ContinueTask(PrintTask task);
    }
}
