/*
 * Holds one calibrator's gamma as editable text, and derives the numeric value and display name
 * from it so both refresh on every text change.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Igra.ViewModels
{
    public partial class CalibratorViewModel : ObservableObject
    {
        [JsonIgnore]
        public string Name => $"K{Gamma:0.0###}";

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Name))]
        [NotifyPropertyChangedFor(nameof(Gamma))]
        private string _rawGamma = "0";

        [JsonIgnore]
        public double Gamma
        {
            get
            {
                // Text that does not parse reads as 0.0 rather than throwing; the setter keeps one
                // to four decimals, so 1.23456 stores "1.2346" and Name shows "K1.2346".
                if (!Utilities.TryParseDouble(RawGamma, out var res))
                    return 0.0;
                return res;
            }
            set => RawGamma = $"{value:0.0###}";
        }

        [ObservableProperty]
        [property: JsonIgnore]
        private double _opticalDensity = 0;
    }
}
