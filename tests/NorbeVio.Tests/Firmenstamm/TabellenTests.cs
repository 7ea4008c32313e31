/*
 * Checks that StammdatenService.TabelleAbgleichenAsync reconciles a stored table with a detached,
 * edited list by Nr. A changed row is updated, a missing row is deleted and a new row is inserted.
 * Every step opens its own context from the shared FakturaSqlite, so no tracked entity can hide
 * what was actually stored.
 */
using Microsoft.EntityFrameworkCore;
using NorbeVio.Data;
using NorbeVio.Domain;
using NorbeVio.SqliteDatenbank;

namespace NorbeVio.Tests.Firmenstamm;

/// <summary>Die Stammdaten-Tabellen des Firmenstamms, wie „Speichern“ sie mit ihrem Anzeigetitel abgleicht.</summary>
public class TabellenTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so every test gets its own database,
    /// disposed in Dispose.
    /// </summary>
    private readonly FakturaSqlite daten = new();

    public void Dispose() => daten.Dispose();

    [Fact]
    public async Task Abgleich_LegtAnAendertUndLoescht()
    {
        await using (var db = daten.Oeffnen())
        {
            db.Zahlungskonditionen.AddRange(
                new Zahlungskondition { Nr = 1, Bezeichnung = "30 Tage netto", NettoTage = 30 },
                new Zahlungskondition { Nr = 2, Bezeichnung = "sofort" });
            await db.SaveChangesAsync();
        }

        // wie der Firmenstamm: geladen, Nr 1 geändert, Nr 2 entfernt, Nr 3 neu
        List<Zahlungskondition> zeilen;
        await using (var db = daten.Oeffnen())
            zeilen = await db.Zahlungskonditionen.AsNoTracking().OrderBy(z => z.Nr).ToListAsync();
        zeilen[0].NettoTage = 14;
        zeilen.RemoveAt(1);
        zeilen.Add(new Zahlungskondition { Nr = 3, Bezeichnung = "Neue Zahlungskondition", NettoTage = 30 });
        await using (var db = daten.Oeffnen())
            await new StammdatenService(db).TabelleAbgleichenAsync(zeilen, "Zahlungskonditionen");

        await using (var db = daten.Oeffnen())
            Assert.Equal([(1, 14), (3, 30)],
                (await db.Zahlungskonditionen.OrderBy(z => z.Nr).ToListAsync()).Select(z => (z.Nr, z.NettoTage ?? 0)));
    }
}
