/*
 * Tests the text form SymbolsManager uses for symbols and the value arithmetic of
 * SerialNumberViewModel. Each non-text symbol is written as <Type>data</Type> with its data
 * XML-escaped. Parse must turn such text back into the same symbols and keep the text between
 * tokens as Text symbols; anything that is not a well-formed known token stays text.
 */
using System.Collections.Generic;
using Norlenex.Symbols;
using Norlenex.Symbols.ViewModels;
using Xunit;

namespace TubeMarking.Tests
{
    public class SymbolsTests
    {
        /// <summary>
        /// The last two rows cover escaping: markup characters become entities, and an existing
        /// entity is escaped again, so "&amp;lt;" round-trips as itself.
        /// </summary>
        [Theory]
        [InlineData(SymbolType.Image, "0a1b2c3d", "<Image>0a1b2c3d</Image>")]
        [InlineData(SymbolType.SerialNumber, "1=9=0-999", "<SerialNumber>1=9=0-999</SerialNumber>")]
        [InlineData(SymbolType.BarCode, "12345678", "<BarCode>12345678</BarCode>")]
        [InlineData(SymbolType.BarCode, "a<b>&c", "<BarCode>a&lt;b&gt;&amp;c</BarCode>")]
        [InlineData(SymbolType.BarCode, "&lt;", "<BarCode>&amp;lt;</BarCode>")]
        public void EachSymbolIsWrittenAsItsTokenAndReadBack(SymbolType type, string data, string token)
        {
            string text = SymbolsManager.ToText(new Symbol() { SymbolType = type, Data = data });
            Symbol read = Assert.Single(SymbolsManager.Parse(text));

            Assert.Equal(token, text);
            Assert.Equal(type, read.SymbolType);
            Assert.Equal(data, read.Data);
        }

        [Fact]
        public void TextAroundAndBetweenTokensIsKeptInOrder()
        {
            // A CustomImage symbol is written with the Image tag, so it parses back as an Image
            // symbol, and joining the ToText of each parsed symbol rebuilds the input exactly.
            string text = "A " + SymbolsManager.ToText(new BarCode() { Data = "42" }) + "-"
                + SymbolsManager.ToText(new Symbol() { SymbolType = SymbolType.CustomImage, Data = "id" })
                + SymbolsManager.ToText(new Symbol() { SymbolType = SymbolType.SerialNumber, Data = "5=3=0-999" }) + " z";

            List<Symbol> symbols = SymbolsManager.Parse(text);

            Assert.Equal(new[] { "Text:A ", "BarCode:42", "Text:-", "Image:id", "SerialNumber:5=3=0-999", "Text: z" },
                symbols.ConvertAll(s => s.SymbolType + ":" + s.Data));
            Assert.Equal(text, string.Concat(symbols.ConvertAll(SymbolsManager.ToText)));
        }

        /// <summary>
        /// The rows are, in order: a mismatched closing tag, an unescaped &lt; inside the data, the
        /// wrong tag case, a CustomImage tag that Parse does not accept, an unclosed token and
        /// stray markup characters. Each must come back whole as one Text symbol.
        /// </summary>
        [Theory]
        [InlineData("<BarCode>12</Image>")]
        [InlineData("<BarCode>1<2</BarCode>")]
        [InlineData("<Barcode>12</Barcode>")]
        [InlineData("<CustomImage>id</CustomImage>")]
        [InlineData("a <BarCode>12")]
        [InlineData("x < y & y > z")]
        public void MalformedTokenStaysText(string text)
        {
            Symbol read = Assert.Single(SymbolsManager.Parse(text));

            Assert.Equal(SymbolType.Text, read.SymbolType);
            Assert.Equal(text, read.Data);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        public void NoTextGivesNoSymbols(string text)
        {
            // Null and empty input both give an empty list rather than one empty Text symbol.
            Assert.Empty(SymbolsManager.Parse(text));
        }

        /// <summary>
        /// The first field of the data is the start value. GetValue adds the index to it in steps
        /// of one unit in the range's last place, and descending series use negative indices.
        /// Values take the range's width and decimals: in 8=12=000-999 index 1 gives 009, and in
        /// 0.98=1.01=0.00-99.00 index 3 gives 0.98 + 0.03 = 1.01.
        /// </summary>
        [Theory]
        [InlineData("1=5=0-999", new[] { "1", "2", "5" }, new[] { 0, 1, 4 })]
        [InlineData("5=3=0-999", new[] { "5", "4", "3" }, new[] { 0, -1, -2 })]
        [InlineData("8=12=000-999", new[] { "008", "009", "012" }, new[] { 0, 1, 4 })]
        [InlineData("10=8=000-999", new[] { "010", "009", "008" }, new[] { 0, -1, -2 })]
        [InlineData("1.5=2.0=0.0-99.0", new[] { "1.5", "1.6", "2.0" }, new[] { 0, 1, 5 })]
        [InlineData("2=1.8=0.0-99.0", new[] { "2.0", "1.9", "1.8" }, new[] { 0, -1, -2 })]
        [InlineData("0.98=1.01=0.00-99.00", new[] { "0.98", "0.99", "1.01" }, new[] { 0, 1, 3 })]
        [InlineData("1.00=0.98=0.00-99.00", new[] { "1.00", "0.99", "0.98" }, new[] { 0, -1, -2 })]
        [InlineData("a=e=a-z", new[] { "a", "b", "e" }, new[] { 0, 1, 4 })]
        [InlineData("C=A=A-Z", new[] { "C", "B", "A" }, new[] { 0, -1, -2 })]
        public void SerialValueAtAPageIndex(string data, string[] values, int[] indices)
        {
            SerialNumberViewModel serial = new SerialNumberViewModel(data);

            for (int i = 0; i < indices.Length; i++)
            {
                Assert.Equal(values[i], serial.GetValue(indices[i]));
            }
        }
    }
}
