using System.Windows;
using Igra.ViewModels;
using Igra.Views;

namespace Igra.Services;

/// <summary>
/// Modal windows over the main window. A view model's view comes from the DataTemplates in
/// App.xaml.
/// </summary>
public class WindowsService
{
    /// <summary>
    /// Returns the result that the view model passes to CloseDialog; closing the window gives false.
    /// </summary>
    public bool ShowDialog(DialogViewModel viewModel, string title)
    {
        var window = CreateWindow(viewModel, title);
        viewModel.CloseRequested += (_, result) => window.DialogResult = result;
        return window.ShowDialog() == true;
    }

    /// <summary>
    /// The LIS folder is saved when the window closes.
    /// </summary>
    public void ShowSettings()
    {
        CreateWindow(new SettingsView(), "Настройки").ShowDialog();
        Settings.Default.Save();
    }

    public void ShowAbout()
    {
        CreateWindow(new AboutView(), "О программе").ShowDialog();
    }

    private static Window CreateWindow(object content, string title) => new()
    {
        Title = title,
        Content = content,
        Owner = Application.Current.MainWindow,
        SizeToContent = SizeToContent.WidthAndHeight,
        WindowStartupLocation = WindowStartupLocation.CenterOwner,
        ResizeMode = ResizeMode.NoResize,
    };
}
