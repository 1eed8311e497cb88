/*
 * Seven batch-editable paragraph settings; values follow declaration order, Length 0 to LineSpace
 * 6.
 */
namespace TubeMarking.Models
{
    /// <summary>
    /// 批量设置的段落属性，显示文字取自资源 "Paragraph." + 名称。
    /// </summary>
    public enum ParagraphProperty
    {
        Length,
        Repeat,
        FontSize,
        Direction,
        Border,
        CharSpace,
        LineSpace
    }
}
