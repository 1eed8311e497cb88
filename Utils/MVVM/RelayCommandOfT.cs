/*
 * Command that hands its parameter to a typed action. CanExecute is always true and
 * CanExecuteChanged is routed to CommandManager.RequerySuggested, so Execute alone decides, by the
 * parameter's type, whether the action runs.
 */
using System;
using System.Windows.Input;

namespace Utils.MVVM
{
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public RelayCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 参数不是 T 时不执行；null 按 default(T) 执行，字符串可转换为枚举 T。
        /// </summary>
        public void Execute(object parameter)
        {
            if (parameter == null)
            {
                // For a value type T, null runs the action with the zero value, for example 0 for
                // int.
                _execute(default(T));
            }
            else if (parameter is T)
            {
                _execute((T)parameter);
            }
            else if (typeof(T).IsEnum && parameter is string)
            {
                object value;
                // Name matching is case-sensitive, and a numeric string such as "5" also parses
                // even when no member has that value.
                if (Enum.TryParse(typeof(T), (string)parameter, out value))
                {
                    _execute((T)value);
                }
            }
        }
    }
}
