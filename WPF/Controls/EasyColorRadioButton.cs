using System.Windows.Controls;

namespace WPF.Controls
{
    /// <summary>
    /// 单选按钮，保持 RadioButton 的默认样式。
    /// </summary>
    public class EasyColorRadioButton : RadioButton
    {
    }
}
