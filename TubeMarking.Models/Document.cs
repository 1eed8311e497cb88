using System.Collections.Generic;
using System.Windows;

namespace TubeMarking.Models
{
    /// <summary>
    /// 标签文档，以 JSON 保存。
    /// </summary>
    public class Document
    {
        public Document()
        {
            Paragraphs = new List<Paragraph>();
            Material = Material.Standard_200x4;
        }

        public List<Paragraph> Paragraphs { get; set; }

        public TubePrinterSeries? TubePrinterSeries { get; set; }

        public string Name { get; set; }

        public Material Material { get; set; }

        public HalfCutMode HalfCutMode { get; set; }

        public int HalfCutDepth { get; set; }

        /// <summary>
        /// P900 打印时临时使用的半切深度。
        /// </summary>
        public int? TempHalfCutDepth { get; set; }

        public int? Density { get; set; }

        public RepeatMode RepeatMode { get; set; }

        /// <summary>
        /// 边距(mm)。
        /// </summary>
        public double Margin { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public double OffsetX { get; set; }

        public double OffsetY { get; set; }

        public FontScale FontScale { get; set; }

        public int PageNumber { get; set; }

        /// <summary>
        /// 字体名称，空表示默认字体。
        /// </summary>
        public string FontFamily { get; set; }

        public bool Show690FlagLine { get; set; }

        /// <summary>
        /// 段落字间距的默认值。
        /// </summary>
        public double? CharacterSpacing { get; set; }
    }
}
