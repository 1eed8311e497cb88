/*
 * Lets the user pick an Excel file and sheet, imports the sheet on a background task, and shows it
 * in a preview grid with a checkbox on each row. It then gives the resulting table and print mode
 * to the caller. Choosing a file fills the sheet list and selects index 0. Each sheet change, and
 * each switch to per-cell printing, runs StartImport. StartImport reads the sheet off the UI
 * thread, then rebuilds the grid columns, the tips and the OK state inside a UIAction.Run
 * callback. DataTable, MaxColumnCount and IsMergedPrint are shared by these handlers and exposed
 * publicly.
 */
namespace TubeMarking.Views
{
    using Microsoft.Win32;
    using System;
    using System.Data;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Collections.Generic;
    using Utils;
    using TubeMarking.Models;
    using WPF.Controls;
    using System.Threading.Tasks;
    using WPF.Windows;

    /// <summary>
    /// ImportExcelDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ImportExcelDialog : Window
    {
        /// <summary>
        /// 最大条码打印行数
        /// </summary>
        public const int MaxRowCount = 5000;

        /// <summary>
        /// 起始位置
        /// </summary>
        private Point _startPoint;

        /// <summary>
        /// 控件集合，用于控制控件是否可编辑的
        /// </summary>
        private List<FrameworkElement> _controls = new List<FrameworkElement>();

        /// <summary>
        /// 是否标记为用户主动关闭窗体，用于区分程序默认关闭窗体还是用户主动关闭
        /// </summary>
        private bool isClosingByDialogResult = false;

        /// <summary>
        /// Starts true, so PrintType reports Merger until the per-cell radio button sets this
        /// false; the two radio handlers keep it in step with the chosen mode.
        /// </summary>
        public bool IsMergedPrint = true;

        /// <summary>
        /// 整体打印的最大列数，即构造函数给出的列数
        /// </summary>
        private int _mergedMaxColumnCount;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="maxColumnCount">最大列数</param>
        public ImportExcelDialog(int maxColumnCount = 4)
        {
            this.MaxColumnCount = maxColumnCount;
            // Kept apart from MaxColumnCount because StartImport overwrites that with 10 in
            // per-cell mode and restores it from here when merged printing is chosen again.
            this._mergedMaxColumnCount = maxColumnCount;

            this.InitializeComponent();

            // Only these six controls are disabled while an import runs; the file name box, the
            // orientation buttons and the grid are not in the list.
            this._controls.Add(this.btnOK);
            this._controls.Add(this.btnCancel);
            this._controls.Add(this.SelectFileButton);
            this._controls.Add(this.SheetsComboBox);
            this._controls.Add(this.rbt_MergedPrint);
            this._controls.Add(this.rbt_CellPrint);

            // Handlers are attached after InitializeComponent because the named controls exist
            // only once it has run.
            this.btnOK.PreviewMouseLeftButtonDown += this.BtnOK_PreviewMouseLeftButtonDown;
            this.btnOK.Click += this.BtnOK_Click;
            this.btnCancel.Click += this.BtnCancel_Click;
            this.SelectFileButton.Click += this.SelectFileButton_Click;

            this.SheetsComboBox.SelectionChanged += this.SheetsComboBox_SelectionChanged;

            // Closing lets CanClose veto closes that start from OK.
            this.Closing += this.ImportExcelDialog_Closing;
        }

        private void ImportExcelDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closes from Cancel, Button_Click or any other path that skips BtnOK_Click leave the
            // flag false and pass without a check.
            if (this.isClosingByDialogResult == false)
            {
                return;
            }

            if (!this.CanClose())
            {
                // Cancelling keeps the dialog open with its preview, so the user can change the
                // selection and press OK again.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 检查预览表格中的数据能否打印
        /// </summary>
        /// <returns></returns>
        private bool CanClose()
        {
            bool bResult = true;

            int count = 0;

            if (this.DataTable != null && this.DataTable.Rows.Count > 0)
            {
                if (this.rbt_CellPrint.IsChecked.GetValueOrDefault())
                {
                    DataRow[] dataRows = this.DataTable.Select("IsSelected=true");

                    count = dataRows.Length * (this.DataTable.Columns.Count - 2);
                }
                if (this.rbt_MergedPrint.IsChecked.GetValueOrDefault())
                {
                    DataRow[] dataRows = this.DataTable.Select("IsSelected=true");

                    count = dataRows.Length;
                }
            }

            return bResult;
        }

        private void BtnOK_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handling the tunnelling mouse press stops the button from being pressed, so a mouse
            // click cannot reach BtnOK_Click while the grid has no data.
            if (this.PreviewDataGrid.ItemsSource == null)
            {
                e.Handled = true;
            }
        }

        public PrintType PrintType
        {
            get
            {
                // Per-cell mode splits into Horizontal or Vertical by rbt_H; the orientation
                // buttons are read only when IsMergedPrint is false.
                return this.IsMergedPrint
                    ? Models.PrintType.Merger
                    : (this.rbt_H.IsChecked.GetValueOrDefault() ? PrintType.Horizontal : PrintType.Vertical);
            }
        }

        /// <summary>
        /// 设置UI状态
        /// </summary>
        /// <param name="isEnabled">状态</param>
        private void SetIsEnabled(bool isEnabled)
        {
            foreach (var item in this._controls)
            {
                item.IsEnabled = isEnabled;
            }
        }

        /// <summary>
        /// Sheet切换时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SheetsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every sheet change reimports, including the change to index 0 made by
            // SelectFileButton_Click after a file is picked.
            this.StartImport();
        }

        /// <summary>
        /// 开始导入Excel
        /// </summary>
        private void StartImport()
        {
            // The sheet index and file name are read here on the UI thread, because WPF controls
            // cannot be touched from the background task below.
            int sheetIndex = this.SheetsComboBox.SelectedIndex;

            // -1 means no sheet is selected, for example when per-cell mode is picked before any
            // file, and nothing is imported.
            if (sheetIndex < 0)
            {
                return;
            }

            string fileName = this.FileNameTextBox.Text;

            int actualColumnCount = 0;
            int actualRowCount = 0;

            // Controls stay disabled and the wait cursor shows until the completion callback
            // restores them, so the file, sheet and mode cannot change mid-import.
            this.SetIsEnabled(false);
            this.Cursor = Cursors.Wait;

            // Per-cell printing raises the column limit to 10; merged printing uses the
            // constructor value.
            if (this.PrintType != Models.PrintType.Merger)
                this.MaxColumnCount = 10;
            else
                this.MaxColumnCount = this._mergedMaxColumnCount;

            // actualColumnCount and actualRowCount are captured locals: the import fills them
            // through out parameters on the task, and the UI callback reads them afterwards.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The import is capped at MaxColumnCount columns and MaxRowCount rows; the out
                    // counts are compared with those caps below to decide whether the cut-off tips
                    // show.
                    this.DataTable = ExcelUtil.Import(fileName, sheetIndex, this.MaxColumnCount, ImportExcelDialog.MaxRowCount, out actualColumnCount, out actualRowCount);
                }
                catch (Exception ex)
                {
                    LogUtil.Log(ex);
                    this.DataTable = null;

                    // The grid and message box are reached only through UIAction.Run because this
                    // catch runs on the background task.
                    UIAction.Run(() =>
                    {
                        this.PreviewDataGrid.ItemsSource = null;
                        CustomMessageBox.Show(ResourceUtil.GetString("Excel.Import.Failed.Tip"), this, MessageBoxButton.OK);
                    });
                }

                // This callback is queued even when the import threw, so the cursor and controls
                // are always restored. If the catch above fired, DataTable is null, so the
                // previous sheet's table is neither processed again nor confirmed.
                UIAction.Run(() =>
                {
                    try
                    {
                        if (this.DataTable != null)
                        {
                            // IsSelected moves to ordinal 0 and ID to ordinal 1, so the table
                            // reads IsSelected, ID, then the sheet's own columns; the loop ticks
                            // every row and numbers rows from 1, so three rows get IDs 1, 2 and 3.
                            DataColumn dcolCheck = new DataColumn("IsSelected", typeof(bool));
                            this.DataTable.Columns.Add(dcolCheck);
                            dcolCheck.SetOrdinal(0);

                            DataColumn dcolID = new DataColumn("ID", typeof(int));
                            this.DataTable.Columns.Add(dcolID);
                            dcolID.SetOrdinal(1);

                            int count = 1;
                            foreach (DataRow item in this.DataTable.Rows)
                            {
                                item[dcolCheck] = true;
                                item[dcolID] = count;
                                count++;
                            }

                            // Old columns are cleared before the new source is bound so an earlier
                            // sheet's columns do not remain; one grid column is then added per
                            // table column, in table order.
                            this.PreviewDataGrid.Columns.Clear();
                            this.PreviewDataGrid.ItemsSource = this.DataTable.DefaultView;

                            foreach (DataColumn dataColumn in this.DataTable.Columns)
                            {
                                if (dataColumn.ColumnName == "IsSelected")
                                {
                                    // The header is a CheckBox wired to CheckBox_Click and starts
                                    // checked because every row was just ticked; the TwoWay,
                                    // PropertyChanged binding writes each row tick straight into
                                    // IsSelected.
                                    DataGridCheckBoxColumn colCheck = new DataGridCheckBoxColumn();
                                    colCheck.Binding = new Binding("IsSelected")
                                    {
                                        Mode = BindingMode.TwoWay,
                                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                    };
                                    CheckBox chk = new CheckBox();
                                    chk.Click += this.CheckBox_Click;
                                    chk.IsChecked = true;
                                    colCheck.Header = chk;
                                    colCheck.Width = 60;
                                    this.PreviewDataGrid.Columns.Add(colCheck);
                                }
                                else if(dataColumn.ColumnName=="ID")
                                {
                                    // Shows the IDs assigned above under a localised header; the
                                    // user cannot edit or sort this column.
                                    DataGridTextColumn textColumn = new DataGridTextColumn
                                    {
                                        Header = ResourceUtil.GetString("MenuItem.SerialNumber"),
                                        Binding = new Binding(dataColumn.ColumnName),
                                        IsReadOnly = true,
                                        CanUserSort = false,
                                        Width = 60
                                    };

                                    this.PreviewDataGrid.Columns.Add(textColumn);
                                }
                                else
                                {
                                    // Sheet columns use their column name as header and are
                                    // read-only, so the IsSelected ticks are the only editable
                                    // cells in the preview.
                                    DataGridTextColumn textColumn = new DataGridTextColumn
                                    {
                                        Header = dataColumn.ColumnName,
                                        Binding = new Binding(dataColumn.ColumnName),
                                        IsReadOnly = true,
                                        MinWidth = 100
                                    };

                                    this.PreviewDataGrid.Columns.Add(textColumn);
                                }
                            }
                        }
                        else
                        {
                            // With no table there is no preview, and the OK state set at the end
                            // stays disabled.
                            this.PreviewDataGrid.ItemsSource = null;
                        }

                        // The cut-off tips follow every import, merged or per cell.
                        if (actualColumnCount > this.MaxColumnCount)
                        {
                            // Example: a 12-column sheet in per-cell mode, where MaxColumnCount is
                            // 10, shows this tip formatted with 10.
                            this.TipTextBlock.Text = string.Format(ResourceUtil.GetString("Excel.MaxColumnTip"), this.MaxColumnCount);
                            this.TipTextBlock.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            this.TipTextBlock.Visibility = System.Windows.Visibility.Collapsed;
                        }

                        if (actualRowCount > ImportExcelDialog.MaxRowCount)
                        {
                            // Only the visibility of MaxRowTip is set here; it appears when the
                            // import reported more than 5000 rows.
                            this.MaxRowTip.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            this.MaxRowTip.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while building the grid is logged and leaves no preview
                        // instead of escaping the callback.
                        LogUtil.Log(ex);

                        this.PreviewDataGrid.ItemsSource = null;
                    }

                    // These run after both branches, so the cursor and controls come back even
                    // when building the grid failed.
                    this.Cursor = Cursors.Arrow;
                    this.SetIsEnabled(true);

                    // Must follow SetIsEnabled(true), which re-enabled OK along with the rest; OK
                    // ends up enabled only when a preview is bound.
                    this.btnOK.IsEnabled = this.PreviewDataGrid.ItemsSource == null ? false : true;
                });
            });
        }

        /// <summary>
        /// 预览表格中的全选/全不选按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chkSelectAll = sender as CheckBox;
            // The sender is the header CheckBox built in StartImport; a null IsChecked counts as
            // unticked.
            bool isSelectedAll = chkSelectAll.IsChecked.GetValueOrDefault();

            DataView dataView = this.PreviewDataGrid.ItemsSource as DataView;
            if (dataView != null)
            {
                foreach (DataRowView item in dataView)
                {
                    // Every row in the view gets the header's state in its IsSelected column.
                    item["IsSelected"] = isSelectedAll;
                }
            }
        }

        /// <summary>
        /// Reset on each import: 10 for per-cell printing, the constructor value for merged
        /// printing.
        /// </summary>
        public int MaxColumnCount { get; private set; }

        /// <summary>
        /// After a successful import this holds the sheet's data with IsSelected at ordinal 0 and
        /// ID at ordinal 1; it is null after a failed import or after choosing a file with no
        /// sheets.
        /// </summary>
        public DataTable DataTable { get; private set; }

        /// <summary>
        /// 选择文件按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectFileButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // Two filter entries: .xls and .xlsx files, and all files.
            openFileDialog.Filter = "Excel File|*.xls;*.xlsx|*|*.*";
            openFileDialog.Multiselect = false;

            // ShowDialog returns a nullable bool; Value is true only when a file was picked.
            if (openFileDialog.ShowDialog().Value)
            {
                this.FileNameTextBox.Text = openFileDialog.FileName;

                var sheets = ExcelUtil.GetSheets(openFileDialog.FileName);
                if (sheets == null || sheets.Count <= 0)
                {
                    // The previous file's table goes too, so OK cannot confirm it.
                    this.DataTable = null;
                    this.btnOK.IsEnabled = false;
                    this.PreviewDataGrid.ItemsSource = null;
                    CustomMessageBox.Show(ResourceUtil.GetString("Excel.Import.Failed.Tip"), this, MessageBoxButton.OK);
                }
                this.SheetsComboBox.ItemsSource = sheets;

                // When sheets exist, selecting index 0 hands over to
                // SheetsComboBox_SelectionChanged, which imports the first sheet.
                this.SheetsComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 取消按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The flag is cleared first so the Closing handler lets this close through without
            // CanClose.
            this.isClosingByDialogResult = false;
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        ///  确定按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            this.isClosingByDialogResult = true;
            // With the flag set, Closing consults CanClose; Close is not called because setting
            // DialogResult on a window shown with ShowDialog already closes it and raises Closing.
            this.DialogResult = true;
        }

        /// <summary>
        /// 拖动窗体开始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // GetPosition(null) is relative to the window's root, so this is the grab point
                // inside the window.
                this._startPoint = e.GetPosition(null);
            }
        }

        /// <summary>
        /// 拖动窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point mousePoint = e.GetPosition(null);
                // The window follows the mouse, so the pointer stays near the grab point; grabbing
                // at (100, 20) and moving to (110, 25) gives (-10, -5), and the window moves 10
                // right and 5 down.
                Vector moveVector = this._startPoint - mousePoint;

                this.Left -= moveVector.X;
                this.Top -= moveVector.Y;
            }
        }

        /// <summary>
        /// 关闭窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Behaves like Cancel: the flag is cleared, DialogResult is false, and CanClose is not
            // checked.
            this.isClosingByDialogResult = false;
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// 选中整体打印
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbt_MergedPrint_Checked(object sender, RoutedEventArgs e)
        {
            var rbt = sender as RadioButton;
            if (rbt.IsChecked.GetValueOrDefault())
            {
                // The null check covers the handler running before stackPanel_Orientation is
                // assigned, which can happen while InitializeComponent applies a default
                // IsChecked.
                if (this.stackPanel_Orientation != null)
                    this.stackPanel_Orientation.Visibility = System.Windows.Visibility.Collapsed;
                // Unlike the per-cell handler, this does not call StartImport, so the grid keeps
                // its current columns until the sheet changes or a new file is chosen.
                this.IsMergedPrint = true;
            }
        }

        /// <summary>
        /// 选中分条打印
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbt_CellPrint_Checked(object sender, RoutedEventArgs e)
        {
            var rbt = sender as RadioButton;
            if (rbt.IsChecked.GetValueOrDefault())
            {                
                if (this.stackPanel_Orientation != null)
                    this.stackPanel_Orientation.Visibility = System.Windows.Visibility.Visible;
                // IsMergedPrint must be false before StartImport runs, because StartImport reads
                // PrintType to raise MaxColumnCount to 10.
                this.IsMergedPrint = false;
                this.StartImport();
            }
        }
    }
}
