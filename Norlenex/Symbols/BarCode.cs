namespace Norlenex.Symbols
{
    /// <summary>
    /// 条码符号，Data 为条码的文字
    /// </summary>
    public class BarCode : Symbol
    {
        public BarCode()
        {
            this.SymbolType = SymbolType.BarCode;
        }
    }
}
