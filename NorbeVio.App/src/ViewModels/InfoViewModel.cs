using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.App.Services;
using Microsoft.Data.SqlClient;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Info-Fenster: Herstellerdaten, Version, Supportkanäle, Systeminfos.
/// </summary>
public partial class InfoViewModel : SeiteViewModel
{
    private readonly MainViewModel _main;

    /// <summary>Herstellerangaben, zentral gepflegt (Impressum-Pflicht).</summary>
    public const string Hersteller = "Beispiel Datentechnik AG";
    public const string Strasse = "Musterstraße 1";
    public const string Ort = "12345 Musterstadt";
    public const string Email = "info@hersteller.example";
    public const string Telefon = "+49 30 1234567";

    public InfoViewModel(MainViewModel main)
    {
        // ToString(3) keeps major.minor.build, e.g. 2.4.1, and a missing entry assembly or version
        // gives "?".
        Version = Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "?";
        Copyright = $"© {DateTime.Today.Year} {Hersteller}. Alle Rechte vorbehalten.";
        Computer = Environment.MachineName;
        // Drops a trailing backslash, so C:\App\ is shown as C:\App.
        Programmordner = AppContext.BaseDirectory.TrimEnd('\\');
        Laufzeit = $"{RuntimeInformation.FrameworkDescription}, {RuntimeInformation.OSDescription}";
        _main = main;
        Titel = "Info";
    }

    public string Version { get; }
    public string Copyright { get; }
    public string Mandant => _main.Sitzung.Mandant.Name;

    public string Datenbank
    {
        get
        {
            try
            {
                // A malformed connection string makes the builder throw ArgumentException, and the
                // page then shows a dash rather than failing.
                var csb = new SqlConnectionStringBuilder(_main.Sitzung.Mandant.ConnectionString);
                return $"{csb.InitialCatalog} auf {csb.DataSource}";
            }
            catch (ArgumentException)
            {
                return "–";
            }
        }
    }

    public string Benutzer => _main.Sitzung.WindowsLogin;
    public string Computer { get; }
    public string Programmordner { get; }
    public string Laufzeit { get; }

    public override Task LadenAsync()
    {
        // An empty property name signals that all properties changed, so bindings re-read the
        // session-derived values each time the page loads.
        OnPropertyChanged(string.Empty);
        return Task.CompletedTask;
    }

    [RelayCommand]
    private void MailSchreiben() =>
        Oeffnen($"mailto:{Email}?subject=" + Uri.EscapeDataString($"NorbeVio#2 {Version}"));

    /// <summary>
    /// Spaces are stripped so the tel URI carries the number as one unbroken string.
    /// </summary>
    [RelayCommand]
    private void Anrufen() => Oeffnen("tel:" + Telefon.Replace(" ", ""));

    [RelayCommand]
    private void ProtokollOeffnen()
    {
        if (!System.IO.File.Exists(Protokoll.Datei))
        {
            Dialoge.Info("Es gibt noch kein Protokoll.", "NorbeVio");
            return;
        }
        Oeffnen(Protokoll.Datei);
    }

    [RelayCommand]
    private void ProgrammordnerOeffnen() => Oeffnen(Programmordner);

    private static void Oeffnen(string ziel)
    {
        try
        {
            // UseShellExecute lets the operating system choose the handler for URIs, documents and
            // folders; without it Process.Start would try to run the target as an executable.
            System.Diagnostics.Process.Start(
                new System.Diagnostics.ProcessStartInfo(ziel) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            Dialoge.Fehler($"Konnte nicht geöffnet werden.\n\n{ex.Message}", "Fehler");
        }
    }
}
