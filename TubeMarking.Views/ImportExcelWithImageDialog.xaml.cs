/*
 * Modal window that loads one worksheet of a chosen Excel file, a folder of images, or both,
 * previews them, and hands them to the caller through DataTable and ImagePaths when OK closes it
 * with DialogResult true. Choosing a file lists its sheets and selects the first, which runs
 * StartImport through SelectionChanged, while choosing a folder runs StartImportImage. Both read
 * on a background task and pass UI updates back through UIAction.Run, disabling the controls in
 * _controls and showing a wait cursor meanwhile. Sheet columns are capped at MaxColumnCount, and
 * both sheet rows and images at MaxRowCount. OK is allowed only when a preview or at least one
 * image exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Win32;
using Utils;
using Utils.PInvoke;
using WPF.Windows;

namespace TubeMarking.Views
{
    /// <summary>
    /// ImportExcelWithImageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ImportExcelWithImageDialog : Window
    {

        /// <summary>
        /// Cap on rows read from a sheet and on images taken from a folder. A sheet whose reported
        /// row count exceeds it shows MaxRowTip.
        /// </summary>
        public const int MaxRowCount = 5000;

        /// <summary>
        /// Static, so the folder last picked in the XP folder browser is remembered across
        /// instances of this dialog for the rest of the process. Only the XP branch of
        /// GetImageFolder reads or writes it.
        /// </summary>
        private static string _lastImagesFolder;

        /// <summary>
        /// Controls switched off together while a background load runs, so no other file, folder or
        /// sheet can be chosen and the dialog cannot be confirmed or cancelled mid-load.
        /// </summary>
        List<FrameworkElement> _controls = new List<FrameworkElement>();

        /// <summary>
        /// maxColumnCount is passed to ExcelUtil.Import as the column cap. Handlers are attached in
        /// code after InitializeComponent, once the named controls exist.
        /// </summary>
        public ImportExcelWithImageDialog(int maxColumnCount = 4)
        {
            MaxColumnCount = maxColumnCount;
            InitializeComponent();
            _controls.Add(btnOK);
            _controls.Add(btnCancel);
            _controls.Add(SelectFileButton);
            _controls.Add(SelectImagesFolderButton);
            _controls.Add(SheetsComboBox);

            btnOK.PreviewMouseLeftButtonDown += BtnOK_PreviewMouseLeftButtonDown;
            btnOK.Click += BtnOK_Click;
            btnCancel.Click += BtnCancel_Click;
            SelectFileButton.Click += SelectFileButton_Click;
            SelectImagesFolderButton.Click += SelectImageFolderButton_Click;
            SheetsComboBox.SelectionChanged += SheetsComboBox_SelectionChanged;
        }

        /// <summary>
        /// Swallows the mouse press on OK while there is neither a previewed sheet nor any image,
        /// so a click cannot confirm an empty import.
        /// </summary>
        void BtnOK_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (PreviewDataGrid.ItemsSource == null && (ImagePaths == null || ImagePaths.Count == 0))
            {
                e.Handled = true;
            }
        }


        void SetIsEnabled(bool isEnabled)
        {
            foreach (var ctrl in _controls)
            {
                ctrl.IsEnabled = isEnabled;
            }
        }


        /// <summary>
        /// Every sheet choice re-reads that sheet from disk, including the SelectedIndex = 0 set
        /// after a file is chosen.
        /// </summary>
        void SheetsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StartImport();
        }

        /// <summary>
        /// Reads the selected sheet on a worker task, then on the UI thread adds a leading
        /// IsSelected column (all true) and an ID column, builds the grid columns by hand, and
        /// shows or hides the column and row limit tips. Example: with MaxColumnCount 4 and a
        /// reported actualColumnCount of 6, TipTextBlock shows the column tip formatted with 4.
        /// </summary>
        void StartImport()
        {
            // Run on the UI thread when the import throws. It clears the preview and shows the
            // failure tip.
            Action action = () =>
            {
                PreviewDataGrid.ItemsSource = null;
                CustomMessageBox.Show(ResourceUtil.GetString("Excel.Import.Failed.Tip"), this, MessageBoxButton.OK);
            };
            int sheetIndex = SheetsComboBox.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected, and then nothing is read.
            if (sheetIndex < 0)
            {
                return;
            }

            // The file name and sheet index are taken from the controls here, on the UI thread, so
            // the worker task reads only these locals.
            string fileName = FileNameTextBox.Text;
            int actualColumnCount = 0;
            int actualRowCount = 0;
            SetIsEnabled(false);
            Cursor = Cursors.Wait;
            Task.Factory.StartNew(() =>
            {
                try
                {

                    // The out counts report the sheet's full size, which is later compared with
                    // the limits to choose the tips.
                    DataTable = ExcelUtil.Import(fileName, sheetIndex, MaxColumnCount, ImportExcelWithImageDialog.MaxRowCount, out actualColumnCount, out actualRowCount);
                }
                catch (Exception exp)
                {
                    LogUtil.Log(exp,"导入excel");
                    // The earlier sheet's table goes, so it can be neither processed again nor
                    // confirmed. Failure is reported on the UI thread.
                    DataTable = null;
                    UIAction.Run(action);
                }

                // Queued whether or not the import threw. With DataTable null it only clears the
                // grid, sets the tips from the counts, and restores the cursor and controls.
                UIAction.Run(() =>
                {
                    try
                    {
                        if (DataTable != null)
                        {
                            if (DataTable != null)
                            {
                                // IsSelected is moved to ordinal 0 and ID to ordinal 1, so they
                                // lead the grid and the sheet's own columns follow in their
                                // original order.
                                var isSelectedColumn = new DataColumn("IsSelected", typeof(bool));
                                DataTable.Columns.Add(isSelectedColumn);
                                isSelectedColumn.SetOrdinal(0);
                                var idColumn = new DataColumn("ID", typeof(int));
                                DataTable.Columns.Add(idColumn);
                                idColumn.SetOrdinal(1);
                                // Rows are numbered from 1 in table order, so three rows get IDs
                                // 1, 2 and 3.
                                int rowIndex = 1;
                                foreach (DataRow row in DataTable.Rows)
                                {
                                    row[isSelectedColumn] = true;
                                    row[idColumn] = rowIndex;
                                    rowIndex++;
                                }
                                // Columns are built explicitly from the table, so any columns from
                                // a previously shown sheet are removed first.
                                PreviewDataGrid.Columns.Clear();
                                PreviewDataGrid.ItemsSource = DataTable.DefaultView;
                                foreach (DataColumn col in DataTable.Columns)
                                {
                                    if (col.ColumnName == "IsSelected")
                                    {
                                        // TwoWay with PropertyChanged writes a tick straight into
                                        // the row's IsSelected value, without waiting for the cell
                                        // edit to be committed.
                                        var column = new DataGridCheckBoxColumn()
                                        {
                                            Binding = new System.Windows.Data.Binding(col.ColumnName)
                                                          {
                                                              Mode = System.Windows.Data.BindingMode.TwoWay,
                                                              UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                                                          }
                                        };
                                        // Header check box that sets every row through
                                        // CheckBox_Click. It starts checked to match the rows,
                                        // which were all set to true.
                                        var chkSelectAll = new CheckBox();
                                        chkSelectAll.Click += CheckBox_Click;
                                       
                                        chkSelectAll.IsChecked = true;

                                        column.Header = chkSelectAll;
                                        column.Width = 60;
                                        PreviewDataGrid.Columns.Add(column);
                                    }
                                    else if (col.ColumnName == "ID")
                                    {
                                        var column = new DataGridTextColumn()
                                                         {
                                                             Header="序号",
                                            Binding = new System.Windows.Data.Binding(col.ColumnName),
                                            IsReadOnly = true,
                                            Width=60
                                        };
                                        PreviewDataGrid.Columns.Add(column);
                                    }
                                    else
                                    {
                                        // The sheet's own columns are read-only and take their
                                        // column names as headers.
                                        var column = new DataGridTextColumn()
                                        {
                                            Header = col.ColumnName,
                                            Binding = new System.Windows.Data.Binding(col.ColumnName),
                                            IsReadOnly = true,
                                            MinWidth = 100,
                                        };
                                        PreviewDataGrid.Columns.Add(column);
                                    }

                                }
                              


                            }
                        }
                        else
                        {
                            PreviewDataGrid.ItemsSource = null;
                        }

                        // actualColumnCount is the sheet's reported width, so the tip appears
                        // whenever the sheet was wider than MaxColumnCount.
                        if (actualColumnCount > MaxColumnCount)
                        {
                            TipTextBlock.Text =string.Format(ResourceUtil.GetString("Excel.MaxColumnTip"),MaxColumnCount);
                            TipTextBlock.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            TipTextBlock.Visibility = Visibility.Collapsed;
                        }

                        // Same comparison for rows: a sheet reporting 5001 rows shows MaxRowTip.
                        if (actualRowCount > ImportExcelWithImageDialog.MaxRowCount)
                        {
                            MaxRowTip.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            MaxRowTip.Visibility = Visibility.Collapsed;
                        }
                    }
                    catch (Exception exp)
                    {
                        // A failure while building the preview leaves the grid empty, but
                        // execution still falls through to restore the cursor and controls.
                        LogUtil.Log(exp, "导入excel");
                        PreviewDataGrid.ItemsSource = null;
                    }
                    Cursor = Cursors.Arrow;
                    SetIsEnabled(true);
                    // OK is enabled only when a preview or images exist, which overrides the
                    // blanket re-enable done by SetIsEnabled.
                    this.btnOK.IsEnabled = this.PreviewDataGrid.ItemsSource != null || (ImagePaths != null && ImagePaths.Count > 0);

                });
            });
        }

        /// <summary>
        /// Select-all handler. It sets IsSelected on every row of the current view to the header's
        /// checked state, and an indeterminate state counts as false through GetValueOrDefault.
        /// </summary>
        void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var chkAll = sender as CheckBox;
            var targetValue = chkAll.IsChecked.GetValueOrDefault();
            var dataView = PreviewDataGrid.ItemsSource as DataView;
            if (dataView != null)
            {
                foreach (DataRowView row in dataView)
                {
                    row["IsSelected"] = targetValue;
                }
            }
        }
        /// <summary>
        /// Collects image files from the folder in ImagesFolderTextBox on a worker task. It does
        /// nothing for a blank or missing folder.
        /// </summary>
        void StartImportImage()
        {
            string folderName = ImagesFolderTextBox.Text;
            if (!string.IsNullOrWhiteSpace(folderName) && Directory.Exists(folderName))
            {
                SetIsEnabled(false);
                Cursor = Cursors.Wait;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        if (ImagePaths == null)
                            ImagePaths = new List<string>();
                        // The list is reused and cleared, so a new folder replaces the previous
                        // folder's images instead of adding to them.
                        ImagePaths.Clear();
                        var info = new DirectoryInfo(folderName);
                        List<string> supportExts = new List<string>()
                                                       {
                                                           ".png",
                                                           ".bmp",
                                                           ".jpeg",
                                                           ".jpg"
                                                       };
                        var fileInfos = info.GetFiles();
                        // StrCmpLogicalW compares digit runs as numbers, so img2.png sorts before
                        // img10.png. Full paths are compared, but all the files share one folder.
                        Array.Sort(fileInfos, (a, b) => Shlwapi.StrCmpLogicalW(a.FullName, b.FullName));
                        foreach (var file in fileInfos)
                        {
                            // The extension is lowercased, so ".PNG" matches. Empty files never
                            // count, and files past MaxRowCount are skipped without ending the
                            // loop.
                            if (supportExts.Contains(file.Extension.ToLower()) && file.Length > 0 && ImagePaths.Count < MaxRowCount)
                                ImagePaths.Add(file.FullName);
                        }
                    }
                    catch (Exception exp)
                    {
                        LogUtil.Log(exp,"加载图片文件夹");
                        // On failure the partly filled list is emptied on the UI thread and the
                        // failure tip is shown.
                        UIAction.Run(() =>
                        {
                            if (ImagePaths != null)
                                ImagePaths.Clear();
                            CustomMessageBox.Show(ResourceUtil.GetString("Excel.Import.Failed.Tip"), this, MessageBoxButton.OK);

                        });
                    }

                    // Queued after the load whether it succeeded or not, to restore the cursor and
                    // controls.
                    UIAction.Run(() =>
                    {
                        Cursor = Cursors.Arrow;

                        SetIsEnabled(true);
                        // OK needs a sheet preview or images, as BtnOK_PreviewMouseLeftButtonDown
                        // does.
                        this.btnOK.IsEnabled = PreviewDataGrid.ItemsSource != null || (ImagePaths != null && ImagePaths.Count > 0);

                    });
                });
            }
        }
        public int MaxColumnCount { get; private set; }

        /// <summary>
        /// The imported sheet with the added IsSelected and ID columns, or null when no sheet
        /// loaded. Unticked rows stay in the table, and only their IsSelected value is false.
        /// </summary>
        public DataTable DataTable { get; private set; }

        /// <summary>
        /// Full paths of the accepted images in sorted order. It is null until a folder is first
        /// loaded.
        /// </summary>
        public List<string> ImagePaths { get; private set; }

        /// <summary>
        /// Shows a single-file picker. On OK it records the path, lists the file's sheets and
        /// selects the first, which starts StartImport through SelectionChanged.
        /// </summary>
        void SelectFileButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Excel File|*.xls;*.xlsx|*|*.*";
            dlg.Multiselect = false;
            if (dlg.ShowDialog().Value)
            {
                FileNameTextBox.Text = dlg.FileName;
                var sheets = ExcelUtil.GetSheets(dlg.FileName);
                // When the file has no sheets, the old table and preview are dropped and failure
                // is reported before the combo box is refilled. OK stays usable only if images
                // exist.
                if (sheets == null || !(sheets.Count > 0))
                {
                    // The previous file's table goes too, so OK cannot confirm it.
                    DataTable = null;
                    this.btnOK.IsEnabled = ImagePaths != null && ImagePaths.Count > 0;
                    PreviewDataGrid.ItemsSource = null;
                    CustomMessageBox.Show(ResourceUtil.GetString("Excel.Import.Failed.Tip"), this, MessageBoxButton.OK);
                }
                SheetsComboBox.ItemsSource = sheets;
                SheetsComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Takes a folder from GetImageFolder. A path that does not exist is reported and the text
        /// box cleared, otherwise the images are loaded from it.
        /// </summary>
        void SelectImageFolderButton_Click(object sender, RoutedEventArgs e)
        {
            var folder = GetImageFolder();
            if (!string.IsNullOrWhiteSpace(folder))
            {
                ImagesFolderTextBox.Text = folder;
                if (!Directory.Exists(ImagesFolderTextBox.Text))
                {
                    CustomMessageBox.Show(ResourceUtil.GetString("Excel.ImageDirNotExists"), this, MessageBoxButton.OK);
                    ImagesFolderTextBox.Text = string.Empty;
                }
                else
                    StartImportImage();
            }
        }

        /// <summary>
        /// Returns the chosen folder, or null when the user cancels. On XP the WinForms
        /// FolderBrowserDialog is used, starting at the last folder picked. Elsewhere
        /// WPF.Dialog.OpenFolderDialog is used without a remembered start folder.
        /// </summary>
        string GetImageFolder()
        {
            string folder = null;
            if (SystemUtil.IsXp())
            {
                var fbd = new System.Windows.Forms.FolderBrowserDialog();
                fbd.Description = ResourceUtil.GetString("Excel.SelecteImageDir");
                fbd.ShowNewFolderButton = false;
                if (Directory.Exists(_lastImagesFolder))
                    fbd.SelectedPath = _lastImagesFolder;
                var result = fbd.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    folder = fbd.SelectedPath;
                    _lastImagesFolder = folder;
                }
            }
            else
            {
                var foldDlg = new WPF.Dialog.OpenFolderDialog();
                foldDlg.Description = ResourceUtil.GetString("Excel.SelecteImageDir");
                var ret = foldDlg.ShowDialog();
                if (ret)
                {
                    folder = foldDlg.SelectedPath;
                }
            }
            return folder;
        }

        /// <summary>
        /// DataTable and ImagePaths are left as they are, so callers should go by DialogResult.
        /// </summary>
        void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Whether OK may confirm is decided by BtnOK_PreviewMouseLeftButtonDown and the IsEnabled
        /// updates, not here.
        /// </summary>
        void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }



        /// <summary>
        /// Window-relative pointer position at which the drag press started.
        /// </summary>
        private Point _startPoint;

        void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _startPoint = e.GetPosition(null);
            }
        }

        /// <summary>
        /// A left press on this image closes the window without setting DialogResult, so ShowDialog
        /// returns false.
        /// </summary>
        void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.Close();
            }
        }

        /// <summary>
        /// While the left button is held, the window shifts by how far the pointer has moved from
        /// _startPoint. Example: pressing at (10,10) and moving to (15,12) gives a diff of (-5,-2),
        /// so the window moves 5 right and 2 down. The pointer is then back at the start point
        /// relative to the window.
        /// </summary>
        void StackPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var c = e.GetPosition(null);
                var diff = _startPoint - c;
                this.Left -= diff.X;
                this.Top -= diff.Y;
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, as Image_MouseDown does.
        /// </summary>
        void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
