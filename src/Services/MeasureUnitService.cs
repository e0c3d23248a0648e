/*
 * Gives a unit's display text; any unit other than МЕ/мл shows as пг/мл.
 */
using Igra.ViewModels;

namespace Igra.Services;

public static class MeasureUnitService
{
    public static string MeasureUnitToString(MeasureUnit measureUnit) => measureUnit switch
    {
        MeasureUnit.MePerMl => "МЕ/мл",
        _ => "пг/мл",
    };
}
