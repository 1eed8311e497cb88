namespace Norlenex.Symbols
{
    public enum SymbolType
    {
        /// <summary>
        /// 普通文字，由解析得到
        /// </summary>
        Text,
        Image,
        SerialNumber,
        BarCode,
        CustomImage = Image
    }
}
