/*
 * Text box that checks each edit before it happens. Typed or pasted text is spliced into the
 * current text at the selection, and the edit is rejected if the result fails the decimal pattern;
 * Space is blocked at key-down.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WPF.Controls
{
    /// <summary>
    /// 只能输入一个十进制数或留空的文本框。
    /// </summary>
    public class NullableDecimalBox : TextBox
    {
        /// <summary>
        /// Accepts partial input such as "", "-", "." or "-." so that a number can be typed one
        /// character at a time; it allows no exponent and no group separators.
        /// </summary>
        private static readonly Regex DecimalPattern = new Regex(@"^-?\d*\.?\d*$");

        public NullableDecimalBox()
        {
            DataObject.AddPastingHandler(this, OnPasting);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!IsValid(GetNewText(e.Text)))
            {
                e.Handled = true;
            }
            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            string text = e.DataObject.GetData(typeof(string)) as string;
            if (text == null || !IsValid(GetNewText(text)))
            {
                e.CancelCommand();
            }
        }

        private string GetNewText(string input)
        {
            string text = this.Text ?? string.Empty;
            // Replaces the selection with the input. For example, with Text "12.5", the caret at 2
            // and nothing selected, typing "3" gives "123.5", which passes.
            return text.Substring(0, this.SelectionStart) + input + text.Substring(this.SelectionStart + this.SelectionLength);
        }

        private static bool IsValid(string text)
        {
            return DecimalPattern.IsMatch(text);
        }
    }
}
