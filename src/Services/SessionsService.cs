/*
 * Reads and writes a study as indented JSON. The file holds the information fields, the layout
 * choice, the samples, the raw cell texts, the calibrators and the unit. Create and Open both make
 * the new study the current one through SessionAccessor, which the pages' commands read. Opening
 * builds a fresh study and copies the file into it in an order the layout depends on. Cancelling
 * either file dialog does nothing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Igra.Accessors;
using Igra.ViewModels;

namespace Igra.Services;

/// <summary>
/// Creates studies, and saves them to JSON files and opens them again. A file holds the
/// Information page and the Data page; the analysis is run again from them.
/// </summary>
public class SessionsService
{
    /// <summary>
    /// Read-only properties of the view models are left out of the file.
    /// </summary>
    private static readonly JsonSerializerOptions _options = new() { IgnoreReadOnlyProperties = true, WriteIndented = true };

    private readonly IoService _ioService;

    public SessionsService(IoService ioService)
    {
        _ioService = ioService;
    }

    /// <summary>
    /// Takes a study from App.GetService and makes it current, which the Forward and Backward
    /// commands of the pages rely on.
    /// </summary>
    public SessionViewModel Create()
    {
        var session = App.GetService<SessionViewModel>();
        SessionAccessor.Instance = session;
        return session;
    }

    public void Save(SessionViewModel session)
    {
        if (_ioService.AskSessionSavePath() is not { } path)
            return;

        File.WriteAllText(path, Serialize(session.Information, session.Data));
        _ioService.ShowSuccess($"Файл {path} сохранен");
    }

    /// <summary>
    /// Returns the opened study, or null when no file is chosen.
    /// </summary>
    public SessionViewModel Open()
    {
        if (_ioService.AskSessionOpenPath() is not { } path)
            return null;

        var json = File.ReadAllText(path);
        var session = Create();
        Deserialize(json, session.Information, session.Data);
        return session;
    }

    public static string Serialize(InformationViewModel information, DataViewModel data)
    {
        // The cell dictionary's tuple keys are written as "row,column" text, so (2, 5) becomes
        // "2,5". Deserialize splits them back.
        return JsonSerializer.Serialize(new SessionFile
        {
            Information = information,
            IsHalfTemplate = data.IsHalfTemplate,
            Samples = data.Samples.ToList(),
            Values = data.Values.ToDictionary(x => $"{x.Key.Item1},{x.Key.Item2}", x => x.Value),
            Calibrators = data.Calibrators,
            MeasureUnit = data.MeasureUnit,
        }, _options);
    }

    /// <summary>
    /// Fills the pages of a new study from a file's text.
    /// </summary>
    public static void Deserialize(string json, InformationViewModel information, DataViewModel data)
    {
        var file = JsonSerializer.Deserialize<SessionFile>(json, _options);

        information.Organization = file.Information.Organization;
        information.TestType = file.Information.TestType;
        information.Test = file.Information.Test;
        information.Batch = file.Information.Batch;
        information.Date = file.Information.Date;
        information.OperatorName = file.Information.OperatorName;

        // Setting the layout first brings the sample list and wells in line with it before
        // anything is copied in.
        data.IsHalfTemplate = file.IsHalfTemplate;
        // Samples are copied up to the shorter of the two lists. Names are not read back, since
        // the layout assigns them.
        for (var i = 0; i < data.Samples.Count && i < file.Samples.Count; i++)
        {
            data.Samples[i].Identifier = file.Samples[i].Identifier;
            data.Samples[i].Date = file.Samples[i].Date;
            data.Samples[i].AdditionalInformation = file.Samples[i].AdditionalInformation;
            data.Samples[i].IsChecked = file.Samples[i].IsChecked;
        }

        // Cell texts from the file overwrite those at the same position and leave the others as
        // they are.
        foreach (var (key, value) in file.Values)
        {
            var position = key.Split(',');
            data.Values[(int.Parse(position[0]), int.Parse(position[1]))] = value;
        }

        data.MeasureUnit = file.MeasureUnit;
        // Runs last so the loaded concentrations go to the calibrator wells of the restored
        // layout.
        data.SetCalibrators(file.Calibrators);
    }

    private sealed class SessionFile
    {
        public InformationViewModel Information { get; set; }
        public bool IsHalfTemplate { get; set; }
        public List<SampleViewModel> Samples { get; set; }
        public Dictionary<string, string> Values { get; set; }
        public List<CalibratorViewModel> Calibrators { get; set; }
        public MeasureUnit MeasureUnit { get; set; }
    }
}
