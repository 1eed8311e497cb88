// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
namespace Print
{
    /// <summary>
    /// Each member other than Success has the string resource "PrinterError.&lt;name&gt;".
    /// </summary>
    public enum PrinterError
    {
        Success,
        Offline,
        ImageMissing,
        WriteFailed
    }
}
