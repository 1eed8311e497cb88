// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
namespace Print.Printers
{
    /// <summary>
    /// P800 series; also the printer of any folder whose class name is unknown.
    /// </summary>
    public class P800 : FolderPrinter
    {
        public P800(string vPath, string name)
            : base(vPath, name)
        {
        }

        public override double DefaultMargin
        {
            get { return 2; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Print;component/Images/P800.png"; }
        }
    }
}
