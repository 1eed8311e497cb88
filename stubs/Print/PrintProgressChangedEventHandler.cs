// Stand-in for the printer driver library: the real printers are USB devices; this one writes each label into a folder.
namespace Print
{
    public delegate void PrintProgressChangedEventHandler(PrintTask sender, int printedPageCount);
}
