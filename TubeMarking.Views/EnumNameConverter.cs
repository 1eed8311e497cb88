using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using Utils;

namespace TubeMarking.Views
{
    /// <summary>
    /// Shows an enum value by its first declared name. Material and BorderType give one value
    /// several names, and ToString would show whichever of them the framework picks. A string
    /// parameter is a resource key prefix: the text is then the resource parameter + name.
    /// </summary>
    public class EnumNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || !value.GetType().IsEnum)
            {
                return value;
            }
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.GetValue(null).Equals(value))
                {
                    return parameter is string ? ResourceUtil.GetString((string)parameter + field.Name) : field.Name;
                }
            }
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
