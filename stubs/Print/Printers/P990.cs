// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
namespace Print.Printers
{
    /// <summary>
    /// P900 series (it derives from P900).
    /// </summary>
    public class P990 : P900
    {
        public P990(string vPath, string name)
            : base(vPath, name)
        {
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Print;component/Images/P990.png"; }
        }
    }
}
