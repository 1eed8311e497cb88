// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
namespace Print.Printers
{
    /// <summary>
    /// P900 series (it derives from P900).
    /// </summary>
    public class PT1020 : P900
    {
        public PT1020(string vPath, string name)
            : base(vPath, name)
        {
        }
    }
}
