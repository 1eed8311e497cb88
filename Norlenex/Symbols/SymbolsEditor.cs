using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Norlenex.Symbols
{
    /// <summary>
    /// 编辑一行文字，符号以其标记显示
    /// </summary>
    public class SymbolsEditor : TextBox
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(SymbolsEditor),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            this.SetCurrentValue(IsSelectedProperty, true);
        }
    }
}
