/*
 * Print layouts for a paragraph; the last three names are aliases of the first three values.
 */
namespace TubeMarking.Models
{
    /// <summary>
    /// Normal 合并打印，其余两种按单元格单行打印。
    /// </summary>
    public enum PrintType
    {
        Normal,
        SingleLineHorizontalText,
        SingleLineVerticalText,
        Merger = Normal,
        Horizontal = SingleLineHorizontalText,
        Vertical = SingleLineVerticalText
    }
}
