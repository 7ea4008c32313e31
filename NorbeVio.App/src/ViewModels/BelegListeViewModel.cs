/*
 * Lists the documents of one kind (Belegart) from the database, filters them by year in the query
 * and by search words in a WPF collection view, and shows the count and net total of the visible
 * rows. LadenAsync fills the year list once, queries the rows, drops the result of any load that a
 * newer load has overtaken, swaps in a fresh view and restores the previous selection by Id.
 * Changing the search text only re-filters the view, while changing the year runs
 * AktualisierenCommand once the year list is filled. Every export works on the rows currently
 * visible in the view and fetches extra header and position data in chunks before writing an Excel
 * sheet. SammelrechnungAsync combines marked delivery notes of one customer into one new invoice
 * and opens it for editing.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.App.Services;
using NorbeVio.Data;
using NorbeVio.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Belegliste – Angebote, Aufträge oder Rechnungen. Wieder die VB6-Auswahlmaske: Jahr oben,
/// Filter/Optionen rechts am Datensatz, im Raster die Belege, unten die Summe.
/// </summary>
public partial class BelegListeViewModel : SeiteViewModel
{
    private readonly MainViewModel _main;
    /// <summary>
    /// Backing list of the view; each load replaces it with a new list rather than changing it in
    /// place.
    /// </summary>
    private List<BelegZeile> _alle = [];
    /// <summary>
    /// Load counter: each LadenAsync call takes the next number, and only the call holding the
    /// latest number may apply its result.
    /// </summary>
    private int _ladeNr;

    public BelegListeViewModel(MainViewModel main, Belegart belegart)
    {
        _main = main;
        Belegart = belegart;
        Titel = Texte.BelegartMehrzahl(belegart);
        // Gives the bindings a view over the still empty list before the first load.
        Ansicht = CollectionViewSource.GetDefaultView(_alle);
    }

    public Belegart Belegart { get; }
    public ICollectionView Ansicht { get; private set; }

    /// <summary>Jahre mit Belegen dieser Art – das erste ist immer „alle&quot; (VB6).</summary>
    public ObservableCollection<string> Jahre { get; } = ["Alle Jahre"];

    [ObservableProperty] private string _suchtext = "";
    /// <summary>
    /// Held as text because the year list also holds the non-numeric "Alle Jahre", which disables
    /// the year filter.
    /// </summary>
    [ObservableProperty] private string _jahr = DateTime.Today.Year.ToString();
    [ObservableProperty] private BelegZeile? _auswahl;
    [ObservableProperty] private int _anzahl;
    [ObservableProperty] private decimal _summeNetto;

    public override async Task LadenAsync()
    {
        // The selected Id is taken before loading so the same document can be selected again in
        // the new list.
        var gewaehlt = Auswahl?.Id;
        // Example: two quick reloads take numbers 1 and 2; when the first finishes, _ladeNr is
        // already 2 and it returns without touching the list.
        var nr = ++_ladeNr;
        await using var db = _main.Sitzung.Db();

        var jahre = await db.Belege
            .Where(b => b.Belegart == Belegart)
            .Select(b => b.Belegdatum.Year).Distinct()
            .OrderByDescending(j => j)
            .ToListAsync();
        // The year list is filled only while it holds just "Alle Jahre", so later loads never add
        // years to it.
        if (Jahre.Count == 1)
        {
            var jahrTexte = jahre.Select(x => x.ToString()).ToList();
            // If the current year has no documents, the newest year with documents is chosen, or
            // "Alle Jahre" if there are none; this runs before the years are added, so
            // OnJahrChanged still sees one entry and starts no second load.
            if (!jahrTexte.Contains(Jahr))
                Jahr = jahrTexte.FirstOrDefault() ?? Jahre[0];
            foreach (var k in jahrTexte)
                Jahre.Add(k);
        }

        var abfrage = db.Belege.Where(b => b.Belegart == Belegart);
        // Half-open range: for j = 2024 it keeps dates from 1 Jan 2024 up to, but not including, 1
        // Jan 2025.
        if (int.TryParse(Jahr, out var j))
            abfrage = abfrage.Where(b => b.Belegdatum >= new DateTime(j, 1, 1) && b.Belegdatum < new DateTime(j + 1, 1, 1));
        var alle = await BelegZeile.LadenAsync(db, abfrage.OrderByDescending(b => b.Belegdatum).ThenByDescending(b => b.BelegNr));
        // A newer load has started meanwhile, so this stale result is dropped.
        if (nr != _ladeNr) return;
        _alle = alle;
        // A new list needs its own default view, so the filter must be set again and the change
        // announced by hand, because Ansicht is not an observable property.
        Ansicht = CollectionViewSource.GetDefaultView(_alle);
        Ansicht.Filter = Filter;
        OnPropertyChanged(nameof(Ansicht));
        Aktualisieren();
        // Listen/Filter-Wechsel verliert die Markierung nicht unnötig – VB6 stellt dann den Datensatz wieder ein.
        Auswahl = _alle.FirstOrDefault(z => z.Id == gewaehlt);
    }

    /// <summary>
    /// Every space-separated word must occur in at least one field: the number as text, or name,
    /// place or subject ignoring case. Example: "Berg 12" keeps a row whose name contains "Berg"
    /// and whose number contains "12". Empty or blank text keeps all rows.
    /// </summary>
    private bool Filter(object o)
    {
        if (string.IsNullOrWhiteSpace(Suchtext)) return true;
        var z = (BelegZeile)o;
        return Suchtext.Split(' ', StringSplitOptions.RemoveEmptyEntries).All(teil =>
            z.Nummer.ToString().Contains(teil) ||
            (z.Name?.Contains(teil, StringComparison.CurrentCultureIgnoreCase) ?? false) ||
            (z.Ort?.Contains(teil, StringComparison.CurrentCultureIgnoreCase) ?? false) ||
            (z.Betreff?.Contains(teil, StringComparison.CurrentCultureIgnoreCase) ?? false));
    }

    private void Aktualisieren()
    {
        // Refresh runs Filter again; count and net total then come only from the rows that stay
        // visible.
        Ansicht.Refresh();
        var sichtbar = Sichtbar();
        Anzahl = sichtbar.Count;
        SummeNetto = sichtbar.Sum(z => z.Netto);
    }

    partial void OnSuchtextChanged(string value) => Aktualisieren();
    partial void OnJahrChanged(string value)
    {
        // Skips the reload while the year list is still being filled during the first load.
        if (Jahre.Count > 1)
            _ = AktualisierenCommand.ExecuteAsync(null);
    }

    [RelayCommand]
    private Task OeffnenAsync(BelegZeile? zeile)
    {
        // A row passed in, for example from a double-click, wins over the selection; with neither,
        // nothing opens.
        zeile ??= Auswahl;
        return zeile is null ? Task.CompletedTask : _main.OeffneAsync(new BelegViewModel(_main, zeile.Id));
    }

    /// <summary>
    /// Opens the editor on a new, unsaved document of this list's kind.
    /// </summary>
    [RelayCommand]
    private Task NeuAsync()
        => _main.OeffneAsync(new BelegViewModel(_main, NorbeVio.Data.BelegService.Neu(Belegart, null, null)));

    /// <summary>VB6: „Sammelrechnung&quot; geht nur in der Lieferscheinliste, für markierte Lieferscheine desselben Kunden.</summary>
    public bool IstLieferscheinliste => Belegart == Belegart.Lieferschein;

    /// <summary>
    /// Expects the rows marked in the grid; the first, oldest delivery note decides customer,
    /// address and currency of the new invoice.
    /// </summary>
    public async Task SammelrechnungAsync(IReadOnlyList<BelegZeile> zeilen)
    {
        if (zeilen.Count == 0)
        {
            Dialoge.Info("Bitte die Lieferscheine markieren (Strg+Klick einzeln, Shift+Klick einen Bereich).");
            return;
        }
        try
        {
            await using var db = _main.Sitzung.Db();
            var dienst = new BelegService(db);
            var lieferscheine = new List<Beleg>();
            // A delivery note that can no longer be loaded throws, and the catch below shows it as
            // an error.
            foreach (var z in zeilen)
                lieferscheine.Add(await dienst.LadenAsync(z.Id) ?? throw new InvalidOperationException($"Lieferschein {z.Nummer} nicht gefunden."));
            // Sorted by date, then number, so the first element is the oldest delivery note.
            lieferscheine = [.. lieferscheine.OrderBy(l => l.Belegdatum).ThenBy(l => l.BelegNr)];
            var erster = lieferscheine[0];
            // All notes need the same AdrNr; when the first has none, Name1 must match as well.
            // Example: two notes without AdrNr but with different names are rejected.
            if (lieferscheine.Any(l => l.AdrNr != erster.AdrNr
                    || (erster.AdrNr is null && l.Name1 != erster.Name1)))
            {
                Dialoge.Info("Eine Sammelrechnung geht nur für Lieferscheine desselben Kunden.");
                return;
            }
            // Notes that already have a direct (Ebene 1) invoice as a follow-up document; the user
            // must confirm before they are taken in again.
            var schon = lieferscheine
                .Where(l => l.Bezug.Folgebelege.Any(f => f.Ebene == 1 && f.Belegart == Belegart.Rechnung))
                .ToList();
            if (schon.Count > 0
                && !Dialoge.Frage("Zu diesen Lieferscheinen gibt es schon eine Rechnung:\n\n"
                                  + string.Join("\n", schon.Select(l => $"Lieferschein {l.BelegNr} → Rechnung {string.Join(", ", l.Bezug.Folgebelege.Where(f => f.Ebene == 1 && f.Belegart == Belegart.Rechnung).Select(f => f.BelegNr))}"))
                                  + "\n\nTrotzdem in die Sammelrechnung übernehmen?",
                        "Sammelrechnung"))
                return;
            // Address and currency are copied from the first note onto the new invoice.
            var neu = BelegService.Sammelrechnung(lieferscheine);
            neu.Adresse = erster.Adresse;
            neu.Waehrung = erster.Waehrung;
            // The editor receives the first note separately from the remaining ones.
            await _main.OeffneAsync(new BelegViewModel(_main, neu, erster,
                lieferscheine.Skip(1).ToList()));
        }
        catch (Exception ex)
        {
            Dialoge.Fehler("Sammelrechnung konnte nicht angelegt werden.\n\n" + Dialoge.Meldung(ex));
        }
    }

    /// <summary>
    /// Enumerating the view yields only filtered rows, in display order; the copy freezes that
    /// state for an export.
    /// </summary>
    private List<BelegZeile> Sichtbar() => [.. Ansicht.Cast<BelegZeile>()];

    // Exporte

    private sealed record Kopf(int Id, int? AdrNr, string? Strasse, string? Plz, string? LandIso, decimal MwSt, DateTime? Leistungsdatum, string? BestellNr);

    /// <summary>Eine Rechnungsposition mit allem, was Umsatz- und Ertragszahlen brauchen –
    /// EK aus <see cref="BelegPosition.EinzelEk"/>.</summary>
    private sealed record PosZeile(BelegZeile Beleg, int? AdrNr, int PosNr, string? ArtNr, string? Text,
        decimal Menge, string Einheit, decimal Einzelpreis, decimal Rabatt, decimal Gesamt,
        decimal Steuersatz, decimal Ek, string? Gruppe);

    /// <summary>Eine Zeile je Kunde, Artikel oder Monat.</summary>
    private sealed record Summenzeile(string? Schluessel, string Bezeichnung, int Belege,
        decimal Menge, decimal Netto, decimal Brutto, decimal Rohertrag);

    /// <summary>Kopfdaten aller übergebenen Belege – VB6 ließ Spalten wie „Straße&quot; im Tabellenblatt einfach leer;
    /// ein fester Spaltensatz braucht sie für alle Belegarten.</summary>
    private async Task<Dictionary<int, Kopf>> KoepfeAsync(IReadOnlyList<BelegZeile> zeilen)
    {
        // Ids are queried in chunks of DbSetze.Abschnitt so that each Contains list stays bounded;
        // Ids not found simply have no entry.
        await using var db = _main.Sitzung.Db();
        var koepfe = new Dictionary<int, Kopf>();
        foreach (var ids in zeilen.Select(z => z.Id).Chunk(DbSetze.Abschnitt))
            foreach (var k in await db.Belege.Where(b => ids.Contains(b.Id))
                     .Select(b => new { b.Id, b.AdrNr, b.Adresse!.Strasse, b.Adresse.Plz, b.Adresse.LandIso, MwSt = b.SummeMwSt, b.Leistungsdatum, BestellNr = b.BestellNrKunde })
                     .ToListAsync())
                koepfe[k.Id] = new Kopf(k.Id, k.AdrNr, k.Strasse, k.Plz, k.LandIso, k.MwSt, k.Leistungsdatum, k.BestellNr);
        return koepfe;
    }

    /// <summary>Alle Rechnungspositionen der übergebenen Belege, in der Angezeigten Reihenfolge.</summary>
    private async Task<List<PosZeile>> PositionenAsync(IReadOnlyList<BelegZeile> zeilen)
    {
        await using var db = _main.Sitzung.Db();
        // Document Ids in the list must be unique, since ToDictionary throws on duplicate keys.
        var nachId = zeilen.ToDictionary(z => z.Id);
        var koepfe = await KoepfeAsync(zeilen);
        var alle = new List<PosZeile>();
        foreach (var ids in zeilen.Select(z => z.Id).Chunk(DbSetze.Abschnitt))
            alle.AddRange((await db.BelegPositionen.Where(p => ids.Contains(p.BelegId))
                    .Select(p => new { p.BelegId, p.PosNr, p.ArtNr, p.ArtText, p.Menge, p.Gewicht, p.EinheitText, p.GewEinheitText, p.Einzelpreis, p.RabattProz, p.Gesamtbetrag, p.Steuersatz, p.EinzelEk, p.Artikelgruppe })
                    .ToListAsync())
                .Select(p => new PosZeile(nachId[p.BelegId], koepfe.GetValueOrDefault(p.BelegId)?.AdrNr, p.PosNr, p.ArtNr, p.ArtText,
                    Menge: NorbeVio.Domain.BelegRechner.Berechnungsmenge(p.Menge, p.Gewicht),
                    Einheit: new NorbeVio.Domain.BelegPosition { Menge = p.Menge, Gewicht = p.Gewicht, EinheitText = p.EinheitText, GewEinheitText = p.GewEinheitText }.Berechnungseinheit,
                    p.Einzelpreis, p.RabattProz, p.Gesamtbetrag, p.Steuersatz, p.EinzelEk, p.Artikelgruppe)));
        // Positions follow the documents' order in the given list, then their position number.
        var reihenfolge = zeilen.Select((z, i) => (z.Id, i)).ToDictionary(x => x.Id, x => x.i);
        return [.. alle.OrderBy(p => reihenfolge[p.Beleg.Id]).ThenBy(p => p.PosNr)];
    }

    /// <summary>
    /// "Alle Jahre" becomes "alle Jahre", and a double space collapses. Example: Jahr 2024 and
    /// liste "je Kunde" give "&lt;Titel&gt; je Kunde 2024".
    /// </summary>
    private string Dateiname(string liste) =>
        $"{Titel} {liste} {(int.TryParse(Jahr, out var j) ? Jahr : "alle Jahre")}".Replace("  ", " ");

    /// <summary>
    /// The search text is added to the heading only when one is set.
    /// </summary>
    private string Ueberschrift(string liste) =>
        $"{Titel} – {liste} ({(int.TryParse(Jahr, out var j) ? Jahr : "alle Jahre")}{(string.IsNullOrWhiteSpace(Suchtext) ? "" : ", Suche „" + Suchtext + "“")})";

    private async Task Ausfuehren(Func<List<BelegZeile>, Task> export)
    {
        try
        {
            // Laedt marks the busy state and is reset in finally, even when the export fails.
            Laedt = true;
            await export(Sichtbar());
        }
        catch (Exception ex)
        {
            Dialoge.Fehler("Excel-Export fehlgeschlagen.\n\n" + ex.Message);
        }
        finally
        {
            Laedt = false;
        }
    }

    /// <summary>VB6-Belegliste: „Export3&quot; schrieb die Spalten der Listen-IDBGrid in ein Tabellenblatt.</summary>
    [RelayCommand]
    private Task ExportBelegeAsync() => Ausfuehren(async zeilen =>
    {
        var koepfe = await KoepfeAsync(zeilen);
        // Rows without loaded header data get an empty header, so their extra columns stay blank
        // and MwSt counts as 0.
        Kopf K(BelegZeile z) => koepfe.GetValueOrDefault(z.Id) ?? new Kopf(z.Id, null, null, null, null, 0, null, null);

        var spalten = new List<ExcelSpalte<BelegZeile>>
        {
            new("Nummer", z => z.Nummer),
            new("Datum", z => z.Datum, "dd.MM.yyyy"),
            new("Leistungsdatum", z => K(z).Leistungsdatum, "dd.MM.yyyy"),
            new("Kd.-Nr.", z => K(z).AdrNr),
            new("Name", z => z.Name),
            new("Straße", z => K(z).Strasse),
            new("Land", z => K(z).LandIso),
            new("PLZ", z => K(z).Plz),
            new("Ort", z => z.Ort),
            new("Betreff", z => z.Betreff),
            new("Bestell-Nr. Kunde", z => K(z).BestellNr),
            new("Netto", z => z.Netto, "#,##0.00", Summe: true),
            new("MwSt", z => K(z).MwSt, "#,##0.00", Summe: true),
            new("Brutto", z => z.Brutto, "#,##0.00", Summe: true),
        };
        // Paid and open amounts are only exported for invoice kinds.
        if (Codes.IstRechnung(Belegart))
        {
            spalten.Add(new("Bezahlt", z => z.Bezahlt, "#,##0.00", Summe: true));
            spalten.Add(new("Offen", z => z.Offen, "#,##0.00", Summe: true));
        }
        spalten.Add(new("Währung", z => z.Waehrung));
        spalten.Add(new("Gedruckt", z => z.Gedruckt));
        spalten.Add(new("Erledigt", z => z.Erledigt));
        ExcelExport.Speichern(Dateiname("Liste"), Ueberschrift("Belegliste"), zeilen, spalten);
    });

    /// <summary>
    /// Writes one row per position; a discount of 0 stays empty, and purchase value is EinzelEk
    /// times quantity, e.g. 2.50 × 3 = 7.50.
    /// </summary>
    [RelayCommand]
    private Task ExportPositionenAsync() => Ausfuehren(async zeilen =>
    {
        var positionen = await PositionenAsync(zeilen);
        ExcelExport.Speichern(Dateiname("Positionen"), Ueberschrift("Belege mit Positionen"), positionen, [
            new("Beleg", p => p.Beleg.Nummer),
            new("Datum", p => p.Beleg.Datum, "dd.MM.yyyy"),
            new("Kd.-Nr.", p => p.AdrNr),
            new("Name", p => p.Beleg.Name),
            new("Ort", p => p.Beleg.Ort),
            new("Pos.", p => p.PosNr),
            new("Art.-Nr.", p => p.ArtNr),
            new("Bezeichnung", p => p.Text),
            new("Artikelgruppe", p => p.Gruppe),
            new("Menge", p => p.Menge, "#,##0.###"),
            new("Einheit", p => p.Einheit),
            new("Einzelpreis", p => p.Einzelpreis, "#,##0.00"),
            new("Rabatt %", p => p.Rabatt == 0 ? null : p.Rabatt, "#,##0.00"),
            new("Gesamt netto", p => p.Gesamt, "#,##0.00", Summe: true),
            new("MwSt %", p => p.Steuersatz, "#,##0.00"),
            new("EK gesamt", p => Math.Round(p.Ek * p.Menge, 2), "#,##0.00", Summe: true),
        ]);
    });

    [RelayCommand]
    private Task ExportKundenAsync() => Ausfuehren(async zeilen =>
    {
        var koepfe = await KoepfeAsync(zeilen);
        var positionen = await PositionenAsync(zeilen);
        // Purchase value per document, summed over its positions, for the gross profit below.
        var ek = positionen.GroupBy(p => p.Beleg.Id).ToDictionary(g => g.Key, g => g.Sum(p => p.Ek * p.Menge));
        // Documents with an AdrNr group by it alone; documents without one group by name, so
        // unnumbered customers with different names stay apart. Gross profit sums Netto minus
        // purchase value, e.g. 100 − 60 plus 50 − 0 gives 90.
        var je = zeilen
            .GroupBy(z => (AdrNr: koepfe.GetValueOrDefault(z.Id)?.AdrNr,
                Name: koepfe.GetValueOrDefault(z.Id)?.AdrNr is null ? z.Name : null))
            .Select(g => new Summenzeile(g.Key.AdrNr?.ToString(),
                g.First().Name + (g.First().Ort is null ? "" : ", " + g.First().Ort),
                g.Count(), 0, g.Sum(z => z.Netto), g.Sum(z => z.Brutto),
                Math.Round(g.Sum(z => z.Netto - ek.GetValueOrDefault(z.Id)), 2)))
            .OrderByDescending(s => s.Netto)
            .ToList();
        ExcelExport.Speichern(Dateiname("je Kunde"), Ueberschrift("Umsatz je Kunde"), je, [
            new("Kd.-Nr.", s => int.TryParse(s.Schluessel, out var nr) ? nr : (object?)null),
            new("Kunde", s => s.Bezeichnung),
            new("Belege", s => s.Belege, Summe: true),
            new("Netto", s => s.Netto, "#,##0.00", Summe: true),
            new("Brutto", s => s.Brutto, "#,##0.00", Summe: true),
            new("Rohertrag", s => s.Rohertrag, "#,##0.00", Summe: true),
        ]);
    });

    [RelayCommand]
    private Task ExportArtikelAsync() => Ausfuehren(async zeilen =>
    {
        var positionen = await PositionenAsync(zeilen);
        // Positions group by trimmed article number, or by text with an "(ohne Art.-Nr.)" prefix;
        // Belege counts distinct documents, and gross profit is net minus purchase value.
        var je = positionen
            .GroupBy(p => string.IsNullOrWhiteSpace(p.ArtNr) ? "(ohne Art.-Nr.) " + p.Text : p.ArtNr!.Trim())
            .Select(g => new Summenzeile(g.First().ArtNr!, g.First().Text!, g.Select(p => p.Beleg.Id).Distinct().Count(),
                g.Sum(p => p.Menge), g.Sum(p => p.Gesamt), 0, Math.Round(g.Sum(p => p.Gesamt - p.Ek * p.Menge), 2)))
            .OrderByDescending(s => s.Netto)
            .ToList();
        ExcelExport.Speichern(Dateiname("je Artikel"), Ueberschrift("Umsatz je Artikel"), je, [
            new("Art.-Nr.", s => s.Schluessel),
            new("Bezeichnung", s => s.Bezeichnung),
            new("Belege", s => s.Belege),
            new("Menge", s => s.Menge, "#,##0.###"),
            new("Netto", s => s.Netto, "#,##0.00", Summe: true),
            new("Rohertrag", s => s.Rohertrag, "#,##0.00", Summe: true),
        ]);
    });

    [RelayCommand]
    private Task ExportMonateAsync() => Ausfuehren(zeilen =>
    {
        // Documents group by the first day of their month, oldest first; the Rohertrag slot here
        // carries the open amount.
        var je = zeilen
            .GroupBy(z => new DateTime(z.Datum.Year, z.Datum.Month, 1))
            .OrderBy(g => g.Key)
            .Select(g => new Summenzeile(g.Key.ToString("yyyy-MM"), g.Key.ToString("MMMM yyyy"),
                g.Count(), 0, g.Sum(z => z.Netto), g.Sum(z => z.Brutto), g.Sum(z => z.Offen)))
            .ToList();
        var spalten = new List<ExcelSpalte<Summenzeile>>
        {
            new("Monat", s => s.Bezeichnung),
            new("Belege", s => s.Belege, Summe: true),
            new("Netto", s => s.Netto, "#,##0.00", Summe: true),
            new("Brutto", s => s.Brutto, "#,##0.00", Summe: true),
        };
        // The open amount appears as "davon offen" only for invoice kinds.
        if (Codes.IstRechnung(Belegart))
            spalten.Add(new("davon offen", s => s.Rohertrag, "#,##0.00", Summe: true));
        ExcelExport.Speichern(Dateiname("je Monat"), Ueberschrift("Summen je Monat"), je, spalten);
        // Nothing here awaits, so a completed task is returned.
        return Task.CompletedTask;
    });
}
