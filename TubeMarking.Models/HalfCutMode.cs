namespace TubeMarking.Models
{
    public enum HalfCutMode
    {
        None,
        cut,
        Auto = cut
    }
}
