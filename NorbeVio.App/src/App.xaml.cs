/*
 * Starts the WPF application under German culture, builds a generic host from the JSON settings
 * with singleton services, loads the Mandanten, starts the licence service and only then shows the
 * main window. Any failure during startup shows an error box and ends with exit code 1. Unhandled
 * dispatcher exceptions are logged and shown one box at a time, without ending the application. On
 * exit the licence service is stopped, then the host is stopped within a bounded wait, and finally
 * the process is terminated with the application's exit code.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

using NorbeVio.App.Services;
using NorbeVio.App.ViewModels;

namespace NorbeVio.App;

public partial class App : System.Windows.Application
{
    private IHost? _host;
    private bool _meldungOffen;

    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        var de = CultureInfo.GetCultureInfo("de-DE");
        CultureInfo.DefaultThreadCurrentCulture = de;
        CultureInfo.DefaultThreadCurrentUICulture = de;
        Thread.CurrentThread.CurrentCulture = de;
        Thread.CurrentThread.CurrentUICulture = de;
        // Overriding the default Language makes bindings format numbers and dates in German, so
        // 1234.5 shows as 1234,5; OverrideMetadata may be called only once per type, which holds
        // because OnStartup runs once.
        var sprache = XmlLanguage.GetLanguage(de.IetfLanguageTag);
        FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(sprache));
        FrameworkContentElement.LanguageProperty.OverrideMetadata(typeof(System.Windows.Documents.TextElement), new FrameworkPropertyMetadata(sprache));

        DispatcherUnhandledException += Unbehandelt;
        Protokoll.Schreibe("Start aus " + AppContext.BaseDirectory);

        try
        {
            var builder = Host.CreateApplicationBuilder();
            builder.Configuration
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json", optional: false)
                .AddJsonFile("appsettings.Local.json", optional: true);

            builder.Services.AddSingleton<Sitzung>();
            builder.Services.AddSingleton<LizenzDienst>();
            builder.Services.AddSingleton<MainViewModel>();
            builder.Services.AddSingleton<MainWindow>();

            _host = builder.Build();
            await _host.StartAsync();

            // The Mandanten must be loaded before the licence check and before MainWindow and its
            // view model are resolved.
            await _host.Services.GetRequiredService<Sitzung>().MandantenLadenAsync();

            // When the licence start reports false, the application shuts down with exit code 0
            // and no window is ever created.
            if (!await _host.Services.GetRequiredService<LizenzDienst>().StartenAsync())
            {
                Shutdown();
                return;
            }

            var fenster = _host.Services.GetRequiredService<MainWindow>();
            MainWindow = fenster;
            fenster.Show();
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(
                "NorbeVio konnte nicht gestartet werden.\n\n" + Dialoge.Meldung(ex),
                "Startfehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            Shutdown(1);
        }
    }

    private void Unbehandelt(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        // Marking the exception handled keeps the application running after the message.
        e.Handled = true;
        Protokoll.Schreibe("Unerwarteter Fehler: " + e.Exception);

        // MessageBox keeps pumping messages, so a further exception while a box is open would
        // re-enter here; that one is only logged, not shown.
        if (_meldungOffen) return;
        _meldungOffen = true;
        try
        {
            System.Windows.MessageBox.Show(
                "Ein unerwarteter Fehler ist aufgetreten.\n\n" + Dialoge.Meldung(e.Exception),
                "Fehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally
        {
            _meldungOffen = false;
        }
    }

    protected override void OnExit(ExitEventArgs e)
    {
        Protokoll.Schreibe("Beenden");
        try
        {
            if (_host is not null)
            {
                _host.Services.GetService<LizenzDienst>()?.Beenden();
                // StopAsync runs on the thread pool because Wait blocks the UI thread; waiting at
                // most 3 seconds bounds exit even if stopping hangs.
                Task.Run(() => _host.StopAsync(TimeSpan.FromSeconds(2))).Wait(TimeSpan.FromSeconds(3));
                _host.Dispose();
            }
        }
        catch (Exception ex)
        {
            Protokoll.Schreibe("Beenden: " + ex.Message);
        }
        base.OnExit(e);
        Protokoll.Schreibe("Beendet");
        // Ends the process at once with the application's exit code, so no lingering foreground
        // thread can keep it alive after shutdown.
        TerminateProcess(GetCurrentProcess(), (uint)e.ApplicationExitCode);
    }

    [DllImport("kernel32.dll")]
    private static extern IntPtr GetCurrentProcess();

    [DllImport("kernel32.dll")]
    private static extern bool TerminateProcess(IntPtr prozess, uint exitCode);

}
