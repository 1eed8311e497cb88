// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
using System.Collections.Generic;

namespace Print
{
    public interface IPrinterManager
    {
        /// <summary>
        /// Raised on any thread when a printer is connected.
        /// </summary>
        event PrinterChangedEventHandler PrinterInserted;

        /// <summary>
        /// Raised on any thread when a printer is disconnected; the instance is the one reported before.
        /// </summary>
        event PrinterChangedEventHandler PrinterRemoved;

        List<IPrinter> GetPrinters();
    }
}
