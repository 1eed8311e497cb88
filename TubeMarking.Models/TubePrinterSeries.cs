namespace TubeMarking.Models
{
    /// <summary>
    /// 打印机系列。p800、p900 和 P910N 是同一值的另外写法。
    /// </summary>
    public enum TubePrinterSeries
    {
        P800,
        P900,
        P310N,
        p800 = P800,
        p900 = P900,
        P910N = P900
    }
}
