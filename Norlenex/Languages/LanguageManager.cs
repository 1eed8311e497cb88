using System.Globalization;

namespace Norlenex.Languages
{
    public static class LanguageManager
    {
        /// <summary>
        /// 当前界面语言是否为中文
        /// </summary>
        public static bool IsChinese()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh";
        }
    }
}
