/*
 * Turns a MeasureUnit into its display text through MeasureUnitService for one-way bindings; any
 * other value yields no value.
 */
using System;
using System.Globalization;
using System.Windows;
using Igra.Services;
using Igra.ViewModels;

namespace Igra.Converters;

/// <summary>
/// One-way: shows a MeasureUnit as пг/мл or МЕ/мл.
/// </summary>
public class MeasureUnitToStringConverter : ValueConverters.SingletonConverterBase<MeasureUnitToStringConverter>
{
    /// <summary>
    /// UnsetValue makes the binding use its fallback or default value instead of showing text.
    /// </summary>
    protected override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is MeasureUnit unit ? MeasureUnitService.MeasureUnitToString(unit) : DependencyProperty.UnsetValue;
}
