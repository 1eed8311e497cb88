/*
 * Shows one row editor per child of EditorPanel and routes keys to the document being edited. Rows
 * past the parent document's MaxRowCount are collapsed. This visibility is recomputed whenever the
 * DataContext changes and whenever the app-wide row limit changes. Up and Down move the document's
 * selected paragraph, and Return asks the document to add a paragraph. Select marks one row as
 * selected and focuses it a moment later.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TubeMarking.ViewModels;
using Utils;
using System;
using Norlenex.Symbols;

namespace TubeMarking.Views
{
    public partial class ParagraphEditor : UserControl
    {
        public ParagraphEditor()
        {
            InitializeComponent();
            // PreviewKeyDown tunnels from the root, so this handler runs before the focused
            // child's own key handlers.
            this.PreviewKeyDown += ParagraphEditor_PreviewKeyDown;
            // Only the rows the document previews and prints get an editor.
            this.DataContextChanged += ParagraphEditor_DataContextChanged;
            // The row limit can change while the DataContext stays the same, so this event re-runs
            // ShowPrintableRows as well.
            AppViewModel.Instance.DocumentMaxRowCountChanged += AppViewModel_DocumentMaxRowCountChanged;
        }

        private void ParagraphEditor_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ShowPrintableRows();
        }

        private void AppViewModel_DocumentMaxRowCountChanged(object sender, EventArgs e)
        {
            UIAction.Run(ShowPrintableRows);
        }

        private void ShowPrintableRows()
        {
            ParagraphViewModel paragraph = this.DataContext as ParagraphViewModel;
            // Without a ParagraphViewModel the limit is 0 and every row collapses. Example: with
            // MaxRowCount 3 and 5 children, children 0 to 2 stay visible and children 3 and 4
            // collapse.
            int maxRowCount = paragraph == null ? 0 : paragraph.Parent.MaxRowCount;
            for (int i = 0; i < EditorPanel.Children.Count; i++)
            {
                // Rows are collapsed rather than removed, so the indexes that Select uses stay
                // valid.
                EditorPanel.Children[i].Visibility = i < maxRowCount ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Paragraph.Index is 1-based: Up selects Paragraphs[index - 2] and Down selects
        /// Paragraphs[index]. Return adds a paragraph only while a document is being edited.
        /// </summary>
        private void ParagraphEditor_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The event is not marked handled, so Return and the arrow keys still reach the
            // focused child after this runs.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                DocumentViewModel document = AppViewModel.Instance.EditingDocument;
                if (document != null)
                {
                    document.Edit("Add");
                }
            }
            if (e.Key == System.Windows.Input.Key.Up || e.Key == System.Windows.Input.Key.Down)
            {
                DocumentViewModel document = AppViewModel.Instance.EditingDocument;
                ParagraphViewModel paragraph = document == null ? null : document.SelectedParagraph;
                if (paragraph != null)
                {
                    int index = paragraph.Index;
                    // Example: at index 3 (Paragraphs[2]), Up selects Paragraphs[1], and Down
                    // selects Paragraphs[3] only when Count is at least 4.
                    if (e.Key == System.Windows.Input.Key.Up && index > 1)
                    {
                        document.SelectedParagraph = document.Paragraphs[index - 2];
                    }
                    else if (e.Key == System.Windows.Input.Key.Down && index < document.Paragraphs.Count)
                    {
                        document.SelectedParagraph = document.Paragraphs[index];
                    }
                }
            }
        }
        public void Select(int rowIndex)
        {
            // A row outside the panel's children is ignored and nothing is selected.
            if (rowIndex < 0 || rowIndex >= EditorPanel.Children.Count)
                return;
            SymbolsEditor editor = EditorPanel.Children[rowIndex] as SymbolsEditor;
            editor.IsSelected = true;
            // 延时一点时间再设置焦点
            UIAction.DelayRun(() =>
            {
                editor.Focus();
            }, 10);
        }
    }
}
