// Stand-in for the ValueConverters package, which is not served here: SingletonConverterBase<T>,
// only as far as the project's converters use it.
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ValueConverters;

public abstract class SingletonConverterBase<T> : IValueConverter where T : new()
{
    public static T Instance { get; } = new T();

    protected virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        DependencyProperty.UnsetValue;

    protected virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        DependencyProperty.UnsetValue;

    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        Convert(value, targetType, parameter, culture);

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        ConvertBack(value, targetType, parameter, culture);
}
