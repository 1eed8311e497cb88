/*
 * Builds a modal message window in code and returns which button closed it. The constructor sets
 * the result a window close should give and lays out the text and buttons. Each button's click
 * handler overwrites _result and closes the window, and ShowCore shows the window modally and
 * reads _result once ShowDialog returns. The Show overloads differ only in whether they supply a
 * caption or an owner.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Utils;

namespace WPF.Windows
{
    /// <summary>
    /// 模态消息框，按钮文字取自应用程序资源 MessageBox.OK / Cancel / Yes / No。
    /// 用窗口的关闭按钮关闭时返回 Cancel，没有 Cancel 按钮时返回 OK 或 No。
    /// </summary>
    public class CustomMessageBox : Window
    {
        /// <summary>
        /// Starts as the close-box result chosen in the constructor and is replaced only by a
        /// button click.
        /// </summary>
        private MessageBoxResult _result;

        private CustomMessageBox(string text, string caption, MessageBoxButton button)
        {
            this.Title = caption ?? string.Empty;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.ResizeMode = ResizeMode.NoResize;
            this.ShowInTaskbar = false;
            this.MinWidth = 300;
            this.MaxWidth = 560;
            bool hasCancel = button == MessageBoxButton.OKCancel || button == MessageBoxButton.YesNoCancel;
            _result = hasCancel ? MessageBoxResult.Cancel : button == MessageBoxButton.OK ? MessageBoxResult.OK : MessageBoxResult.No;

            StackPanel buttonsPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 16, 0, 0)
            };
            if (button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel)
            {
                // Yes is the default button, so Enter picks Yes. Neither Yes nor No is a cancel
                // button, so with YesNo the Escape key does nothing and only the close box gives
                // No.
                buttonsPanel.Children.Add(CreateButton(MessageBoxResult.Yes, "MessageBox.Yes", true, false));
                buttonsPanel.Children.Add(CreateButton(MessageBoxResult.No, "MessageBox.No", false, false));
            }
            else
            {
                // With OK alone, the OK button is also the cancel button, so Escape closes the box
                // with OK; with OKCancel, Escape goes to the Cancel button instead.
                buttonsPanel.Children.Add(CreateButton(MessageBoxResult.OK, "MessageBox.OK", true, !hasCancel));
            }
            if (hasCancel)
            {
                // Added last, so it sits at the right end of the right-aligned row.
                buttonsPanel.Children.Add(CreateButton(MessageBoxResult.Cancel, "MessageBox.Cancel", false, true));
            }

            StackPanel panel = new StackPanel() { Margin = new Thickness(20, 16, 20, 12) };
            panel.Children.Add(new TextBlock() { Text = text, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(buttonsPanel);
            this.Content = panel;
        }

        private Button CreateButton(MessageBoxResult result, string key, bool isDefault, bool isCancel)
        {
            // When the resource is missing, the label falls back to the key itself, for example
            // "MessageBox.OK".
            Button button = new Button()
            {
                Content = ResourceUtil.GetString(key),
                MinWidth = 80,
                Margin = new Thickness(8, 0, 0, 0),
                IsDefault = isDefault,
                IsCancel = isCancel
            };
            button.Click += (sender, e) =>
            {
                // Set before Close so that ShowCore reads this button's value after ShowDialog
                // returns.
                _result = result;
                this.Close();
            };
            return button;
        }

        public static MessageBoxResult Show(string text, MessageBoxButton button)
        {
            return ShowCore(text, null, null, button);
        }

        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button)
        {
            return ShowCore(text, caption, null, button);
        }

        public static MessageBoxResult Show(string text, Window owner, MessageBoxButton button)
        {
            return ShowCore(text, null, owner, button);
        }

        private static MessageBoxResult ShowCore(string text, string caption, Window owner, MessageBoxButton button)
        {
            CustomMessageBox box = new CustomMessageBox(text, caption, button);
            // Without an explicit owner, the application's active window is preferred, then
            // MainWindow.
            if (owner == null && Application.Current != null)
            {
                owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? Application.Current.MainWindow;
            }
            // An owner that is not visible is not used; the box then centres on the screen without
            // an owner.
            if (owner != null && owner.IsVisible)
            {
                box.Owner = owner;
                box.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                box.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            box.ShowDialog();
            return box._result;
        }
    }
}
