/*
 * Model holding one line of a paragraph's text, with symbols embedded as markup.
 */
namespace TubeMarking.Models
{
    /// <summary>
    /// 段落中的一行文字，符号以标记写在文字中。
    /// </summary>
    public class Row
    {
        public string Text { get; set; }
    }
}
