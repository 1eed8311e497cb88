/*
 * Helpers used while importing Excel data and images. GetImportImageModelText turns an image file
 * into symbol markup by building an ImageViewModel, wrapping its formatted image in an Image
 * symbol and converting that symbol with SymbolsManager. It logs any exception with the path and
 * returns null. CheckSymbolTextLength lays out the paragraph in a throwaway Document that copies
 * the target document's printer, material and font settings. It then asks the resulting view model
 * whether that paragraph is out of length. The layout runs inside UIAction.Run, and the answer is
 * passed back through a local the action sets.
 */
using System;
using Norlenex.Symbols;
using TubeMarking.Models;
using Utils;

namespace TubeMarking.ViewModels.Helper
{
    /// <summary>
    /// 导入 Excel 与图片时用到的方法，可在工作线程上调用。
    /// </summary>
    public static class ImportHelper
    {
        /// <summary>
        /// 像插入图片对话框那样把图片存为自定义图片，返回其符号标记；失败时返回 null。
        /// </summary>
        public static string GetImportImageModelText(string imagePath)
        {
            try
            {
                ImageViewModel imageViewModel = new ImageViewModel(imagePath);
                // The symbol carries the formatted image data and is typed as Image before it is
                // converted to text.
                Symbol symbol = new Symbol() { Data = imageViewModel.GetFormatedImage(), SymbolType = SymbolType.Image };
                return SymbolsManager.ToText(symbol);
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, imagePath);
                // Null tells the caller that this image produced no markup; the failure is only
                // logged.
                return null;
            }
        }

        /// <summary>
        /// 段落各行在该文档上是否放得下段落的 Length。排版在界面线程上进行；出错时按放不下处理。
        /// </summary>
        public static bool CheckSymbolTextLength(Document document, Paragraph paragraph)
        {
            // Starts false so that an exception caught below counts as not fitting.
            bool fits = false;
            UIAction.Run(() =>
            {
                try
                {
                    // A copy of the document's layout holding only this paragraph, so the check
                    // neither touches nor rebuilds the paragraphs imported so far.
                    Document layout = new Document()
                    {
                        TubePrinterSeries = document.TubePrinterSeries,
                        Material = document.Material,
                        Margin = document.Margin,
                        TextAlignment = document.TextAlignment,
                        FontFamily = document.FontFamily,
                        FontScale = document.FontScale,
                        CharacterSpacing = document.CharacterSpacing,
                        Show690FlagLine = document.Show690FlagLine
                    };
                    // The copy holds only this paragraph, so the check reads just this paragraph's
                    // layout.
                    layout.Paragraphs.Add(paragraph);
                    DocumentViewModel documentViewModel = new DocumentViewModel(layout);
                    // The paragraph added to the copy is read at index 0; IsOutOfLength is negated
                    // because the method answers whether it fits.
                    fits = !documentViewModel.Paragraphs[0].IsOutOfLength();
                }
                catch (Exception ex)
                {
                    LogUtil.Log(ex, "");
                }
            });
            return fits;
        }
    }
}
