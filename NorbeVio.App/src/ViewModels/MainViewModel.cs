/*
 * Runs the main window: header data (user, company, database status), the navigation list, the
 * page currently shown with its back stack, and a display scale kept on this machine. Choosing a
 * navigation entry builds a new page from the entry's factory and loads it through
 * LadeSicherAsync. OeffneAsync pushes the current page so that ZurueckAsync can go back to it.
 * LadeKopfdatenAsync offers pending EF migrations, signs in, reads the company row and then sets
 * Bereit. A change of Sitzung.Mandant runs it again and reloads the selected entry.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.App.Services;
using NorbeVio.Data;
using NorbeVio.Domain;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.App.ViewModels;

public partial class MainViewModel : ObservableObject
{
    public Sitzung Sitzung { get; }

    /// <summary>
    /// ToString(3) gives three version parts; "?" is shown when there is no entry assembly or no
    /// version.
    /// </summary>
    public string Programmversion { get; } = "Version: "
        + (System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "?");
    [ObservableProperty] private string _benutzer = Environment.UserName;
    [ObservableProperty] private string _firmenname = "";
    [ObservableProperty] private bool _datenbankOk = true;
    [ObservableProperty] private string _datenbankText = "● Datenbank: …";
    [ObservableProperty] private NavEintrag? _gewaehlterEintrag;
    [ObservableProperty] private bool _bereit;
    /// <summary>
    /// OeffneAsync, ZurueckAsync and OnGewaehlterEintragChanged change _zurueck before they assign
    /// AktuelleSeite, so KannZurueck and the command are re-evaluated against the new stack count.
    /// </summary>
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(ZurueckCommand))]
    [NotifyPropertyChangedFor(nameof(KannZurueck))]
    private SeiteViewModel? _aktuelleSeite;

    /// <summary>
    /// Sizes move in steps of 10 between these bounds, so 200 disables Groesser and 50 disables
    /// Kleiner.
    /// </summary>
    public const int MinGroesse = 50, MaxGroesse = 200;

    /// <summary>Anzeigegröße in %; wird nur an diesem Rechner gemerkt.</summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(Skalierung))]
    [NotifyCanExecuteChangedFor(nameof(GroesserCommand), nameof(KleinerCommand))]
    private int _anzeigegroesse = GemerkteGroesse();

    public double Skalierung => Anzeigegroesse / 100.0;

    private static int GemerkteGroesse()
    {
        var s = LokaleEinstellungen.Lesen("Anzeigegroesse");
        // Integer division rounds down to a multiple of 10 before clamping: "137" gives 130, "20"
        // gives 50, "-15" gives 50, and unparsable text gives 100.
        return int.TryParse(s, out var n) ? Math.Clamp(n / 10 * 10, MinGroesse, MaxGroesse) : 100;
    }

    partial void OnAnzeigegroesseChanged(int value) => LokaleEinstellungen.Schreiben("Anzeigegroesse", value.ToString());

    [RelayCommand(CanExecute = nameof(KannGroesser))]
    private void Groesser() => Anzeigegroesse += 10;
    private bool KannGroesser() => Anzeigegroesse < MaxGroesse;
    [RelayCommand(CanExecute = nameof(KannKleiner))]
    private void Kleiner() => Anzeigegroesse -= 10;
    private bool KannKleiner() => Anzeigegroesse > MinGroesse;
    [RelayCommand] private void GroesseZuruecksetzen() => Anzeigegroesse = 100;

    public LizenzDienst Lizenz { get; }
    [RelayCommand]
    private void LizenzZeigen()
    {
        // Finds the entry by its title and does nothing if there is no entry titled "Lizenz".
        var eintrag = Navigation.FirstOrDefault(n => n.Titel == "Lizenz");
        if (eintrag is not null) GewaehlterEintrag = eintrag;
    }

    [ObservableProperty] private bool _lagerverwaltung;
    private NavEintrag? _lagerEintrag;

    /// <summary>Lager & Inventur erscheint/verschwindet mit den Einstellungen.</summary>
    public void LagerverwaltungSetzen(bool an)
    {
        Lagerverwaltung = an;
        // The entry is created once and reused, so Contains, Remove and the comparison with
        // GewaehlterEintrag all work on the same instance.
        _lagerEintrag ??= new NavEintrag("Lager & Inventur", "🏬", () => new LagerViewModel(this), "STAMMDATEN");
        if (an)
        {
            if (!Navigation.Contains(_lagerEintrag))
            {
                // Inserts the entry directly after the articles entry. First throws if no entry
                // with that title exists.
                var idx = Navigation.IndexOf(Navigation.First(n => n.Titel == "Artikel & Textbausteine"));
                Navigation.Insert(idx + 1, _lagerEintrag);
            }
        }
        else if (Navigation.Contains(_lagerEintrag) && GewaehlterEintrag != _lagerEintrag)
        {
            // nicht aktive Lager-Seite aus der Navigation nehmen
            Navigation.Remove(_lagerEintrag);
        }
    }

    public ObservableCollection<NavEintrag> Navigation { get; }

    /// <summary>
    /// The entry whose page is really shown. It differs from GewaehlterEintrag only while a refused
    /// switch is being reverted.
    /// </summary>
    private NavEintrag? _angezeigterEintrag;
    /// <summary>
    /// Holds pages left through OeffneAsync. It is cleared when a navigation entry is chosen or the
    /// Mandant changes.
    /// </summary>
    private readonly Stack<SeiteViewModel> _zurueck = new();

    public MainViewModel(Sitzung sitzung, LizenzDienst lizenz)
    {
        Sitzung = sitzung;
        Lizenz = lizenz;
        Navigation = new ObservableCollection<NavEintrag>
        {
            new("Übersicht", "🏠", () => new StartViewModel(this)),
            new("Kunden & Lieferanten", "👥", () => new AdressenViewModel(this), "STAMMDATEN"),
            new("Artikel & Textbausteine", "📦", () => new ArtikelViewModel(this), "STAMMDATEN"),
            new("Angebote", "📝", () => new BelegListeViewModel(this, Belegart.Angebot), "VERKAUF"),
            new("Aufträge", "📋", () => new BelegListeViewModel(this, Belegart.Auftrag), "VERKAUF"),
            new("Lieferscheine", "🚚", () => new BelegListeViewModel(this, Belegart.Lieferschein), "VERKAUF"),
            new("Rechnungen", "🧾", () => new BelegListeViewModel(this, Belegart.Rechnung), "VERKAUF"),
            new("Abschlagsrechnungen", "💶", () => new BelegListeViewModel(this, Belegart.Abschlagsrechnung), "VERKAUF"),
            new("Gutschriften", "↩", () => new BelegListeViewModel(this, Belegart.Gutschrift), "VERKAUF"),
            new("Interne Belege", "🗂", () => new BelegListeViewModel(this, Belegart.Intern), "VERKAUF"),
            new("Offene Posten", "💶", () => new OffenePostenViewModel(this), "ZAHLUNGEN"),
            new("Firmenstamm", "🏢", () => new FirmenstammViewModel(this), "EINSTELLUNGEN"),
            new("Formulare", "🖨", () => new FormulareViewModel(this), "EINSTELLUNGEN"),
            new("Mandanten", "🗄", () => new MandantenViewModel(this), "EINSTELLUNGEN"),
            new("Lizenz", "🔑", () => new LizenzViewModel(this), "EINSTELLUNGEN"),
            new("Info", "ℹ", () => new InfoViewModel(this), "EINSTELLUNGEN")
        };

        // Nach einem Mandantenwechsel die Daten des gewählten Mandanten laden
        Sitzung.PropertyChanged += (_, e) =>
        {
            // Only Mandant changes matter, and only after some entry has been selected.
            if (e.PropertyName != nameof(Sitzung.Mandant) || GewaehlterEintrag is null) return;
            Protokoll.Schreibe($"Mandant gewechselt: {Sitzung.Mandant.Name}");
            // Runs without being awaited, because the event handler is synchronous.
            _ = MandantWechselnAsync();
        };
    }

    private async Task MandantWechselnAsync()
    {
        _zurueck.Clear();
        await LadeKopfdatenAsync();
        // If the migration was refused, Bereit stays false and no page is reloaded. Other load
        // errors still set Bereit, so the page is loaded anyway.
        if (Bereit && GewaehlterEintrag is not null)
            await ZeigeAsync(GewaehlterEintrag.Erzeugen());
    }

    public async Task LadeKopfdatenAsync()
    {
        // Bereit stays false for the whole load and is set again only on the paths below.
        Bereit = false;
        try
        {
            await using var db = Sitzung.Db();
            await DatenbankAktualisierenAsync(db);
            var benutzer = await Sitzung.AnmeldenAsync();
            Benutzer = benutzer!.Name;
            var firma = await db.Firma.Select(f => new { f.Name, f.Lagerverwaltung }).FirstOrDefaultAsync();
            Firmenname = firma?.Name ?? "";
            // Without a Firma row this counts as disabled. The lager entry is then removed unless
            // it is the one selected.
            LagerverwaltungSetzen(firma?.Lagerverwaltung ?? false);
            SetzeDatenbankStatus(true);
            Bereit = true;
        }
        catch (DatenbankNichtAktualisiertException)
        {
            SetzeDatenbankStatus(false);
            DatenbankText = "● Datenbank: nicht aktualisiert – bitte Programm neu starten";
        }
        catch (Exception e)
        {
            Protokoll.Schreibe("Kopfdaten: " + Dialoge.Meldung(e).ReplaceLineEndings(" "));
            SetzeDatenbankStatus(false);
            Bereit = true;   // wir stehen in der Übersicht und zeigen, was nicht stimmt
        }
    }

    private async Task DatenbankAktualisierenAsync(FakturaDbContext db)
    {
        // EF returns the names of migrations not yet applied. An empty list means the schema is
        // current and nothing is asked.
        var offen = (await db.Database.GetPendingMigrationsAsync()).ToList();
        if (offen.Count == 0) return;
        var csb = new SqlConnectionStringBuilder(Sitzung.Mandant.ConnectionString);
        // Shows each name after its first underscore: "123_Lager" becomes "Lager". A name without
        // an underscore is shown whole, since IndexOf returns -1.
        var aenderungen = string.Join("\n", offen.Select(m => "  • " + m[(m.IndexOf('_') + 1)..]));
        // A refusal throws, and LadeKopfdatenAsync turns that into the "nicht aktualisiert"
        // status.
        if (!Dialoge.Frage($"Die Datenbank „{csb.InitialCatalog}“ auf {csb.DataSource} muss für diese Programmversion erweitert werden:\n\n{aenderungen}\n\n"
                           + $"Vorhandene Daten bleiben erhalten. Jetzt aktualisieren?", "Datenbank aktualisieren"))
            throw new DatenbankNichtAktualisiertException();
        Protokoll.Schreibe($"Datenbank {csb.InitialCatalog}: Migrationen {string.Join(", ", offen)}");
        await db.Database.MigrateAsync();
        Dialoge.Info("Die Datenbank wurde aktualisiert.", "NorbeVio");
    }

    private void SetzeDatenbankStatus(bool ok)
    {
        DatenbankOk = ok;
        // Server and catalog are read from the Mandant's connection string only for the status
        // text.
        var csb = new SqlConnectionStringBuilder(Sitzung.Mandant.ConnectionString);
        DatenbankText = ok
            ? $"● Datenbank: verbunden ({csb.DataSource} / {csb.InitialCatalog})"
            : $"● Datenbank: keine Verbindung ({csb.DataSource})";
    }

    partial void OnGewaehlterEintragChanged(NavEintrag? value)
    {
        // Ignores null and a reselection of the shown entry. This also absorbs the revert
        // assignment below, because it sets the value back to _angezeigterEintrag.
        if (value is null || value == _angezeigterEintrag) return;
        // The current page can veto leaving, for example when it has unsaved input.
        if (AktuelleSeite is not null && !AktuelleSeite.DarfVerlassen())
        {
            // Wechsel abbrechen – die Auswahl in der Navigation zurücknehmen
            Application.Current.Dispatcher.BeginInvoke(() => GewaehlterEintrag = _angezeigterEintrag);
            return;
        }
        _angezeigterEintrag = value;
        // Every selection builds a new page from the entry's factory and starts a new back
        // history.
        _zurueck.Clear();
        _ = ZeigeAsync(value.Erzeugen());
    }

    public async Task OeffneAsync(SeiteViewModel seite)
    {
        // The page being left is kept, with its state, so that ZurueckAsync can return to it.
        if (AktuelleSeite is not null) _zurueck.Push(AktuelleSeite);
        await ZeigeAsync(seite);
    }

    public bool KannZurueck => _zurueck.Count > 0;

    [RelayCommand(CanExecute = nameof(KannZurueck))]
    public async Task ZurueckAsync()
    {
        // Reads as Count == 0 || (page exists && refuses to leave). The check is repeated even
        // though CanExecute guards the command.
        if (_zurueck.Count == 0 || AktuelleSeite is { } s && !s.DarfVerlassen()) return;
        var vorige = _zurueck.Pop();
        // Reuses the stored page object but loads its data again.
        AktuelleSeite = vorige;
        await LadeSicherAsync(vorige);
    }

    private async Task ZeigeAsync(SeiteViewModel seite)
    {
        AktuelleSeite = seite;
        await LadeSicherAsync(seite);
    }

    /// <summary>Lädt eine Seite (sie zeigt "wird geladen").</summary>
    private async Task LadeSicherAsync(SeiteViewModel seite)
    {
        var name = seite.GetType().Name;
        // One stopwatch measures both phases: data loading, then display.
        var uhr = Stopwatch.StartNew();
        try
        {
            seite.Laedt = true;
            await seite.LadenAsync();
            // Erst nach dem Erzeugen/Zeichnen ist die Zeitmessung vollständig
            var daten = uhr.ElapsedMilliseconds;
            // Waiting for ContextIdle lets layout and rendering of the new page run first, so the
            // second figure covers display time.
            await Application.Current.Dispatcher.InvokeAsync(() => { }, System.Windows.Threading.DispatcherPriority.ContextIdle);
            Protokoll.Schreibe($"{name}: Daten {daten} ms, Anzeige {uhr.ElapsedMilliseconds - daten} ms, gesamt {uhr.ElapsedMilliseconds} ms");
            // A successful load means the connection works again, so an earlier error status is
            // cleared.
            if (!DatenbankOk) SetzeDatenbankStatus(true);
        }
        catch (Exception e)
        {
            // Errors are logged and shown to the user but not rethrown, so callers never see a
            // failed load.
            Protokoll.Schreibe($"{name}: FEHLER nach {uhr.ElapsedMilliseconds} ms – {Dialoge.Meldung(e).ReplaceLineEndings(" ")}");
            Dialoge.Fehler("Die Daten konnten nicht geladen werden.\n\n" + Dialoge.Meldung(e), "Fehler");
        }
        finally { seite.Laedt = false; }
    }
}
