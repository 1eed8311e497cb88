// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
namespace Print
{
    /// <summary>
    /// One printed label. A class, because the image handler writes the split line into the same
    /// instance the task holds.
    /// </summary>
    public class ParagraphIndexInfo
    {
        /// <summary>
        /// 0-based index into the document's paragraphs.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Serial step of the label; 0, -1, -2 ... for a falling run.
        /// </summary>
        public int SerialNumberIndex { get; set; }

        public int SplitLineLength { get; set; }

        public int SplitLineOffset { get; set; }
    }
}
