using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Utils;

namespace Norlenex.Symbols
{
    /// <summary>
    /// 符号的目录，以及行文字中符号标记的读写。
    /// 标记形如 &lt;Image&gt;id&lt;/Image&gt;、&lt;SerialNumber&gt;start=end=format&lt;/SerialNumber&gt;、
    /// &lt;BarCode&gt;text&lt;/BarCode&gt;，Data 中的 &amp;、&lt;、&gt; 转义。
    /// </summary>
    public static class SymbolsManager
    {
        private static readonly Dictionary<SymbolType, string> _elementNames = new Dictionary<SymbolType, string>()
        {
            { SymbolType.Image, "Image" },
            { SymbolType.SerialNumber, "SerialNumber" },
            { SymbolType.BarCode, "BarCode" }
        };

        private static readonly Dictionary<string, SymbolType> _elementTypes = new Dictionary<string, SymbolType>(StringComparer.Ordinal)
        {
            { "Image", SymbolType.Image },
            { "SerialNumber", SymbolType.SerialNumber },
            { "BarCode", SymbolType.BarCode }
        };

        /// <summary>
        /// 临时目录（不一定已存在）
        /// </summary>
        public static string GetTempDirectory()
        {
            return Path.Combine(EnvironmentUtil.GetDocTempDir(false), "Temp");
        }

        /// <summary>
        /// 自定义图片目录，跨运行保留，文档按编号引用其中的图片（不一定已存在）
        /// </summary>
        public static string GetCustomImageDirectory()
        {
            string localData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            return Path.Combine(localData, "TubeMarking", "CustomImages");
        }

        public static string GetCustomImageFilePath(Symbol symbol)
        {
            return Path.Combine(GetCustomImageDirectory(), symbol.Data + ".bmp");
        }

        /// <summary>
        /// 符号的标记；普通文字原样返回
        /// </summary>
        public static string ToText(Symbol symbol)
        {
            if (symbol == null)
            {
                return string.Empty;
            }
            string data = symbol.Data ?? string.Empty;
            string name;
            if (!_elementNames.TryGetValue(symbol.SymbolType, out name))
            {
                return data;
            }
            return "<" + name + ">" + Escape(data) + "</" + name + ">";
        }

        /// <summary>
        /// 按顺序拆成普通文字段和符号；不是完整标记的部分仍为文字
        /// </summary>
        public static List<Symbol> Parse(string text)
        {
            List<Symbol> result = new List<Symbol>();
            if (string.IsNullOrEmpty(text))
            {
                return result;
            }
            StringBuilder plain = new StringBuilder();
            int index = 0;
            while (index < text.Length)
            {
                int next;
                Symbol symbol = ReadToken(text, index, out next);
                if (symbol == null)
                {
                    plain.Append(text[index]);
                    index++;
                    continue;
                }
                if (plain.Length > 0)
                {
                    result.Add(new Symbol() { SymbolType = SymbolType.Text, Data = plain.ToString() });
                    plain.Clear();
                }
                result.Add(symbol);
                index = next;
            }
            if (plain.Length > 0)
            {
                result.Add(new Symbol() { SymbolType = SymbolType.Text, Data = plain.ToString() });
            }
            return result;
        }

        /// <summary>
        /// 读 start 处的标记，不是完整标记时返回 null；next 为标记之后的位置
        /// </summary>
        private static Symbol ReadToken(string text, int start, out int next)
        {
            next = start;
            if (text[start] != '<')
            {
                return null;
            }
            int openEnd = text.IndexOf('>', start + 1);
            if (openEnd < 0)
            {
                return null;
            }
            string name = text.Substring(start + 1, openEnd - start - 1);
            SymbolType type;
            if (!_elementTypes.TryGetValue(name, out type))
            {
                return null;
            }
            // Data 中不能有 '<'，所以其后第一个 '<' 必须是对应的结束标记
            int closeStart = text.IndexOf('<', openEnd + 1);
            string closeTag = "</" + name + ">";
            if (closeStart < 0 || string.CompareOrdinal(text, closeStart, closeTag, 0, closeTag.Length) != 0)
            {
                return null;
            }
            next = closeStart + closeTag.Length;
            string data = Unescape(text.Substring(openEnd + 1, closeStart - openEnd - 1));
            return new Symbol() { SymbolType = type, Data = data };
        }

        private static string Escape(string data)
        {
            return data.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        private static string Unescape(string data)
        {
            return data.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&");
        }
    }
}
