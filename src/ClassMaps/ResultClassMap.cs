/*
 * Defines the CsvHelper column layout for ResultViewModel rows: twelve columns at fixed indexes 0
 * to 11, each with a Russian header. The three gamma headers append the text for the session's
 * current analysis measure unit. That unit is read once, when the map is built, so a map built
 * before the unit changes keeps the old unit in its headers.
 */
using CsvHelper.Configuration;
using Igra.Accessors;
using Igra.Services;
using Igra.ViewModels;

namespace Igra.ClassMaps;

internal class ResultClassMap : ClassMap<ResultViewModel>
{
    #region Constructors

    public ResultClassMap()
    {
        // The session's Analysis must already be set here, since three headers read its
        // MeasureUnit.
        var session = SessionAccessor.Instance;

        Map(x => x.Name).Index(0).Name("Номер образца");
        Map(x => x.Identifier).Index(1).Name("Идентификатор (ФИО, шифр, др.)");
        Map(x => x.Date).Index(2).Name("Дата сдачи крови");
        Map(x => x.AdditionalInformation).Index(3).Name("Дополнительная информация");

        Map(x => x.RawNegativeControlOpticalDensity).Index(4).Name("ОП ОКО");
        Map(x => x.RawNegativeControlGamma).Index(5).Name($"ИНФ-γ ОКО, {MeasureUnitService.MeasureUnitToString(session.Analysis.MeasureUnit)}");
        Map(x => x.RawTAntigenOpticalDensity).Index(6).Name($"ОП Т-антиген");
        Map(x => x.RawTAntigenGamma).Index(7).Name($"ИНФ-γ Т-антиген, {MeasureUnitService.MeasureUnitToString(session.Analysis.MeasureUnit)}");
        Map(x => x.RawPositiveControlOpticalDensity).Index(8).Name("ОП ПКО");

        Map(x => x.RawDeltaGamma).Index(9).Name($"ΔИНФ-γ (Т-антиген - ОКО), {MeasureUnitService.MeasureUnitToString(session.Analysis.MeasureUnit)}");
        Map(x => x.Interpretation).Index(10).Name("Интерпретация результата");
        Map(x => x.Conclusion).Index(11).Name("Комментарий");
    }

    #endregion
}
