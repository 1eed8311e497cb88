/*
 * Checks that EnumHelper.GetValueList returns each distinct enum value once, in declaration order,
 * and that RelayCommand<T> runs its action only for parameters it can turn into T.
 */
using System.Collections.Generic;
using Norlenex.Languages;
using Norlenex.Symbols;
using TubeMarking.Models;
using Utils;
using Utils.MVVM;
using Xunit;

namespace TubeMarking.Tests
{
    public class EnumAndCommandTests
    {
        [Fact]
        public void GetValueList_ListsEachValueOfAnAliasedEnumOnce_InDeclarationOrder()
        {
            List<Material> materials = EnumHelper.GetValueList<Material>();

            // Material declares aliases, so the list is shorter than its member count; 14 is the
            // number of distinct values.
            Assert.Equal(14, materials.Count);
            Assert.Equal(Material.Standard_200x1, materials[0]);
            Assert.Equal(Material.FastDry_9x120, materials[13]);
            Assert.Equal(new[] { TubePrinterSeries.P800, TubePrinterSeries.P900, TubePrinterSeries.P310N }, EnumHelper.GetValueList<TubePrinterSeries>());
            Assert.Equal(8, EnumHelper.GetValueList<BorderType>().Count);
        }

        [Fact]
        public void RelayCommandOfT_ConvertsAnEnumName_TakesASubclass_AndIgnoresOtherValues()
        {
            List<Language> languages = new List<Language>();
            RelayCommand<Language> languageCommand = new RelayCommand<Language>(l => languages.Add(l));
            List<Symbol> symbols = new List<Symbol>();
            RelayCommand<Symbol> symbolCommand = new RelayCommand<Symbol>(s => symbols.Add(s));

            // "English" parses to the enum value; the unknown name fails TryParse, so the action
            // is skipped.
            languageCommand.Execute("English");
            languageCommand.Execute("Klingon");
            // A BarCode passes the is-Symbol test as a subclass; the plain string is dropped
            // because Symbol is not an enum.
            symbolCommand.Execute(new BarCode() { Data = "42" });
            symbolCommand.Execute("not a symbol");

            Assert.Equal(new[] { Language.English }, languages);
            Assert.Equal("42", Assert.Single(symbols).Data);
        }
    }
}
