// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
namespace Print.Printers
{
    public class HalfNewP800 : NewP800
    {
        public HalfNewP800(string vPath, string name)
            : base(vPath, name)
        {
        }
    }
}
