// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
namespace Print.Printers
{
    /// <summary>
    /// P800 series; must not derive from P900, PT1020 or P990, which are tested before it.
    /// </summary>
    public class MaxTubeV : FolderPrinter
    {
        public MaxTubeV(string vPath, string name)
            : base(vPath, name)
        {
        }

        public override double DefaultMargin
        {
            get { return 2; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Print;component/Images/MaxTubeV.png"; }
        }
    }
}
