// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
using System.Collections.Generic;
using TubeMarking.Models;

namespace Print
{
    public class PrintItem
    {
        public int Density { get; set; }

        public Material Material { get; set; }

        public int HalfCutDepth { get; set; }

        public HalfCutMode HalfCutMode { get; set; }

        /// <summary>
        /// One entry per label, in print order.
        /// </summary>
        public List<ParagraphIndexInfo> Paragraphs { get; set; }

        public double MarginLeft { get; set; }

        public double MarginTop { get; set; }
    }
}
