using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;

namespace Igra.Services;

/// <summary>
/// Started by the host in App.OnStartup: shows the main window.
/// </summary>
public class ApplicationHostService : IHostedService
{
    public Task StartAsync(CancellationToken cancellationToken)
    {
        App.GetService<MainWindow>().Show();
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
}
