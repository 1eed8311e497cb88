// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
namespace Print.Printers
{
    /// <summary>
    /// P800 series with the signed half-cut range.
    /// </summary>
    public class NewP800 : P800
    {
        public NewP800(string vPath, string name)
            : base(vPath, name)
        {
        }
    }
}
