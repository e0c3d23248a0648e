using System.Text;
using Microsoft.Win32;
using Notification.Wpf;
using unvell.ReoGrid;
using unvell.ReoGrid.IO;

namespace Igra.Services;

/// <summary>
/// Notices in the main window's notification area, and the file dialogs.
/// </summary>
public class IoService
{
    private const string SessionFilter = "Исследование (*.igra)|*.igra";

    private readonly NotificationManager _notificationManager;

    public IoService(NotificationManager notificationManager)
    {
        _notificationManager = notificationManager;
    }

    public void ShowSuccess(string message)
    {
        _notificationManager.Show(message, NotificationType.Success, "MainWindowArea");
    }

    /// <summary>
    /// Asks for an .xlsx path and saves the control's sheet there; cancelling saves nothing.
    /// </summary>
    public void SaveReoGridToExcel(ReoGridControl control)
    {
        var dialog = new SaveFileDialog { RestoreDirectory = true, Filter = "Excel (*.xlsx)|*.xlsx", DefaultExt = ".xlsx" };
        if (dialog.ShowDialog() != true)
            return;

        control.Save(dialog.FileName, FileFormat.Excel2007, Encoding.UTF8);
        ShowSuccess($"Файл {dialog.FileName} сохранен");
    }

    /// <summary>
    /// Returns the chosen study file to save to, or null.
    /// </summary>
    public string AskSessionSavePath()
    {
        var dialog = new SaveFileDialog { RestoreDirectory = true, Filter = SessionFilter, DefaultExt = ".igra" };
        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }

    /// <summary>
    /// Returns the chosen study file to open, or null.
    /// </summary>
    public string AskSessionOpenPath()
    {
        var dialog = new OpenFileDialog { RestoreDirectory = true, Filter = SessionFilter };
        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }
}
