/*
 * Two unit choices, stored with fixed integer values 0 and 1.
 */
namespace Igra.ViewModels;

public enum MeasureUnit
{
    PgPerMl = 0,
    MePerMl = 1
}
