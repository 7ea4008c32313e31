/*
 * Loads the stored FoxPro forms, their assignments per document type and customer, the new-format
 * templates and the per-customer copy counts, and keeps them in in-memory dictionaries that the
 * user edits. Choosing a document type rebuilds the targets, the template card and the customer
 * copy list; choosing a target points Zeilen at the collection held in _zuordnungen, so grid edits
 * land straight in the dictionary. Unsaved edits are found by comparing the JSON snapshot from
 * Stand() with _geladen, which is taken after each load; an empty _geladen turns that check off.
 * SpeichernAsync validates everything, then replaces the assignment and customer-copy tables
 * inside one transaction and updates the template counts. Other commands write to the database at
 * once: toggling or deleting templates, deleting forms, import and export of .frx files, and
 * backup and restore.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.App.Services;
using NorbeVio.App.Views;
using NorbeVio.Data;
using NorbeVio.Domain;
using NorbeVio.Druck;
using NorbeVio.Druck.Frx;
using NorbeVio.Druck.Vorlagen;
using NorbeVio.Import;
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;

namespace NorbeVio.App.ViewModels;

/// <summary>Für welchen Kunden und welche Belegart welche FoxPro-Formulare gedruckt werden.</summary>
public partial class FormulareViewModel : SeiteViewModel
{
    /// <summary>
    /// One entry per key of Codes.AlleBelegarten, in key order; LadenAsync falls back to
    /// Belegarten[0], so this list must not be empty.
    /// </summary>
    public IReadOnlyList<Auswahl<Belegart>> Belegarten { get; } =
        Codes.AlleBelegarten.Keys.Select(a => new Auswahl<Belegart>(a, Texte.BelegartMehrzahl(a))).ToList();
    /// <summary>
    /// Index 0 is always the Standard target (AdrNr null), followed by customer targets in
    /// ascending number; OnGewaehlteArtChanged and KundeEntfernen rely on Ziele[0] being Standard.
    /// </summary>
    public ObservableCollection<ZuordnungZiel> Ziele { get; } = [];
    /// <summary>
    /// One entry per stored FoxPro form, sorted by name at load; forms added by EinlesenAsync
    /// without a reload are appended at the end.
    /// </summary>
    public ObservableCollection<FormularInfo> Formulare { get; } = [];

    /// <summary>
    /// Assigning a new value runs OnGewaehlteArtChanged, which rebuilds targets, the form picker
    /// and the template card.
    /// </summary>
    [ObservableProperty] private Auswahl<Belegart>? _gewaehlteArt;
    /// <summary>
    /// Assigning a new value runs OnGewaehltesZielChanged, which swaps Zeilen to the rows of that
    /// target.
    /// </summary>
    [ObservableProperty] private ZuordnungZiel? _gewaehltesZiel;
    /// <summary>
    /// Holds the same collection instance that is stored in _zuordnungen for the current key, not a
    /// copy, so adding, removing or moving rows changes what Stand() and SpeichernAsync see.
    /// </summary>
    [ObservableProperty] private ObservableCollection<ZuordnungZeile> _zeilen = [];

    /// <summary>
    /// The selected assignment row; the delete and move commands are enabled only while it is set.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ZeileLoeschenCommand), nameof(NachObenCommand), nameof(NachUntenCommand))]
    private ZuordnungZeile? _gewaehlteZeile;

    /// <summary>
    /// Form names offered for a row; narrowed by prefix in OnGewaehlteArtChanged and used by
    /// ZeileNeu to prefill new rows.
    /// </summary>
    [ObservableProperty] private IReadOnlyList<string> _formularAuswahl = [];
    /// <summary>
    /// Customer number typed for a new customer assignment; cleared once KundeHinzufuegenAsync adds
    /// it.
    /// </summary>
    [ObservableProperty] private string _neuerKunde = "";
    /// <summary>
    /// Status text; LadenAsync overwrites it with counts, and most commands replace it with their
    /// result.
    /// </summary>
    [ObservableProperty] private string _hinweis = "";

    // Formulare im neuen Format der aktuellen Belegart – für die Karte oben. Die übrigen
    // Vorlagen (andere Belegarten) bleiben im Hintergrund und überleben Speichern.
    private List<Formularvorlage> _alleVorlagen = [];
    /// <summary>
    /// Contains the same objects as _alleVorlagen, so count changes made on the card are visible to
    /// Stand() and SpeichernAsync.
    /// </summary>
    public ObservableCollection<Formularvorlage> VorlagenDerArt { get; } = [];
    /// <summary>
    /// Used as CanExecute for the edit, preview and template delete commands.
    /// </summary>
    public bool HatNeuesFormular => NeuesFormular != null;

    /// <summary>
    /// Shows origin and last change time as dd.MM.yyyy HH:mm, or an explanation when the type has
    /// no template yet.
    /// </summary>
    public string NeuesFormularText => NeuesFormular is { } f
        ? $"{f.Herkunft}, Stand {f.GeaendertAm:dd.MM.yyyy HH:mm}"
        : "Für diese Belegart gibt es noch kein Formular im neuen Format. „In neues Format umwandeln“ erzeugt es aus den FoxPro-Formularen, „Neu“ legt ein Standardformular an.";

    public bool NeuesFormularAktiv
    {
        // Reports false when no template is shown, so the checkbox stays unticked.
        get => NeuesFormular?.Aktiv ?? false;
        set
        {
            // The setter does not change Aktiv itself; AktivSetzenAsync runs without being
            // awaited, writes the database, then sets the flag and rebuilds the card, and it
            // catches its own errors.
            var v = NeuesFormular;
            if (v != null && v.Aktiv != value) _ = AktivSetzenAsync(v, value);
        }
    }

    /// <summary>Anzahl Originale und Kopien des gewählten Formulars; Kunden ohne eigenen Eintrag erhalten diese.</summary>
    public int AnzahlOriginal
    {
        // Reports 0 when no template is shown; the value is read from the byte field of the
        // template.
        get => NeuesFormular?.AnzahlOriginal ?? 0;
        // Clamped to 0..9 before storing, so 12 becomes 9 and -1 becomes 0; the change stays in
        // memory until SpeichernAsync.
        set { if (NeuesFormular is { } v) { v.AnzahlOriginal = (byte)Math.Clamp(value, 0, 9); OnPropertyChanged(); } }
    }
    public int AnzahlKopie
    {
        // Reports 0 when no template is shown.
        get => NeuesFormular?.AnzahlKopie ?? 0;
        // Clamped to 0..9 like AnzahlOriginal and saved only by SpeichernAsync.
        set { if (NeuesFormular is { } v) { v.AnzahlKopie = (byte)Math.Clamp(value, 0, 9); OnPropertyChanged(); } }
    }

    /// <summary>
    /// The template shown on the card; a change refreshes every card property and the CanExecute
    /// state of preview, edit and delete.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HatNeuesFormular), nameof(NeuesFormularText), nameof(NeuesFormularAktiv),
        nameof(AnzahlOriginal), nameof(AnzahlKopie))]
    [NotifyCanExecuteChangedFor(nameof(NeuVorschauCommand), nameof(BearbeitenCommand), nameof(VorlageLoeschenCommand))]
    private Formularvorlage? _neuesFormular;

    /// <summary>Kundenbezogene Anzahl Exemplare der gewählten Belegart; der Standard gilt für Kunden ohne Eintrag.</summary>
    [ObservableProperty] private ObservableCollection<KundenExemplare> _kundenExemplareDerArt = [];

    /// <summary>
    /// The selected customer copy row; only enables removing it.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(KundeExemplareEntfernenCommand))]
    private KundenExemplare? _gewaehlteKundenExemplare;

    /// <summary>
    /// Customer number typed for a new per-customer copy entry; cleared after a successful add.
    /// </summary>
    [ObservableProperty] private string _neuerExemplarKunde = "";

    /// <summary>
    /// The selected FoxPro form in the list; enables single preview and export.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(FormularVorschauCommand), nameof(ExportierenCommand))]
    private FormularInfo? _gewaehltesFormular;

    /// <summary>
    /// Plain property without change notification; the setter re-evaluates FormulareLoeschenCommand
    /// so the delete button follows the marked rows.
    /// </summary>
    public IReadOnlyList<FormularInfo> Markiert
    {
        get => _markiert;
        set { _markiert = value; FormulareLoeschenCommand.NotifyCanExecuteChanged(); }
    }
    private IReadOnlyList<FormularInfo> _markiert = [];

    /// <summary>Namen aller Formulare des Mandanten.</summary>
    private List<string> _alleFormulare = [];
    /// <summary>Stand beim letzten Laden bzw. Speichern; bei Änderungen fragen wir vor dem Wechsel nach.</summary>
    private string _geladen = "";

    /// <summary>Zuordnungen je (Belegart, Kunde); Kunde <c>null</c> = Standard.</summary>
    private readonly Dictionary<(Belegart Art, int? AdrNr), ObservableCollection<ZuordnungZeile>> _zuordnungen = [];
    /// <summary>
    /// Customer names by address number for target captions; filled at load for customers with
    /// their own assignment and extended by KundeHinzufuegenAsync; numbers missing here show as
    /// "(unbekannt)".
    /// </summary>
    private Dictionary<int, string> _kundennamen = [];

    /// <summary>Kundenbezogene Anzahl Exemplare je Belegart.</summary>
    private readonly Dictionary<Belegart, ObservableCollection<KundenExemplare>> _kundenExemplare = [];

    /// <summary>
    /// Each operation opens its own database context through _main.Sitzung.Db() and disposes it
    /// with await using; no context is kept between calls.
    /// </summary>
    public FormulareViewModel(MainViewModel main)
    {
        _main = main;
        Titel = "Formulare";
    }

    private readonly MainViewModel _main;

    /// <summary>
    /// Rereads all data and rebuilds every collection, then reselects a document type and takes a
    /// fresh snapshot, so whatever was just loaded counts as unchanged.
    /// </summary>
    public override async Task LadenAsync()
    {
        await using FakturaDbContext db = _main.Sitzung.Db();

        // Ohne die Formulardaten selbst: die Liste braucht je Formular nur die Größe.
        var formulare = await db.Formulare.AsNoTracking()
            .Select(f => new { f.Id, f.Name, f.Bezeichnung, f.Herkunft, f.ImportiertAm,
                Groesse = f.Frx.Length + (f.Frt == null ? 0 : f.Frt.Length) })
            .OrderBy(f => f.Name)
            .ToListAsync();

        // Sorted by type, customer and Reihenfolge so the later grouping keeps each target's rows
        // in their stored order.
        var zuordnungen = await db.FormularZuordnungen.AsNoTracking()
            .OrderBy(z => z.Belegart).ThenBy(z => z.AdrNr).ThenBy(z => z.Reihenfolge).ToListAsync();

        // Distinct customer numbers that have their own assignment, so their names come from a
        // single query.
        var kunden = zuordnungen.Where(z => z.AdrNr != null).Select(z => z.AdrNr!.Value).Distinct().ToList();
        // Customers missing from Adressen get no entry and are captioned "(unbekannt)" by
        // KundenZiel.
        _kundennamen = await db.Adressen.AsNoTracking().Where(a => kunden.Contains(a.AdrNr))
            .ToDictionaryAsync(a => a.AdrNr, a => a.Name1);

        // Die Formulare im neuen Format – die der gewählten Belegart erscheinen in der Karte oben;
        // die übrigen bleiben im Hintergrund und überleben Speichern.
        _alleVorlagen = await db.Formularvorlagen.AsNoTracking()
            .Select(v => new Formularvorlage { Id = v.Id, Belegart = v.Belegart, Name = v.Name, Aktiv = v.Aktiv,
                AnzahlOriginal = v.AnzahlOriginal, AnzahlKopie = v.AnzahlKopie, Herkunft = v.Herkunft, GeaendertAm = v.GeaendertAm })
            .ToListAsync();

        // Die Anzahl Exemplare der Formulare, je Belegart je Kunde.
        List<FormularKunde> formularKunden = await db.FormularKunden.AsNoTracking().ToListAsync();
        // Customers with their own copy counts; their names are looked up separately from
        // _kundennamen.
        List<int> exemplarKunden = formularKunden.Select(k => k.AdrNr).Distinct().ToList();
        Dictionary<int, string> exemplarNamen = await db.Adressen.AsNoTracking()
            .Where(a => exemplarKunden.Contains(a.AdrNr))
            .ToDictionaryAsync(a => a.AdrNr, a => a.Name1);
        // Emptied before regrouping; types without rows get their empty collection later, in
        // VorlagenAnzeigen.
        _kundenExemplare.Clear();
        // One collection per document type, sorted by address number; unknown addresses get the
        // name "(unbekannt)".
        foreach (IGrouping<Belegart, FormularKunde> g in formularKunden.GroupBy(k => k.Belegart))
            _kundenExemplare[g.Key] = new ObservableCollection<KundenExemplare>(
                g.OrderBy(k => k.AdrNr).Select(k => new KundenExemplare
                    { AdrNr = k.AdrNr, Name = exemplarNamen.GetValueOrDefault(k.AdrNr, "(unbekannt)"),
                      Original = k.AnzahlOriginal, Kopie = k.AnzahlKopie }));

        // Keys exist only for combinations that have stored rows; keys for other targets are
        // created when they are first selected, in OnGewaehltesZielChanged.
        _zuordnungen.Clear();
        foreach (IGrouping<(Belegart, int?), FormularZuordnung> g in zuordnungen.GroupBy(z => (z.Belegart, z.AdrNr)))
            _zuordnungen[g.Key] = new ObservableCollection<ZuordnungZeile>(
                g.Select(z => new ZuordnungZeile { Formular = z.Formular, Exemplare = z.Exemplare }));

        // All form names in name order; used for save validation, the row picker and import
        // bookkeeping.
        _alleFormulare = formulare.Select(f => f.Name).ToList();
        Formulare.Clear();
        // Builds the usage column: each assignment with a case-insensitive name match contributes
        // its type text, plus " (Kunde)" when customer-specific, and duplicates are dropped. A
        // form used by the Standard target and by two customers of one type therefore shows
        // "<type>, <type> (Kunde)".
        foreach (var f in formulare)
        {
            List<string> genutzt = zuordnungen.Where(z => z.Formular.Equals(f.Name, StringComparison.OrdinalIgnoreCase))
                .Select(z => Texte.Belegart(z.Belegart) + (z.AdrNr == null ? "" : " (Kunde)")).Distinct().ToList();
            // The size passed here is the byte length of Frx plus Frt, computed in the query
            // without loading the form data.
            Formulare.Add(new FormularInfo(f.Id, f.Name, f.Bezeichnung, f.Herkunft, f.ImportiertAm, f.Groesse,
                string.Join(", ", genutzt)));
        }

        // With no forms, the hint explains that the built-in layout is printed; otherwise it shows
        // the form and assignment counts.
        Hinweis = formulare.Count == 0
            ? "Für diesen Mandanten sind keine Formulare hinterlegt – gedruckt wird mit dem eingebauten Layout. Formulare übernimmt man unter „Mandanten“ › „Formulare übernehmen“."
            : $"{formulare.Count} Formulare, {zuordnungen.Count} Zuordnungen.";

        // Die Ziele der bisherigen Belegart gibt es für die geladenen Daten möglicherweise nicht.
        Belegart? art = GewaehlteArt?.Wert;
        // Clearing first makes the following assignment a real change even when the same entry is
        // chosen again, so OnGewaehlteArtChanged runs and replaces Ziele and Zeilen with objects
        // from the freshly loaded dictionaries.
        GewaehlteArt = null;
        // Fallback order: the previously chosen type, then the first type with any assignment,
        // then the first type in the list.
        GewaehlteArt = Belegarten.FirstOrDefault(a => a.Wert == art)
            ?? Belegarten.FirstOrDefault(a => _zuordnungen.Keys.Any(k => k.Art == a.Wert))
            ?? Belegarten[0];

        // Snapshot after all collections are rebuilt, so DarfVerlassen compares against exactly
        // the loaded state.
        _geladen = Stand();
    }

    /// <summary>
    /// Also called directly from LoeschenAsync to rebuild the picker after forms are deleted.
    /// </summary>
    partial void OnGewaehlteArtChanged(Auswahl<Belegart>? value)
    {
        // The card is refreshed before the null check, so a null type also clears the template
        // card.
        VorlagenAnzeigen();
        Ziele.Clear();
        if (value == null) return;

        // The Standard target carries AdrNr null, matching the dictionary key of the default
        // assignment.
        Ziele.Add(new ZuordnungZiel(null, "Standard (alle Kunden ohne eigene Zuordnung)"));
        // Customer targets of this type only, in ascending customer number.
        foreach (int nr in _zuordnungen.Keys.Where(k => k.Art == value.Wert && k.AdrNr != null).Select(k => k.AdrNr!.Value).Order())
            Ziele.Add(KundenZiel(nr));

        // Zur Auswahl stehen die Formulare mit einem Präfix, das für diese Belegart schon zugeordnet ist.
        HashSet<string> praefixe = _zuordnungen.Where(z => z.Key.Art == value.Wert).SelectMany(z => z.Value)
            .Select(z => Formulardruck.Praefix(z.Formular)).Where(p => p.Length > 0)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        // With no non-empty prefix among this type's assigned forms, every form is offered;
        // otherwise only forms whose prefix matches one of them, compared case-insensitively.
        FormularAuswahl = praefixe.Count == 0
            ? _alleFormulare
            : _alleFormulare.Where(f => praefixe.Contains(Formulardruck.Praefix(f))).ToList();
        // A new Standard target object is created each time, so this assignment always runs
        // OnGewaehltesZielChanged and Zeilen follows the new type.
        GewaehltesZiel = Ziele[0];
    }

    partial void OnGewaehltesZielChanged(ZuordnungZiel? value)
    {
        // Without a type or target there is no key, so an empty, unattached collection is shown.
        if (GewaehlteArt == null || value == null) { Zeilen = []; return; }
        var schluessel = (GewaehlteArt.Wert, value.AdrNr);
        // Missing keys get a new empty collection stored in the dictionary, so rows added to it
        // are kept; Stand() ignores empty Standard entries, so merely visiting a target does not
        // count as a change.
        if (!_zuordnungen.TryGetValue(schluessel, out ObservableCollection<ZuordnungZeile>? zeilen))
            _zuordnungen[schluessel] = zeilen = [];
        Zeilen = zeilen;
        GewaehlteZeile = zeilen.FirstOrDefault();
        // The remove-customer command depends on the selected target and is re-evaluated here,
        // since GewaehltesZiel has no automatic notification for it.
        KundeEntfernenCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Rebuilds the card list for the chosen type and reselects the template with id waehlen, or
    /// otherwise the first one, which is the active one if there is one.
    /// </summary>
    private void VorlagenAnzeigen(int? waehlen = null)
    {
        VorlagenDerArt.Clear();
        if (GewaehlteArt is not { } art) { NeuesFormular = null; return; }
        // Descending by Aktiv puts the active template first, then the rest by name.
        foreach (Formularvorlage v in _alleVorlagen.Where(v => v.Belegart == art.Wert).OrderByDescending(v => v.Aktiv).ThenBy(v => v.Name))
            VorlagenDerArt.Add(v);

        // Clearing first forces change notifications even when the same object is selected again,
        // so the card rereads Aktiv and the counts after they changed.
        NeuesFormular = null;
        NeuesFormular = VorlagenDerArt.FirstOrDefault(v => v.Id == waehlen) ?? VorlagenDerArt.FirstOrDefault();

        // The per-type customer copy collection is created on demand and kept in _kundenExemplare,
        // so rows added through KundenExemplareDerArt are saved.
        if (!_kundenExemplare.TryGetValue(art.Wert, out ObservableCollection<KundenExemplare>? kundenExemplare))
            _kundenExemplare[art.Wert] = kundenExemplare = [];
        KundenExemplareDerArt = kundenExemplare;
    }

    /// <summary>
    /// Writes the active flag immediately, independent of SpeichernAsync. Activation goes through
    /// FormularvorlagenDienst.AktivierenAsync, and the local copies of the same type are all
    /// cleared before v is set; deactivation only resets this template's row.
    /// </summary>
    private async Task AktivSetzenAsync(Formularvorlage v, bool aktiv)
    {
        try
        {
            await using FakturaDbContext db = _main.Sitzung.Db();
            if (aktiv) // je Belegart ist nur ein Formular aktiv
            {
                await FormularvorlagenDienst.AktivierenAsync(db, v.Id);
                // Mirrors the one-active-per-type rule in memory so the card order and flags match
                // the database without a reload.
                foreach (Formularvorlage x in _alleVorlagen.Where(x => x.Belegart == v.Belegart)) x.Aktiv = false;
            }
            else await db.Formularvorlagen.Where(x => x.Id == v.Id)
                .ExecuteUpdateAsync(s => s.SetProperty(x => x.Aktiv, false));
            // Reached only if the database call succeeded; after an exception v keeps its previous
            // flag.
            v.Aktiv = aktiv;

            Protokoll.Schreibe("Formular " + v.Name + " im neuen Format " + (aktiv ? "aktiviert" : "deaktiviert"));
            Hinweis = aktiv ? $"„{v.Name}“ wird jetzt für {Texte.BelegartMehrzahl(v.Belegart)} gedruckt."
                : Texte.BelegartMehrzahl(v.Belegart) + " werden wieder mit den FoxPro-Formularen laut Zuordnung gedruckt.";
        }
        catch (Exception ex) { Dialoge.Fehler("Umschalten fehlgeschlagen.\n\n" + Dialoge.Meldung(ex), "Fehler"); }
        // Runs after success and failure alike, so the checkbox rereads the flag; after a failure
        // it therefore shows the unchanged state again.
        VorlagenAnzeigen(v.Id);
    }

    /// <summary>
    /// Offers to discard unsaved assignment changes before the designer replaces this page.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HatNeuesFormular))]
    private async Task BearbeitenAsync()
    {
        if (NeuesFormular == null || !DarfVerlassen()) return;
        _geladen = ""; // gespeichert wird im Designer – nichts offen lassen
        await _main.OeffneAsync(new FormularDesignerViewModel(_main, NeuesFormular.Id));
    }

    /// <summary>
    /// Creates a new template through a dialog owned by the main window; the type and name come
    /// from the dialog, which may differ from the preselected type. The template is stored at once
    /// and opened in the designer.
    /// </summary>
    [RelayCommand]
    private async Task VorlageNeuAsync()
    {
        if (GewaehlteArt is not { } art || !DarfVerlassen()) return;
        var dlg = new VorlageSpeichernDialog(Texte.Belegart(art.Wert), art.Wert, "Neues Formular", false)
            { Owner = Application.Current.MainWindow };
        // Any result other than true, including closing the dialog, cancels without touching the
        // database.
        if (dlg.ShowDialog() != true) return;
        try
        {
            await using FakturaDbContext db = _main.Sitzung.Db();
            Formularvorlage v = await FormularvorlagenDienst.NeuAsync(db, dlg.Belegart, dlg.Name);
            Protokoll.Schreibe($"Formular {v.Name} ({dlg.Belegart}) neu angelegt");
            // Cleared so that leaving this page for the designer does not ask about unsaved
            // changes again.
            _geladen = "";
            await _main.OeffneAsync(new FormularDesignerViewModel(_main, v.Id));
        }
        catch (Exception ex) { Dialoge.Fehler("Anlegen fehlgeschlagen.\n\n" + Dialoge.Meldung(ex), "Fehler"); }
    }

    /// <summary>
    /// Deletes the template from the database at once; the confirmation adds a warning when the
    /// template is the active one.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HatNeuesFormular))]
    private async Task VorlageLoeschenAsync()
    {
        if (NeuesFormular is not { } v) return;
        if (!Dialoge.Frage($"Das Formular „{v.Name}“ endgültig löschen?" +
            (v.Aktiv ? $"\n\nEs wird gerade gedruckt – danach gelten für {Texte.BelegartMehrzahl(v.Belegart)} wieder die FoxPro-Formulare bzw. das eingebaute Layout." : ""),
            "Formular löschen")) return;
        try
        {
            await using FakturaDbContext db = _main.Sitzung.Db();
            await db.Formularvorlagen.Where(x => x.Id == v.Id).ExecuteDeleteAsync();
            // Removed from the background list as well, so Stand() and SpeichernAsync no longer
            // carry its counts.
            _alleVorlagen.Remove(v);
            Protokoll.Schreibe($"Formular {v.Name} gelöscht");
            Hinweis = $"„{v.Name}“ gelöscht.";
            // Without an id to reselect, the card falls back to the first remaining template of
            // the type.
            VorlagenAnzeigen();
        }
        catch (Exception ex) { Dialoge.Fehler("Löschen fehlgeschlagen.\n\n" + Dialoge.Meldung(ex), "Fehler"); }
    }

    /// <summary>
    /// Adds a per-customer copy entry in memory only; it reaches the database with SpeichernAsync.
    /// </summary>
    [RelayCommand]
    private async Task KundeExemplareHinzufuegenAsync()
    {
        if (GewaehlteArt == null) return;
        // Non-numeric input, including an empty field, only shows a hint.
        if (!int.TryParse(NeuerExemplarKunde.Trim(), out int nr))
        { Dialoge.Info("Bitte die Kundennummer (Adressnummer) eingeben.", "NorbeVio"); return; }
        // A customer already listed for this type is selected instead of being added twice.
        if (KundenExemplareDerArt.FirstOrDefault(k => k.AdrNr == nr) is { } vorhanden) { GewaehlteKundenExemplare = vorhanden; return; }

        await using FakturaDbContext db = _main.Sitzung.Db();
        // The address must exist; its first name line becomes the displayed name.
        string? name = await db.Adressen.AsNoTracking().Where(a => a.AdrNr == nr).Select(a => a.Name1).FirstOrDefaultAsync();
        if (name == null)
        { Dialoge.Info($"Es gibt keine Adresse mit der Nummer {nr}.", "NorbeVio"); return; }

        // Vorbelegt aus dem Formular, mit mindestens einem Original und einer Kopie mehr.
        var k = new KundenExemplare { AdrNr = nr, Name = name, Original = Math.Max(1, AnzahlOriginal), Kopie = AnzahlKopie + 1 };
        // Prefilled from the template counts: with 0 originals and 0 copies the entry becomes 1
        // original and 1 copy; with 2 and 1 it becomes 2 and 2.
        KundenExemplareDerArt.Add(k);
        GewaehlteKundenExemplare = k;
        NeuerExemplarKunde = "";
    }

    private bool HatKundenExemplare() => GewaehlteKundenExemplare != null;

    [RelayCommand(CanExecute = nameof(HatKundenExemplare))]
    private void KundeExemplareEntfernen()
    {
        // Removes in memory only; the stored row disappears when SpeichernAsync rewrites the
        // table.
        if (GewaehlteKundenExemplare is { } k) KundenExemplareDerArt.Remove(k);
    }

    // FoxPro-Formulare in das neue Format umwandeln
    [RelayCommand]
    private async Task UmwandelnAsync()
    {
        // Asked first because the reload after conversion discards in-memory assignment edits.
        if (!DarfVerlassen()) return;
        if (_zuordnungen.Count == 0)
        { Dialoge.Info("Es gibt keine Formularzuordnung, aus der umgewandelt werden kann.", "NorbeVio"); return; }

        bool ueberschreiben = false;
        // When templates exist, the three-way answer decides: Yes converts again and replaces
        // them, No converts only the remaining types, Cancel stops.
        if (_alleVorlagen.Count > 0)
        {
            MessageBoxResult antwort = MessageBox.Show($"Für {string.Join(", ", _alleVorlagen.Select(v => v.Name).Distinct())} gibt es schon Formulare im neuen Format.\n\n" +
                "Ja = neu umwandeln und ersetzen (Änderungen daran gehen verloren)\n" +
                "Nein = nur die übrigen Belegarten umwandeln",
                "In neues Format umwandeln", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (antwort == MessageBoxResult.Cancel) return;
            ueberschreiben = antwort == MessageBoxResult.Yes;
        }
        else if (!Dialoge.Frage("Die FoxPro-Formulare jetzt in das neue Format umwandeln?\n\n" +
            "Je Belegart entsteht ein Formular mit Original und Kopie. Die FoxPro-Formulare bleiben erhalten; das neue Formular lässt sich je Belegart wieder abschalten.",
            "In neues Format umwandeln")) return;

        try
        {
            // The wait cursor is reset before the result dialog and again in finally, so it is
            // also cleared on the error path.
            Mouse.OverrideCursor = Cursors.Wait;
            await using FakturaDbContext db = _main.Sitzung.Db();
            // Texte.Belegart is passed as the function that produces type names for the converted
            // forms.
            FormularUmwandlungErgebnis e = await FormularUmwandlung.AusfuehrenAsync(db, Texte.Belegart, ueberschreiben);
            Protokoll.Schreibe($"Formulare umgewandelt: {e.Formulare} Formulare, {e.Kunden} Kunden; " + string.Join(" | ", e.Hinweise));
            // Reloading picks up the new templates and customer copy counts and takes a fresh
            // snapshot.
            await LadenAsync();
            Mouse.OverrideCursor = null;
            Dialoge.Info($"{e.Formulare} Formulare umgewandelt" + (e.Kunden > 0 ? $", {e.Kunden} Kunden mit eigener Anzahl Exemplare" : "") + "." +
                (e.Hinweise.Count > 0 ? "\n\nHinweise:\n• " + string.Join("\n• ", e.Hinweise) : ""),
                "In neues Format umwandeln");
        }
        catch (Exception ex) { Dialoge.Fehler("Umwandeln fehlgeschlagen.\n\n" + Dialoge.Meldung(ex), "Fehler"); }
        finally { Mouse.OverrideCursor = null; }
    }

    /// <summary>
    /// Previews the template on the card with its current in-memory counts, loading the layout
    /// content only now because LadenAsync left it out.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HatNeuesFormular))]
    private async Task NeuVorschauAsync()
    {
        if (NeuesFormular is not { } info || GewaehlteArt == null) return;
        await using FakturaDbContext db = _main.Sitzung.Db();
        string inhalt = await db.Formularvorlagen.Where(v => v.Id == info.Id).Select(v => v.Inhalt).FirstAsync();
        Vorlage vorlage = Vorlage.Lesen(inhalt);
        // The customer argument is null, so the preview uses the Standard context; at least one
        // original is printed, so 0 originals and 2 copies preview as 1 original plus 2 copies.
        await VorschauZeigenAsync(GewaehlteArt.Wert, null, info.Name, async (d, beleg, firma, zv) =>
            await Formulardruck.VorlageDruckAsync(d, beleg, firma, zv, vorlage, info.Name,
                [(Exemplar.Original, Math.Max(1, (int)info.AnzahlOriginal)), (Exemplar.Kopie, (int)info.AnzahlKopie)], false));
    }

    private bool HatMarkierte() => Markiert.Count > 0;

    /// <summary>Alle Formulare, die noch gedruckt werden – gespeichert oder in der offenen Zuordnung –, samt ihrer PDF-Fassung.</summary>
    private async Task<HashSet<string>> VerwendeteAsync()
    {
        // Union of the saved assignments and the in-memory ones, compared case-insensitively, so a
        // form removed from a row but not yet saved still counts as used.
        await using FakturaDbContext db = _main.Sitzung.Db();
        HashSet<string> verwendet = (await db.FormularZuordnungen.Select(z => z.Formular).Distinct().ToListAsync())
            .Concat(_zuordnungen.Values.SelectMany(z => z).Select(z => z.Formular))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        // For every non-empty prefix the name prefix + "_PDF" is added, protecting the PDF variant
        // of each used form; ToList takes a copy first because the set is modified inside the
        // loop.
        foreach (string praefix in verwendet.Select(Formulardruck.Praefix).Where(p => p.Length > 0).ToList())
            verwendet.Add(praefix + "_PDF");
        return verwendet;
    }

    // Formulare löschen – die markierten oder alle, die nicht verwendet werden
    [RelayCommand(CanExecute = nameof(HatMarkierte))]
    private async Task FormulareLoeschenAsync()
    {
        // Marked forms are split into those still in use, which are kept and named, and the rest,
        // which are deleted.
        HashSet<string> verwendet = await VerwendeteAsync();
        List<string> zugeordnet = Markiert.Where(f => verwendet.Contains(f.Name)).Select(f => f.Name).ToList();
        List<FormularInfo> loeschen = Markiert.Where(f => !verwendet.Contains(f.Name)).ToList();
        // When every marked form is in use, nothing is deleted and the user is told to remove the
        // assignments and save first.
        if (loeschen.Count == 0)
        {
            Dialoge.Info("Die markierten Formulare werden noch gedruckt (Zuordnung bzw. PDF-Fassung dazu) und können nicht gelöscht werden:\n\n" +
                string.Join(", ", zugeordnet) + "\n\nBitte zuerst links aus der Zuordnung nehmen und speichern.", "NorbeVio");
            return;
        }
        await LoeschenAsync(loeschen, zugeordnet.Count > 0 ? "\n\nNicht gelöscht, weil noch zugeordnet: " + string.Join(", ", zugeordnet) : "");
    }

    [RelayCommand]
    private async Task UnbenutzteLoeschenAsync()
    {
        // Considers every listed form, not just the marked ones, and deletes all that are not in
        // use.
        HashSet<string> verwendet = await VerwendeteAsync();
        List<FormularInfo> loeschen = Formulare.Where(f => !verwendet.Contains(f.Name)).ToList();
        if (loeschen.Count == 0)
        { Dialoge.Info("Alle Formulare werden verwendet.", "NorbeVio"); return; }
        // The kept count is the list size minus the deletions; 30 forms with 12 unused report 18
        // kept.
        await LoeschenAsync(loeschen, $"\n\nErhalten bleiben {Formulare.Count - loeschen.Count} zugeordnete Formulare samt ihrer PDF-Fassung.");
    }

    /// <summary>
    /// Asks once for the whole batch, naming at most 40 forms: 57 forms show 40 names followed by "
    /// … (+17)".
    /// </summary>
    private async Task LoeschenAsync(List<FormularInfo> loeschen, string zusatz)
    {
        string liste = string.Join(", ", loeschen.Take(40).Select(f => f.Name)) + (loeschen.Count > 40 ? $" … (+{loeschen.Count - 40})" : "");
        if (!Dialoge.Frage($"{loeschen.Count} FoxPro-Formulare endgültig löschen?\n\n{liste}{zusatz}\n\n" +
            "Gelöschte Formulare lassen sich nur durch erneutes „Formulare übernehmen“ (Mandanten) oder „Formular einlesen“ zurückholen.",
            "Formulare löschen")) return;
        try
        {
            List<int> ids = loeschen.Select(f => f.Id).ToList();
            await using FakturaDbContext db = _main.Sitzung.Db();
            // The reported count comes from the database and can be lower than the list if rows
            // were already gone.
            int anzahl = await db.Formulare.Where(f => ids.Contains(f.Id)).ExecuteDeleteAsync();
            Protokoll.Schreibe($"{anzahl} Formulare gelöscht: {string.Join(", ", loeschen.Select(f => f.Name))}");
            foreach (FormularInfo f in loeschen)
            {
                Formulare.Remove(f);
                // Removes the name case-insensitively so the row picker and save validation no
                // longer offer it.
                _alleFormulare.RemoveAll(n => n.Equals(f.Name, StringComparison.OrdinalIgnoreCase));
            }
            // Rebuilds the row picker without the deleted names; this also resets the target to
            // Standard.
            OnGewaehlteArtChanged(GewaehlteArt);
            Hinweis = $"{anzahl} Formulare gelöscht, {Formulare.Count} verbleiben.";
        }
        catch (Exception ex) { Dialoge.Fehler("Löschen fehlgeschlagen.\n\n" + Dialoge.Meldung(ex), "Fehler"); }
    }

    /// <summary>
    /// Caption "Kunde &lt;number&gt; – &lt;name&gt;", with "(unbekannt)" for numbers without a
    /// known name.
    /// </summary>
    private ZuordnungZiel KundenZiel(int nr) =>
        new(nr, $"Kunde {nr} – {_kundennamen.GetValueOrDefault(nr, "(unbekannt)")}");

    /// <summary>
    /// Prefills the first offered form not yet in the rows, compared case-insensitively; when all
    /// are used, the name stays empty and SpeichernAsync rejects the row.
    /// </summary>
    [RelayCommand]
    private void ZeileNeu()
    {
        if (GewaehlteArt == null) return;
        var zeile = new ZuordnungZeile
        {
            Formular = FormularAuswahl.FirstOrDefault(f => Zeilen.All(x => !x.Formular.Equals(f, StringComparison.OrdinalIgnoreCase))) ?? "",
        };
        Zeilen.Add(zeile);
        GewaehlteZeile = zeile;
    }

    private bool HatZeile() => GewaehlteZeile != null;

    /// <summary>
    /// After deletion the row now at the same index is selected, or the last one: deleting index 2
    /// of 3 rows selects index 1.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HatZeile))]
    private void ZeileLoeschen()
    {
        if (GewaehlteZeile is not { } zeile) return;
        int index = Zeilen.IndexOf(zeile);
        Zeilen.Remove(zeile);
        GewaehlteZeile = Zeilen.Count == 0 ? null : Zeilen[Math.Min(index, Zeilen.Count - 1)];
    }

    [RelayCommand(CanExecute = nameof(HatZeile))]
    private void NachOben() => Verschieben(-1);

    [RelayCommand(CanExecute = nameof(HatZeile))]
    private void NachUnten() => Verschieben(1);

    /// <summary>
    /// Moves the selected row one step; a move beyond either end is ignored, so the order shown is
    /// the Reihenfolge that SpeichernAsync writes.
    /// </summary>
    private void Verschieben(int richtung)
    {
        if (GewaehlteZeile is not { } zeile) return;
        int alt = Zeilen.IndexOf(zeile);
        int neu = alt + richtung;
        if (neu < 0 || neu >= Zeilen.Count) return;
        Zeilen.Move(alt, neu);
        GewaehlteZeile = zeile;
    }

    /// <summary>
    /// Creates a customer-specific assignment in memory that starts as a copy of the Standard rows;
    /// an existing one is simply selected.
    /// </summary>
    [RelayCommand]
    private async Task KundeHinzufuegenAsync()
    {
        if (GewaehlteArt == null) return;
        if (!int.TryParse(NeuerKunde.Trim(), out int nr))
        { Dialoge.Info("Bitte die Kundennummer (Adressnummer) eingeben.", "NorbeVio"); return; }
        // A key that already exists always has its target in Ziele, since OnGewaehlteArtChanged
        // adds one for every customer key of the type.
        if (_zuordnungen.ContainsKey((GewaehlteArt.Wert, nr)))
        { GewaehltesZiel = Ziele.FirstOrDefault(z => z.AdrNr == nr); return; }

        await using FakturaDbContext db = _main.Sitzung.Db();
        string? name = await db.Adressen.AsNoTracking().Where(a => a.AdrNr == nr).Select(a => a.Name1).FirstOrDefaultAsync();
        if (name == null)
        { Dialoge.Info($"Es gibt keine Adresse mit der Nummer {nr}.", "NorbeVio"); return; }

        // Stored so the new target and later save messages show the name.
        _kundennamen[nr] = name;
        // Die Kundenzuordnung beginnt als Kopie des Standards.
        ObservableCollection<ZuordnungZeile> standard = _zuordnungen.GetValueOrDefault((GewaehlteArt.Wert, (int?)null)) ?? [];
        // Copies are new row objects, so later edits to the customer rows leave the Standard rows
        // unchanged; with no Standard rows the list starts empty.
        _zuordnungen[(GewaehlteArt.Wert, nr)] = new ObservableCollection<ZuordnungZeile>(
            standard.Select(s => new ZuordnungZeile { Formular = s.Formular, Exemplare = s.Exemplare }));
        ZuordnungZiel ziel = KundenZiel(nr);
        Ziele.Add(ziel);
        GewaehltesZiel = ziel;
        NeuerKunde = "";
    }

    /// <summary>Ist eine Kundenzuordnung (nicht der Standard) gewählt?</summary>
    private bool IstKundenZiel() => GewaehltesZiel?.AdrNr != null;

    /// <summary>
    /// Removes the customer assignment in memory only; the stored rows disappear when
    /// SpeichernAsync rewrites the table.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IstKundenZiel))]
    private void KundeEntfernen()
    {
        if (GewaehlteArt == null || GewaehltesZiel is not { AdrNr: not null } ziel) return;
        if (!Dialoge.Frage("Die eigene Zuordnung für " + ziel.Text + " entfernen? Danach gilt für diesen Kunden der Standard.", "Bitte bestätigen")) return;
        _zuordnungen.Remove((GewaehlteArt.Wert, ziel.AdrNr));
        Ziele.Remove(ziel);
        // Ziele[0] is always the Standard target, so selection returns there.
        GewaehltesZiel = Ziele[0];
    }

    /// <summary>
    /// Builds the JSON snapshot used for change detection from three parts: assignments, skipping
    /// only empty Standard entries, so an empty customer assignment still counts; template counts
    /// by id as "id:original/copy"; and non-empty customer copy lists as "number:original/copy".
    /// Keys are sorted so dictionary order does not matter, and the active flag is left out because
    /// toggling it is written immediately.
    /// </summary>
    private string Stand() => JsonSerializer.Serialize(new object[]
    {
        _zuordnungen.Where(z => z.Value.Count > 0 || z.Key.AdrNr != null)
            .OrderBy(z => z.Key.Art).ThenBy(z => z.Key.AdrNr)
            .Select(z => new { Art = z.Key.Art.ToString(), z.Key.AdrNr, Formulare = z.Value.Select(x => $"{x.Formular}×{x.Exemplare}") }),
        _alleVorlagen.OrderBy(v => v.Id).Select(v => $"{v.Id}:{v.AnzahlOriginal}/{v.AnzahlKopie}"),
        _kundenExemplare.Where(k => k.Value.Count > 0).OrderBy(k => k.Key)
            .Select(k => new { Art = k.Key.ToString(), Kunden = k.Value.Select(x => $"{x.AdrNr}:{x.Original}/{x.Kopie}") }),
    });

    /// <summary>
    /// Pending input is committed first so the last edited cell is part of the comparison; an empty
    /// _geladen skips the check altogether.
    /// </summary>
    public override bool DarfVerlassen()
    {
        Dialoge.EingabeUebernehmen();
        return _geladen.Length == 0 || Stand() == _geladen
            || Dialoge.VerwerfenFrage("Die Änderungen an den Formularzuordnungen sind nicht gespeichert. Trotzdem verlassen?");
    }

    /// <summary>
    /// Validates everything before writing and stops with a message at the first problem found.
    /// </summary>
    [RelayCommand]
    private async Task SpeichernAsync()
    {
        Dialoge.EingabeUebernehmen();
        foreach (var ((art, adrNr), zeilen) in _zuordnungen)
        {
            string ziel = Texte.BelegartMehrzahl(art) + ", " + (adrNr == null ? "Standard" : KundenZiel(adrNr.Value).Text);
            // Every row must name a stored form, compared case-insensitively, so an empty or
            // deleted name blocks saving.
            if (zeilen.Any(z => !_alleFormulare.Contains(z.Formular, StringComparer.OrdinalIgnoreCase)))
            { Dialoge.Info(ziel + ": Bitte für jede Zeile ein vorhandenes Formular wählen.", "NorbeVio"); return; }
            // Row copies must be 1..9, which also keeps the byte cast below in range.
            if (zeilen.Any(z => z.Exemplare is < 1 or > 9))
            { Dialoge.Info(ziel + ": Bitte 1 bis 9 Exemplare angeben.", "NorbeVio"); return; }
            // An empty customer assignment would fall back to Standard, so it must either get a
            // row or be removed; an empty Standard entry passes and writes nothing.
            if (adrNr != null && zeilen.Count == 0)
            { Dialoge.Info(ziel + ": Die Kundenzuordnung enthält kein Formular – bitte eins hinzufügen oder die Kundenzuordnung entfernen.", "NorbeVio"); return; }
        }
        // A template needs at least one printed sheet, original or copy.
        if (_alleVorlagen.FirstOrDefault(v => v.AnzahlOriginal + v.AnzahlKopie == 0) is { } ohneExemplar)
        { Dialoge.Info("Formular „" + ohneExemplar.Name + "“: Bitte mindestens ein Exemplar (Original oder Kopie) angeben.", "NorbeVio"); return; }
        foreach (var (art, kunden) in _kundenExemplare)
        {
            // Each customer entry needs 0..9 of each kind and at least one in total, so 0
            // originals and 2 copies pass but 0 and 0 do not.
            if (kunden.FirstOrDefault(k => k.Original is < 0 or > 9 || k.Kopie is < 0 or > 9 || k.Original + k.Kopie == 0) is { } falsch)
            {
                Dialoge.Info($"{Texte.BelegartMehrzahl(art)}, Kunde {falsch.AdrNr}: Bitte 0 bis 9 Exemplare und insgesamt mindestens eins angeben.", "NorbeVio");
                return;
            }
        }

        try
        {
            await using FakturaDbContext db = _main.Sitzung.Db();
            // The execution strategy may run the whole block again; clearing the change tracker
            // first discards rows added by a failed attempt so they are not inserted twice.
            await db.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
            {
                db.ChangeTracker.Clear();
                await using var tx = await db.Database.BeginTransactionAsync();

                // All assignment rows are deleted and rewritten from memory, with Reihenfolge
                // counting from 1 per target in the order shown.
                await db.FormularZuordnungen.ExecuteDeleteAsync();
                foreach (var ((art, adrNr), zeilen) in _zuordnungen)
                {
                    byte reihenfolge = 1;
                    foreach (ZuordnungZeile z in zeilen)
                        db.FormularZuordnungen.Add(new FormularZuordnung
                        {
                            Belegart = art, AdrNr = adrNr, Reihenfolge = reihenfolge++,
                            Formular = z.Formular, Exemplare = (byte)z.Exemplare,
                        });
                }

                // Only the counts are written back; name, content and active flag of the templates
                // stay as stored.
                foreach (Formularvorlage v in _alleVorlagen)
                    await db.Formularvorlagen.Where(x => x.Id == v.Id).ExecuteUpdateAsync(s => s
                        .SetProperty(x => x.AnzahlOriginal, v.AnzahlOriginal)
                        .SetProperty(x => x.AnzahlKopie, v.AnzahlKopie));

                // Customer copy counts are replaced the same way, by deleting all rows and
                // inserting the in-memory entries.
                await db.FormularKunden.ExecuteDeleteAsync();
                foreach (var (art, kunden) in _kundenExemplare)
                    foreach (KundenExemplare k in kunden)
                        db.FormularKunden.Add(new FormularKunde
                            { Belegart = art, AdrNr = k.AdrNr, AnzahlOriginal = (byte)k.Original, AnzahlKopie = (byte)k.Kopie });

                // The bulk deletes and updates run immediately inside the transaction, the inserts
                // run here, and the commit makes all of them visible together; a failure before it
                // rolls everything back.
                await db.SaveChangesAsync();
                await tx.CommitAsync();
            });

            Protokoll.Schreibe("Formularzuordnungen gespeichert: " + Stand());
            // The reload rebuilds the lists and takes a new snapshot; since it also overwrites
            // Hinweis, "Gespeichert." is prefixed afterwards.
            await LadenAsync();
            Hinweis = "Gespeichert. " + Hinweis;
        }
        catch (Exception ex) { Dialoge.Fehler("Speichern fehlgeschlagen.\n\n" + Dialoge.Meldung(ex), "Fehler"); }
    }

    /// <summary>
    /// Previews the current rows of the selected target, named "&lt;type&gt;-&lt;customer number or
    /// Standard&gt;".
    /// </summary>
    [RelayCommand]
    private async Task VorschauAsync()
    {
        // Nothing happens without a type or with no rows for the target.
        if (GewaehlteArt is not { } art || Zeilen.Count == 0) return;
        string artText = Texte.Belegart(art.Wert), ziel = GewaehltesZiel?.AdrNr?.ToString() ?? "Standard";
        // Den aktuellen Arbeitsstand zeigen, nicht den gespeicherten.
        await VorschauZeigenAsync(art.Wert, GewaehltesZiel?.AdrNr, $"{artText}-{ziel}", AusNamen(Zeilen.Select(z => (z.Formular, z.Exemplare)).ToList()));
    }

    /// <summary>Druckt die genannten FoxPro-Formulare – so zeigt die Vorschau, was beim echten Drucken herauskommt.</summary>
    private static Func<FakturaDbContext, Beleg, Firma, string, Task<FormularDruck>> AusNamen(
        IReadOnlyList<(string Name, int Exemplare)> formulare)
        => (db, beleg, firma, zv) => Formulardruck.AusNamenAsync(db, beleg, firma, zv, formulare);

    private bool HatFormular() => GewaehltesFormular != null;

    /// <summary>
    /// Previews a single form with one copy, using a receipt type that fits the form.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HatFormular))]
    private Task FormularVorschauAsync()
    {
        if (GewaehltesFormular is not { } info) return Task.CompletedTask;
        // Die Belegart des Vorschaubelegs ergibt sich aus der Zuordnung eines Formulars mit demselben Präfix.
        string praefix = Formulardruck.Praefix(info.Name);
        // Takes the type of the first assignment in dictionary order that uses a form with the
        // same prefix, case-insensitively; otherwise the selected type, and failing that Rechnung.
        Belegart art = _zuordnungen
            .Where(z => z.Value.Any(x => Formulardruck.Praefix(x.Formular).Equals(praefix, StringComparison.OrdinalIgnoreCase)))
            .Select(z => (Belegart?)z.Key.Art).FirstOrDefault()
            ?? GewaehlteArt?.Wert ?? Belegart.Rechnung;
        return VorschauZeigenAsync(art, null, info.Name, AusNamen([(info.Name, 1)]));
    }

    /// <summary>
    /// FormularVorschau.ZeigenAsync receives the session, the demo flag and the generator; a
    /// returned message replaces the status text, and null leaves it as it was.
    /// </summary>
    private async Task VorschauZeigenAsync(Belegart art, int? adrNr, string name,
        Func<FakturaDbContext, Beleg, Firma, string, Task<FormularDruck>> erzeugen)
    {
        string? meldung = await FormularVorschau.ZeigenAsync(_main.Sitzung, _main.Lizenz.IstDemo, art, adrNr, name, erzeugen);
        if (meldung != null) Hinweis = meldung;
    }

    /// <summary>
    /// Writes the form as a .frx file, plus its .frt when stored, into a chosen folder, together
    /// with the images it references, so it can be edited in the FoxPro report designer.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HatFormular))]
    private async Task ExportierenAsync()
    {
        if (GewaehltesFormular is not { } info) return;

        var dlg = new OpenFolderDialog { Title = "Ordner für " + info.Name + ".frx wählen" };
        if (dlg.ShowDialog() != true) return;
        try
        {
            await using FakturaDbContext db = _main.Sitzung.Db();
            Formular f = await db.Formulare.AsNoTracking().FirstAsync(x => x.Id == info.Id);
            string frx = Path.Combine(dlg.FolderName, f.Name + ".frx");
            // Only an existing .frx triggers a question; the .frt next to it is then written
            // without asking again.
            if (File.Exists(frx) && !Dialoge.Frage($"{frx} ist schon vorhanden. Überschreiben?", "Bitte bestätigen")) return;

            await File.WriteAllBytesAsync(frx, f.Frx);
            if (f.Frt != null) await File.WriteAllBytesAsync(Path.ChangeExtension(frx, ".frt"), f.Frt);

            // Die zum Lesen nötigen Bilder (Grafikelemente und Hintergrundbilder) daneben –
            // der .frx-Kopf nennt die Pfade, wie sie auf dem Quellrechner lagen.
            FrxBericht bericht = FrxBericht.Lesen(f.Frx, f.Frt, f.Name);
            // Image names are taken from Format when set, otherwise from Ausdruck, trimmed, with
            // empty names and duplicates dropped.
            List<string> bildNamen = bericht.Elemente.Where(e => e.Art == FrxElementArt.Bild)
                .Select(e => (e.Format.Length > 0 ? e.Format : e.Ausdruck).Trim())
                .Where(b => b.Length > 0).Distinct().ToList();
            var bilder = await db.FormularBilder.AsNoTracking().Where(b => bildNamen.Contains(b.Name)).ToListAsync();
            var abgelegt = new List<string>();
            // The trailing separator makes the prefix check exact, so a path under "Ordner2" does
            // not pass as lying inside "Ordner".
            string basis = Path.GetFullPath(dlg.FolderName);
            if (!Path.EndsInDirectorySeparator(basis)) basis += Path.DirectorySeparatorChar;
            // Absolute image names are skipped; only relative ones are placed under the chosen
            // folder.
            foreach (FormularBild b in bilder.Where(b => !Path.IsPathRooted(b.Name)))
            {
                string pfad = Path.GetFullPath(Path.Combine(dlg.FolderName, b.Name));
                // Resolved paths that leave the folder, for example through "..", are skipped.
                if (!pfad.StartsWith(basis, StringComparison.OrdinalIgnoreCase)) continue; // nur innerhalb des gewählten Ordners
                Directory.CreateDirectory(Path.GetDirectoryName(pfad)!); // Unterordner aus dem Bildpfad
                // Existing image files are kept rather than overwritten, yet still listed in the
                // result.
                if (!File.Exists(pfad)) await File.WriteAllBytesAsync(pfad, b.Daten);
                abgelegt.Add(pfad);
            }

            Protokoll.Schreibe($"Formular {f.Name} exportiert nach {frx}");
            Dialoge.Info($"„{f.Name}“ wurde nach\n{frx}\ngeschrieben." +
                (abgelegt.Count > 0 ? "\n\nBilder:\n" + string.Join("\n", abgelegt) : "") +
                "\n\nNach dem Bearbeiten im FoxPro-Berichtsdesigner mit „Formular einlesen …“ zurückholen.", "NorbeVio");
        }
        catch (Exception ex) { Dialoge.Fehler("Export fehlgeschlagen.\n\n" + Dialoge.Meldung(ex), "Fehler"); }
    }

    // Formulare eines Mandanten für einen anderen sichern und einspielen
    [RelayCommand]
    private async Task AlleSichernAsync()
    {
        // Saves every form of the current client into one backup file for use in another client.
        string mandant = _main.Sitzung.Mandant.Name;
        // The default file name holds the client name and today's date as yyyy-MM-dd; characters
        // not allowed in file names become '_'.
        string dateiname = $"Formulare {mandant} {DateTime.Today:yyyy-MM-dd}";
        foreach (char c in Path.GetInvalidFileNameChars()) dateiname = dateiname.Replace(c, '_');
        var dlg = new SaveFileDialog
        {
            Title = "Alle Formulare sichern",
            FileName = dateiname + ".csgformulare",
            Filter = "Formular-Sicherung (*.csgformulare)|*.csgformulare",
        };
        if (dlg.ShowDialog() != true) return;
        try
        {
            await using FakturaDbContext db = _main.Sitzung.Db();
            // The package is read from the database first and written to the chosen file
            // afterwards; the counts in the log and message come from it.
            FormularPaket paket = await FormularSicherung.LesenAsync(db, mandant);
            await FormularSicherung.SpeichernAsync(paket, dlg.FileName);
            Protokoll.Schreibe($"Formulare gesichert: {dlg.FileName} ({paket.Vorlagen.Count} Formulare, {paket.Bilder.Count} Bilder, {paket.FoxProFormulare.Count} FoxPro-Formulare)");
            Dialoge.Info($"Gesichert nach\n{dlg.FileName}\n\n{paket.Vorlagen.Count} Formulare, {paket.Bilder.Count} Bilder, {paket.FoxProFormulare.Count} FoxPro-Formulare " +
                $"mit {paket.Zuordnungen.Count} Zuordnungen.\n\nIm anderen Mandanten unter Formulare → „Formulare einspielen …“ übernehmen.", "Formulare sichern");
        }
        catch (Exception ex) { Dialoge.Fehler("Die Formulare konnten nicht gesichert werden.\n\n" + Dialoge.Meldung(ex), "Fehler"); }
    }

    /// <summary>
    /// Unlike DarfVerlassen this offers no discard option: unsaved edits must be saved first,
    /// because the reload afterwards would replace them.
    /// </summary>
    [RelayCommand]
    private async Task AlleEinspielenAsync()
    {
        if (_geladen.Length > 0 && Stand() != _geladen)
        { Dialoge.Info("Bitte zuerst die geänderten Zuordnungen speichern.", "Formulare einspielen"); return; }
        var dlg = new OpenFileDialog
        {
            Title = "Formulare einspielen",
            Filter = "Formular-Sicherung (*.csgformulare)|*.csgformulare",
        };
        if (dlg.ShowDialog() != true) return;
        try
        {
            FormularPaket paket = await FormularSicherung.LadenAsync(dlg.FileName);
            string mandant = _main.Sitzung.Mandant.Name;
            // Cancel is the default button; Yes replaces existing items of the same name, No only
            // adds missing ones.
            MessageBoxResult antwort = MessageBox.Show(
                $"{paket.Vorlagen.Count} Formulare, {paket.Bilder.Count} Bilder und {paket.FoxProFormulare.Count} FoxPro-Formulare" +
                $" aus „{paket.Mandant}“ (gesichert am {paket.Erstellt:dd.MM.yyyy HH:mm}) in den Mandanten „{mandant}“ übernehmen.\n\n" +
                "Vorhandene gleichnamige Formulare und Bilder ersetzen?\n\n" +
                "Ja = ersetzen     Nein = nur fehlende ergänzen     Abbrechen = nichts tun\n\n" +
                "Kundenbezogene Formulare und Exemplare werden nicht übernommen (die Kundennummern gelten nur im jeweiligen Mandanten).",
                "Formulare einspielen", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
            if (antwort == MessageBoxResult.Cancel) return;
            FormularEinspielErgebnis e;
            // The context is closed before LadenAsync, which opens its own.
            await using (FakturaDbContext db = _main.Sitzung.Db())
                e = await FormularSicherung.EinspielenAsync(db, paket, antwort == MessageBoxResult.Yes);
            Protokoll.Schreibe($"Formulare eingespielt aus {dlg.FileName}: {e.VorlagenNeu} neu, {e.VorlagenErsetzt} ersetzt, {e.VorlagenUebersprungen} übersprungen, {e.Bilder} Bilder, {e.FoxProFormulare} FoxPro-Formulare, {e.Zuordnungen} Zuordnungen");
            // Reloads so the imported forms, templates and assignments appear and the snapshot
            // matches them.
            await LadenAsync();
            Dialoge.Info($"Formulare eingespielt:\n\n" +
                $"  {e.VorlagenNeu} neu, {e.VorlagenErsetzt} ersetzt, {e.VorlagenUebersprungen} übersprungen (schon vorhanden)\n" +
                $"  {e.Bilder} Bilder, {e.FoxProFormulare} FoxPro-Formulare, {e.Zuordnungen} Zuordnungen" +
                (e.FehlendeHintergruende.Count > 0 ? "\n\nDiese Hintergrund-PDFs (eigenes Briefpapier) gibt es auf diesem Rechner nicht – bitte im Formular neu wählen:\n" + string.Join("\n", e.FehlendeHintergruende) : ""), "Formulare einspielen");
        }
        catch (Exception ex) { Dialoge.Fehler("Die Formulare konnten nicht eingespielt werden.\n\n" + Dialoge.Meldung(ex), "Fehler"); }
    }

    /// <summary>
    /// Imports a single .frx, with an .frt of the same base name if one exists, as a new form or a
    /// replacement, together with the images it references.
    /// </summary>
    [RelayCommand]
    private async Task EinlesenAsync()
    {
        var dlg = new OpenFileDialog { Title = "Formular einlesen", Filter = "FoxPro-Berichte (*.frx)|*.frx" };
        if (dlg.ShowDialog() != true) return;
        try
        {
            // The form name is the file name without extension, so the exported "<name>.frx"
            // returns to the same form.
            string name = Path.GetFileNameWithoutExtension(dlg.FileName);
            byte[] frxBytes = await File.ReadAllBytesAsync(dlg.FileName);
            string frtPfad = Path.ChangeExtension(dlg.FileName, ".frt");
            byte[]? frtBytes = File.Exists(frtPfad) ? await File.ReadAllBytesAsync(frtPfad) : null;
            // Parsed before the database is touched, so a malformed file fails without changes.
            FrxBericht bericht = FrxBericht.Lesen(frxBytes, frtBytes, name); // wirft bei einer Fehlform

            await using FakturaDbContext db = _main.Sitzung.Db();
            // Looked up by exact name in the query; the tracked entity is changed in place when it
            // exists.
            Formular? vorhanden = await db.Formulare.FirstOrDefaultAsync(f => f.Name == name);
            if (vorhanden != null && !Dialoge.Frage($"Das Formular „{vorhanden.Name}“ durch die Datei ersetzen?\n\n{dlg.FileName}", "Bitte bestätigen")) return;
            if (vorhanden == null && !Dialoge.Frage($"„{name}“ als neues Formular übernehmen?", "Bitte bestätigen")) return;

            // A new form gets its description from FormularImporter.Bezeichnung; an existing one
            // keeps its description.
            if (vorhanden == null) db.Formulare.Add(vorhanden = new Formular { Name = name, Bezeichnung = FormularImporter.Bezeichnung(name) });
            vorhanden.Frx = frxBytes;
            vorhanden.Frt = frtBytes;
            // The origin is the folder of the imported file, and the import time is local time.
            vorhanden.Herkunft = Path.GetDirectoryName(dlg.FileName);
            vorhanden.ImportiertAm = DateTime.Now;

            string ordner = Path.GetDirectoryName(dlg.FileName)!;
            int bilder = 0;
            // Relative image names are resolved against the folder of the .frx; missing files are
            // skipped, and images are stored under the name written in the report, so export can
            // place them at the same relative path.
            foreach (string bild in bericht.Elemente.Where(e => e.Art == FrxElementArt.Bild)
                                                    .Select(e => (e.Format.Length > 0 ? e.Format : e.Ausdruck).Trim()).Where(b => b.Length > 0).Distinct())
            {
                string pfad = Path.IsPathRooted(bild) ? bild : Path.GetFullPath(Path.Combine(ordner, bild));
                if (!File.Exists(pfad)) continue;
                byte[] daten = await File.ReadAllBytesAsync(pfad);
                // An existing image of the same name gets its data replaced; otherwise a new image
                // row is added.
                FormularBild? vorhandenesBild = await db.FormularBilder.FirstOrDefaultAsync(x => x.Name == bild);
                if (vorhandenesBild == null) db.FormularBilder.Add(new FormularBild { Name = bild, Daten = daten });
                else vorhandenesBild.Daten = daten;
                bilder++;
            }
            // The form and all its images are saved in one SaveChangesAsync call.
            await db.SaveChangesAsync();

            Protokoll.Schreibe($"Formular {name} eingelesen aus {dlg.FileName} ({bilder} Bilder)");
            if (Stand() == _geladen) await LadenAsync(); // sonst korrigiert sich die Sicht beim nächsten Laden
            else if (!_alleFormulare.Contains(name, StringComparer.OrdinalIgnoreCase))
            {
                _alleFormulare.Add(name);
                Formulare.Add(new FormularInfo(vorhanden.Id, name, vorhanden.Bezeichnung, vorhanden.Herkunft, vorhanden.ImportiertAm, frxBytes.Length, ""));
            }
            // LastOrDefault picks the entry just appended when the list was not reloaded.
            GewaehltesFormular = Formulare.LastOrDefault(f => f.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            Hinweis = $"„{name}“ eingelesen" + (bilder > 0 ? $" ({bilder} Bilder)." : ".");
        }
        catch (Exception ex) { Dialoge.Fehler("Das Formular konnte nicht eingelesen werden.\n\n" + Dialoge.Meldung(ex), "Fehler"); }
    }
}
