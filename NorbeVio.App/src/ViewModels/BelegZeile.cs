using System.Collections.Frozen;
using CommunityToolkit.Mvvm.ComponentModel;
using NorbeVio.Data;
using NorbeVio.Domain;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.App.ViewModels;

/// <summary>Eine Zeile der Belegübersicht — bewusst schlank, ohne Navigationen.</summary>
///
/// <remarks>
/// Die Konsequenz des Ladens ohne <c>Include</c> ist, dass jede Spalte ein Skalar oder eine
/// nachgeschlagene Zahl ist, und die Übersicht stellt genau diese Spalten dar. Schwerer wog es,
/// einen Kunden versehentlich mitzuladen: <c>Beleg.Kunde</c> zieht ihn einschließlich seiner
/// Bemerkungen, die Hunderte groß werden können.
/// </remarks>
public record BelegZeile(
    int Id,
    Belegart Belegart,
    long Nummer,
    DateTime Datum,
    string Name,
    string Ort,
    string Betreff,
    decimal Netto,
    decimal Brutto,
    decimal Bezahlt,
    string Waehrung,
    bool Gedruckt,
    bool Erledigt)
{
    /// <summary>
    /// Noch offener Betrag, nur bei Rechnungen sinnvoll.
    /// </summary>
    /// <remarks>
    /// Proforma und Lieferscheine tragen einen Brutto-Stand, ihre Bezahlung bleibt aber 0, und
    /// <c>Brutto − Bezahlt</c> stünde dort fälschlich als Offen-Betrag da. Auf Rechnungen beschränkt.
    /// </remarks>
    public decimal Offen => Codes.IstRechnung(Belegart) ? Brutto - Bezahlt : 0m;

    /// <summary>Bezeichnung der Belegart, fertig zur Darstellung.</summary>
    public string ArtText => Texte.Belegart(Belegart);

    /// <summary>
    /// Loads overview rows for the given query without navigations; an empty query returns an empty
    /// list.
    /// </summary>
    public static async Task<List<BelegZeile>> LadenAsync(FakturaDbContext db, IQueryable<Beleg> belege)
    {
        // Rows and sums are collected by id across all chunks and joined only at the end.
        var zeilen = new Dictionary<int, BelegZeile>();
        var bezahlt = new Dictionary<int, decimal>();

        // Erst nur die ids in der Reihenfolge der übergebenen Abfrage holen …
        var ids = await belege.Select(b => b.Id).ToListAsync();

        // … dann Belege und Zahlungssummen in Teilen laden, damit die Zahl der SQL-Parameter
        // je Abfrage unter der Grenze von SQL Server bleibt.
        foreach (var teil in ids.Chunk(DbSetze.Abschnitt))
        {
            // The filter is applied on top of the caller's query, so its own conditions still hold
            // for each chunk.
            var geladen = await belege
                .Where(b => teil.Contains(b.Id))
                .Select(b => new BelegZeile(
                    b.Id, b.Belegart, b.BelegNr, b.Belegdatum,
                    b.Name1 ?? "", b.Ort ?? "", b.Kundenreferenz ?? "",
                    b.SummeNetto, b.SummeBrutto - b.AbschlaegeBrutto, 0m,
                    b.Waehrung != null ? b.Waehrung.Kurz ?? "EUR" : "EUR", b.Gedruckt, b.Erledigt))
                .ToListAsync();
            // Indexing by id overwrites rather than throws if an id comes back twice.
            foreach (var zeile in geladen)
                zeilen[zeile.Id] = zeile;

            // One sum per document over its payments, amount plus discount as in Beleg.Bezahlt.
            var summen = await db.BelegZahlungen
                .Where(z => teil.Contains(z.BelegId))
                .GroupBy(z => z.BelegId)
                .Select(g => new
                {
                    BelegId = g.Key,
                    Summe = g.Sum(z => z.Betrag + z.Skonto)
                })
                .ToListAsync();
            foreach (var x in summen)
                bezahlt[x.BelegId] = x.Summe;
        }

        // The result follows the order of ids, so the caller's sort survives chunked loading; rows
        // without payments keep Bezahlt at 0.
        return ids
            .Select(id => bezahlt.TryGetValue(id, out var summe) ? zeilen[id] with { Bezahlt = summe } : zeilen[id])
            .ToList();
    }
}
