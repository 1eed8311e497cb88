namespace TubeMarking.Models
{
    /// <summary>
    /// P800 系列可选的标签介质，按名称对应到 Material。
    /// </summary>
    public enum P800Material
    {
        Standard_200x1,
        Standard_200x4,
        Standard_200x6,
        Standard_300x2,
        Standard_300x4,
        Standard_300x6,
        Standard_100x6,
        Standard_100x9,
        Standard_100x12
    }
}
