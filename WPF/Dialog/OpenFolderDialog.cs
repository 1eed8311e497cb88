/*
 * Thin wrapper over Microsoft.Win32.OpenFolderDialog that shows Description as the title and
 * exposes the chosen folder through SelectedPath.
 */
namespace WPF.Dialog
{
    /// <summary>
    /// 选择文件夹对话框，基于框架自带的 Microsoft.Win32.OpenFolderDialog。
    /// </summary>
    public class OpenFolderDialog
    {
        public string Description { get; set; }

        public string SelectedPath { get; private set; }

        public bool ShowDialog()
        {
            Microsoft.Win32.OpenFolderDialog dialog = new Microsoft.Win32.OpenFolderDialog();
            if (!string.IsNullOrEmpty(Description))
            {
                dialog.Title = Description;
            }
            // ShowDialog returns bool?, so both false and null count as cancel and leave
            // SelectedPath at its earlier value.
            if (dialog.ShowDialog() == true)
            {
                SelectedPath = dialog.FolderName;
                return true;
            }
            return false;
        }
    }
}
