/*
 * Drives the article tab: all articles with their prices and set positions are held in _alle and
 * shown through a filtered ICollectionView, and the selected article is edited in place. On each
 * selection the tab builds ten price rows for price group 1, the set rows, the image preview and
 * the stock figures, then stores a JSON snapshot in _geladen. Comparing a fresh snapshot with it
 * detects unsaved changes before a switch, before leaving the tab and before a new article is
 * created. Saving writes the article and replaces all its price rows in one transaction under the
 * EF execution strategy, then stores the set positions through StammdatenService in a second
 * context.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NorbeVio.App.Services;
using NorbeVio.App.Views;
using NorbeVio.Data;
using NorbeVio.Druck;
using NorbeVio.Domain;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Tab Artikel &amp; Textbausteine: gefilterte Liste, Bearbeitung des gewählten Artikels mit Preislisten,
/// Set-Bestandteilen, Bild und Lagerangaben.
/// </summary>
public partial class ArtikelViewModel : SeiteViewModel
{
    /// <summary>
    /// Sets the number of price rows in the editor and the list columns checked by the price
    /// export; stored group-1 prices with a list number above 10 are kept unchanged when saving.
    /// </summary>
    public const int AnzahlPreislisten = 10;

    private readonly MainViewModel _main;
    /// <summary>
    /// True while a refused selection change is being undone, so OnAuswahlChanging skips its query
    /// and OnAuswahlChanged keeps the old article's rows.
    /// </summary>
    private bool _auswahlZuruecksetzen;

    [ObservableProperty] private int _typFilter;
    [ObservableProperty] private bool _gesperrteAnzeigen;

    /// <summary>
    /// Changing the selection re-evaluates the listed commands and raises change notifications for
    /// the header and protocol texts.
    /// </summary>
    [NotifyCanExecuteChangedFor(nameof(SpeichernCommand), nameof(LoeschenCommand), nameof(SetZeileNeuCommand),
        nameof(LagerBuchenCommand), nameof(BildEinfuegenCommand))]
    [NotifyPropertyChangedFor(nameof(Titelzeile), nameof(ErstelltText), nameof(GeaendertText), nameof(IstGespeichert))]
    [ObservableProperty] private Artikel? _auswahl;

    /// <summary>
    /// Assigned in the constructor and replaced in LadenAsync, because the view is bound to one
    /// list instance and _alle is swapped there.
    /// </summary>
    public ICollectionView Ansicht { get; private set; } = null!;

    /// <summary>Auswahl der Set-Berechnung.</summary>
    public IReadOnlyList<Auswahl<SetBerechnung>> SetBerechnungen { get; } =
    [
        new(SetBerechnung.Bestandteile, "Bestandteile einzeln berechnen"),
        new(SetBerechnung.Gesamtpreis, "Set-Preis, Bestandteile als Text"),
    ];

    public IReadOnlyList<Mengeneinheit> Mengeneinheiten { get; private set; } = [];
    public IReadOnlyList<Steuerschluessel> Steuerschluessel { get; private set; } = [];
    public IReadOnlyList<Warengruppe> Warengruppen { get; private set; } = [];
    /// <summary>
    /// User numbers mapped to names for the protocol texts and the stock movements; a number
    /// without an entry shows no name.
    /// </summary>
    public IReadOnlyDictionary<int, string> BenutzerNamen { get; private set; } = new Dictionary<int, string>();
    [ObservableProperty] private bool _ekAnzeigen = true;
    [ObservableProperty] private string _suchtext = "";


    public ObservableCollection<SetZeileViewModel> SetZeilen { get; } = [];
    public ObservableCollection<PreislisteZeile> Preise { get; } = [];

    #region Bild

    /// <summary>Dateifilter des Auswahldialogs.</summary>
    public const string BildFilter =
        "Bilder (*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.tif;*.tiff)" +
        "|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.tif;*.tiff|Alle Dateien (*.*)|*.*";

    /// <summary>Vorschau des Bildes zum gewählten Artikel.</summary>
    public ImageSource? Bild { get; private set; }

    /// <summary>
    /// Checks only that a path is stored, not that the file exists, so opening and removing stay
    /// available for a missing file.
    /// </summary>
    public bool HatBild => !string.IsNullOrWhiteSpace(Auswahl?.BildPfad);

    /// <summary>Pfad oder Hinweis, warum kein Bild angezeigt wird.</summary>
    public string BildText
    {
        get
        {
            var pfad = Auswahl?.BildPfad;
            // Checks run in this order: no path, file missing, file not decodable; only a readable
            // image shows its plain path.
            if (string.IsNullOrEmpty(pfad)) return "Kein Bild hinterlegt.";
            if (!File.Exists(pfad)) return "Datei nicht gefunden: " + pfad;
            return Bild is null ? "Kein lesbares Bild: " + pfad : pfad;
        }
    }

    /// <summary>OnLoad: die Datei ist danach wieder frei; für die Vorschau verkleinert dekodiert.</summary>
    private static BitmapImage? BildLaden(string? pfad)
    {
        try
        {
            // File.Exists returns false for null, so a missing path ends here without an
            // exception.
            if (!File.Exists(pfad)) return null;
            var b = new BitmapImage();
            b.BeginInit();
            // OnLoad reads the whole file during EndInit so the file is not kept open, and
            // IgnoreImageCache rereads a file that was replaced under the same path.
            b.CacheOption = BitmapCacheOption.OnLoad;
            b.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            // Only the height is set, so the image is decoded at 600 pixels high with the width
            // scaled in proportion, which keeps large photos small in memory.
            b.DecodePixelHeight = 600;
            // A relative path throws here, and the catch below turns that into no preview.
            b.UriSource = new Uri(pfad, UriKind.Absolute);
            b.EndInit();
            // Freezing makes the bitmap read-only so it can be used from any thread.
            b.Freeze();
            return b;
        }
        catch (Exception)
        {
            return null; // kein Bitmap (Datei gesperrt, kaputt, falsches Format) – dann keine Vorschau
        }
    }

    /// <summary>Nach Artikelwechsel, Einfügen, Entfernen: aus dem Pfad wieder das Bitmap machen.</summary>
    private void BildGeaendert()
    {
        var pfad = Auswahl?.BildPfad;
        Bild = string.IsNullOrEmpty(pfad) ? null : BildLaden(pfad);
        OnPropertyChanged(nameof(Bild));
        OnPropertyChanged(nameof(HatBild));
        OnPropertyChanged(nameof(BildText));
        // HatBild is a computed property, so commands that use it as CanExecute must be told about
        // the change explicitly.
        BildEntfernenCommand.NotifyCanExecuteChanged();
        BildOeffnenCommand.NotifyCanExecuteChanged();
    }

    /// <summary>Datei wählen; liegt sie außerhalb des Bildordners aus dem Firmenstamm, wird sie auf Nachfrage
    /// dorthin kopiert.</summary>
    [RelayCommand(CanExecute = nameof(HatAuswahl))]
    private async Task BildEinfuegenAsync()
    {
        var a = Auswahl;
        if (a is null) return;
        string? bildordner;
        // The image folder comes from the first Firma row; with no row the result is null.
        await using (var db = _main.Sitzung.Db())
            bildordner = await db.Firma.AsNoTracking().Select(f => f.BildPfad).FirstOrDefaultAsync();
        if (string.IsNullOrWhiteSpace(bildordner) || !Directory.Exists(bildordner)) bildordner = null;   // kein Ordner eingetragen oder nicht erreichbar

        var dlg = new OpenFileDialog
        {
            Title = "Bild für „" + a.Text1 + "“ auswählen",
            Filter = BildFilter,
        };
        // The dialog starts in the folder of the current image if it still exists, otherwise in
        // the image folder, otherwise wherever the dialog defaults to.
        var startordner = (!string.IsNullOrEmpty(a.BildPfad) && Path.GetDirectoryName(a.BildPfad) is { } d
            && Directory.Exists(d)) ? d : bildordner;
        if (startordner is not null) dlg.InitialDirectory = startordner;
        if (dlg.ShowDialog() != true) return;
        // The chosen file is decoded once as a test, so a file that cannot be shown is never
        // stored as the article's image path.
        if (BildLaden(dlg.FileName) is null)   // ohne lesbares Bild kein falscher Pfad an den Artikel
        {
            Dialoge.Info("Die Datei ist kein lesbares Bild:\n" + dlg.FileName, "Bild einfügen");
            return;
        }

        var datei = dlg.FileName;
        // The copy offer appears only when an image folder is set and reachable and the file lies
        // outside it, subfolders counting as inside.
        if (bildordner is not null && !ImOrdner(datei, bildordner))
        {
            var frage = "Das Bild liegt nicht im Bildordner aus dem Firmenstamm:\n" + datei
                + "\n\nIn den Bildordner kopieren?\n" + bildordner
                + "\n\n(Empfohlen – dann sehen es alle Arbeitsplätze. Bei „Nein“ wird die Datei an"
                + " ihrem Ort verknüpft.)";
            if (Dialoge.Frage(frage, "Bild einfügen"))
            {
                try
                {
                    // The copy keeps the file name; for example D:\Fotos\a.jpg becomes a.jpg
                    // inside the image folder.
                    var ziel = Path.Combine(bildordner, Path.GetFileName(datei));
                    // Declining to overwrite cancels the whole insertion, so the article keeps its
                    // old image path.
                    if (File.Exists(ziel)
                        && !Dialoge.Frage("Im Bildordner gibt es schon eine Datei „" + Path.GetFileName(datei)
                            + "“.\n\nÜberschreiben?", "Bild einfügen"))
                        return;
                    File.Copy(datei, ziel, overwrite: true);
                    datei = ziel;
                }
                catch (Exception ex)
                {
                    Dialoge.Fehler("Das Bild konnte nicht in den Bildordner kopiert werden.\n\n"
                        + Dialoge.Meldung(ex), "Fehler");
                    return;
                }
            }
        }
        // Only the in-memory article changes; the path is written by SpeichernAsync, and until
        // then the snapshot comparison counts it as an unsaved change.
        a.BildPfad = datei;
        BildGeaendert();
    }

    /// <summary>
    /// The backslash appended to the folder stops C:\Bilder2\x.jpg from counting as inside
    /// C:\Bilder, and TrimEnd avoids a doubled backslash when the folder already ends with one; the
    /// comparison ignores case.
    /// </summary>
    private static bool ImOrdner(string datei, string ordner) =>
        Path.GetFullPath(datei).StartsWith(Path.GetFullPath(ordner).TrimEnd('\\') + '\\',
            StringComparison.OrdinalIgnoreCase);

    /// <summary>Verknüpfung lösen – die Datei selbst bleibt liegen.</summary>
    [RelayCommand(CanExecute = nameof(HatBild))]
    private void BildEntfernen()
    {
        var a = Auswahl;
        if (a is null) return;
        a.BildPfad = null;
        BildGeaendert();
    }

    [RelayCommand(CanExecute = nameof(HatBild))]
    private void BildOeffnen()
    {
        var pfad = Auswahl?.BildPfad;
        if (string.IsNullOrEmpty(pfad)) return;
        if (!File.Exists(pfad)) { Dialoge.Info("Die Datei gibt es nicht (mehr):\n" + pfad, "Bild"); return; }
        // UseShellExecute opens the file with the program associated with its type instead of
        // starting it as an executable.
        Process.Start(new ProcessStartInfo(pfad) { UseShellExecute = true });   // Standard-Windows-Programm
    }

    #endregion

    #region Lager

    /// <summary>Lagerverwaltung eingeschaltet: Bewegungen lesen und Korrekturen buchen.</summary>
    public bool Lagerverwaltung => _main.Lagerverwaltung;

    /// <summary>Lagerbestand abzüglich Auftragsbestand; leer, wenn beides leer ist.</summary>
    public decimal? Verfuegbar =>
        (Lagerbestand is null && Auftragsbestand is null) ? null
            : (Lagerbestand ?? 0) - (Auftragsbestand ?? 0);

    /// <summary>
    /// Changes to either stock field also raise Verfuegbar; for example, Lagerbestand 10 with no
    /// Auftragsbestand gives Verfuegbar 10, and both empty give no value.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Verfuegbar))]
    private decimal? _lagerbestand;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Verfuegbar))]
    private decimal? _auftragsbestand;

    [ObservableProperty] private decimal? _inventurBestand;
    [ObservableProperty] private DateTime? _inventurDatum;

    public ObservableCollection<LagerbewegungZeile> Bewegungen { get; } = [];

    /// <summary>Bestände des Artikels und seine letzten Lagerbewegungen; frisch angelegt gibt es noch keine
    /// Bewegungen.</summary>
    private async Task LagerLadenAsync(Artikel a)
    {
        Bewegungen.Clear();
        // The cached values of the list are shown at once, and the database reread below replaces
        // them once it arrives.
        Lagerbestand = a.Lagerbestand; Auftragsbestand = a.Auftragsbestand;
        InventurBestand = a.InventurBestand; InventurDatum = a.InventurDatum;
        // A new article has no database row yet, so it keeps only the cached values and an empty
        // movement list.
        if (!Lagerverwaltung || IstNeu(a)) return;   // ohne die Lagerverwaltung gibt es nichts zu lesen

        try
        {
            await using var db = _main.Sitzung.Db();
            var stand = await db.Artikel.AsNoTracking().Where(x => x.ArtNr == a.ArtNr)
                .Select(x => new { x.Lagerbestand, x.Auftragsbestand, x.InventurBestand, x.InventurDatum })
                .FirstOrDefaultAsync();
            // Only the newest 500 movements are loaded, ordered by descending Id.
            var liste = await db.Lagerbewegungen.AsNoTracking().Where(l => l.ArtNr == a.ArtNr)
                .OrderByDescending(l => l.Id).Take(500).ToListAsync();   // DATUM ist oft dasselbe, Id nicht
            // This method is started without awaiting from OnAuswahlChanged, so a result that
            // arrives after the user selected another article is dropped instead of overwriting
            // that article's figures.
            if (ReferenceEquals(Auswahl, a))   // während des Ladens noch derselbe Artikel gewählt?
            {
                if (stand is not null)
                {
                    Lagerbestand = stand.Lagerbestand; Auftragsbestand = stand.Auftragsbestand;
                    InventurBestand = stand.InventurBestand; InventurDatum = stand.InventurDatum;
                }
                // Any movement type other than Beleg and Inventur is shown as "von Hand".
                foreach (var l in liste)
                    Bewegungen.Add(new LagerbewegungZeile(l.Datum,
                        l.Art switch { LagerbewegungArt.Beleg => "Beleg", LagerbewegungArt.Inventur => "Inventur", _ => "von Hand" },
                        l.Text, l.Menge, l.Bestand,
                        l.BenutzerNr is { } u && BenutzerNamen.TryGetValue(u, out var n) ? n : null));
            }
        }
        catch (Exception ex)
        {
            // A read failure is only logged, and the tab keeps the cached values shown above.
            Protokoll.Schreibe("Lager laden: " + Dialoge.Meldung(ex).ReplaceLineEndings(" "));
        }
    }

    /// <summary>Korrekturbuchung nur mit Lagerverwaltung und für einen gespeicherten Artikel.</summary>
    private bool KannLagerBuchen() => Lagerverwaltung && Auswahl is { } a && !IstNeu(a);

    /// <summary>
    /// The command is re-evaluated on every selection change through the attributes on _auswahl.
    /// </summary>
    [RelayCommand(CanExecute = nameof(KannLagerBuchen))]
    private async Task LagerBuchenAsync()
    {
        var a = Auswahl;
        if (a is null) return;
        var dlg = new LagerKorrekturDialog(a.ArtNr + " – " + a.Text1) { Owner = System.Windows.Application.Current.MainWindow };
        if (dlg.ShowDialog() != true) return;
        try
        {
            await using var db = _main.Sitzung.Db();
            // After the booking, LagerLadenAsync rereads the stock figures and movements so the
            // new movement appears in the list.
            await new Lagerbuchung(db).KorrekturBuchenAsync(a.ArtNr, dlg.Menge, dlg.Text);
            await LagerLadenAsync(a);
        }
        catch (Exception ex)
        {
            Dialoge.Fehler("Buchen fehlgeschlagen.\n\n" + Dialoge.Meldung(ex), "Fehler");
        }
    }

    #endregion

    /// <summary>
    /// A new article shows a fixed title, because its number can still be changed before the first
    /// save.
    /// </summary>
    public string Titelzeile => Auswahl is { } a
        ? (IstNeu(a) ? "Neuer Artikel" : "Artikel " + a.ArtNr + " – " + a.Text1) : "";

    /// <summary>Gespeicherter Artikel: die Artikelnummer ist sein Schlüssel und bleibt fest.</summary>
    public bool IstGespeichert => Auswahl is { } a && !IstNeu(a);

    public string ErstelltText => Protokolltext(Auswahl?.ErstelltAm, Auswahl?.ErstelltVon);
    public string GeaendertText => Protokolltext(Auswahl?.GeaendertAm, Auswahl?.GeaendertVon);
    /// <summary>
    /// Gives an empty text without a timestamp and adds " von" and the name only when the user
    /// number is known.
    /// </summary>
    private string Protokolltext(DateTime? am, int? von) =>
        am is { } d ? $"{d:dd.MM.yyyy HH:mm}"
            + (von is { } u && BenutzerNamen.TryGetValue(u, out var n) ? " von " + n : "")
          : "";

    /// <summary>
    /// Holds all loaded articles and is the list the collection view wraps, so edits happen
    /// directly on these objects.
    /// </summary>
    private List<Artikel> _alle = [];
    /// <summary>
    /// Snapshot from the last load or save of the selection; an empty string switches off every
    /// unsaved-change check.
    /// </summary>
    private string _geladen = "";

    public ArtikelViewModel(MainViewModel main)
    {
        _main = main;
        Titel = "Artikel & Textbausteine";
        // Until LadenAsync runs, the view has no filter.
        Ansicht = CollectionViewSource.GetDefaultView(_alle);
    }

    /// <summary>
    /// Each filter input re-evaluates Filter for all rows immediately.
    /// </summary>
    partial void OnSuchtextChanged(string value) => Ansicht.Refresh();
    partial void OnTypFilterChanged(int value) => Ansicht.Refresh();
    partial void OnGesperrteAnzeigenChanged(bool value) => Ansicht.Refresh();

    /// <summary>Exakte Artikelnummer (Groß-/Kleinschreibung egal), für die Prüfung der Set-Komponenten.</summary>
    private Artikel? SucheNummer(string nummer) =>
        _alle.FirstOrDefault(a => string.Equals(a.ArtNr, nummer, StringComparison.OrdinalIgnoreCase));

    /// <summary>RowVer leer = noch nie gespeichert (frisch angelegt).</summary>
    private static bool IstNeu(Artikel a) => a.RowVer.Length == 0;

    /// <summary>
    /// Loads the lookup lists first, because NachschlagenSetzen resolves each article against
    /// Mengeneinheiten and Steuerschluessel.
    /// </summary>
    public override async Task LadenAsync()
    {
        await using var db = _main.Sitzung.Db();
        Mengeneinheiten = await db.Mengeneinheiten.AsNoTracking().OrderBy(e => e.Nr).ToListAsync();
        Steuerschluessel = await db.Steuerschluessel.AsNoTracking().OrderBy(s => s.Nr).ToListAsync();

        // Gruppennummern sind Text: numerische nach Zahlwert (sonst käme 10 vor 2), der Rest danach nach Text.
        var wg = await db.Warengruppen.AsNoTracking().ToListAsync();
        // Numbers "10", "2" and "A1" sort as 2, 10, A1, because non-numeric numbers get
        // int.MaxValue and are then ordered by text.
        Warengruppen = wg
            .OrderBy(w => int.TryParse(w.Nr, out var n) ? n : int.MaxValue)
            .ThenBy(w => w.Nr)
            .ToList();
        BenutzerNamen = await db.Benutzer.AsNoTracking().ToDictionaryAsync(b => b.Nr, b => b.Name);
        // The cast to bool? turns a missing Firma row into null, so EK columns are shown by
        // default.
        EkAnzeigen = await db.Firma.AsNoTracking().Select(f => (bool?)f.EkInArtikellisten).FirstOrDefaultAsync() ?? true;

        // Alle Artikel samt Preisen und Set-Positionen.
        var liste = await db.Artikel.Include(a => a.Preise).Include(a => a.SetPositionen)
            .AsNoTracking().AsSplitQuery().ToListAsync();
        _alle = liste.OrderBy(a => a.ArtNr, StringComparer.CurrentCultureIgnoreCase).ToList();
        // Must run after the lookup lists above are assigned, otherwise every article would get
        // null lookups.
        foreach (var a in _alle) NachschlagenSetzen(a);

        OnPropertyChanged(nameof(Mengeneinheiten));
        OnPropertyChanged(nameof(Steuerschluessel));
        OnPropertyChanged(nameof(Warengruppen));
        // The number is kept because the reloaded articles are new objects, and the selection is
        // found again by number, or becomes null if that number is gone.
        var gewaehlt = Auswahl?.ArtNr;
        Ansicht = CollectionViewSource.GetDefaultView(_alle);
        Ansicht.Filter = Filter;
        OnPropertyChanged(nameof(Ansicht));
        // The previous selection belongs to the replaced list, so no unsaved-change query is made;
        // OnAuswahlChanged takes a new snapshot for the reselected article.
        _geladen = "";
        Auswahl = _alle.FirstOrDefault(a => a.ArtNr == gewaehlt);
    }

    /// <summary>Nachschlageobjekte zu den gespeicherten Nummern setzen (für die Auswahllisten).</summary>
    private void NachschlagenSetzen(Artikel a)
    {
        a.Mengeneinheit = Mengeneinheiten.FirstOrDefault(e => e.Nr == a.MengeneinheitNr);
        a.SteuerschluesselWA = Steuerschluessel.FirstOrDefault(s => s.Nr == a.SteuerschlWA);
    }

    /// <summary>
    /// TypFilter 0 shows everything, 1 only articles and 2 only text modules; each space-separated
    /// search term must match at least one field, so "schraube 8" needs "schraube" in one field and
    /// "8" in one field.
    /// </summary>
    private bool Filter(object o)
    {
        var a = (Artikel)o;
        if (!GesperrteAnzeigen && a.Gesperrt) return false;
        if (TypFilter == 1 && a.IstTextbaustein) return false;     // Artikel
        if (TypFilter == 2 && !a.IstTextbaustein) return false;    // nur Textbausteine
        return string.IsNullOrWhiteSpace(Suchtext) || Suchtext.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .All(t => a.ArtNr.Contains(t, StringComparison.CurrentCultureIgnoreCase)
                   || a.Text1.Contains(t, StringComparison.CurrentCultureIgnoreCase)
                   || (a.Text2?.Contains(t, StringComparison.CurrentCultureIgnoreCase) ?? false)
                   || (a.Kurzname?.Contains(t, StringComparison.CurrentCultureIgnoreCase) ?? false)
                   || (a.EanCode?.StartsWith(t) ?? false)
                   || (a.Zusatztext?.Contains(t, StringComparison.CurrentCultureIgnoreCase) ?? false));
    }

    /// <summary>
    /// Used by Stand, which serializes the article together with the price values and set rows;
    /// cycles in that object graph are written as null instead of failing.
    /// </summary>
    private static readonly System.Text.Json.JsonSerializerOptions StandOptionen =
        new() { ReferenceHandler = System.Text.Json.Serialization.ReferenceHandler.IgnoreCycles };

    /// <summary>Inhalt des gewählten Artikels als JSON – der Vergleich mit dem geladenen Stand zeigt
    /// ungespeicherte Änderungen.</summary>
    private string Stand() => Auswahl is { } a
        ? System.Text.Json.JsonSerializer.Serialize(new object[]
            { a, Preise.Select(p => p.Preis1).ToList(),
              SetZeilen.Select(z => new { z.Nummer, z.Text, z.Menge }).ToList() }, StandOptionen)
        : "";

    /// <summary>
    /// Edits are made directly on the object in _alle, so discarding puts a fresh database copy in
    /// its place; an article that was never saved is simply removed.
    /// </summary>
    private async Task VerwerfenAsync(Artikel a)
    {
        // The index is taken before the list is changed and is reused for the replacement.
        var index = _alle.IndexOf(a);
        if (IstNeu(a))
        {
            _alle.Remove(a);
            Ansicht.Refresh();
            return;
        }
        await using var db = _main.Sitzung.Db();
        var gelesen = await db.Artikel.AsNoTracking()
            .Include(x => x.Preise).Include(x => x.SetPositionen).AsSplitQuery()
            .FirstOrDefaultAsync(x => x.ArtNr == a.ArtNr);
        if (gelesen is null) _alle.Remove(a);   // von einem anderen Arbeitsplatz gelöscht
        else
        {
            NachschlagenSetzen(gelesen);
            _alle[index] = gelesen;
        }
        Ansicht.Refresh();
    }

    /// <summary>
    /// The check is skipped while a switch is being undone, when there was no selection, when the
    /// old article left the list through a reload or delete, and when there is no snapshot.
    /// </summary>
    partial void OnAuswahlChanging(Artikel? oldValue, Artikel? newValue)
    {
        if (_auswahlZuruecksetzen || oldValue is null || !_alle.Contains(oldValue) || _geladen.Length == 0) return;
        // Pending edits are committed first so the snapshot comparison sees them.
        Dialoge.EingabeUebernehmen();
        if (Stand() == _geladen) return;
        if (!Dialoge.VerwerfenFrage("Die Änderungen an „" + oldValue.Text1 + "“ sind nicht gespeichert. Verwerfen?"))
        {
            // The selection has already been accepted at this point, so the old article is set
            // back later through the dispatcher, with the flag keeping both change handlers from
            // reacting.
            _auswahlZuruecksetzen = true;
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Auswahl = oldValue;
                _auswahlZuruecksetzen = false;
            }));
            return;
        }
        // Discarding runs without being awaited while the new selection is shown.
        _ = VerwerfenAsync(oldValue);
    }

    partial void OnAuswahlChanged(Artikel? value)
    {
        // The preview follows every selection, including the temporary one during an undo, so it
        // always matches Auswahl.
        BildGeaendert();
        // During an undo the rows still hold the old article's unsaved input and the snapshot is
        // left as it was, so rebuilding them here would lose that input.
        if (_auswahlZuruecksetzen) return;
        SetZeilen.Clear();
        Preise.Clear();
        if (value is null)
        {
            _geladen = "";
            Bewegungen.Clear();
            return;
        }
        // The price rows read the EK through the delegate below, so a later EkGeaendert reaches
        // all rows.
        _ekAktuell = value.EkPreis;
        // All ten rows are created every time, and a list without a group-1 price gets an empty
        // Preis1.
        for (byte nr = 1; nr <= AnzahlPreislisten; nr++)
        {
            var l = nr;
            Preise.Add(new PreislisteZeile(l, () => _ekAktuell)
            {
                Preis1 = value.Preise.FirstOrDefault(p => p.Preisgruppe == 1 && p.Preisliste == l)?.Preis
            });
        }
        foreach (var s in value.SetPositionen.OrderBy(p => p.PosNr))
            SetZeilen.Add(SetZeileViewModel.Aus(s, SucheNummer));
        // The snapshot must be taken after the price and set rows are filled, since Stand includes
        // both.
        _geladen = Stand();
        // Stock figures load in the background; LagerLadenAsync checks that the selection is
        // unchanged before showing them.
        _ = LagerLadenAsync(value);
    }

    /// <summary>EK, auf den sich die Aufschläge der Preiszeilen beziehen.</summary>
    private decimal? _ekAktuell;

    /// <summary>Schlüssel der lokalen Einstellung: Preise als Aufschlag oder als Betrag eingeben.</summary>
    private const string EingabeSchluessel = "ArtikelPreisEingabe";

    /// <summary>Neuer EK: bei Aufschlag-Eingabe merken sich die Preiszeilen zuerst ihren Aufschlag zum alten EK.</summary>
    public void EkGeaendert(decimal? ek)
    {
        // With markup entry each row first remembers its markup against the old EK, and only then
        // does the new EK take effect, so this order must stay.
        if (ek == _ekAktuell) return;
        if (EingabeAufschlag)
            foreach (var zeile in Preise) zeile.AufschlagMerken(_ekAktuell);
        _ekAktuell = ek;
        foreach (var zeile in Preise) zeile.EkGeaendert();
    }

    /// <summary>Wahr: Preise werden als Aufschlag auf den EK eingegeben; falsch: als Betrag.</summary>
    public bool EingabeAufschlag
    {
        // Anything other than "Aufschlag", including no stored value, means amount entry.
        get => LokaleEinstellungen.Lesen(EingabeSchluessel) == "Aufschlag";
        set
        {
            if (value == EingabeAufschlag) return;
            LokaleEinstellungen.Schreiben(EingabeSchluessel, value ? "Aufschlag" : "Betrag");
            // Gemerkte Aufschläge gehören zum alten Modus.
            foreach (var zeile in Preise) zeile.AufschlagVergessen();
            // Both option properties are notified, because EingabeBetrag is derived from this one.
            OnPropertyChanged(nameof(EingabeAufschlag));
            OnPropertyChanged(nameof(EingabeBetrag));
        }
    }

    /// <summary>Gegenstück zu EingabeAufschlag für die Optionsfelder.</summary>
    public bool EingabeBetrag
    {
        get => !EingabeAufschlag;
        set => EingabeAufschlag = !value;
    }

    /// <summary>Neue Zeile direkt unter der gewählten (sonst ans Ende), die dann gewählt ist.</summary>
    [RelayCommand(CanExecute = nameof(HatAuswahl))]
    private void SetZeileNeu()
    {
        var z = new SetZeileViewModel(SucheNummer);
        // With the row at index 2 selected, the new row goes to index 3; with no row selected it
        // is appended.
        var index = GewaehlteSetZeile is null ? SetZeilen.Count : SetZeilen.IndexOf(GewaehlteSetZeile) + 1;
        SetZeilen.Insert(index, z);
        GewaehlteSetZeile = z;
    }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SetZeileLoeschenCommand))]
    private SetZeileViewModel? _gewaehlteSetZeile;

    private bool HatSetZeile() => GewaehlteSetZeile is not null;

    [RelayCommand(CanExecute = nameof(HatSetZeile))]
    private void SetZeileLoeschen()
    {
        if (GewaehlteSetZeile is { } z) SetZeilen.Remove(z);
    }

    /// <summary>Ungespeicherte Änderungen vor dem Verlassen abfragen.</summary>
    public override bool DarfVerlassen()
    {
        Dialoge.EingabeUebernehmen();
        // Returns true without asking when nothing is selected, when there is no snapshot, or when
        // nothing has changed.
        return Auswahl is null || _geladen.Length == 0 || Stand() == _geladen
               || Dialoge.VerwerfenFrage("Die Änderungen am Artikel sind nicht gespeichert. Trotzdem verlassen?");
    }

    [RelayCommand]
    private void Neu()
    {
        // The preferred unit has UneceCode H87 or C62, otherwise the first unit is used; the tax
        // key is the first one with a 19 % rate, or none.
        var einheit = Mengeneinheiten.FirstOrDefault(e => e.UneceCode is "H87" or "C62") ?? Mengeneinheiten.FirstOrDefault();
        var mwst = Steuerschluessel.FirstOrDefault(s => s.Steuersatz == 19m);
        var a = new Artikel { ArtNr = "", Text1 = "Neuer Artikel", MengeneinheitNr = einheit?.Nr, SteuerschlWA = mwst?.Nr, SteuerschlWE = mwst?.Nr };
        NachschlagenSetzen(a);
        // Search and type filter are cleared so the new article at the top of the list is not
        // filtered out.
        Suchtext = "";
        TypFilter = 0;
        // If the user refuses to leave the current changes, no article is inserted.
        if (Auswahl is not null && !DarfVerlassen()) return;
        // The user has already been asked, so the check in OnAuswahlChanging is switched off for
        // this switch.
        _geladen = "";   // beim Wechsel zum neuen Artikel nicht noch einmal fragen
        _alle.Insert(0, a);
        Ansicht.Refresh();
        Auswahl = a;
    }

    private bool HatAuswahl() => Auswahl is not null;

    [RelayCommand(CanExecute = nameof(HatAuswahl))]
    private async Task SpeichernAsync()
    {
        var a = Auswahl;
        if (a is null) return;
        Dialoge.EingabeUebernehmen();             // offene Preiszelle und Satzfeld
        // Trimming first makes a number of only spaces count as empty.
        a.ArtNr = a.ArtNr.Trim();
        if (a.ArtNr.Length == 0) { Dialoge.Info("Bitte eine Artikelnummer eingeben.", "NorbeVio"); return; }

        if (string.IsNullOrWhiteSpace(a.Text1)) { Dialoge.Info("Bitte eine Bezeichnung eingeben.", "NorbeVio"); return; }
        // Textnummern sind Textbausteine.
        if (Artikel.IstTextnummer(a.ArtNr)) a.IstTextbaustein = true;

        // A set row whose number matches no loaded article blocks saving.
        if (SetZeilen.FirstOrDefault(z => z.Unbekannt) is { } fehlend)
        { Dialoge.Info($"Set-Bestandteil „{fehlend.Nummer}“: Diese Artikelnummer gibt es nicht.", "NorbeVio"); return; }
        // Compares by reference with the article being saved.
        if (SetZeilen.Any(z => z.Komponente == a))
        { Dialoge.Info("Ein Set kann sich nicht selbst als Bestandteil enthalten.", "NorbeVio"); return; }

        try
        {
            await using var db = _main.Sitzung.Db();
            var neu = IstNeu(a);
            // The duplicate check runs only for new articles; an existing article keeps its
            // number.
            if (neu && await db.Artikel.AnyAsync(x => x.ArtNr == a.ArtNr))
            { Dialoge.Info($"Die Artikelnummer „{a.ArtNr}“ ist bereits vergeben.", "NorbeVio"); return; }

            // Preisgruppe 1 aus den Preiszeilen, alle übrigen Preise unverändert.
            var preise = Preise.Where(p => p.Preis1 is not null)
                .Select(p => new ArtikelPreis { ArtNr = a.ArtNr, Preisgruppe = 1, Preisliste = p.Liste, Preis = p.Preis1!.Value })
                .Concat(a.Preise.Where(p => p.Preisgruppe != 1 || p.Preisliste > AnzahlPreislisten)   // andere Gruppen/Listen bleiben unangetastet
                    .Select(p => new ArtikelPreis { ArtNr = a.ArtNr, Preisgruppe = p.Preisgruppe, Preisliste = p.Preisliste, Preis = p.Preis }))
                .ToList();

            // Navigationen lösen, damit nur der Artikel selbst gespeichert wird.
            var mengeneinheit = a.Mengeneinheit;
            // The navigation objects are kept in locals and cleared on the article so that only
            // the article row is written; they are restored in finally, while the old set
            // positions are restored only on failure.
            var steuer = a.SteuerschluesselWA;
            var sets = a.SetPositionen;
            a.Preise = [];
            a.SetPositionen = [];
            a.Mengeneinheit = null;
            a.SteuerschluesselWA = null;
            try
            {
                try
                {
                    // The execution strategy can run the delegate again after a transient error,
                    // so each attempt starts with an empty change tracker and its own transaction.
                    await Microsoft.EntityFrameworkCore.ExecutionStrategyExtensions.ExecuteAsync(db.Database.CreateExecutionStrategy(), async () =>
                    {
                        db.ChangeTracker.Clear();
                        await using var tx = await db.Database.BeginTransactionAsync();
                        if (!neu)
                        {
                            var stand = await db.Artikel.AsNoTracking().Where(x => x.ArtNr == a.ArtNr)
                                .Select(x => new { x.RowVer, x.GeaendertAm, x.Lagerbestand, x.Auftragsbestand, x.InventurBestand, x.InventurDatum })
                                .FirstOrDefaultAsync();
                            if (stand is not null)
                            {
                                // The current RowVer is taken over only if nobody changed the row
                                // since it was loaded; otherwise the article keeps the RowVer it
                                // was loaded with.
                                if (stand.GeaendertAm == a.GeaendertAm) a.RowVer = stand.RowVer;
                                // Lagerfelder aus der Datenbank, nicht aus dem Formular
                                a.Lagerbestand = stand.Lagerbestand; a.Auftragsbestand = stand.Auftragsbestand;
                                a.InventurBestand = stand.InventurBestand; a.InventurDatum = stand.InventurDatum;
                            }
                        }
                        // Update marks every property of the article as modified, not only the
                        // edited ones.
                        if (neu) db.Artikel.Add(a); else db.Artikel.Update(a);
                        await db.SaveChangesAsync();
                        // All stored prices of the article are deleted and the full list is
                        // inserted again, using fresh instances on every attempt, so no entity
                        // stays tracked from a failed try.
                        await db.ArtikelPreise.Where(p => p.ArtNr == a.ArtNr).ExecuteDeleteAsync();
                        db.ArtikelPreise.AddRange(preise.Select(p => new ArtikelPreis { ArtNr = p.ArtNr, Preisgruppe = p.Preisgruppe, Preisliste = p.Preisliste, Preis = p.Preis }));
                        await db.SaveChangesAsync();
                        await tx.CommitAsync();
                    });
                }
                catch
                {
                    // On failure the old set positions go back on the article, because setListe is
                    // never built in that case.
                    a.SetPositionen = sets;
                    throw;
                }
            }
            finally
            {
                // Clearing the tracker detaches the article from the context that is about to be
                // disposed, before the navigations are restored for the form.
                db.ChangeTracker.Clear();
                a.Preise = preise; a.Mengeneinheit = mengeneinheit; a.SteuerschluesselWA = steuer;
            }
            NachschlagenSetzen(a);
            // Rows with neither a component nor text are dropped.
            var setListe = SetZeilen.Where(z => z.Komponente is not null || !string.IsNullOrWhiteSpace(z.Text))
                .Select(z => z.NachModell()).ToList();
            // The set positions are written after the article transaction has committed, so a
            // failure here leaves the article and its prices saved and shows the general error
            // dialog.
            await using (var db2 = _main.Sitzung.Db())
                await new StammdatenService(db2).SetPositionenSpeichernAsync(a.ArtNr, setListe);
            a.SetPositionen = setListe;
            Ansicht.Refresh();
            // The new snapshot marks the saved state as unchanged.
            _geladen = Stand();
            OnPropertyChanged(nameof(Titelzeile)); OnPropertyChanged(nameof(IstGespeichert));
            OnPropertyChanged(nameof(ErstelltText)); OnPropertyChanged(nameof(GeaendertText));
        }
        catch (DbUpdateConcurrencyException)
        {
            Dialoge.Info("Der Artikel wurde inzwischen an einem anderen Arbeitsplatz geändert.\nBitte „Aktualisieren“ und die Änderung erneut eingeben.", "NorbeVio");
        }
        catch (Exception ex)
        {
            Dialoge.Fehler("Speichern fehlgeschlagen.\n\n" + Dialoge.Meldung(ex), "Fehler");
        }
    }

    [RelayCommand(CanExecute = nameof(HatAuswahl))]
    private async Task LoeschenAsync()
    {
        var a = Auswahl;
        if (a is null) return;
        // An article that was never saved has no database rows and is only removed from the list.
        if (!IstNeu(a))
        {
            await using var db = _main.Sitzung.Db();
            if (await db.BelegPositionen.AnyAsync(p => p.ArtNr == a.ArtNr))
            {
                Dialoge.Info("Der Artikel wird in Belegen verwendet. Er kann nicht gelöscht, aber gesperrt werden.", "NorbeVio");
                return;
            }
            // Als Bestandteil eines anderen Sets darf er nicht verschwinden.
            if (await db.ArtikelSets.AnyAsync(x => x.ArtNr == a.ArtNr))
            {
                Dialoge.Info("Der Artikel ist Bestandteil eines Sets. Bitte zuerst dort entfernen.", "NorbeVio");
                return;
            }
            if (!Dialoge.Frage($"Artikel „{a.ArtNr} – {a.Text1}“ wirklich löschen?", "Bitte bestätigen")) return;
            // The article's own set positions, its prices and the article row are deleted together
            // in one transaction.
            await Microsoft.EntityFrameworkCore.ExecutionStrategyExtensions.ExecuteAsync(db.Database.CreateExecutionStrategy(), async () =>
            {
                await using var tx = await db.Database.BeginTransactionAsync();
                await db.ArtikelSets.Where(x => x.SetArtNr == a.ArtNr).ExecuteDeleteAsync();
                await db.ArtikelPreise.Where(x => x.ArtNr == a.ArtNr).ExecuteDeleteAsync();
                await db.Artikel.Where(x => x.ArtNr == a.ArtNr).ExecuteDeleteAsync();
                await tx.CommitAsync();
            });
        }
        // The snapshot is cleared so setting Auswahl to null below does not ask about the deleted
        // article.
        _geladen = "";   // keine Änderungsabfrage für den gelöschten Artikel
        _alle.Remove(a);
        Ansicht.Refresh();
        Auswahl = null;
    }

    /// <summary>
    /// Sums per article: quantity, net amount and purchase value for one year.
    /// </summary>
    private sealed record Absatz(decimal Menge, decimal Netto, decimal Ek);

    /// <summary>Rechnungsmenge, -netto und -EK je Artikel eines Jahres (Belegdatum), nur aktive Artikelzeilen.
    /// Mit Gewicht zählt das Gewicht (mal Menge) als Menge.</summary>
    private async Task<Dictionary<string, Absatz>> AbsatzLesenAsync(FakturaDbContext db, int jahr)
    {
        // The year is the half-open range from 1 January up to, but not including, 1 January of
        // the next year.
        var von = new DateTime(jahr, 1, 1);
        var bis = von.AddYears(1);
        // Stays a query and is translated into a subquery by the Contains below.
        var belege = db.Belege.Where(b => b.Belegart == Belegart.Rechnung && b.Belegdatum >= von && b.Belegdatum < bis).Select(b => b.Id);
        // Quantity is Menge times Gewicht when a nonzero weight is set, Gewicht alone when Menge
        // is 0, otherwise Menge; Menge 3 with Gewicht 2.5 gives 7.5, Menge 0 with Gewicht 2.5
        // gives 2.5, and EK is EinzelEk times that quantity.
        var zeilen = await db.BelegPositionen
            .Where(p => p.Aktiv && p.Zeilenart == PositionsArt.Artikel && p.ArtNr != null && belege.Contains(p.BelegId))
            .GroupBy(p => p.ArtNr!)
            .Select(g => new { g.Key,
                Menge = g.Sum(p => p.Gewicht != null && p.Gewicht != 0
                    ? (p.Menge != 0 ? p.Menge * p.Gewicht.Value : p.Gewicht.Value) : p.Menge),
                Netto = g.Sum(p => p.Gesamtbetrag),
                Ek = g.Sum(p => p.EinzelEk * (p.Gewicht != null && p.Gewicht != 0
                    ? (p.Menge != 0 ? p.Menge * p.Gewicht.Value : p.Gewicht.Value) : p.Menge)) })
            .ToListAsync();
        // A second grouping in memory merges numbers that differ only by surrounding spaces or
        // case, such as "A1 " and "a1", and the lookups below trim the same way.
        return zeilen.GroupBy(x => x.Key.Trim(), StringComparer.CurrentCultureIgnoreCase)
            .ToDictionary(g => g.Key, g => new Absatz(g.Sum(x => x.Menge), g.Sum(x => x.Netto), g.Sum(x => x.Ek)),
                StringComparer.CurrentCultureIgnoreCase);
    }

    /// <summary>Absatzmengen und -umsatz dieses + letztes Jahr neben Preis, EK, Rohertrag.</summary>
    [RelayCommand]
    private async Task ExportAbsatzAsync()
        => await ArtikelExport(async liste =>
        {
            var jahr = DateTime.Today.Year;
            await using var db = _main.Sitzung.Db();
            // Both years are read one after the other on the same context.
            var dieses = await AbsatzLesenAsync(db, jahr);
            var vorjahr = await AbsatzLesenAsync(db, jahr - 1);

            // Rows are sorted by this year's net amount, then last year's, with no sales counting
            // as 0; Rohertrag is net minus EK rounded to 2 places, so 120 − 75.456 gives 44.54.
            ExcelExport.Speichern($"Artikel Absatz {jahr}", ExportTitel($"Absatz je Artikel {jahr - 1}/{jahr} (Rechnungen netto)"),
                liste.Where(a => !a.IstTextbaustein)
                    .OrderByDescending(a => dieses.GetValueOrDefault(a.ArtNr.Trim())?.Netto ?? 0)
                    .ThenByDescending(a => vorjahr.GetValueOrDefault(a.ArtNr.Trim())?.Netto ?? 0).ToList(),
                new ExcelSpalte<Artikel>("Art.-Nr.", a => a.ArtNr),
                new ExcelSpalte<Artikel>("Bezeichnung", a => a.Text1),
                new ExcelSpalte<Artikel>("Warengruppe", Warengruppe),
                new ExcelSpalte<Artikel>("Einheit", a => a.Einheit),
                new ExcelSpalte<Artikel>($"Menge {jahr}", a => dieses.GetValueOrDefault(a.ArtNr.Trim())?.Menge, "#,##0.###"),
                new ExcelSpalte<Artikel>($"Umsatz {jahr}", a => dieses.GetValueOrDefault(a.ArtNr.Trim())?.Netto, "#,##0.00", Summe: true),
                new ExcelSpalte<Artikel>($"Rohertrag {jahr}", a => dieses.GetValueOrDefault(a.ArtNr.Trim()) is { } x ? Math.Round(x.Netto - x.Ek, 2) : null, "#,##0.00", Summe: true),
                new ExcelSpalte<Artikel>($"Menge {jahr - 1}", a => vorjahr.GetValueOrDefault(a.ArtNr.Trim())?.Menge, "#,##0.###"),
                new ExcelSpalte<Artikel>($"Umsatz {jahr - 1}", a => vorjahr.GetValueOrDefault(a.ArtNr.Trim())?.Netto, "#,##0.00", Summe: true),
                new ExcelSpalte<Artikel>($"Rohertrag {jahr - 1}", a => vorjahr.GetValueOrDefault(a.ArtNr.Trim()) is { } x ? Math.Round(x.Netto - x.Ek, 2) : null, "#,##0.00", Summe: true),
                new ExcelSpalte<Artikel>("Lagerbestand", a => a.Bestandsfuehrung ? a.Lagerbestand : null, "#,##0.###"));
        });
}
