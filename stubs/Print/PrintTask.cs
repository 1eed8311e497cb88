// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
namespace Print
{
    public class PrintTask
    {
        private readonly IPrinter _selectedPrinter;
        private readonly PrintItem _printItem;
        private readonly object _syncRoot = new object();
        private volatile PrintTaskState _state = PrintTaskState.Waiting;
        private PrinterError? _printerError;
        private int _printedPageCount;

        internal PrintTask(IPrinter selectedPrinter, PrintItem printItem)
        {
            _selectedPrinter = selectedPrinter;
            _printItem = printItem;
        }

        /// <summary>
        /// Raised on the thread that changes the state, only when it really changes.
        /// </summary>
        public event PrintTaskStateChangedEventHandler StateChanged;

        /// <summary>
        /// Raised on the worker thread after each label.
        /// </summary>
        public event PrintProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Setting Paused makes the worker stop before the next label.
        /// </summary>
        public PrintTaskState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    PrintTaskStateChangedEventHandler handler = StateChanged;
                    if (handler != null)
                    {
                        handler(this, value);
                    }
                }
            }
        }

        /// <summary>
        /// Null until the task ends; set before the state turns to Fault.
        /// </summary>
        public PrinterError? PrinterError
        {
            get { return _printerError; }
            internal set { _printerError = value; }
        }

        public PrintItem PrintItem
        {
            get { return _printItem; }
        }

        public int PrintedPageCount
        {
            get { return _printedPageCount; }
        }

        public IPrinter SelectedPrinter
        {
            get { return _selectedPrinter; }
        }

        /// <summary>
        /// Must be set before the task is handed to IPrinter.Do.
        /// </summary>
        public GetPrintImageHandler GetPrintImageHandler { get; set; }

        /// <summary>
        /// Guards IsRunning and the check for Paused between labels.
        /// </summary>
        internal object SyncRoot
        {
            get { return _syncRoot; }
        }

        /// <summary>
        /// True while a worker thread owns the task.
        /// </summary>
        internal bool IsRunning { get; set; }

        /// <summary>
        /// The job folder, created with the first label and kept when the task is resumed.
        /// </summary>
        internal string JobFolder { get; set; }

        internal void OnLabelPrinted()
        {
            _printedPageCount++;
            PrintProgressChangedEventHandler handler = ProgressChanged;
            if (handler != null)
            {
                handler(this, _printedPageCount);
            }
        }
    }
}
