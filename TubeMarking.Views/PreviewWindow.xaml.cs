/*
 * Stacks one ParagraphViewer per document paragraph into ParagraphPanel in document order, each
 * rendered at a fixed 300 dpi for page index 0.
 */
using System.Windows;
using TubeMarking.ViewModels;
using WPF.Windows;
using Print;
using Print.Printers;

namespace TubeMarking.Views
{
    public partial class PreviewWindow : Window
    {
        public PreviewWindow(DocumentViewModel documentViewModel)
        {
            InitializeComponent();
            foreach (ParagraphViewModel paragraphViewModel in documentViewModel.Paragraphs)
            {
                ParagraphViewer viewer = new ParagraphViewer(paragraphViewModel, 300,0);
                ParagraphPanel.Children.Add(viewer);
            }
        }
    }
}
