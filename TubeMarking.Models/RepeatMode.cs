namespace TubeMarking.Models
{
    /// <summary>
    /// Sequential 逐张重复（1,1,2,2），Cycle 整段循环（1,2,1,2）。
    /// </summary>
    public enum RepeatMode
    {
        Sequential,
        Cycle
    }
}
