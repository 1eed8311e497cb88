// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
namespace Print.Printers
{
    /// <summary>
    /// Like NewP800, but the offsets cannot be set. No other printer derives from it.
    /// </summary>
    public class NewNewP800 : NewP800
    {
        public NewNewP800(string vPath, string name)
            : base(vPath, name)
        {
        }
    }
}
