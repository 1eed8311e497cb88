/*
 * Watches one PrintTask while it runs. A 500 ms timer animates a row of dots as long as the task
 * is Ready, and the task's StateChanged restarts that timer or closes the window. Cancel can stop
 * the task after confirmation. System sleep is blocked when the dialog opens and restored when it
 * closes.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Print;
using WPF.Windows;
using TubeMarking.ViewModels;
using Utils;

namespace TubeMarking.Views
{
    public partial class PrintProgressDialog : Window
    {
        /// <summary>
        /// Dot counter, cycling from 0 to 5.
        /// </summary>
        private int _tickFlag = 0;
        private PrintTaskViewModel _printTaskViewModel;
        private DispatcherTimer _dispatcherTimer;
        public PrintProgressDialog(PrintTask printTask)
        {
            InitializeComponent();
            _printTaskViewModel = new PrintTaskViewModel(printTask);
            this.DataContext = _printTaskViewModel;
            _dispatcherTimer = new DispatcherTimer();
            _dispatcherTimer.Interval = TimeSpan.FromMilliseconds(500);
            _dispatcherTimer.Tick += this._dispatcherTimer_Tick;
            _dispatcherTimer.Start();
            printTask.StateChanged += this.PrintTask_StateChanged;
        
            // 阻止系统休眠
            try
            {
                // A failure to block sleep is only logged; the dialog still opens.
                SystemSleepManagement.PreventSleep(false);
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Restoring sleep sits in finally, so it runs even if stopping the timer or unhooking
            // the event throws.
            try
            {
                base.OnClosed(e);
                _dispatcherTimer.Stop();
                // The task may live on; it must not keep the closed dialog or restart its timer.
                _printTaskViewModel.PrintTask.StateChanged -= this.PrintTask_StateChanged;
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
            }
            finally
            {
                // 恢复系统休眠配置
                SystemSleepManagement.ResotreSleep();
            }
        }

        private void PrintTask_StateChanged(PrintTask sender, PrintTaskState newState)
        {
            if (newState == PrintTaskState.Ready)
            {
                // A task that returns to Ready restarts the dot animation that the tick handler
                // stopped.
                _dispatcherTimer.Start();
            }
            if (newState == PrintTaskState.OK)
            {
                // The close is queued on the application dispatcher, so it runs on the UI thread
                // whichever thread raised the event.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Close();
                }));
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Only a task that is still Ready asks for confirmation: Yes stops it and closes, No
            // keeps the dialog open. In any other state the dialog just closes.
            if (_printTaskViewModel.PrintTask.State == PrintTaskState.Ready)
            {
                MessageBoxResult result = CustomMessageBox.Show(ResourceUtil.GetString("PrintTask.IsCancelPrint"), this, MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    _printTaskViewModel.StopPrintCommand.Execute(null);
                }
                else
                {
                    return;
                }
            }
            this.Close();
        }

        private void _dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // The timer stops itself once the task leaves Ready.
            if (_printTaskViewModel.PrintTask.State != PrintTaskState.Ready)
            {
                _dispatcherTimer.Stop();
                return;
            }
            _tickFlag++;
            // The dot count is _tickFlag + 1, so the text cycles from one to six dots; at 5 the
            // next tick wraps to 0 and shows a single dot.
            _tickFlag %= 6;
            string text = "";
            for (int i = 0; i <= _tickFlag; i++)
            {
                text += ".";
            }
            this.PrintingTipTextBlock.Text = text;
        }
    }
}
