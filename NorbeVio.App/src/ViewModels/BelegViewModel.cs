/*
 * Manages the file attachments linked to a Beleg and declares the observable state and pick lists
 * the editor binds to. Attachments live in Anhaenge as AnhangZeile rows. A row whose BelegAnhang
 * has Id 0 exists only in memory until AnhaengeNachSpeichernAsync writes it. For an existing
 * Beleg, adding, removing and remark edits go to the database at once through BelegAnhangService
 * on a fresh FakturaDbContext from _main.Sitzung. AnhaengeLadenAsync fills the list and, for a new
 * Beleg, offers once to copy links from source documents. Every change to the list calls
 * AnhaengeGeaendert so the count in AnhaengeKopf refreshes.
 */
using System.Collections.ObjectModel;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.App.Services;
using NorbeVio.Data;
using NorbeVio.Domain;
using Microsoft.Win32;

namespace NorbeVio.App.ViewModels;

public partial class BelegViewModel : SeiteViewModel
{
    /// <summary>
    /// Selected row that opening, showing the folder and removing act on; after a removal it moves
    /// to the first remaining row.
    /// </summary>
    [ObservableProperty] private AnhangZeile? gewaehlterAnhang;
    /// <summary>
    /// Target folder handed to BelegAnhangService.Ablegen; when not blank it is also named in the
    /// error dialog for failed files.
    /// </summary>
    private string? _anhangPfad;
    /// <summary>
    /// Set once the copy offer has run for a new Beleg, so the question is not repeated and the
    /// links copied into memory survive a reload.
    /// </summary>
    private bool _anhaengeGefragt;

    private readonly MainViewModel _main;
    private int _id;
    private List<Artikel>? _artikel;
    private Beleg? _vorgaenger;          // bei Umwandlung
    private bool _ladeVorgang;

    /// <summary>
    /// Only assigning a new Beleg object raises these notifications; changing fields inside the
    /// current object does not.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IstNeu), nameof(IstRechnung), nameof(KannUmwandeln), nameof(Weitergaben),
        nameof(Gesperrt), nameof(Bearbeitbar), nameof(SperrHinweis), nameof(Vorgaenger), nameof(FaelligText),
        nameof(WaehrungText), nameof(Abzuege), nameof(IstSchlussrechnung), nameof(Restbetrag), nameof(Zahlungen),
        nameof(BezugZeilen), nameof(HatBezug))]
    [NotifyCanExecuteChangedFor(nameof(EntsperrenCommand))]
    private Beleg beleg = new();

    /// <summary>
    /// Drives SpeichernCommand; the attachment code sets it for a new Beleg because its links can
    /// only be stored together with the Beleg.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SpeichernCommand))]
    private bool geaendert;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(PositionLoeschenCommand), nameof(NachObenCommand), nameof(NachUntenCommand))]
    private PositionViewModel? gewaehltePosition;

    [ObservableProperty] private Adresse? kunde;

    [ObservableProperty] private IReadOnlyList<Auswahl<int>> lieferadressen = [];

    [ObservableProperty] private int lieferadresseWahl;

    [ObservableProperty] private IReadOnlyList<Artikel> artikelTreffer = [];
    [ObservableProperty] private Artikel? gewaehlterTreffer;
    [ObservableProperty] private BelegSummen summen = null!;

    [ObservableProperty] private DateTime zahlungDatum = DateTime.Today;
    [ObservableProperty] private decimal zahlungBetrag;
    [ObservableProperty] private decimal zahlungSkonto;
    [ObservableProperty] private Zahlungsart zahlungArt = Zahlungsart.Ueberweisung;

    /// <summary>
    /// Further source documents; their Ids join _vorgaenger's Id as candidates for copied
    /// attachments.
    /// </summary>
    private readonly List<Beleg> _weitereVorgaenger = [];

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Gesperrt), nameof(Bearbeitbar), nameof(SperrHinweis))]
    [NotifyCanExecuteChangedFor(nameof(SpeichernCommand), nameof(AbzugEntfernenCommand), nameof(EntsperrenCommand))]
    private bool entsperrt;

    private Dictionary<string, int> _einheitNr = new(StringComparer.OrdinalIgnoreCase);
    private decimal _satzPauschal24;

    private Services.BelegFormulare _formulare = null!;

    [ObservableProperty] private string? eRechnungHinweise;

    [ObservableProperty] private string? eRechnungArt;
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(AbzugEntfernenCommand))]
    private BelegAbschlagAbzug? gewaehlterAbzug;

    private const string PositionenFormat = "NorbeVio.Positionen";

    public IReadOnlyList<Auswahl<Zahlungsart>> Zahlungsarten { get; }

    public ObservableCollection<AnhangZeile> Anhaenge { get; } = [];

    /// <summary>
    /// When false, loading leaves the list empty, adding does nothing and no files are offered for
    /// mail.
    /// </summary>
    public bool AnhaengeAktiv { get; private set; }

    /// <summary>
    /// Extra Beleg Ids to copy attachments from; ids of zero or below and duplicates are dropped
    /// when the sources are collected.
    /// </summary>
    public IReadOnlyList<int> AnhangQuellen { get; set; } = [];

    /// <summary>
    /// Computed from the collection, so it needs the explicit notification in AnhaengeGeaendert;
    /// three rows give "Datei-Anhang (3)".
    /// </summary>
    public string AnhaengeKopf => $"Datei-Anhang ({Anhaenge.Count})";

    private void AnhaengeGeaendert() => OnPropertyChanged(nameof(AnhaengeKopf));

    /// <summary>
    /// Every row gets BemerkungSpeichern as its callback, so remark edits are saved or marked as
    /// unsaved changes.
    /// </summary>
    private AnhangZeile Zeile(BelegAnhang a) => new(a, BemerkungSpeichern);

    private async Task AnhaengeLadenAsync(FakturaDbContext db)
    {
        // The list is cleared before the AnhaengeAktiv check, so switching attachments off still
        // leaves an empty list and a header count of 0. A new Beleg that was already asked about
        // keeps its unsaved links while attachments stay on.
        if (!(IstNeu && _anhaengeGefragt && AnhaengeAktiv)) Anhaenge.Clear();
        // Raised even when attachments are off, so the header drops to 0 after the clear.
        AnhaengeGeaendert();
        if (!AnhaengeAktiv) return;

        BelegAnhangService anhang = new(db);
        // An existing Beleg shows exactly its stored links; the copy offer below applies only to
        // new ones.
        if (!IstNeu)
        {
            foreach (BelegAnhang a in await anhang.LadenAsync(Beleg.Id))
            {
                Anhaenge.Add(Zeile(a));
            }
            AnhaengeGeaendert();
            return;
        }

        // The flag is set before the dialog, so declining or finding nothing still counts as
        // asked.
        if (_anhaengeGefragt) return;
        _anhaengeGefragt = true;

        // Example: _vorgaenger Id 7, further sources 7 and 9, AnhangQuellen [0, 12] give [7, 9,
        // 12]; a missing _vorgaenger becomes null and is removed by OfType<int>.
        List<int> quellen = [.. new int?[] { _vorgaenger?.Id }
            .Concat(_weitereVorgaenger.Select(v => (int?)v.Id))
            .OfType<int>()
            .Concat(AnhangQuellen)
            .Where(id => id > 0)
            .Distinct()];
        if (quellen.Count == 0) return;

        List<BelegAnhang> vorhanden = await anhang.LadenAsync(quellen);
        if (vorhanden.Count == 0) return;

        // At most eight names are listed; eleven attachments show eight lines plus "… und 3
        // weitere".
        string liste = string.Join("\n", vorhanden.Take(8).Select(a => "  • " + Path.GetFileName(a.Pfad))) +
                       (vorhanden.Count > 8 ? $"\n  … und {vorhanden.Count - 8} weitere" : "");
        if (!Dialoge.Frage($"Der Ausgangsbeleg hat {vorhanden.Count} Datei-Anhang/Anhänge:\n\n{liste}\n\n" +
                "Verknüpfungen in den neuen Beleg übernehmen?", "Datei-Anhänge"))
        {
            return;
        }

        // Only path and remark are copied into new objects with Id 0, stamped with now and the
        // current user, so the source links stay untouched and the copies are stored with the new
        // Beleg.
        foreach (BelegAnhang a in vorhanden)
        {
            Anhaenge.Add(Zeile(new BelegAnhang
            {
                Pfad = a.Pfad, Bemerkung = a.Bemerkung, Hinzugefuegt = DateTime.Now, BenutzerNr = _main.Sitzung.BenutzerNr,
            }));
        }
        AnhaengeGeaendert();
    }

    /// <summary>
    /// Stores rows with Id 0 for the current Beleg; while IstNeu is true it does nothing. A failure
    /// is reported in a dialog and not rethrown.
    /// </summary>
    private async Task AnhaengeNachSpeichernAsync()
    {
        List<BelegAnhang> neue = [.. Anhaenge.Where(a => a.Daten.Id == 0).Select(a => a.Daten)];
        if (neue.Count == 0 || IstNeu) return;

        try
        {
            await using FakturaDbContext db = _main.Sitzung.Db();
            BelegAnhangService anhang = new(db);
            await anhang.SpeichernAsync(Beleg.Id, neue);
        }
        catch (Exception ex)
        {
            Dialoge.Fehler("Die Datei-Anhänge konnten nicht gespeichert werden.\n\n" + Dialoge.Meldung(ex), "Fehler");
        }
    }

    [RelayCommand]
    private async Task AnhangHinzufuegenAsync()
    {
        // The first filter entry is preselected; "Alle Dateien" lets any file type through.
        OpenFileDialog dlg = new()
        {
            Title = "Dateien an den Beleg anhängen",
            Multiselect = true,
            Filter = "PDF, Bilder und Office-Dokumente|*.pdf;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.bmp;*.gif;*.heic;*.doc;*.docx;*.xls;*.xlsx;*.ppt;*.pptx;*.odt;*.ods;*.rtf;*.txt;*.msg;*.eml" +
                     "|PDF-Dateien|*.pdf|Bilder|*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.bmp;*.gif;*.heic" +
                     "|Office-Dokumente|*.doc;*.docx;*.xls;*.xlsx;*.ppt;*.pptx;*.odt;*.ods;*.rtf|Alle Dateien|*.*",
        };
        if (dlg.ShowDialog() == true)
        {
            await AnhaengeHinzufuegenAsync(dlg.FileNames);
        }
    }

    /// <summary>Hängt Dateien am Pfad laut Firmenstamm ab und verknüpft sie mit dem Beleg.
    /// Bestehende Belege erhalten die Verknüpfung sofort; neue Belege erst beim Speichern.</summary>
    public async Task AnhaengeHinzufuegenAsync(IEnumerable<string> dateien)
    {
        if (!AnhaengeAktiv) return;

        List<BelegAnhang> neue = [];
        List<string> fehler = [];
        // Paths that no longer exist are skipped silently and do not appear in the error list.
        foreach (string quelle in dateien.Where(File.Exists))
        {
            try
            {
                // Ablegen returns the stored path. Paths over 400 characters are reported, and a
                // path already in the list, compared without case, is skipped without a message.
                string pfad = BelegAnhangService.Ablegen(quelle, _anhangPfad);
                if (pfad.Length > 400) { fehler.Add($"{Path.GetFileName(quelle)}: Pfad zu lang"); continue; }
                if (Anhaenge.Any(a => string.Equals(a.Daten.Pfad, pfad, StringComparison.OrdinalIgnoreCase))) continue;
                neue.Add(new BelegAnhang
                {
                    Pfad = pfad, Hinzugefuegt = DateTime.Now, BenutzerNr = _main.Sitzung.BenutzerNr,
                });
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                // Only IO and access errors are collected here; any other exception leaves the
                // method.
                fehler.Add($"{Path.GetFileName(quelle)}: {ex.Message}");
            }
        }

        if (neue.Count > 0)
        {
            // For an existing Beleg the links are saved first; if that fails nothing is added to
            // the list and the collected file errors are not shown.
            if (!IstNeu)
            {
                try
                {
                    await using FakturaDbContext db = _main.Sitzung.Db();
                    BelegAnhangService anhang = new(db);
                    await anhang.SpeichernAsync(Beleg.Id, neue);
                }
                catch (Exception ex)
                {
                    Dialoge.Fehler("Die Datei-Anhänge konnten nicht gespeichert werden.\n\n" + Dialoge.Meldung(ex), "Fehler");
                    return;
                }
            }
            else
            {
                Geaendert = true;
            }

            foreach (BelegAnhang a in neue)
            {
                Anhaenge.Add(Zeile(a));
            }
            // The last added row becomes selected.
            GewaehlterAnhang = Anhaenge[Anhaenge.Count - 1];
            AnhaengeGeaendert();
        }

        if (fehler.Count > 0)
        {
            // At most ten failures are listed.
            Dialoge.Fehler("Diese Dateien konnten nicht angehängt werden:\n\n" +
                           string.Join("\n", fehler.Take(10)) +
                           (string.IsNullOrWhiteSpace(_anhangPfad) ? ""
                               : "\n\nAblageordner laut Firmenstamm: " + _anhangPfad), "Fehler");
        }
    }

    /// <summary>Die Anhänge des Belegs für die Mail — nur die vorhandenen Dateien und nur,
    /// wenn der Anwender zustimmt.</summary>
    private IReadOnlyList<string> AnhaengeFuerMail()
    {
        if (!AnhaengeAktiv || Anhaenge.Count == 0) return [];
        // Duplicate paths are merged without case. The missing count works on rows, so two rows
        // pointing to the same absent file count twice.
        List<string> dateien = [.. Anhaenge.Select(a => a.Daten.Pfad).Where(File.Exists).Distinct(StringComparer.OrdinalIgnoreCase)];
        int fehlend = Anhaenge.Count(a => !File.Exists(a.Daten.Pfad));
        if (dateien.Count == 0)
        {
            NorbeVio.App.Services.Dialoge.Info("Die Datei-Anhänge des Belegs wurden nicht gefunden und werden nicht mitgeschickt.", "Datei-Anhänge");
            return [];
        }
        // Example: three files totalling 20,971,520 bytes give 20.0 MB, which is above 15 and adds
        // the size warning.
        decimal mb = dateien.Sum(p => new FileInfo(p).Length) / 1024m / 1024m;
        string liste = string.Join("\n", dateien.Take(8).Select(p => "  • " + Path.GetFileName(p))) +
                       (dateien.Count > 8 ? $"\n  … und {dateien.Count - 8} weitere" : "");
        if (!Dialoge.Frage($"Der Beleg hat {dateien.Count} Datei-Anhang/Anhänge ({mb:0.0} MB):\n\n{liste}\n\n" +
                $"Mit der E-Mail mitschicken?" +
                (fehlend > 0 ? $"\n\n{fehlend} Datei(en) wurden nicht gefunden und fehlen." : "") +
                (mb > 15m ? "\n\nAchtung: Viele Mailserver nehmen so große Mails nicht an." : ""), "Datei-Anhänge"))
        {
            // Declining returns an empty list, the same result as having no attachments.
            return [];
        }
        return dateien;
    }

    [RelayCommand]
    private void AnhangOeffnen()
    {
        AnhangZeile? a = GewaehlterAnhang;
        if (a == null) return;
        if (!File.Exists(a.Daten.Pfad))
        {
            Dialoge.Info("Die Datei wurde nicht gefunden:\n" + a.Daten.Pfad, "NorbeVio");
            return;
        }
        try
        {
            // UseShellExecute hands the path to the shell, which opens it with the associated
            // program.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(a.Daten.Pfad) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            Dialoge.Fehler("Die Datei konnte nicht geöffnet werden.\n\n" + Dialoge.Meldung(ex), "Fehler");
        }
    }

    [RelayCommand]
    private void AnhangOrdnerZeigen()
    {
        AnhangZeile? a = GewaehlterAnhang;
        if (a == null) return;
        if (File.Exists(a.Daten.Pfad))
        {
            // With /select Explorer opens the folder and highlights the file; if the file is gone
            // the code falls back to the folder itself.
            System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + a.Daten.Pfad + "\"");
            return;
        }
        if (Directory.Exists(a.Ordner))
        {
            System.Diagnostics.Process.Start("explorer.exe", "\"" + a.Ordner + "\"");
            return;
        }
        Dialoge.Info("Der Ordner wurde nicht gefunden:\n" + a.Ordner, "NorbeVio");
    }

    [RelayCommand]
    private async Task AnhangEntfernenAsync()
    {
        AnhangZeile? a = GewaehlterAnhang;
        if (a == null) return;
        // Nur die Verknüpfung, nicht die Datei
        if (!Dialoge.Frage($"Anhang „{a.Datei}“ vom Beleg entfernen?\n\nDie Datei selbst bleibt erhalten.", "Datei-Anhang"))
        {
            return;
        }

        // A row with Id 0 was never stored, so it is only removed from the list.
        if (a.Daten.Id != 0)
        {
            try
            {
                await using FakturaDbContext db = _main.Sitzung.Db();
                BelegAnhangService anhang = new(db);
                await anhang.EntfernenAsync(a.Daten.Id);
            }
            catch (Exception ex)
            {
                Dialoge.Fehler("Der Anhang konnte nicht entfernt werden.\n\n" + Dialoge.Meldung(ex), "Fehler");
                return;
            }
        }

        Anhaenge.Remove(a);
        GewaehlterAnhang = Anhaenge.FirstOrDefault();
        AnhaengeGeaendert();
    }

    /// <summary>
    /// Runs as a fire-and-forget callback from the row, so every exception is caught here. An
    /// unsaved row only marks the Beleg as changed, while a stored row's remark is written at once.
    /// </summary>
    private async void BemerkungSpeichern(AnhangZeile a)
    {
        if (a.Daten.Id == 0)
        {
            Geaendert = true;   // neuer Anhang — die Bemerkung wird mit dem Beleg gespeichert
            return;
        }
        try
        {
            await using FakturaDbContext db = _main.Sitzung.Db();
            BelegAnhangService anhang = new(db);
            await anhang.BemerkungAsync(a.Daten.Id, a.Daten.Bemerkung);
        }
        catch (Exception ex)
        {
            Dialoge.Fehler("Die Bemerkung konnte nicht gespeichert werden.\n\n" + Dialoge.Meldung(ex), "Fehler");
        }
    }

    public ObservableCollection<PositionViewModel> Positionen { get; } = [];
    public IReadOnlyList<Adresse> Kunden { get; private set; } = [];
    public IReadOnlyList<string> Einheiten { get; private set; } = [];
    public IReadOnlyList<Zahlungskondition> Zahlungskonditionen { get; private set; } = [];
    public IReadOnlyList<Versandart> Versandarten { get; private set; } = [];
    public IReadOnlyList<Makler> MaklerListe { get; private set; } = [];
    public IReadOnlyList<string> Lieferbedingungen { get; private set; } = [];

    /// <summary>
    /// One entry per Belegstatus value, labelled with its Bezeichnung text.
    /// </summary>
    public IReadOnlyList<Auswahl<Belegstatus>> Statusliste { get; } =
        [.. Enum.GetValues<Belegstatus>().Select(s => new Auswahl<Belegstatus>(s, s.Bezeichnung()))];

    /// <summary>
    /// Fixed choice of price lists 1 to 3.
    /// </summary>
    public IReadOnlyList<byte> Preislisten { get; } = [1, 2, 3];

    public IReadOnlyList<Auswahl<Steuerfall>> Steuerfaelle { get; } = Texte.Liste<Steuerfall>(Texte.Steuerfall);

    public IReadOnlyList<Auswahl<AgbVersand>> AgbVersandArten { get; } = Texte.Liste<AgbVersand>(Texte.AgbVersand);

    /// <summary>
    /// Blank parts are left out; Plz and Ort are joined and trimmed, so Name1 "A", empty Name2,
    /// street "B", Plz "1" and empty Ort give "A, B, 1".
    /// </summary>
    public string LieferanschriftText => !Beleg.HatLieferanschrift ? "an die Rechnungsanschrift" :
        string.Join(", ", new[] { Beleg.LiefName1, Beleg.LiefName2, Beleg.LiefStrasse, (Beleg.LiefPlz + " " + Beleg.LiefOrt).Trim() }
            .Where(t => !string.IsNullOrWhiteSpace(t)));

    /// <summary>
    /// Falls back to "EUR" when the Beleg has no currency or its Kurz is null.
    /// </summary>
    public string WaehrungText => Beleg.Waehrung?.Kurz ?? "EUR";
}
