/*
 * Multiplies the bound value by the converter parameter, so value 200 with parameter "0.5" gives
 * 100; only the parameter is parsed with invariant culture.
 */
using System;
using System.Globalization;
using ValueConverters;

namespace Igra.Converters;

public class MultiplyConverter : ValueConverters.SingletonConverterBase<MultiplyConverter>
{
    protected override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var number = System.Convert.ToDouble(value);
        var factor = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
        return number * factor;
    }
}
