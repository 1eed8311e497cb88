// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
namespace Print.Printers
{
    /// <summary>
    /// P800 series; must not derive from P900, PT1020 or P990, which are tested before it.
    /// </summary>
    public class MaxTubeV : P800
    {
        public MaxTubeV(string vPath, string name)
            : base(vPath, name)
        {
        }
    }
}
