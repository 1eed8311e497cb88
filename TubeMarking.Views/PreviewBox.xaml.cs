/*
 * Shows a ParagraphViewer for whatever ParagraphViewModel becomes the DataContext, rebuilding it
 * on every change and clearing the content for anything else.
 */
using System.Windows;
using System.Windows.Controls;
using TubeMarking.ViewModels;
using Print;
using Print.Printers;
using WPF.Windows;
using Utils;

namespace TubeMarking.Views
{
    public partial class PreviewBox : ScrollViewer
    {
        public PreviewBox()
        {
            InitializeComponent();
            this.DataContextChanged += PreviewBox_DataContextChanged;
        }
        /// <summary>
        /// 屏幕分辨率
        /// </summary>
        public int DPI { get; set; }

        private void PreviewBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ParagraphViewModel paragraph = e.NewValue as ParagraphViewModel;
            if (paragraph != null)
            {
                // A fixed length no longer than both margins leaves no room for text, e.g. Length
                // 4 with Margin 2. In that case a message is shown and the preview is cleared
                // instead.
                if (paragraph.Length != null)
                {
                    if (paragraph.Length <= paragraph.Parent.Margin * 2)
                    {
                        CustomMessageBox.Show(ResourceUtil.GetString("Print.Tip.InvalidParagraphLength"), MessageBoxButton.OK);
                        this.Content = null;
                        return;
                    }
                }
                // The preview uses the document's own Dpi and page index 0.
                ParagraphViewer viewer = new ParagraphViewer(paragraph, paragraph.Parent.Dpi,0);
                this.Content = viewer;
            }
            else
            {
                this.Content = null;
            }
        }
    }
}
