using System.Windows.Controls;

namespace WPF.Controls
{
    /// <summary>
    /// 按钮，保持 Button 的默认样式。
    /// </summary>
    public class EasyColorButton : Button
    {
    }
}
