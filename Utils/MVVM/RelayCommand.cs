/*
 * Adapts a parameterless action to RelayCommand<object>, so any parameter, null included, simply
 * runs the action.
 */
using System;

namespace Utils.MVVM
{
    /// <summary>
    /// 不带参数的命令，忽略命令参数。
    /// </summary>
    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action execute)
            : base(parameter => execute())
        {
        }
    }
}
