// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
namespace Print.Printers
{
    public class P900 : FolderPrinter
    {
        public P900(string vPath, string name)
            : base(vPath, name)
        {
        }

        public override double DefaultMargin
        {
            get { return 1; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Print;component/Images/P900.png"; }
        }
    }
}
