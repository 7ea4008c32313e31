/*
 * Lists open invoices and credit notes, either without a currency or in a euro currency, with
 * totals, shows the payments of the marked row and exports the list to Excel in four layouts.
 * LadenAsync takes the open documents from OffeneRechnungenAsync, adds each document's net days
 * and wraps every row in an OffenerPosten. Changing Auswahl starts ZahlungenLadenAsync, which
 * drops its result if the marking has moved on meanwhile. Each export command goes through Export,
 * which hands over the rows as the list currently shows them and turns any exception into an error
 * dialog.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.App.Services;
using NorbeVio.Data;
using NorbeVio.Domain;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.App.ViewModels;

public partial class OffenePostenViewModel : SeiteViewModel
{
    /// <summary>
    /// Supplies the database session (Sitzung.Db()) and the opening of a document view.
    /// </summary>
    private MainViewModel _main;
    /// <summary>
    /// Replaced as a whole by LadenAsync; its default collection view carries the list's filter and
    /// sort, which SichtbarePosten reads for the exports.
    /// </summary>
    [ObservableProperty] private IReadOnlyList<OffenerPosten> _posten = [];
    /// <summary>
    /// Besides triggering the payment load, it serves as the fallback row for OeffnenAsync and as
    /// the staleness check in ZahlungenLadenAsync.
    /// </summary>
    [ObservableProperty] private OffenerPosten? _auswahl;
    [ObservableProperty] private IReadOnlyList<BelegZahlung> _zahlungen = [];
    [ObservableProperty] private string _zahlungenTitel = "Zahlungen";
    /// <summary>
    /// Both totals are taken over all loaded rows, not over the filtered view.
    /// </summary>
    [ObservableProperty] private decimal _summe;
    [ObservableProperty] private decimal _summeUeberfaellig;

    /// <summary>Die in der Liste angezeigten Zeilen (nach einem Spaltenfilter ggf. weniger).</summary>
    private List<OffenerPosten> SichtbarePosten() =>
        [.. System.Windows.Data.CollectionViewSource.GetDefaultView(Posten).Cast<OffenerPosten>()];

    /// <summary>
    /// Yields the list name followed by " am " and today's date as dd.MM.yyyy, used as the sheet
    /// heading.
    /// </summary>
    private string ExportTitel(string liste) =>
        $"{liste} am {DateTime.Today:dd.MM.yyyy}";

    private async Task Export(Func<List<OffenerPosten>, Task> export)
    {
        // The rows are read before the export starts; an exception from an awaited export is also
        // caught here, so the command never faults.
        try { await export(SichtbarePosten()); }
        catch (Exception ex) { Dialoge.Fehler("Excel-Export fehlgeschlagen.\n\n" + ex.Message); }
    }

    public OffenePostenViewModel(MainViewModel main)
    {
        _main = main;
        _posten = [];
    }

    /// <summary>Zu der in der Liste markierten Rechnung, mit Datum.</summary>
    private async Task ZahlungenLadenAsync(OffenerPosten? p)
    {
        // No marked row: empty payment list and the plain heading.
        if (p is null)
        {
            Zahlungen = [];
            ZahlungenTitel = "Zahlungen";
            return;
        }
        try
        {
            // A short-lived context per load, disposed when the method ends.
            await using var db = _main.Sitzung.Db();
            var liste = await db.BelegZahlungen.AsNoTracking()
                .Where(z => z.BelegId == p.Beleg.Id).OrderBy(z => z.Datum).ToListAsync();
            // Inzwischen anders markiert → die Rechnung ist nicht mehr aktuell.
            if (Auswahl != p) return;
            Zahlungen = liste;
            // The total in the heading is the document's Bezahlt value, not a sum over the loaded
            // rows.
            ZahlungenTitel = liste.Count == 0
                ? $"Zahlungen zu Rechnung {p.Beleg.Nummer}: noch keine"
                : $"Zahlungen zu Rechnung {p.Beleg.Nummer}: {liste.Count}, zusammen {p.Beleg.Bezahlt:N2} €";
        }
        catch (Exception ex) { ZahlungenTitel = "Zahlungen konnten nicht geladen werden: " + ex.Message; }
    }

    /// <summary>Offene Posten wie bei <see cref="OffenePostenViewModel"/> — nur die im Druck verwendeten Felder.</summary>
    public static async Task<List<BelegZeile>> OffeneRechnungenAsync(FakturaDbContext db)
    {
        // Still an unexecuted query; it is used twice, once for the amounts and once as a subquery
        // of document ids.
        var rechnungen = db.Belege.Where(b => (b.Belegart == Belegart.Rechnung || b.Belegart == Belegart.Gutschrift)
            && (b.WaehrungNr == null || b.Waehrung.IstEuro));
        // The amount due is the gross total minus the deductions (AbschlaegeBrutto).
        var belege = await rechnungen.Select(b => new { b.Id, Brutto = b.SummeBrutto - b.AbschlaegeBrutto, Datum = b.Belegdatum })
            .ToListAsync();
        // Payments are summed per document in the database, counting cash discount as paid;
        // documents without payments get no entry.
        var bezahlt = await db.BelegZahlungen
            .Where(z => rechnungen.Select(b => b.Id).Contains(z.BelegId))
            .GroupBy(z => z.BelegId)
            .Select(g => new { g.Key, Summe = g.Sum(z => z.Betrag + z.Skonto) })
            .ToDictionaryAsync(x => x.Key, x => x.Summe);
        // A missing entry counts as zero paid. A document stays open only if more than one cent
        // remains: gross 100.00 with 99.99 paid leaves 0.01 and drops out, 99.98 paid leaves 0.02
        // and stays. The ids are ordered by document date, oldest first.
        var offeneIds = belege.Where(b => b.Brutto - bezahlt.GetValueOrDefault(b.Id) > 0.01m)
            .OrderBy(b => b.Datum).Select(b => b.Id).ToList();
        // The Contains filter gives no order, so the rows are put back into the order of offeneIds
        // by their index.
        var zeilen = await BelegZeile.LadenAsync(db, db.Belege.Where(b => offeneIds.Contains(b.Id)));
        var reihenfolge = offeneIds.Select((id, i) => (id, i)).ToDictionary(x => x.id, x => x.i);
        return [.. zeilen.OrderBy(z => reihenfolge[z.Id])];
    }

    public override async Task LadenAsync()
    {
        Titel = "Offene Posten";
        // One context serves both queries and the row construction.
        await using var db = _main.Sitzung.Db();
        var zeilen = await OffeneRechnungenAsync(db);
        var ids = zeilen.Select(z => z.Id).ToList();
        // Net payment days per document, null read as 0; every row id is present because the ids
        // come from the rows themselves.
        var tage = await db.Belege.Where(b => ids.Contains(b.Id))
            .ToDictionaryAsync(b => b.Id, b => b.NettoTage ?? 0);
        Posten = [.. zeilen.Select(z => new OffenerPosten(z, tage[z.Id]))];
        Summe = Posten.Sum(p => p.Offen);
        // A row counts as overdue only when TageUeberfaellig is above zero.
        SummeUeberfaellig = Posten.Where(p => p.TageUeberfaellig > 0).Sum(p => p.Offen);
    }

    /// <summary>Offene Rechnungen als Excel — wie sie gefiltert und sortiert in der Liste stehen.</summary>
    [RelayCommand]
    private Task ExportOffenePostenAsync() => Export(liste =>
    {
        // Overdue days and amounts are null for rows not overdue, which leaves those cells empty;
        // the Summe columns are totalled by ExcelExport.
        ExcelExport.Speichern("Offene Posten", ExportTitel("Offene Posten"), liste,
            new ExcelSpalte<OffenerPosten>("Rechnung", p => p.Beleg.Nummer),
            new ExcelSpalte<OffenerPosten>("Art", p => Texte.Belegart(p.Beleg.Belegart)),
            new ExcelSpalte<OffenerPosten>("Datum", p => p.Beleg.Datum, "dd.MM.yyyy"),
            new ExcelSpalte<OffenerPosten>("Kunde", p => p.Beleg.Name),
            new ExcelSpalte<OffenerPosten>("Ort", p => p.Beleg.Ort),
            new ExcelSpalte<OffenerPosten>("Betreff", p => p.Beleg.Betreff),
            new ExcelSpalte<OffenerPosten>("Fällig", p => p.Faellig, "dd.MM.yyyy"),
            new ExcelSpalte<OffenerPosten>("Tage überfällig", p => p.TageUeberfaellig > 0 ? p.TageUeberfaellig : null, "0"),
            new ExcelSpalte<OffenerPosten>("Brutto", p => p.Beleg.Brutto, "#,##0.00", Summe: true),
            new ExcelSpalte<OffenerPosten>("Bezahlt", p => p.Beleg.Bezahlt, "#,##0.00", Summe: true),
            new ExcelSpalte<OffenerPosten>("Offen", p => p.Offen, "#,##0.00", Summe: true),
            new ExcelSpalte<OffenerPosten>("davon überfällig", p => p.TageUeberfaellig > 0 ? p.Offen : null,
                "#,##0.00", Summe: true));
        // The save is synchronous, so a completed task is returned.
        return Task.CompletedTask;
    });

    /// <summary>Je Kunde(-Ort): Anzahl der Rechnungen und die Summen.</summary>
    [RelayCommand]
    private Task ExportKundenAsync() => Export(liste =>
    {
        // Groups on the pair of name and place, so equal names in different places form separate
        // rows. Each group holds the row count, the sums, the earliest due date and the largest
        // overdue days, sorted by open amount, highest first.
        var kunden = liste
            .GroupBy(p => (p.Beleg.Name, p.Beleg.Ort))
            .Select(g => new KundenSumme(g.Key.Name, g.Key.Ort, g.Count(),
                g.Sum(p => p.Beleg.Brutto), g.Sum(p => p.Beleg.Bezahlt), g.Sum(p => p.Offen),
                g.Where(p => p.TageUeberfaellig > 0).Sum(p => p.Offen),
                g.Min(p => p.Faellig), g.Max(p => p.TageUeberfaellig)))
            .OrderByDescending(k => k.Offen).ToList();
        ExcelExport.Speichern("Offene Posten je Kunde", ExportTitel("Offene Posten je Kunde"), kunden,
            new ExcelSpalte<KundenSumme>("Kunde", k => k.Kunde),
            new ExcelSpalte<KundenSumme>("Ort", k => k.Ort),
            new ExcelSpalte<KundenSumme>("Rechnungen", k => k.Anzahl, "0", Summe: true),
            new ExcelSpalte<KundenSumme>("Brutto", k => k.Brutto, "#,##0.00", Summe: true),
            new ExcelSpalte<KundenSumme>("Bezahlt", k => k.Bezahlt, "#,##0.00", Summe: true),
            new ExcelSpalte<KundenSumme>("Offen", k => k.Offen, "#,##0.00", Summe: true),
            new ExcelSpalte<KundenSumme>("davon überfällig", k => k.Ueberfaellig != 0 ? k.Ueberfaellig : null,
                "#,##0.00", Summe: true),
            new ExcelSpalte<KundenSumme>("älteste Fälligkeit", k => k.AeltesteFaelligkeit, "dd.MM.yyyy"),
            new ExcelSpalte<KundenSumme>("max. Tage überfällig", k => k.MaxTage > 0 ? k.MaxTage : null, "0"));
        return Task.CompletedTask;
    });

    /// <summary>
    /// One row of the per-customer export.
    /// </summary>
    private sealed record KundenSumme(string Kunde, string Ort, int Anzahl, decimal Brutto, decimal Bezahlt,
        decimal Offen, decimal Ueberfaellig, DateTime AeltesteFaelligkeit, int MaxTage);

    /// <summary>Je Kunde die Altersstruktur der offenen Posten.</summary>
    [RelayCommand]
    private Task ExportAltersstrukturAsync() => Export(liste =>
    {
        // Sums the open amount of the rows whose overdue days lie in the inclusive range von to
        // bis; a row with 45 days falls only into 31 to 60.
        static decimal Spanne(IEnumerable<OffenerPosten> g, int von, int bis) => g
            .Where(p => p.TageUeberfaellig >= von && p.TageUeberfaellig <= bis).Sum(p => p.Offen);
        // Turns zero into null so empty buckets show as blank cells.
        static object? NullBeiNull(decimal d) => d != 0 ? d : null;
        // Customers with most over 90 days come first, ties broken by the total over the buckets.
        var struktur = liste
            .GroupBy(p => (p.Beleg.Name, p.Beleg.Ort))
            .Select(g => new Altersstruktur(g.Key.Name, g.Key.Ort,
                Spanne(g, 0, 0), Spanne(g, 1, 30), Spanne(g, 31, 60), Spanne(g, 61, 90), Spanne(g, 91, int.MaxValue)))
            .OrderByDescending(a => a.Ueber90).ThenByDescending(a => a.Summe).ToList();
        ExcelExport.Speichern("Altersstruktur offene Posten", ExportTitel("Altersstruktur der offenen Posten (Tage nach Fälligkeit)"), struktur,
            new ExcelSpalte<Altersstruktur>("Kunde", a => a.Kunde),
            new ExcelSpalte<Altersstruktur>("Ort", a => a.Ort),
            new ExcelSpalte<Altersstruktur>("nicht fällig", a => NullBeiNull(a.NichtFaellig), "#,##0.00", Summe: true),
            new ExcelSpalte<Altersstruktur>("1–30 Tage", a => NullBeiNull(a.Bis30), "#,##0.00", Summe: true),
            new ExcelSpalte<Altersstruktur>("31–60 Tage", a => NullBeiNull(a.Bis60), "#,##0.00", Summe: true),
            new ExcelSpalte<Altersstruktur>("61–90 Tage", a => NullBeiNull(a.Bis90), "#,##0.00", Summe: true),
            new ExcelSpalte<Altersstruktur>("über 90 Tage", a => NullBeiNull(a.Ueber90), "#,##0.00", Summe: true),
            new ExcelSpalte<Altersstruktur>("Offen gesamt", a => a.Summe, "#,##0.00", Summe: true));
        return Task.CompletedTask;
    });

    private sealed record Altersstruktur(string Kunde, string Ort, decimal NichtFaellig, decimal Bis30,
        decimal Bis60, decimal Bis90, decimal Ueber90)
    {
        /// <summary>
        /// Adds the five buckets, so it covers only rows whose overdue days fall into one of them.
        /// </summary>
        public decimal Summe => NichtFaellig + Bis30 + Bis60 + Bis90 + Ueber90;
    }

    /// <summary>Teilzahlungen — eine Zeile je Zahlung, die Spalten zum Beleg nur in der ersten der Posten.</summary>
    private sealed record ZahlungsZeile(OffenerPosten Posten, BelegZahlung? Zahlung, bool Erste);

    /// <summary>
    /// Loads the payments of the shown documents and writes one row per payment; the async lambda
    /// is awaited by Export, so errors here also reach the dialog.
    /// </summary>
    [RelayCommand]
    private Task ExportZahlungenAsync() => Export(async liste =>
    {
        var ids = liste.Select(p => p.Beleg.Id).ToList();
        await using var db = _main.Sitzung.Db();
        var zahlungen = await db.BelegZahlungen.AsNoTracking()
            .Where(z => ids.Contains(z.BelegId)).OrderBy(z => z.Datum).ToListAsync();
        // A lookup yields an empty sequence for a document without payments, so Any() picks the
        // single placeholder row with no payment.
        var nachBeleg = zahlungen.ToLookup(z => z.BelegId);
        // Only the first row of a document is marked Erste: a document with three payments gives
        // three rows, with gross and open amounts on the first alone.
        var zeilen = liste.SelectMany(p => nachBeleg[p.Beleg.Id].Any()
                ? nachBeleg[p.Beleg.Id].Select((z, i) => new ZahlungsZeile(p, z, i == 0))
                : new[] { new ZahlungsZeile(p, null, true) })
            .ToList();
        // Gross and open amounts appear only on the Erste row, so their column totals count each
        // document once; zero cash discount stays blank.
        ExcelExport.Speichern("Offene Posten mit Zahlungen", ExportTitel("Offene Posten mit Teilzahlungen"), zeilen,
            new ExcelSpalte<ZahlungsZeile>("Rechnung", z => z.Posten.Beleg.Nummer),
            new ExcelSpalte<ZahlungsZeile>("Datum", z => z.Posten.Beleg.Datum, "dd.MM.yyyy"),
            new ExcelSpalte<ZahlungsZeile>("Kunde", z => z.Posten.Beleg.Name),
            new ExcelSpalte<ZahlungsZeile>("Fällig", z => z.Posten.Faellig, "dd.MM.yyyy"),
            new ExcelSpalte<ZahlungsZeile>("Brutto", z => z.Erste ? z.Posten.Beleg.Brutto : null, "#,##0.00", Summe: true),
            new ExcelSpalte<ZahlungsZeile>("Offen", z => z.Erste ? z.Posten.Offen : null, "#,##0.00", Summe: true),
            new ExcelSpalte<ZahlungsZeile>("Zahlung am", z => z.Zahlung?.Datum, "dd.MM.yyyy"),
            new ExcelSpalte<ZahlungsZeile>("Zahlart", z => z.Zahlung?.Zahlart is { } art ? Texte.Zahlungsart(art) : null),
            new ExcelSpalte<ZahlungsZeile>("Betrag", z => z.Zahlung?.Betrag, "#,##0.00", Summe: true),
            new ExcelSpalte<ZahlungsZeile>("Skonto", z => z.Zahlung is { Skonto: not 0m } d ? d.Skonto : null, "#,##0.00",
                Summe: true),
            new ExcelSpalte<ZahlungsZeile>("Bemerkung", z => z.Zahlung?.Bemerkung));
    });

    /// <summary>
    /// Opens the document given as command parameter, or the marked row when none is passed.
    /// </summary>
    [RelayCommand]
    private Task OeffnenAsync(OffenerPosten? p)
    {
        p ??= Auswahl;
        // Without a row nothing happens; otherwise a document view is opened for the document id.
        return p is null ? Task.CompletedTask : _main.OeffneAsync(new BelegViewModel(_main, p.Beleg.Id));
    }

    /// <summary>Beim Wechsel der Markierung die Zahlungen zur Rechnung holen.</summary>
    partial void OnAuswahlChanged(OffenerPosten? value) => _ = ZahlungenLadenAsync(value);
}
