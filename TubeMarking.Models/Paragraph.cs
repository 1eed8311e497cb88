using System.Collections.Generic;

namespace TubeMarking.Models
{
    public class Paragraph
    {
        public Paragraph()
        {
            Rows = new List<Row>();
            RepeatCount = 1;
            LineSpacing = 10;
            TextDirection = TextDirection.Horizontal;
            BorderType = BorderType.无边框;
        }

        public List<Row> Rows { get; set; }

        /// <summary>
        /// 段落长度(mm)，为空时长度随内容而定。
        /// </summary>
        public double? Length { get; set; }

        public int RepeatCount { get; set; }

        /// <summary>
        /// 字号等级 1-9，0 表示未选择。
        /// </summary>
        public int FontSize { get; set; }

        /// <summary>
        /// 字间距，为空时沿用文档的 CharacterSpacing。
        /// </summary>
        public double? CharSpacing { get; set; }

        public double LineSpacing { get; set; }

        public TextDirection TextDirection { get; set; }

        public BorderType BorderType { get; set; }
    }
}
