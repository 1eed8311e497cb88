/*
 * One extension method that tests whether a string contains any CJK unified ideograph; null or
 * empty gives false.
 */
using System.Text.RegularExpressions;

namespace Utils
{
    public static class StringExtensions
    {
        /// <summary>
        /// 是否含有汉字。
        /// </summary>
        public static bool IsContainChinese(this string s)
        {
            return !string.IsNullOrEmpty(s) && Regex.IsMatch(s, @"\p{IsCJKUnifiedIdeographs}");
        }
    }
}
