/*
 * Checks that SettingsViewModel saves each change at once so that a new instance loads it, and
 * that RowViewModel shows a serial-number symbol as its value while leaving other symbol tokens as
 * they are.
 */
using System.IO;
using Norlenex.Languages;
using Norlenex.Symbols;
using TubeMarking.Models;
using TubeMarking.ViewModels;
using Xunit;

namespace TubeMarking.Tests
{
    public class ViewModelTests
    {
        [Fact]
        public void Settings_AreSavedOnEachChange_AndLoadedByTheNextRun()
        {
            SettingsViewModel settings = new SettingsViewModel();
            settings.PrinterSeries = TubePrinterSeries.P900;
            settings.SelecterPrinter = "P900 Desk";
            settings.Language = Language.English;

            // There is no explicit save call, so the second instance sees the values only if each
            // setter stored them.
            SettingsViewModel next = new SettingsViewModel();

            Assert.Equal(TubePrinterSeries.P900, next.PrinterSeries);
            Assert.Equal("P900 Desk", next.SelecterPrinter);
            Assert.Equal(Language.English, next.Language);
        }

        [Fact]
        public void Row_DisplayTextReplacesTheSerialNumberByItsValue_AndKeepsOtherSymbols()
        {
            RowViewModel row = new RowViewModel(null, new Row() { Text = "A-" });
            row.InsertSymbol(new Symbol() { SymbolType = SymbolType.SerialNumber, Data = "5=3=000-999" });
            row.InsertSymbol(new BarCode() { Data = "X1" });

            // For 5=3=000-999, index 0 gives 005 and index -2 gives 003, both padded to the
            // range's three digits, while the BarCode stays as its token.
            Assert.Equal("A-005<BarCode>X1</BarCode>", row.GetDisplayText(0));
            Assert.Equal("A-003<BarCode>X1</BarCode>", row.GetDisplayText(-2));
            Assert.Equal("5", row.SerialNumber.Start);
        }
    }
}
