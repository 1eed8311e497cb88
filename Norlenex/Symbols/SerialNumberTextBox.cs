using System.Windows.Controls;

namespace Norlenex.Symbols
{
    /// <summary>
    /// 序列号起止值的输入框，内容由插入序列号对话框校验
    /// </summary>
    public class SerialNumberTextBox : TextBox
    {
    }
}
