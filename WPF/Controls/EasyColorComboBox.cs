using System.Windows.Controls;

namespace WPF.Controls
{
    /// <summary>
    /// 下拉框，保持 ComboBox 的默认样式。
    /// </summary>
    public class EasyColorComboBox : ComboBox
    {
    }
}
