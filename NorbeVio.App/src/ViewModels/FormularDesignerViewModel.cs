/*
 * Runs an interactive form-layout editor. It loads a stored template and all shared form images
 * from the database, wraps the template's bands and elements for display, and lets mouse,
 * arrow-key and command input change them. Every edit ends in Geaendert, which restarts a 400 ms
 * timer. When the timer fires, Merken serializes the whole state and pushes the previous snapshot
 * onto the undo stack, so undo and redo restore complete snapshots through Anzeigen. The view
 * settings for copy, output and page kind only filter what is shown and selectable. Saving writes
 * the serialized template and newly loaded images in one SaveChanges, and LadenAsync must run
 * before any editing.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.App.Services;
using NorbeVio.App.Views;
using NorbeVio.Druck.Vorlagen;
using NorbeVio.Domain;
using Microsoft.EntityFrameworkCore;
using MessageBox = System.Windows.MessageBox;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Formular-Designer: Vorlage mit Bereichen, Elementen, Feldern und Bildern –
/// angelehnt an den Berichtsdesigner von FoxPro. Gespeichert als JSON in
/// Formularvorlage.Inhalt.
/// </summary>
public partial class FormularDesignerViewModel : SeiteViewModel
{
    /// <summary>
    /// Source of the database session, the licence flag and navigation back for the preview, save
    /// and close commands.
    /// </summary>
    private readonly MainViewModel _main;
    /// <summary>
    /// Row id of the template being edited; SpeichernUnterAsync switches it to the new row so later
    /// saves update the copy.
    /// </summary>
    private int _id;

    /// <summary>Verzögert das Merken im Rückgängig-Puffer, damit gedrückt
    /// gehaltene Pfeiltasten nicht tausend Rückschritte hinterlassen.</summary>
    private readonly DispatcherTimer _merken;

    /// <summary>Verhindert, dass Änderungen, die aus dem Puffer kommen, wieder
    /// dort hinein gelangen.</summary>
    private bool _wiederherstellen;

    /// <summary>
    /// Pixel height added to every band for its bar, independent of zoom; BlattHoehe, BereichOben
    /// and BereichBei all count each band as PixelHoehe + Leiste.
    /// </summary>
    public const double Leiste = 22;
    /// <summary>
    /// Earlier serialized snapshots; _wiederholen holds the undone ones, and any newly recorded
    /// change clears it.
    /// </summary>
    private readonly Stack<string> _rueckgaengig = new();
    private readonly Stack<string> _wiederholen = new();
    /// <summary>
    /// Snapshot of the state as last recorded; Merken compares against it to detect real changes.
    /// </summary>
    private string _stand = "";
    /// <summary>
    /// Snapshot as last loaded or saved; Ungespeichert is derived by comparing with it, so undoing
    /// back to the saved content clears the flag.
    /// </summary>
    private string _gespeichert = "";

    /// <summary>
    /// Image bytes by file name, case-insensitive, for every image in the database, because images
    /// are shared by all templates.
    /// </summary>
    private readonly Dictionary<string, byte[]> _bilder = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Names loaded or replaced in this session; only these are written by BilderSpeichernAsync.
    /// </summary>
    private readonly HashSet<string> _neueBilder = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Decoded bitmaps per name, including null for names that failed, so decoding happens once;
    /// the entry is dropped when the bytes are replaced.
    /// </summary>
    private readonly Dictionary<string, ImageSource?> _bildQuellen = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Template object currently shown; Stand writes the bands and elements back into this same
    /// instance.
    /// </summary>
    private Vorlage _v = new();
    /// <summary>
    /// Row data such as name, document type and copy counts, read without tracking.
    /// </summary>
    private Formularvorlage _info = new();
    /// <summary>
    /// Holds copies made with Kopie, so editing the originals after copying does not change what is
    /// pasted.
    /// </summary>
    private List<VorlageElement> _zwischenablage = new();

    public ObservableCollection<DesignerBereich> Bereiche { get; } = [];
    public ObservableCollection<DesignerElement> Elemente { get; } = [];
    public List<DesignerElement> Auswahl { get; } = [];

    /// <summary>
    /// Main element of the selection: reference for Ausrichten and target band for new elements; it
    /// may be null while nothing is selected.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HatGewaehlt))]
    [NotifyCanExecuteChangedFor(nameof(LoeschenCommand), nameof(DuplizierenCommand))]
    private DesignerElement? _gewaehlt;

    /// <summary>
    /// Zoom factor, stepped by 0.25 between 0.5 and 4 by the commands; every change redraws.
    /// </summary>
    [ObservableProperty] private double _zoom = 1.25;
    [ObservableProperty] private bool _raster = true;
    [ObservableProperty] private string _hinweis = "";
    /// <summary>
    /// Mirrored into the title as a trailing asterisk through OnUngespeichertChanged.
    /// </summary>
    [ObservableProperty] private bool _ungespeichert;

    // Ansicht: welches Exemplar, welche Ausgabe und welche Seite im Designer
    // dargestellt werden, samt Hintergrund der ersten bzw. der Folgeseiten
    [ObservableProperty] private Druck.Vorlagen.Exemplar _ansichtExemplar;
    /// <summary>
    /// True previews the PDF output, false the paper output.
    /// </summary>
    [ObservableProperty] private bool _ansichtPdf;
    [ObservableProperty] private AnsichtSeite _ansichtSeiteWahl;
    /// <summary>
    /// Letterhead from the company master data, passed to the template's Briefpapier call; null
    /// when there is no company row.
    /// </summary>
    private Druck.Briefpapier? _firmenBriefpapier;
    [ObservableProperty] private ImageSource? _hintergrundErste;
    [ObservableProperty] private ImageSource? _hintergrundFolge;
    [ObservableProperty] private bool _hintergrundZeigen = true;
    /// <summary>
    /// Key "first|following" of the background currently rendered, used to skip re-rendering and to
    /// discard stale async results.
    /// </summary>
    private string _hintergrundGeladen = "";

    /// <summary>
    /// Choice lists for the view bar; the shown values are only display settings, not template
    /// data.
    /// </summary>
    public IReadOnlyList<Auswahl<Druck.Vorlagen.Exemplar>> AnsichtExemplare { get; } =
        [new(Druck.Vorlagen.Exemplar.Original, "Original"), new(Druck.Vorlagen.Exemplar.Kopie, "Kopie")];
    public IReadOnlyList<Auswahl<bool>> AnsichtAusgaben { get; } = [new(false, "Papier"), new(true, "PDF")];
    public IReadOnlyList<Auswahl<AnsichtSeite>> AnsichtSeiten { get; } =
        [new(AnsichtSeite.Einzige, "einzige Seite"), new(AnsichtSeite.Erste, "erste von mehreren"),
         new(AnsichtSeite.Mittlere, "mittlere Seite"), new(AnsichtSeite.Letzte, "letzte von mehreren")];

    public enum AnsichtSeite { Einzige, Erste, Mittlere, Letzte }

    public IReadOnlyList<Auswahl<Druck.Vorlagen.HintergrundArt>> HintergrundArten { get; } =
    [
        new(Druck.Vorlagen.HintergrundArt.Firmenstamm, "wie im Firmenstamm"),
        new(Druck.Vorlagen.HintergrundArt.Eigenes, "eigenes PDF"),
        new(Druck.Vorlagen.HintergrundArt.Keiner, "kein Hintergrund"),
    ];

    /// <summary>
    /// The timer is created stopped; Geaendert starts it first. The tick stops it before Merken, so
    /// one burst of edits records a single step.
    /// </summary>
    public FormularDesignerViewModel(MainViewModel main, int vorlageId)
    {
        _main = main;
        _id = vorlageId;
        Titel = "Formular-Designer";
        _merken = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
        _merken.Tick += (_, _) => { _merken.Stop(); Merken(); };
    }

    public bool HatGewaehlt => Gewaehlt != null;

    // --- Ansicht (nur die Darstellung; gespeichert wird weiterhin alles) ---

    private void AnsichtGeaendert()
    {
        // Each element recomputes its display for the new view settings.
        foreach (var e in Elemente)
        {
            e.Anzeigen();  // bei Seite 1 blendet InAnsicht Folgeseiten-Felder aus
        }
        // The background image depends on the page kind, so it must be re-raised too.
        OnPropertyChanged(nameof(HintergrundBild));
        // Selected elements that became hidden are dropped, so arrow keys and delete never act on
        // invisible elements; the selection display refreshes only if something was removed.
        if (Auswahl.RemoveAll(e => !e.InAnsicht) > 0)
        {
            AuswahlAnzeigen();
        }
    }

    /// <summary>
    /// All three view settings share the same refresh.
    /// </summary>
    partial void OnAnsichtExemplarChanged(Druck.Vorlagen.Exemplar value) => AnsichtGeaendert();

    partial void OnAnsichtPdfChanged(bool value) => AnsichtGeaendert();

    partial void OnAnsichtSeiteWahlChanged(AnsichtSeite value) => AnsichtGeaendert();

    /// <summary>Blendet Elemente in der Ansichts-Vorschau aus, die zur gewählten
    /// Seitenart (Einzige/Erste/Mittlere/Letzte) nicht gehören würden –
    /// gespeichert wird alles; beim Druck gilt dasselbe je nach gedruckter Seite.</summary>
    public bool InAnsicht(VorlageElement e)
    {
        // "ersteSeite" is true when the shown page is the first one (single or first of several);
        // "letzte" when it is the last (single or last of several).
        var ersteSeite = AnsichtSeiteWahl is AnsichtSeite.Einzige or AnsichtSeite.Erste;
        // Example: for a middle page both flags are false, so NichtErsteSeite and NichtLetzteSeite
        // show while NurErsteSeite and NurLetzteSeite hide.
        var letzte = AnsichtSeiteWahl is AnsichtSeite.Einzige or AnsichtSeite.Letzte;
        // Elements for all copies, or any other value, pass.
        var exemplarPasst = e.Exemplar switch
        {
            ExemplarBedingung.NurOriginal => AnsichtExemplar == Druck.Vorlagen.Exemplar.Original,
            ExemplarBedingung.NurKopie => AnsichtExemplar == Druck.Vorlagen.Exemplar.Kopie,
            _ => true,
        };
        // All three conditions must hold. Example: NichtLetzteSeite with view Einzige gives letzte
        // true, so the element is hidden.
        return exemplarPasst && e.Ausgabe switch
        {
            AusgabeBedingung.NurPapier => !AnsichtPdf,
            AusgabeBedingung.NurPdf => AnsichtPdf,
            _ => true,
        }
        && e.Seite switch
        {
            SeitenBedingung.NurErsteSeite => ersteSeite,
            SeitenBedingung.NichtErsteSeite => !ersteSeite,
            SeitenBedingung.NurLetzteSeite => letzte,
            SeitenBedingung.NichtLetzteSeite => !letzte,
            _ => true,
        };
    }

    // --- Hintergrund ---------------------------------------------------

    public HintergrundArt Hintergrund
    {
        // The getter and setter work directly on the template; only a real change refreshes the
        // background and counts as an edit.
        get => _v.Hintergrund;
        set { if (_v.Hintergrund != value) { _v.Hintergrund = value; HintergrundGeaendert(); } }
    }

    public string? HintergrundPfad
    {
        get => _v.HintergrundPfad;
        // Whitespace-only input clears the path, and other input is stored trimmed.
        set { if (_v.HintergrundPfad != value) { _v.HintergrundPfad = string.IsNullOrWhiteSpace(value) ? null : value.Trim(); HintergrundGeaendert(); } }
    }

    public string? HintergrundFolgePfad
    {
        get => _v.HintergrundFolgePfad;
        set { if (_v.HintergrundFolgePfad != value) { _v.HintergrundFolgePfad = string.IsNullOrWhiteSpace(value) ? null : value.Trim(); HintergrundGeaendert(); } }
    }

    public bool IstEigenerHintergrund => _v.Hintergrund == HintergrundArt.Eigenes;

    public string HintergrundText
    {
        get
        {
            // A null letterhead means nothing is drawn; the message then depends on the chosen
            // background kind.
            var pdf = _v.Briefpapier(_firmenBriefpapier);
            if (pdf is null)
            {
                return _v.Hintergrund switch
                {
                    HintergrundArt.Keiner => "ohne Hintergrund",
                    HintergrundArt.Eigenes => "kein (vorhandenes) PDF gewählt",
                    _ => "im Firmenstamm ist kein Briefpapier hinterlegt",
                };
            }
            // Only file names are shown, plus the following-pages file when one is set.
            var name = Path.GetFileName(pdf.ErsteSeite);
            return name + (pdf.Folgeseiten is { } f ? ", Folgeseiten: " + Path.GetFileName(f) : "");
        }
    }

    /// <summary>Im Formular hinter den Feldern mitgezeichnet – für die erste
    /// bzw. einzige Seite der Hintergrund der ersten Seite, sonst der der Folgeseiten.</summary>
    public ImageSource? HintergrundBild => HintergrundZeigen
        ? (AnsichtSeiteWahl is AnsichtSeite.Einzige or AnsichtSeite.Erste ? HintergrundErste : HintergrundFolge)
        : null;

    /// <summary>
    /// HintergrundBild is computed, so each of its three inputs re-raises it.
    /// </summary>
    partial void OnHintergrundZeigenChanged(bool value) => OnPropertyChanged(nameof(HintergrundBild));

    partial void OnHintergrundErsteChanged(ImageSource? value) => OnPropertyChanged(nameof(HintergrundBild));

    partial void OnHintergrundFolgeChanged(ImageSource? value) => OnPropertyChanged(nameof(HintergrundBild));

    /// <summary>
    /// Redraws the background and records the change for undo and the unsaved flag.
    /// </summary>
    private void HintergrundGeaendert()
    {
        HintergrundAnzeigen();
        Geaendert();
    }

    /// <summary>
    /// Async void, so it runs detached. It first raises every background-related binding, then
    /// renders the PDFs only when the resolved files differ from the ones already shown.
    /// </summary>
    private async void HintergrundAnzeigen()
    {
        OnPropertyChanged(nameof(Hintergrund));
        OnPropertyChanged(nameof(HintergrundPfad));
        OnPropertyChanged(nameof(HintergrundFolgePfad));
        OnPropertyChanged(nameof(IstEigenerHintergrund));
        OnPropertyChanged(nameof(HintergrundText));
        var pdf = _v.Briefpapier(_firmenBriefpapier);
        // Empty key when there is no letterhead; otherwise both paths joined by "|".
        var schluessel = pdf is null ? "" : pdf.ErsteSeite + "|" + pdf.Folgeseiten;
        // Same files as before, so the rendered images are kept.
        if (schluessel == _hintergrundGeladen)
        {
            return;
        }
        _hintergrundGeladen = schluessel;
        // No letterhead, so both images are cleared at once.
        if (pdf is null)
        {
            HintergrundErste = HintergrundFolge = null;
            return;
        }
        // The first or only page uses page index 0 of the first-page PDF.
        var erste = await Drucker.SeiteAlsBildAsync(pdf.ErsteSeite, 0, 1240);
        // Following pages use index 0 of a separate file when one is set, otherwise index 1 of the
        // first-page file.
        var folge = pdf.Folgeseiten != null
            ? await Drucker.SeiteAlsBildAsync(pdf.Folgeseiten, 0, 1240)
            : await Drucker.SeiteAlsBildAsync(pdf.ErsteSeite, 1, 1240);
        // A newer call may have changed the key during the awaits; its result must win, so this
        // one is dropped.
        if (schluessel != _hintergrundGeladen)
        {
            return;  // inzwischen etwas anderes gewählt
        }
        HintergrundErste = erste;
        HintergrundFolge = folge;
    }

    /// <summary>Oberkante des Bereichs in Millimetern ab Blattanfang.</summary>
    public double SeitenOben(BereichArt art) => art switch
    {
        BereichArt.Seitenkopf => _v.RandOben,
        BereichArt.Positionen => _v.RandOben + Hoehe(BereichArt.Seitenkopf),
        BereichArt.Abschluss => _v.RandOben + Hoehe(BereichArt.Seitenkopf) + Hoehe(BereichArt.Positionen),
        _ => 297 - _v.RandUnten - Hoehe(BereichArt.Seitenfuss),
    };

    /// <summary>
    /// A band missing from Bereiche counts as 0 mm. SeitenOben stacks the bands from the top
    /// margin; with RandOben 10 and a 40 mm header, Positionen starts at 50 mm. The footer is
    /// placed from the sheet bottom: 297 minus the bottom margin minus its height.
    /// </summary>
    private double Hoehe(BereichArt art) => Bereiche.FirstOrDefault(b => b.Art == art)?.Hoehe ?? 0;

    // Maße -------------------------------------------------------------

    public double RandLinks => _v.RandLinks;
    /// <summary>
    /// At zoom 1.25 this is 96/25.4 × 1.25 ≈ 4.72 pixels per millimetre.
    /// </summary>
    public double Massstab => 96 / 25.4 * Zoom;  // Pixel je Millimeter bei 96 dpi
    /// <summary>
    /// Width from the left margin to the 210 mm edge; RandLinks 20 at zoom 1.25 gives 190 × 4.72 ≈
    /// 898 px.
    /// </summary>
    public double BlattBreite => (210 - _v.RandLinks) * Massstab;
    /// <summary>
    /// Sum of the drawn bands plus their bars, not the A4 height.
    /// </summary>
    public double BlattHoehe => Bereiche.Sum(b => b.PixelHoehe + Leiste);
    /// <summary>
    /// Percentage format without decimals, so 1.25 shows as 125 percent.
    /// </summary>
    public string Zoomtext => $"{Zoom:P0}";

    // Anzeige ----------------------------------------------------------

    private void Anzeigen(Vorlage v)
    {
        // The selection is remembered by index because all wrappers are rebuilt. After undo,
        // elements at the same positions are reselected, and indexes beyond the new count are
        // dropped.
        var alt = Auswahl.Select(e => Elemente.IndexOf(e)).ToList();
        _v = v;
        Bereiche.Clear();
        // One band wrapper per enum value, in enum order, even for bands the template leaves out;
        // this order is the vertical stacking order.
        foreach (BereichArt art in Enum.GetValues<BereichArt>())
        {
            Bereiche.Add(new DesignerBereich(art, v.Hoehe(art), this));
        }
        Elemente.Clear();
        foreach (var m in v.Elemente)
        {
            Elemente.Add(new DesignerElement(m, this));
        }
        Auswahl.Clear();
        foreach (var i in alt.Where(i => i >= 0 && i < Elemente.Count))
        {
            Auswahl.Add(Elemente[i]);
        }
        // Order matters: selection flags first, then the redraw of all wrappers, then the
        // background, which returns early when the letterhead files are unchanged.
        AuswahlAnzeigen();
        Neuzeichnen();
        HintergrundAnzeigen();
    }

    /// <summary>Der aktuelle Stand als Vorlage, zur Vorschau oder zum Speichern.
    /// Bereiche ohne Elemente und ohne Höhe fallen weg.</summary>
    public Vorlage Stand()
    {
        // Bands with zero height and no element are dropped; the others keep their order in
        // Bereiche.
        _v.Bereiche = Bereiche
            .Where(b => b.Hoehe > 0 || Elemente.Any(e => e.Bereich == b.Art))
            .Select(b => new VorlageBereich { Art = b.Art, Hoehe = b.Hoehe })
            .ToList();
        // Element models are taken in list order. Stand returns the live _v itself, so callers
        // that keep it must copy it.
        _v.Elemente = Elemente.Select(e => e.M).ToList();
        return _v;
    }

    private string Json() => Stand().Speichern();

    /// <summary>Y-Pixel im Lineal für einen Bereich und umgekehrt.</summary>
    public double BereichOben(BereichArt art)
    {
        // Walks the bands top to bottom and returns the pixel offset of the band's top. With a 100
        // px header, Positionen starts at 122. An unknown band gets the total height.
        var y = 0.0;
        foreach (var b in Bereiche)
        {
            if (b.Art == art)
            {
                return y;
            }
            y += b.PixelHoehe + Leiste;
        }
        return y;
    }

    public (BereichArt Art, double Oben) BereichBei(double pixelY)
    {
        var y = 0.0;
        foreach (var b in Bereiche)
        {
            // A point belongs to a band until half of the bar below it, and the last band catches
            // everything further down. With a 100 px header, pixelY 111 is still header, while 130
            // lies (130 − 122) / Massstab mm into Positionen.
            if (pixelY < y + b.PixelHoehe + Leiste / 2 || b == Bereiche[^1])
            {
                return (b.Art, (pixelY - y) / Massstab);
            }
            y += b.PixelHoehe + Leiste;
        }
        // Only reached when Bereiche is empty.
        return (BereichArt.Seitenkopf, 0);
    }

    /// <summary>
    /// Needed after zoom or band height changes: every wrapper recomputes its pixels and the
    /// sheet-size properties are raised.
    /// </summary>
    public void Neuzeichnen()
    {
        foreach (var b in Bereiche)
        {
            b.Anzeigen();
        }
        foreach (var e in Elemente)
        {
            e.Anzeigen();
        }
        OnPropertyChanged(nameof(BlattBreite));
        OnPropertyChanged(nameof(BlattHoehe));
        OnPropertyChanged(nameof(Massstab));
        OnPropertyChanged(nameof(Zoomtext));
    }

    /// <summary>
    /// Rounding to two decimals keeps repeated 0.25 steps from drifting; the zoom is capped at 4.
    /// </summary>
    [RelayCommand]
    private void Groesser() { Zoom = Math.Min(4, Math.Round(Zoom + 0.25, 2)); }

    /// <summary>
    /// Never below 0.5.
    /// </summary>
    [RelayCommand]
    private void Kleiner() { Zoom = Math.Max(0.5, Math.Round(Zoom - 0.25, 2)); }

    partial void OnZoomChanged(double value) => Neuzeichnen();

    /// <summary>
    /// A band change needs both a redraw and an undo step.
    /// </summary>
    public void BereicheGeaendert() { Neuzeichnen(); Geaendert(); }

    /// <summary>Hier landen alle Änderungen – auch die, die nicht über Befehle
    /// kommen (Verschieben, Bereichshöhe, Eigenschaften-Eingabe); sie werden
    /// verzögert im Rückgängig-Puffer gemerkt.</summary>
    public void Geaendert()
    {
        // While Wiederherstellen rebuilds the view, changes are ignored so a restore is not
        // recorded as a new edit and does not clear redo.
        if (_wiederherstellen)
        {
            return;
        }
        Ungespeichert = true;
        // Restarting debounces the recording: it happens 400 ms after the last change.
        _merken.Stop();
        _merken.Start();
    }

    private void Merken()
    {
        // The whole serialized state is compared, so an edit that ends where it began pushes
        // nothing.
        var json = Json();
        if (json != _stand)
        {
            // The previous snapshot goes onto undo; a new change invalidates everything that could
            // be redone.
            _rueckgaengig.Push(_stand);
            _wiederholen.Clear();
            _stand = json;
        }
        // Recomputed on every recording, so returning to the saved content clears the flag.
        Ungespeichert = json != _gespeichert;
        RueckgaengigCommand.NotifyCanExecuteChanged();
        WiederholenCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Undo is also possible while the timer is pending, because Rueckgaengig first turns the
    /// pending edit into a step.
    /// </summary>
    private bool KannRueckgaengig() => _rueckgaengig.Count > 0 || _merken.IsEnabled;
    private bool KannWiederholen() => _wiederholen.Count > 0;

    [RelayCommand(CanExecute = nameof(KannRueckgaengig))]
    private void Rueckgaengig()
    {
        // The pending change is flushed first so it becomes the step undone; otherwise it would
        // have no snapshot of its own.
        _merken.Stop();
        Merken();  // letzte Änderung zählt als Schritt
        if (_rueckgaengig.Count == 0)
        {
            return;
        }
        // The current snapshot goes to redo, and the previous one is shown.
        _wiederholen.Push(_stand);
        Wiederherstellen(_rueckgaengig.Pop());
    }

    [RelayCommand(CanExecute = nameof(KannWiederholen))]
    private void Wiederholen()
    {
        if (_wiederholen.Count == 0)
        {
            return;
        }
        // Mirror of undo: the current snapshot goes back onto undo before the redone one is shown.
        _rueckgaengig.Push(_stand);
        Wiederherstellen(_wiederholen.Pop());
    }

    private void Wiederherstellen(string json)
    {
        // The flag silences Geaendert while Anzeigen rebuilds the wrappers; finally resets it even
        // if reading the snapshot throws.
        _wiederherstellen = true;
        try
        {
            Anzeigen(Vorlage.Lesen(json));
        }
        finally
        {
            _wiederherstellen = false;
        }
        // The restored text becomes the current snapshot, and the unsaved flag follows the saved
        // baseline.
        _stand = json;
        Ungespeichert = json != _gespeichert;
        RueckgaengigCommand.NotifyCanExecuteChanged();
        WiederholenCommand.NotifyCanExecuteChanged();
    }

    /// <summary>Im Zweifel bleibt der Designer offen.</summary>
    public override bool DarfVerlassen()
    {
        Dialoge.EingabeUebernehmen();
        // Flushing the timer counts an edit made within the last 400 ms before Ungespeichert is
        // checked.
        _merken.Stop();
        Merken();
        // Leaves without asking when nothing is unsaved; otherwise the user's answer decides.
        return !Ungespeichert || Dialoge.VerwerfenFrage(
            $"Die Änderungen am Formular „{_info.Name}“ sind nicht gespeichert. Trotzdem verlassen?");
    }

    // Auswahl und Bearbeitung ------------------------------------------

    public void Auswaehlen(DesignerElement e, bool hinzufuegen)
    {
        // A plain click replaces the selection; with hinzufuegen the click toggles the element.
        if (!hinzufuegen)
        {
            Auswahl.Clear();
        }
        if (hinzufuegen && Auswahl.Contains(e))
        {
            Auswahl.Remove(e);
        }
        else if (!Auswahl.Contains(e))
        {
            Auswahl.Add(e);
        }
        // If the toggle removed the element, the last remaining one becomes the main element.
        // Example: {A, B} with B toggled off gives Gewaehlt = A.
        AuswahlAnzeigen(hinzufuegen && !Auswahl.Contains(e)
            ? Auswahl.LastOrDefault()
            : e);
    }

    /// <summary>Ziehen auf einem bereits gewählten Element verändert die Auswahl nicht.</summary>
    public void Bezug(DesignerElement e)
    {
        // Only the main element moves, so dragging one of several selected elements moves all of
        // them.
        if (Auswahl.Contains(e))
        {
            Gewaehlt = e;
        }
    }

    public void AuswahlLeeren()
    {
        Auswahl.Clear();
        AuswahlAnzeigen();
    }

    /// <summary>Wählt alle sichtbaren Elemente, die das aufgezogene Rechteck berührt.</summary>
    public void AuswahlRechteck(System.Windows.Rect r, bool hinzufuegen)
    {
        // The rectangle is in canvas pixels and is compared with each wrapper's pixel bounds.
        // Hidden elements are skipped, and hinzufuegen adds without toggling.
        if (!hinzufuegen)
        {
            Auswahl.Clear();
        }
        foreach (var e in Elemente.Where(e => e.InAnsicht && r.IntersectsWith(new System.Windows.Rect(e.Links, e.Oben, e.PixelBreite, e.PixelHoehe))))
        {
            if (!Auswahl.Contains(e))
            {
                Auswahl.Add(e);
            }
        }
        AuswahlAnzeigen();
    }

    /// <summary>In und aus einem Bereich heraus ziehen: der obere Teil des
    /// Elements bestimmt den Bereich – wenn das Element die Trennlinie
    /// überquert, springt es in den anderen.</summary>
    private void Umhaengen(DesignerElement e)
    {
        // The band is chosen at a probe point: the element's top plus half of min(height, 2 mm).
        // At 4.72 px/mm, a 30 px tall element is probed 4.72 px below its top, so only its upper
        // part decides.
        var (art, oben) = BereichBei(e.Oben + Math.Min(e.PixelHoehe, 2 * Massstab) / 2);
        // Same band, so the element and its Y stay as they are.
        if (art == e.Bereich)
        {
            return;
        }
        // Y is set so the probe point stays put in the new band. If the probe lands 3.0 mm into
        // Positionen and the element is 5 mm high, mitte is 1 and Y becomes 2.0, never below 0.
        var mitte = Math.Min(e.Hoehe, 2) / 2;
        e.Bereich = art;
        e.Y = Math.Max(0, Math.Round(oben - mitte, 1));
    }

    /// <summary>Gewählte Elemente um 5 mm (gross), 0,1 mm (fein) bzw. 0,5 mm
    /// verschieben oder in der Größe ändern.</summary>
    public void Pfeil(int dx, int dy, bool gross, bool fein, bool groesse)
    {
        if (Auswahl.Count == 0)
        {
            return;
        }
        // Shift gives 5 mm and Ctrl 0.1 mm, as the load hint says; gross wins when both are set.
        var schritt = gross ? 5.0 : fein ? 0.1 : 0.5;
        foreach (var e in Auswahl)
        {
            if (groesse)
            {
                // With groesse, the size changes and the position stays.
                e.Breite += dx * schritt;
                e.Hoehe += dy * schritt;
            }
            else
            {
                // X stops at 0, but Y may go negative, which lets Umhaengen move the element into
                // the band above.
                e.X = Math.Max(0, e.X + dx * schritt);
                e.Y += dy * schritt;
                Umhaengen(e);
            }
        }
    }

    /// <summary>
    /// Only elements visible in the current view are selected.
    /// </summary>
    [RelayCommand]
    private void AllesAuswaehlen()
    {
        Auswahl.Clear();
        Auswahl.AddRange(Elemente.Where(e => e.InAnsicht));
        AuswahlAnzeigen();
    }

    private void AuswahlAnzeigen(DesignerElement? haupt = null)
    {
        // Selection flags are synced on every wrapper, and all handles are reset first.
        foreach (var e in Elemente)
        {
            e.Ausgewaehlt = Auswahl.Contains(e);
            e.ZeigeGriffe = false;
        }
        // The wished main element is kept if it is selected, otherwise the last one; null when the
        // selection is empty.
        Gewaehlt = haupt != null && Auswahl.Contains(haupt) ? haupt : Auswahl.LastOrDefault();
        if (Auswahl.Count == 1)
        {
            Auswahl[0].ZeigeGriffe = true;  // Größengriffe nur bei einem Element
        }
        // Aligning needs more than one element, so its availability may have changed.
        AusrichtenCommand.NotifyCanExecuteChanged();
    }

    // Ziehen -------------------------------------------------------------

    private List<(DesignerElement E, double X, double Y, double B, double H)> _start = [];

    /// <summary>
    /// Start positions and sizes of all selected elements. Ziehen applies the total offset to
    /// these, so rounding does not build up over many mouse moves.
    /// </summary>
    public void ZiehenBeginn()
    {
        _start = Auswahl.Select(e => (e, e.X, e.Y, e.Breite, e.Hoehe)).ToList();
    }

    /// <summary>
    /// With the grid, rounds to 0.5 mm: 3.26 → 6.52 → 7 → 3.5, and 1.25 → 2.5 → 3 → 1.5 (away from
    /// zero). Without the grid, rounds to 0.1 mm.
    /// </summary>
    private double Runden(double mm)
        => Raster ? Math.Round(mm * 2, MidpointRounding.AwayFromZero) / 2 : Math.Round(mm, 1);

    /// <summary>
    /// The offset is converted and rounded once, so all selected elements move by the same
    /// millimetres.
    /// </summary>
    public void Ziehen(double dxPixel, double dyPixel)
    {
        var dx = Runden(dxPixel / Massstab);
        var dy = Runden(dyPixel / Massstab);
        foreach (var (e, x, y, _, _) in _start)
        {
            // X stops at 0; Y runs freely across band borders until ZiehenEnde reassigns the band.
            e.X = Math.Max(0, x + dx);
            e.Y = y + dy;
        }
    }

    /// <summary>An den Griffen die Größe ändern; der Griff nennt die gezogenen
    /// Kanten (l, r, o, u).</summary>
    public void GroesseZiehen(string griff, double dxPixel, double dyPixel)
    {
        // Resizing needs exactly one element in the snapshot, matching handles being shown only
        // for a single selection.
        if (_start.Count != 1)
        {
            return;
        }
        var (e, x, y, b, h) = _start[0];
        var dx = Runden(dxPixel / Massstab);
        var dy = Runden(dyPixel / Massstab);
        // Dragging the left edge keeps the right edge fixed. With x 10, b 50 and dx −5, the width
        // becomes 55 and X 5; with dx 60, the width is 0 and X is 60. Corner handles name two
        // edges, so two branches apply.
        if (griff.Contains('l'))
        {
            var neu = Math.Max(0, b - dx);
            e.X = x + b - neu;
            e.Breite = neu;
        }
        if (griff.Contains('r'))
        {
            e.Breite = Math.Max(0, b + dx);
        }
        // The top edge works like the left one, keeping the bottom fixed.
        if (griff.Contains('o'))
        {
            var neu = Math.Max(0, h - dy);
            e.Y = y + h - neu;
            e.Hoehe = neu;
        }
        if (griff.Contains('u'))
        {
            e.Hoehe = Math.Max(0, h + dy);
        }
    }

    /// <summary>
    /// The band is decided only at the end of a drag, so an element can pass over bars while
    /// moving.
    /// </summary>
    public void ZiehenEnde()
    {
        foreach (var (e, _, _, _, _) in _start)
        {
            Umhaengen(e);  // nach unten/oben aus dem Bereich ziehen
        }
        // Clearing the snapshot keeps it from being applied to a later resize.
        _start = [];
    }

    /// <summary>
    /// Band height at the start of the drag; BereichZiehen adds the total drag to it.
    /// </summary>
    public void BereichBeginn(DesignerBereich b) => _bereichStart = b.Hoehe;
    private double _bereichStart;

    public void BereichZiehen(DesignerBereich b, double dyPixel)
    {
        // The new height is the start height plus the drag in millimetres, rounded like element
        // moves.
        b.Hoehe = Runden(_bereichStart + dyPixel / Massstab);
    }

    // Neue Elemente ----------------------------------------------------

    private BereichArt ZielBereich => Gewaehlt?.Bereich ?? BereichArt.Seitenkopf;

    /// <summary>
    /// A new element becomes the sole selection, is drawn and is recorded as an edit.
    /// </summary>
    private DesignerElement Hinzufuegen(VorlageElement m)
    {
        var e = new DesignerElement(m, this);
        Elemente.Add(e);
        Auswahl.Clear();
        Auswahl.Add(e);
        AuswahlAnzeigen();
        e.Anzeigen();
        Geaendert();
        return e;
    }

    /// <summary>
    /// Works on a copy read from the current serialization, so a refusal leaves the display
    /// untouched; on success, the copy replaces the display and counts as one edit.
    /// </summary>
    [RelayCommand]
    private void SchlusstextEinfuegen()
    {
        var v = Vorlage.Lesen(Json());
        if (!VorlageBausteine.SchlusstextEinfuegen(v))
        {
            Dialoge.Info("Das Formular enthält den Schlusstext schon (Feld {Beleg.Schlusstext}).");
            return;
        }
        Anzeigen(v);
        Geaendert();
        Hinweis = "Schlusstext eingefügt: ganz unten im Abschluss, mehrzeilig über die ganze Breite " +
                  "(nur wenn im Beleg einer steht). Der Kopftext wird automatisch vor den Positionen " +
                  "gedruckt. Bitte mit „Vorschau“ prüfen, dann speichern.";
    }

    /// <summary>
    /// The template's document type decides which block is inserted: the cumulative partial-invoice
    /// block or the list of earlier partial payments.
    /// </summary>
    [RelayCommand]
    private void AbschlaegeEinfuegen()
    {
        var v = Vorlage.Lesen(Json());
        var abschlagsrechnung = _info.Belegart == Belegart.Abschlagsrechnung;
        if (!(abschlagsrechnung ? VorlageBausteine.AbschlagsrechnungEinfuegen(v) : VorlageBausteine.AbschlaegeEinfuegen(v)))
        {
            Dialoge.Info(abschlagsrechnung
                ? "Das Formular enthält die kumulierte Darstellung schon."
                : "Das Formular enthält die Abschläge schon (Feld „Restbetrag“).");
            return;
        }
        Anzeigen(v);
        Geaendert();
        Hinweis = abschlagsrechnung
            ? "Eingefügt: „zu Auftrag Nr. … vom …“ unter dem Titel, oben im Abschluss Auftragssumme, Leistungsstand, " +
              "abzgl. frühere Abschläge und dieser Abschlag netto (die Summen rutschen darunter), am Ende der Hinweis " +
              "auf die Schlussrechnung. Bitte mit „Vorschau“ prüfen, dann speichern."
            : "Abschläge eingefügt: unter dem Gesamtbetrag „abzgl. Abschlagsrechnungen“, „Restbetrag“ und die " +
              "Aufstellung; die Zahlungsbedingung steht bei Schlussrechnungen darunter. Bitte mit „Vorschau“ prüfen, " +
              "ggf. Lage anpassen, dann speichern.";
    }

    /// <summary>
    /// New elements use millimetre defaults in the target band, which is the main element's band,
    /// else the page header.
    /// </summary>
    [RelayCommand]
    private void NeuText() => Hinzufuegen(new VorlageElement
        { Art = ElementArt.Text, Bereich = ZielBereich, X = 10, Y = 2, Breite = 50, Hoehe = 5, Inhalt = "Text" });

    /// <summary>
    /// Height 0 with line width 0.3.
    /// </summary>
    [RelayCommand]
    private void NeuLinie() => Hinzufuegen(new VorlageElement
        { Art = ElementArt.Linie, Bereich = ZielBereich, X = 10, Y = 2, Breite = 60, Hoehe = 0, Strich = 0.3 });

    [RelayCommand]
    private void NeuRahmen() => Hinzufuegen(new VorlageElement
        { Art = ElementArt.Rahmen, Bereich = ZielBereich, X = 10, Y = 2, Breite = 60, Hoehe = 20, Strich = 0.3 });

    /// <summary>
    /// Stops when the file dialog is cancelled; the image is fitted into its box.
    /// </summary>
    [RelayCommand]
    private void NeuBild()
    {
        var bild = BildLaden();
        if (bild == null)
        {
            return;
        }
        Hinzufuegen(new VorlageElement
        { Art = ElementArt.Bild, Bereich = ZielBereich, X = 150, Y = 2, Breite = 40, Hoehe = 25, Bild = bild, BildModus = BildModus.Einpassen });
    }

    /// <summary>
    /// Only an image element gets a new image name; on cancel it keeps the old one.
    /// </summary>
    [RelayCommand]
    private void BildErsetzen()
    {
        var e = Gewaehlt;
        if (e is not { IstBild: true })
        {
            return;
        }
        var bild = BildLaden();
        if (bild != null)
        {
            e.Bild = bild;
        }
    }

    /// <summary>
    /// Images are keyed by file name only, so a file of the same name from another folder counts as
    /// the same image.
    /// </summary>
    private string? BildLaden()
    {
        var dlg = new Microsoft.Win32.OpenFileDialog
        {
            Title = "Bild für das Formular",
            Filter = "Bilder (*.png;*.jpg;*.jpeg;*.bmp;*.gif)|*.png;*.jpg;*.jpeg;*.bmp;*.gif",
        };
        if (dlg.ShowDialog() != true)
        {
            return null;
        }
        var name = Path.GetFileName(dlg.FileName);
        var daten = File.ReadAllBytes(dlg.FileName);
        // Same name with different bytes asks first, because the image is shared by all templates.
        // Declining keeps the stored bytes but still returns the name, so the element uses the
        // existing image. Equal bytes skip the question.
        if (_bilder.TryGetValue(name, out var vorhanden)
            && !vorhanden.AsSpan().SequenceEqual(daten)
            && !Dialoge.Frage($"Es gibt schon ein Bild „{name}“. Ersetzen? (Es ändert sich in allen Formularen, die es verwenden.)", "Bitte bestätigen"))
        {
            return name;  // vorhandenes behalten
        }
        // Stored in memory and marked for the next save; the cached bitmap is dropped so it is
        // decoded again.
        _bilder[name] = daten;
        _neueBilder.Add(name);
        _bildQuellen.Remove(name);
        BildNamenAuffrischen();
        // Elements already using this name are redrawn with the new bytes.
        foreach (var e in Elemente.Where(e => string.Equals(e.Bild, name, StringComparison.OrdinalIgnoreCase)))
        {
            e.Anzeigen();
        }
        return name;
    }

    /// <summary>
    /// Rebuilds the sorted list of image names for the property choices.
    /// </summary>
    private void BildNamenAuffrischen()
    {
        BildNamen.Clear();
        foreach (var name in _bilder.Keys.Order())
        {
            BildNamen.Add(name);
        }
    }

    // Einmal geladen, für alle Elemente mit demselben Bild
    public ImageSource? BildQuelle(string? name)
    {
        // Blank names give null and are not cached.
        if (string.IsNullOrWhiteSpace(name))
        {
            return null;
        }
        // Cache hit, including a remembered null.
        if (_bildQuellen.TryGetValue(name, out var quelle))
        {
            return quelle;
        }
        try
        {
            // Looked up trimmed but cached under the name as given.
            if (_bilder.TryGetValue(name.Trim(), out var daten))
            {
                var bild = new BitmapImage();
                bild.BeginInit();
                // OnLoad decodes everything during EndInit, so the stream is not needed later.
                // Freezing makes the bitmap shareable by every element that uses it.
                bild.CacheOption = BitmapCacheOption.OnLoad;
                bild.StreamSource = new MemoryStream(daten);
                bild.EndInit();
                bild.Freeze();
                quelle = bild;
            }
        }
        catch (Exception)
        {
            // Decoding errors give null, which is cached like an unknown name, so the element
            // shows no image.
            quelle = null;
        }
        _bildQuellen[name] = quelle;
        return quelle;
    }

    // Felder per Klick/Ziehen einfügen ---------------------------------

    public void FeldEinfuegen(VorlageFeld feld, double pixelX, double pixelY)
    {
        // The drop point decides the band and the millimetre offset within it.
        var (art, oben) = BereichBei(pixelY);
        // Formats containing 0 or # count as numeric and are right-aligned: "#,##0.00" goes right,
        // "dd.MM.yyyy" left.
        var zahl = feld.Format is { } f && (f.Contains('0') || f.Contains('#'));
        // Position is snapped to the grid and kept at 0 or more. Position fields start 25 mm wide,
        // other fields 45 mm, and the content is the field key in braces.
        Hinzufuegen(new VorlageElement
        {
            Art = ElementArt.Text,
            Bereich = art,
            X = Math.Max(0, Runden(pixelX / Massstab)),
            Y = Math.Max(0, Runden(oben)),
            Breite = feld.Position ? 25 : 45,
            Hoehe = 4.8,
            Inhalt = "{" + feld.Schluessel + "}",
            Ausrichtung = zahl ? Ausrichtung.Rechts : Ausrichtung.Links,
            Abschneiden = true,
        });
        // Only a hint; the element is still inserted.
        if (feld.Position && art != BereichArt.Positionen)
        {
            Hinweis = $"„{feld.Bezeichnung}“ ist ein Positionsfeld und zeigt außerhalb des Bereichs „Positionen“ " +
                      "nur die erste bzw. letzte Zeile.";
        }
    }

    public void FeldVerwenden(VorlageFeld feld)
    {
        // With exactly one plain text element selected (no formula), the placeholder is appended
        // to its text instead of creating an element.
        if (Gewaehlt is { IstText: true, IstFormel: false } e && Auswahl.Count == 1)
        {
            e.Inhalt += "{" + feld.Schluessel + "}";
            return;
        }
        // Otherwise a new field goes 10 mm in and 2 mm below the top of the target band.
        var oben = BereichOben(ZielBereich) + 2 * Massstab;
        FeldEinfuegen(feld, 10 * Massstab, oben);
    }

    // Element bearbeiten -----------------------------------------------

    private bool HatAuswahl() => Gewaehlt != null;

    [RelayCommand(CanExecute = nameof(HatAuswahl))]
    private void Loeschen()
    {
        // Iterates a copy of the selection; every selected element is removed, not only the main
        // one.
        foreach (var e in Auswahl.ToList())
        {
            Elemente.Remove(e);
        }
        Auswahl.Clear();
        AuswahlAnzeigen();
        Geaendert();
    }

    [RelayCommand(CanExecute = nameof(HatAuswahl))]
    private void Duplizieren()
    {
        // Runs through the clipboard, so it replaces the clipboard contents.
        Kopieren();
        Einfuegen();
    }

    [RelayCommand]
    private void Kopieren() => _zwischenablage = Auswahl.Select(e => e.M.Kopie()).ToList();

    [RelayCommand]
    private void Einfuegen()
    {
        // Nothing is done when nothing has been copied.
        if (_zwischenablage.Count == 0)
        {
            return;
        }
        Auswahl.Clear();
        // Every paste copies again, shifted 2 mm right and down, and the pasted elements become
        // the selection.
        foreach (var m in _zwischenablage.Select(m => m.Kopie()))
        {
            m.X += 2;
            m.Y += 2;
            var e = new DesignerElement(m, this);
            Elemente.Add(e);
            Auswahl.Add(e);
        }
        // Example: copied at 10/2, pastes land at 12/4, then 14/6.
        _zwischenablage = Auswahl.Select(e => e.M.Kopie()).ToList();  // das nächste Einfügen kommt auch versetzt
        AuswahlAnzeigen();
        Geaendert();
    }

    private bool MehrereGewaehlt() => Auswahl.Count > 1;

    [RelayCommand(CanExecute = nameof(MehrereGewaehlt))]
    private void Ausrichten(string? richtung)
    {
        // The main element is the reference, and all others are aligned to it.
        var bezug = Gewaehlt;
        if (bezug == null)
        {
            return;
        }
        foreach (var e in Auswahl.Where(e => e != bezug))
        {
            switch (richtung)
            {
                case "links":
                    e.X = bezug.X;
                    break;
                case "rechts":
                    // Right edges line up: a reference at X 10, width 50 ends at 60, so a 20 mm
                    // element gets X 40.
                    e.X = bezug.X + bezug.Breite - e.Breite;
                    break;
                case "oben":
                    if (e.Bereich == bezug.Bereich)  // Y gilt jeweils innerhalb eines Bereichs
                    {
                        e.Y = bezug.Y;
                    }
                    break;
                case "unten":
                    if (e.Bereich == bezug.Bereich)
                    {
                        // Bottom edges line up the same way, but only within the same band.
                        e.Y = bezug.Y + bezug.Hoehe - e.Hoehe;
                    }
                    break;
                case "breite":
                    e.Breite = bezug.Breite;
                    break;
                case "hoehe":
                    e.Hoehe = bezug.Hoehe;
                    break;
            }
        }
    }

    [RelayCommand]
    private void FormelEntfernen()
    {
        // Only formula elements qualify, and only after confirmation.
        var e = Gewaehlt;
        if (e is not { IstFormel: true })
        {
            return;
        }
        if (!Dialoge.Frage("Die FoxPro-Formel entfernen? Das Element zeigt dann den Text aus „Inhalt“, in den Sie Felder einfügen können."))
        {
            return;
        }
        e.Formel = null;
        e.FormelFormat = null;
        // Empty content becomes "Text" so the element stays visible.
        if (string.IsNullOrWhiteSpace(e.Inhalt))
        {
            e.Inhalt = "Text";
        }
    }

    // Vorschau und Speichern -------------------------------------------

    [RelayCommand]
    private async Task VorschauAsync()
    {
        Dialoge.EingabeUebernehmen();
        // The preview uses Stand().Kopie() instead of the live _v, plus its own dictionary of
        // image bytes, both taken before the first await.
        var stand = Stand().Kopie();
        var bilder = new Dictionary<string, byte[]>(_bilder, StringComparer.OrdinalIgnoreCase);
        var name = _info.Name;
        // The original count is at least 1 even if stored as 0; copies are added only when above
        // 0. With 0 originals and 2 copies, the list is (Original, 1), (Kopie, 2).
        var exemplare = new List<(Druck.Vorlagen.Exemplar ex, int anzahl)> { (Druck.Vorlagen.Exemplar.Original, Math.Max(1, (int)_info.AnzahlOriginal)) };
        if (_info.AnzahlKopie > 0)
        {
            exemplare.Add((Druck.Vorlagen.Exemplar.Kopie, (int)_info.AnzahlKopie));
        }
        // The callback builds the print job from the captured state and the current paper/PDF
        // choice; image names are trimmed before lookup.
        var fehler = await FormularVorschau.ZeigenAsync(_main.Sitzung, _main.Lizenz.IstDemo, _info.Belegart, null, name,
            async (db, beleg, firma, zv) =>
            {
                var d = await Formulardruck.VorlageDruckAsync(db, beleg, firma, zv, stand, name: name, exemplare: exemplare, alsPdf: AnsichtPdf);
                return new Druck.FormularDruck(d.Formulare, d.Nachschlag, n => bilder.GetValueOrDefault(n.Trim()))
                    { Vorlage = d.Vorlage, VorlageName = d.VorlageName, Exemplare = d.Exemplare, AlsPdf = d.AlsPdf, Briefpapier = d.Briefpapier };
            });
        // A returned error message is shown in the hint line.
        if (fehler != null)
        {
            Hinweis = fehler;
        }
    }

    [RelayCommand]
    private async Task SpeichernAsync()
    {
        Dialoge.EingabeUebernehmen();
        try
        {
            // The state is serialized before the database is touched.
            var json = Json();
            await using var db = _main.Sitzung.Db();
            // FirstAsync throws when the row is gone; the catch below reports it.
            var v = await db.Formularvorlagen.FirstAsync(x => x.Id == _id);
            v.Inhalt = json;
            v.GeaendertAm = DateTime.Now;
            // Images and the template row are written in the same SaveChanges.
            await BilderSpeichernAsync(db);
            await db.SaveChangesAsync();
            // Pending images are cleared only after a successful save.
            _neueBilder.Clear();
            _info.GeaendertAm = v.GeaendertAm;
            // The saved text becomes both the baseline and the current snapshot.
            _gespeichert = _stand = json;
            Ungespeichert = false;
            Protokoll.Schreibe("Formular " + _info.Name + " gespeichert");
            Hinweis = $"Gespeichert ({DateTime.Now:HH:mm:ss}).";
        }
        catch (Exception ex)
        {
            // Any error is reported and the in-memory state is left as it was, so saving can be
            // retried.
            Dialoge.Fehler("Speichern fehlgeschlagen.\n\n" + Dialoge.Meldung(ex));
        }
    }

    private async Task BilderSpeichernAsync(Data.FakturaDbContext db)
    {
        // Each pending name is inserted, or its existing row is overwritten.
        foreach (var name in _neueBilder)
        {
            var vorhanden = await db.FormularBilder.FirstOrDefaultAsync(x => x.Name == name);
            if (vorhanden == null)
            {
                db.FormularBilder.Add(new FormularBild { Name = name, Daten = _bilder[name] });
            }
            else
            {
                vorhanden.Daten = _bilder[name];
            }
        }
        // The pending set is cleared by the callers only after SaveChangesAsync succeeds, so a
        // failed save retries these images on the next save.
    }

    [RelayCommand]
    private async Task SpeichernUnterAsync()
    {
        Dialoge.EingabeUebernehmen();
        // The dialog starts with the name plus " (Kopie)" and the current document type, both of
        // which the user may change.
        var dlg = new VorlageSpeichernDialog(_info.Name + " (Kopie)", _info.Belegart, verwendenAnbieten: true)
        {
            Owner = System.Windows.Application.Current.MainWindow,
        };
        if (dlg.ShowDialog() != true)
        {
            return;
        }
        try
        {
            var json = Json();
            await using var db = _main.Sitzung.Db();
            // The new row starts inactive, copies the copy counts and records where it came from.
            var neu = new Formularvorlage
            {
                Belegart = dlg.Belegart,
                Name = dlg.Name,
                Aktiv = false,
                Inhalt = json,
                AnzahlOriginal = _info.AnzahlOriginal,
                AnzahlKopie = _info.AnzahlKopie,
                Herkunft = "Kopie von „" + _info.Name + "“",
                GeaendertAm = DateTime.Now,
            };
            db.Formularvorlagen.Add(neu);
            await BilderSpeichernAsync(db);
            // Activation needs the generated Id, so it comes after the save.
            await db.SaveChangesAsync();
            _neueBilder.Clear();
            if (dlg.Verwenden)
            {
                await FormularvorlagenDienst.AktivierenAsync(db, neu.Id);
            }
            // Ab jetzt ist dies die neue Vorlage (Speichern ändert sie)
            _id = neu.Id;
            // Reloaded so _info carries the new name, type and change time for the title and later
            // saves.
            _info = await db.Formularvorlagen.AsNoTracking().FirstAsync(x => x.Id == _id);
            _gespeichert = _stand = json;
            Ungespeichert = false;
            TitelSetzen();
            Protokoll.Schreibe("Formular " + _info.Name + " als neues Formular gespeichert" + (dlg.Verwenden ? " und aktiviert" : ""));
            Hinweis = dlg.Verwenden
                ? $"Als „{_info.Name}“ gespeichert – wird jetzt für {Texte.BelegartMehrzahl(_info.Belegart)} gedruckt."
                : $"Als „{_info.Name}“ gespeichert (noch nicht für den Druck aktiviert – unter Formulare einschalten).";
        }
        catch (Exception ex)
        {
            Dialoge.Fehler("Speichern fehlgeschlagen.\n\n" + Dialoge.Meldung(ex));
        }
    }

    /// <summary>
    /// Navigates back through the main view model.
    /// </summary>
    [RelayCommand]
    private Task SchliessenAsync() => _main.ZurueckAsync();

    /// <summary>
    /// The asterisk marks unsaved changes.
    /// </summary>
    private void TitelSetzen() => Titel = $"Formular-Designer: {_info.Name} ({Texte.Belegart(_info.Belegart)}){(Ungespeichert ? " *" : "")}";

    partial void OnUngespeichertChanged(bool value) => TitelSetzen();

    // Laden ---------------------------------------------------------------

    public override async Task LadenAsync()
    {
        // Loads the row, all shared images and the company letterhead before anything is shown.
        await using var db = _main.Sitzung.Db();
        var v = await db.Formularvorlagen.AsNoTracking().FirstAsync(v => v.Id == _id);
        _info = v;
        foreach (var b in await db.FormularBilder.AsNoTracking().ToListAsync())
        {
            _bilder[b.Name] = b.Daten;
        }
        var firma = await db.Firma.AsNoTracking().FirstOrDefaultAsync();
        _firmenBriefpapier = firma != null ? Formulardruck.FirmenBriefpapier(firma) : null;
        // "-" never equals a real key, which is empty or contains "|", so the following Anzeigen
        // always renders the background.
        _hintergrundGeladen = "-";
        _neueBilder.Clear();
        _bildQuellen.Clear();
        BildNamenAuffrischen();
        // Undo history is reset after display, and the baseline is re-serialized rather than taken
        // from the raw stored text, so formatting differences do not count as unsaved.
        Anzeigen(Vorlage.Lesen(v.Inhalt));
        _rueckgaengig.Clear();
        _wiederholen.Clear();
        _stand = _gespeichert = Json();
        // The title is set explicitly, since the flag may already have been false.
        Ungespeichert = false;
        TitelSetzen();
        Hinweis = "Elemente mit der Maus ziehen, Größe an den Griffen ändern; Pfeiltasten verschieben " +
                  "(Umschalt = 5 mm, Strg = 0,1 mm). Felder links per Ziehen oder Doppelklick einfügen.";
    }

    // Für die Eigenschaften --------------------------------------------

    public IReadOnlyList<FeldGruppe> Felder { get; } = VorlageFelder.Alle
        .GroupBy(f => f.Gruppe)
        .Select(g => new FeldGruppe(g.Key, g.ToList()))
        .ToList();

    /// <summary>Alle Felder außer dem Exemplar-Feld, zur Auswahl für Bedingungen.</summary>
    public IReadOnlyList<VorlageFeld> BedingungsFelder { get; } = VorlageFelder.Alle
        .Where(f => f.Schluessel != "Exemplar")
        .ToList();

    /// <summary>
    /// Installed system font names, sorted, for the font choice.
    /// </summary>
    public IReadOnlyList<string> Schriften { get; } = Fonts.SystemFontFamilies
        .Select(f => f.Source).OrderBy(s => s).ToList();

    /// <summary>
    /// Filled by BildNamenAuffrischen whenever the image store changes.
    /// </summary>
    public ObservableCollection<string> BildNamen { get; } = [];

    /// <summary>
    /// Display names for each band kind.
    /// </summary>
    public IReadOnlyList<Auswahl<BereichArt>> BereichListe { get; } =
    [
        new(BereichArt.Seitenkopf, "Seitenkopf"),
        new(BereichArt.Positionen, "Positionen"),
        new(BereichArt.Abschluss, "Abschluss"),
        new(BereichArt.Seitenfuss, "Seitenfuß"),
    ];

    public IReadOnlyList<Auswahl<Ausrichtung>> Ausrichtungen { get; } =
    [
        new(Ausrichtung.Links, "links"),
        new(Ausrichtung.Zentriert, "zentriert"),
        new(Ausrichtung.Rechts, "rechts"),
    ];

    public IReadOnlyList<Auswahl<ExemplarBedingung>> Exemplare { get; } =
    [
        new(ExemplarBedingung.Alle, "Original und Kopie"),
        new(ExemplarBedingung.NurOriginal, "nur Original"),
        new(ExemplarBedingung.NurKopie, "nur Kopie"),
    ];

    public IReadOnlyList<Auswahl<AusgabeBedingung>> Ausgaben { get; } =
    [
        new(AusgabeBedingung.Immer, "Papier und PDF"),
        new(AusgabeBedingung.NurPapier, "nur auf Papier"),
        new(AusgabeBedingung.NurPdf, "nur im PDF (Vorschau, Ablage, E-Mail)"),
    ];

    public IReadOnlyList<Auswahl<SeitenBedingung>> Seiten { get; } =
    [
        new(SeitenBedingung.Alle, "auf jeder Seite"),
        new(SeitenBedingung.NurErsteSeite, "nur auf der ersten Seite"),
        new(SeitenBedingung.NichtErsteSeite, "ab der zweiten Seite"),
        new(SeitenBedingung.NurLetzteSeite, "nur auf der letzten Seite"),
        new(SeitenBedingung.NichtLetzteSeite, "nicht auf der letzten Seite"),
    ];

    public IReadOnlyList<Auswahl<BildModus>> BildModi { get; } =
    [
        new(BildModus.Einpassen, "einpassen"),
        new(BildModus.Strecken, "strecken"),
        new(BildModus.Abschneiden, "Originalgröße"),
    ];

    /// <summary>
    /// The empty format means standard output. The format with three sections separated by ";"
    /// covers positive, negative and zero values, and its empty zero section shows nothing for 0.
    /// </summary>
    public IReadOnlyList<Auswahl<string>> Formate { get; } =
    [
        new("", "Standard"),
        new("#,##0.00", "Betrag 1.234,50"),
        new("#,##0.00;-#,##0.00;''", "Betrag, leer bei 0"),
        new("0.00", "zwei Nachkommastellen 1234,50"),
        new("0", "ganze Zahl"),
        new("0.##", "Zahl ohne unnötige Nullen"),
        new("dd.MM.yyyy", "Datum 08.10.2026"),
        new("d. MMMM yyyy", "Datum 8. Oktober 2026"),
    ];
}
