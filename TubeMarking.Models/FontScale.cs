namespace TubeMarking.Models
{
    public enum FontScale
    {
        大,
        中,
        小
    }
}
