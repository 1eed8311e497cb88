using System.Windows.Controls;

namespace WPF.Controls
{
    /// <summary>
    /// 文本框，保持 TextBox 的默认样式。
    /// </summary>
    public class NullableDecimalTextBox : TextBox
    {
    }
}
