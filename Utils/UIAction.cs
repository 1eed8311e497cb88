/*
 * Helpers for putting work on the WPF UI thread. Run executes synchronously, STARun queues the
 * work without waiting, and DelayRun waits on a timer and then hands off to STARun. All three find
 * the UI thread through the current Application's Dispatcher and use other threads when no
 * Application exists.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Utils
{
    public static class UIAction
    {
        /// <summary>
        /// 在界面线程上执行，执行完成后返回；已在界面线程或没有 Application 时直接执行。
        /// </summary>
        public static void Run(Action action)
        {
            Dispatcher dispatcher = GetDispatcher();
            // On the UI thread itself the action runs directly with no Invoke; without an
            // Application it runs on the calling thread.
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// 排入界面线程(STA)稍后执行，调用方先返回；异常只记录日志。
        /// </summary>
        public static void STARun(Action action)
        {
            // Wrapped so that an exception is logged instead of escaping into the dispatcher loop
            // or ending a bare thread.
            Action safeAction = () =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    LogUtil.Log(ex, "");
                }
            };
            Dispatcher dispatcher = GetDispatcher();
            if (dispatcher != null)
            {
                dispatcher.BeginInvoke(safeAction, DispatcherPriority.Background);
            }
            else
            {
                // With no dispatcher, a new STA thread takes its place so that apartment-bound
                // code still works; IsBackground keeps that thread from holding the process open.
                Thread thread = new Thread(new ThreadStart(safeAction));
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        /// <summary>
        /// 延时后在界面线程上执行。
        /// </summary>
        public static void DelayRun(Action action, int milliseconds)
        {
            // The continuation runs on a thread-pool thread, and STARun is what moves the action
            // onto the UI thread.
            Task.Delay(milliseconds).ContinueWith(t => STARun(action));
        }

        private static Dispatcher GetDispatcher()
        {
            Application application = Application.Current;
            return application == null ? null : application.Dispatcher;
        }
    }
}
