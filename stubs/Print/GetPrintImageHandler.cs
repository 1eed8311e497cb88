// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
using System.Drawing;

namespace Print
{
    /// <summary>
    /// Renders one label. The handler fills in info.SplitLineLength and info.SplitLineOffset and
    /// returns null when it fails.
    /// </summary>
    public delegate Bitmap GetPrintImageHandler(ParagraphIndexInfo info);
}
