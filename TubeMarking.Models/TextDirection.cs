/*
 * Directions for laying out text; the third name is an alias of VerticalDown.
 */
namespace TubeMarking.Models
{
    public enum TextDirection
    {
        Horizontal,
        VerticalDown,
        纵向 = VerticalDown
    }
}
