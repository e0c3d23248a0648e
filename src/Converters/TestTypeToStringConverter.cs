/*
 * One-way WPF converter that turns a TestType into its display label. Null, a non-TestType value
 * or an unlisted enum value yields UnsetValue, so the binding falls back to its default.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Igra.ViewModels;

namespace Igra.Converters;

public class TestTypeToStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is TestType testType
            ? testType switch
            {
                TestType.Igra      => "Набор реагентов «ИГРА-ТБ»",
                TestType.User      => "Указан пользователем",
                TestType.Undefined => "Не указан",
                _                  => DependencyProperty.UnsetValue,
            }
            : DependencyProperty.UnsetValue;
    }

    /// <summary>
    /// Back-conversion is not supported; UnsetValue leaves the source unchanged.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return DependencyProperty.UnsetValue;
    }
}
