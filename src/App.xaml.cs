/*
 * Builds one generic host when the App type is first used, registering NLog logging, a hosted
 * startup service, shared services, the notification manager, and the windows, views and view
 * models. The constructor sets NLog's file output and hooks exception handlers. The startup
 * handler starts the host, and the exit handler stops and disposes it. Other code resolves
 * registered types through GetService. LogUnhandledException also uses GetService to log a crash
 * and show an error notification.
 */
using Igra.Services;
using Igra.ViewModels;
using Igra.Views;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NLog;
using NLog.Extensions.Logging;
using NLog.Targets;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Igra
{
    public partial class App : Application
    {
        /// <summary>
        /// Static, so the host is built once, before any instance code runs; Build also runs the
        /// configuration callbacks below.
        /// </summary>
        private static readonly IHost _host = Host.CreateDefaultBuilder().ConfigureAppConfiguration(c =>
        {
            _ = c.SetBasePath(AppContext.BaseDirectory);
            // Russian culture with two-digit day before month; it applies only to the thread
            // running Build.
            var culture = new CultureInfo("ru-RU")
            {
                DateTimeFormat = new DateTimeFormatInfo()
                {
                    ShortDatePattern = "dd.MM.yyyy",
                    LongDatePattern = "dd.MM.yyyy HH:mm:ss"
                }
            };
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }).ConfigureServices((context, services) =>
        {
            _ = services.AddLogging(configure =>
            {
                // Drops the default providers so log output goes only through NLog.
                _ = configure.ClearProviders();
                _ = configure.AddNLog();
            });

            _ = services.AddHostedService<ApplicationHostService>();

            // One shared ILogger under category Igra; LogUnhandledException resolves this
            // registration.
            _ = services.AddSingleton<Microsoft.Extensions.Logging.ILogger>(serviceProvider => serviceProvider.GetRequiredService<ILoggerFactory>()
                                                                                                              .CreateLogger("Igra"));

            _ = services.AddSingleton<IoService>()
                        .AddSingleton<SessionsService>()
                        .AddSingleton<WindowsService>();

            _ = services.AddSingleton<Notification.Wpf.NotificationManager>();

            _ = services.AddSingleton<MainWindow>()
                        .AddSingleton<MainViewModel>();

            _ = services.AddSingleton<WelcomeView>()
                        .AddSingleton<WelcomeViewModel>();

            // Transient: each resolve yields a new view or view model instance.
            _ = services.AddTransient<SessionView>()
                        .AddTransient<SessionViewModel>()
                        .AddTransient<InformationView>()
                        .AddTransient<InformationViewModel>()
                        .AddTransient<DataView>()
                        .AddTransient<DataViewModel>()
                        .AddTransient<AnalysisView>()
                        .AddTransient<AnalysisViewModel>()
                        .AddTransient<ResultsView>()
                        .AddTransient<ReportViewModel>();
        }).Build();

        public App()
        {
            var config = new NLog.Config.LoggingConfiguration();
            // Only Info through Fatal reach this file in local application data.
            var target = new FileTarget("logfile") { FileName = "${specialfolder:folder=LocalApplicationData}\\Igra\\Igra.log" };

            config.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, target);
            LogManager.Configuration = config;

            ConfigureUnhandledExceptionHandling();
        }

        public static T GetService<T>()
            where T : class => _host.Services.GetRequiredService<T>();

        private void OnStartup(object sender, StartupEventArgs e) => _host.Start();

        private void OnExit(object sender, ExitEventArgs e)
        {
            // StopAsync runs on a pool thread so its continuations don't need the UI thread
            // blocked in Wait.
            Task.Run(() => _host.StopAsync()).Wait();
            _host.Dispose();
        }

        private void ConfigureUnhandledExceptionHandling()
        {
            // Only logs; this event cannot keep the process alive.
            AppDomain.CurrentDomain.UnhandledException += (s, e) => LogUnhandledException((Exception)e.ExceptionObject, "Unhandled exception on background thread.");
            DispatcherUnhandledException += (s, e) =>
            {
                // Marking it handled keeps the application running after the log.
                e.Handled = true;
                LogUnhandledException(e.Exception, "Unhandled exception on ui thread.");
            };
        }

        internal static void LogUnhandledException(Exception exception, string message)
        {
            // Separate empty catches let the notification still be tried if logging fails, and
            // nothing escapes the exception handler.
            try
            {
                Microsoft.Extensions.Logging.ILogger logger = GetService<Microsoft.Extensions.Logging.ILogger>();
                logger.LogError(exception, message);
            }
            catch { }

            try
            {
                Notification.Wpf.NotificationManager notificationManager = GetService<Notification.Wpf.NotificationManager>();
                notificationManager.Show(
                    "Произошла непредвиденная ошибка.",
                    Notification.Wpf.NotificationType.Error,
                    "MainWindowArea");
            }
            catch { }
        }
    }
}
