/*
 * Wraps a running PrintTask for display and turns its state, printer error and page progress into
 * bindable text and counts. The constructor hooks the task's StateChanged and ProgressChanged
 * events. Each handler only raises property-change notifications, so the view then re-reads
 * Description, IsPrinting or PrintedCount from the task itself. The pause and continue commands
 * act on the task, or on its printer, directly.
 */
using System;
using Utils.MVVM;
using Print;
using Utils;
using System.Windows.Input;
using System.Windows;

namespace TubeMarking.ViewModels
{
    public class PrintTaskViewModel : ObservableObject
    {
        public PrintTaskViewModel(PrintTask task)
        {
            PrintTask = task;

            PrintTask.StateChanged += new PrintTaskStateChangedEventHandler(PrintTask_StateChanged);
            PrintTask.ProgressChanged += new PrintProgressChangedEventHandler(PrintTask_ProgressChanged);
        }

        private void PrintTask_ProgressChanged(PrintTask sender, int printedPageCount)
        {
            OnPropertyChanged(() => PrintedCount);
        }

        private void PrintTask_StateChanged(PrintTask sender, PrintTaskState newState)
        {
            OnPropertyChanged(() => Description);
            OnPropertyChanged(() => IsPrinting);
        }

        public PrintTask PrintTask { get; private set; }

        public bool IsPrinting
        {
            get { return PrintTask.State == PrintTaskState.Printing; }
        }

        public string Description
        {
            get
            {
                // Any printer error other than Success takes precedence over the task state; its
                // text is looked up under "PrinterError." followed by the enum member's name.
                if (PrintTask.PrinterError != null && PrintTask.PrinterError != PrinterError.Success)
                    return GetStringFromResource("PrinterError." + Enum.GetName(typeof(PrinterError), PrintTask.PrinterError.Value));

                switch (PrintTask.State)
                {
                    case PrintTaskState.Waiting:
                        return GetStringFromResource("PrintTaskState.Waiting");
                    case PrintTaskState.Printing:
                        return GetStringFromResource("PrintTaskState.Printing");
                    case PrintTaskState.Completed:
                        return GetStringFromResource("PrintTaskState.Completed");
                    case PrintTaskState.Fault:
                        return GetStringFromResource("PrintTaskState.Fault");
                    case PrintTaskState.Canceled:
                        return GetStringFromResource("PrintTaskState.Canceled");
                    case PrintTaskState.Paused:
                        return GetStringFromResource("PrintTaskState.Paused");
                }
                // States not covered above fall through to an empty description.
                return "";
            }
        }

        public int TotalCount
        {
            // Counts the entries in the print item's Paragraphs list, which holds one entry per
            // expanded serial number, repeat and copy rather than one per document paragraph.
            get { return PrintTask.PrintItem.Paragraphs.Count; }
        }

        public int PrintedCount
        {
            get { return PrintTask.PrintedPageCount; }
        }

        static string GetStringFromResource(string key)
        {
            // TryFindResource returns null instead of throwing when the key is missing, so a
            // missing resource gives an empty string.
            object obj = Application.Current.TryFindResource(key);
            if (obj != null)
                return obj.ToString();
            return "";
        }

        public ICommand StopPrintCommand
        {
            get { return new RelayCommand(Stop); }
        }

        private void Stop()
        {
            // Pausing is done by setting the task's State.
            PrintTask.State = PrintTaskState.Paused;
        }

        public ICommand ContinuePrintCommand
        {
            get { return new RelayCommand(Continue); }
        }

        private void Continue()
        {
            PrintTask.SelectedPrinter.ContinueTask(PrintTask);
            // Refreshes Description directly rather than relying only on the task's StateChanged
            // event.
            OnPropertyChanged(() => Description);
        }
    }
}
