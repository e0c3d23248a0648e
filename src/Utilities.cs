using System.Globalization;

namespace Igra;

/// <summary>
/// Number helpers shared by the plate sheet and the analysis.
/// </summary>
public static class Utilities
{
    /// <summary>
    /// Reads "0.5" and "0,5" alike in any locale (CalibratorViewModel.Gamma reads its text here too).
    /// </summary>
    public static bool TryParseDouble(string text, out double value)
    {
        value = 0;
        if (text is null)
            return false;

        var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        return double.TryParse(text.Trim().Replace(".", separator).Replace(",", separator), NumberStyles.Number, CultureInfo.CurrentCulture, out value);
    }

    /// <summary>
    /// Gives the current culture's form of a number. Returns true only when the text is a number
    /// and its normalized form differs, so writing the result back and calling again returns false.
    /// </summary>
    public static bool TryNormalizeDouble(string text, out string normalized)
    {
        normalized = text;
        if (!TryParseDouble(text, out var value))
            return false;

        normalized = value.ToString(CultureInfo.CurrentCulture);
        return normalized != text;
    }
}
