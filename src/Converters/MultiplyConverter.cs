using System;
using System.Globalization;
using ValueConverters;

namespace Igra.Converters;

/// <summary>
/// Multiplies the bound value by the numeric parameter.
/// </summary>
public class MultiplyConverter : ValueConverters.SingletonConverterBase<MultiplyConverter>
{
    protected override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var number1 = System.Convert.ToDouble(value);
        // The parameter is read with invariant culture, so "0.5" works whatever the UI locale is.
        var number2 = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
        return number1 * number2;
    }
}
