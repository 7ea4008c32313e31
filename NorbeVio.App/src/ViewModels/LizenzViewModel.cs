/*
 * Shows the license state held by the main view model's license service as display texts and
 * offers commands to copy the installation ID, draft a license request mail, load a key from a
 * file and enter it. Every display property is computed from the current status instead of being
 * stored, so one refresh notification updates the whole page. LadenAsync re-checks the license
 * first and then reads the registered workstations. Entering a key clears the text box on success
 * and reloads the page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Diagnostics;
using NorbeVio.App.Services;
using NorbeVio.Data;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Lizenz-Seite: zeigt den Status (Demo/Test/Lizenz), erklärt die Installations-ID und trägt eine
/// Lizenz ein. Der Schlüssel kommt per Einfügen der Lizenzdatei in das Textfeld (oder Datei laden).
/// </summary>
public partial class LizenzViewModel : SeiteViewModel
{
    private readonly MainViewModel _main;

    [ObservableProperty] private string _schluessel = "";
    [ObservableProperty] private IReadOnlyList<ArbeitsplatzInfo> _arbeitsplaetze = [];

    public LizenzViewModel(MainViewModel main)
    {
        _main = main;
        Titel = "Lizenz";
        _main.Lizenz.PropertyChanged += (_, _) => Anzeigen();
    }

    /// <summary>
    /// Every computed property reads the status again, so it always reflects the service's current
    /// value without caching.
    /// </summary>
    private LizenzStatus Status => _main.Lizenz.Status;

    /// <summary>
    /// A licensed status with a general key gets a suffix. Test splits on Uebergang into transition
    /// period or trial, both with the remaining days. Any other kind falls back to the demo
    /// heading.
    /// </summary>
    public string Ueberschrift => Status.Art switch
    {
        LizenzArt.Lizenziert => Status.Lizenz?.IstGeneralschluessel == true ? "Lizenziert (Generalschlüssel)" : "Lizenziert",
        LizenzArt.Test => Status.Uebergang ? $"Übergangsfrist – noch {Status.TageRest} Tage" : $"Testversion – noch {Status.TageRest} Tage voll nutzbar",
        _ => "Demoversion"
    };

    public string Erklaerung => Status.Art switch
    {
        LizenzArt.Lizenziert => "Vielen Dank – das Programm ist für diese Installation freigeschaltet.",
        LizenzArt.Test when Status.Uebergang =>
            "Diese Installation wurde schon vor der Lizenzprüfung genutzt. Bis zum Ende der Übergangsfrist ist alles uneingeschränkt nutzbar – bitte in dieser Zeit die Lizenz eintragen.",
        LizenzArt.Test => "Bis zum Ende des Testzeitraums ist alles uneingeschränkt nutzbar. Danach läuft das Programm als Demoversion weiter, bis eine Lizenz eingetragen ist.",
        _ => $"Ohne Lizenz läuft das Programm als Demoversion: Alle Daten bleiben lesbar und auswertbar. Ausdrucke und PDFs tragen das Wasserzeichen „DEMOVERSION“, "
             + "E-Rechnungen (ZUGFeRD/XRechnung) werden nicht erzeugt, und je Mandant und Belegart sind höchstens 20 Belege möglich."
    };

    public bool IstLizenziert => Status.Art == LizenzArt.Lizenziert;
    public string Hinweis => Status.Hinweis;
    /// <summary>
    /// An empty Guid is shown as a dash, so IdKopieren checks the raw Guid rather than this text.
    /// </summary>
    public string Installation => Status.Installation == Guid.Empty ? "–" : Status.Installation.ToString();
    public string Lizenznehmer => Status.Lizenz?.Firma ?? "";
    public string Lizenznummer => Status.Lizenz?.Nummer.ToString() ?? "";
    /// <summary>
    /// Without a license object the seat count reads as unlimited; a 5-seat license shows "5".
    /// </summary>
    public string Plaetze => Status.Lizenz is null ? "unbegrenzt (Test/Demo)" : Status.Lizenz.Arbeitsplaetze.ToString();
    public string Ausgestellt => Status.Lizenz?.Ausgestellt.ToString("dd.MM.yyyy") ?? "";

    /// <summary>"Angemeldete Arbeitsplätze: 2 von 5".</summary>
    public string ArbeitsplaetzeTitel =>
        $"Angemeldete Arbeitsplätze: {Arbeitsplaetze.Count}" + (Status.Lizenz is { } l ? $" von {l.Arbeitsplaetze}" : "");

    /// <summary>
    /// An empty property name tells bindings that all properties changed, which the computed
    /// properties need because they raise no notifications of their own.
    /// </summary>
    private void Anzeigen() => OnPropertyChanged(string.Empty);

    public override async Task LadenAsync()
    {
        // If the re-check throws, the exception reaches the caller, such as AktualisierenAsync,
        // which shows an error dialog.
        await _main.Lizenz.NeuPruefenAsync();
        // A failed workstation read is only logged; the previous list stays and the status is
        // still shown.
        try { Arbeitsplaetze = await _main.Lizenz.ArbeitsplaetzeAsync(); }
        catch (Exception ex) { Protokoll.Schreibe("Arbeitsplätze nicht lesbar: " + ex.Message); }
        Anzeigen();
    }

    [RelayCommand]
    private void IdKopieren()
    {
        // Without an installation ID nothing is copied and no dialog appears.
        if (Status.Installation == Guid.Empty) return;
        System.Windows.Clipboard.SetText(Installation);
        Dialoge.Info($"Die Installations-ID wurde kopiert:\n\n{Installation}\n\nBitte mit dem Firmennamen und der gewünschten "
            + "Anzahl Arbeitsplätze an info@anbieter.example senden.", "NorbeVio");
    }

    [RelayCommand]
    private void Anfordern()
    {
        // Subject and body are percent-encoded so that spaces, line breaks and umlauts survive
        // inside the mailto URI. The workstation line is left empty for the user to fill in.
        var betreff = Uri.EscapeDataString("Lizenz NorbeVio#2");
        var text = Uri.EscapeDataString(
            $"Bitte eine Lizenz für NorbeVio#2 ausstellen.\n\nInstallations-ID: {Installation}\nFirma: {_main.Firmenname}\nArbeitsplätze: \n");
        var adresse = $"mailto:info@anbieter.example?subject={betreff}&body={text}";
        // UseShellExecute hands the mailto link to the system's default mail handler. If none can
        // be started, the exception text is shown.
        try { Process.Start(new ProcessStartInfo(adresse) { UseShellExecute = true }); }
        catch (Exception ex) { Dialoge.Fehler("Das E-Mail-Programm konnte nicht geöffnet werden.\n\n" + ex.Message, "Fehler"); }
    }

    [RelayCommand]
    private void DateiLaden()
    {
        var dialog = new Microsoft.Win32.OpenFileDialog { Title = "Lizenzdatei laden", Filter = "Lizenz (*.txt)|*.txt|Alle Dateien (*.*)|*.*" };
        if (dialog.ShowDialog() != true) return;
        var text = File.ReadAllText(dialog.FileName);
        // Die Datei kann die kompletten CSGF2-Zeilen enthalten – wir nehmen den Schlüssel selbst heraus.
        var idx = text.IndexOf("CSGF2-", StringComparison.Ordinal);
        // From the first "CSGF2-" to the end, trimmed: "Lizenz\nCSGF2-AB" becomes "CSGF2-AB".
        // Without the marker the whole text is taken untrimmed.
        Schluessel = idx >= 0 ? text[idx..].Trim() : text;
    }

    [RelayCommand]
    private async Task EintragenAsync()
    {
        if (string.IsNullOrWhiteSpace(Schluessel))
        {
            Dialoge.Info("Bitte den Lizenzschlüssel einfügen oder die Lizenzdatei laden.", "NorbeVio");
            return;
        }
        try
        {
            var lizenz = await _main.Lizenz.EintragenAsync(Schluessel);
            // The field is cleared only after the service accepted the key, so after an error the
            // input stays available for correction.
            Schluessel = "";
            Dialoge.Info($"Lizenz Nr. {lizenz.Nummer} für „{lizenz.Firma}“ mit {lizenz.Arbeitsplaetze} Arbeitsplatz/-plätzen ist eingetragen.\n\n"
                + "Das Programm ist jetzt an allen Arbeitsplätzen dieser Installation freigeschaltet.", "Lizenz");
            await LadenAsync();
        }
        catch (LizenzFehler ex)
        {
            // LizenzFehler is caught before the general handler, so its message appears as
            // information. Every other exception is reported as a storage error.
            Dialoge.Info(ex.Message, "Lizenz nicht eingetragen");
        }
        catch (Exception ex)
        {
            Dialoge.Fehler("Die Lizenz konnte nicht gespeichert werden.\n\n" + Dialoge.Meldung(ex), "Fehler");
        }
    }
}
