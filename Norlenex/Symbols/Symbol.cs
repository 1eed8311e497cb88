namespace Norlenex.Symbols
{
    /// <summary>
    /// 行文字中的一段：普通文字或一个符号。Data 为图片的编号、序列号的 "start=end=format" 或条码的文字。
    /// </summary>
    public class Symbol
    {
        public string Data { get; set; }

        public SymbolType SymbolType { get; set; }
    }
}
