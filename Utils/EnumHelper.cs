/*
 * Lists an enum's distinct values as a new list, skipping aliases; for PrintType this gives three
 * values from six names.
 */
using System;
using System.Collections.Generic;

namespace Utils
{
    public static class EnumHelper
    {
        /// <summary>
        /// 按声明顺序返回枚举的每个不同值一次（别名不重复），每次返回新的列表。
        /// </summary>
        public static List<T> GetValueList<T>() where T : struct, Enum
        {
            List<T> result = new List<T>();
            foreach (string name in Enum.GetNames(typeof(T)))
            {
                T value = (T)Enum.Parse(typeof(T), name);
                // An alias parses to a value already in the list (Merger to Normal), so each value
                // is added once.
                if (!result.Contains(value))
                {
                    result.Add(value);
                }
            }
            return result;
        }
    }
}
