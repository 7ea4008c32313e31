/*
 * Tests stock handling on a SQLite database seeded with four articles and the set SET1 (2 × SCHR,
 * 1 × DUEBEL, one text line). Quantities are resolved through sets, and only stock-tracked
 * articles count. Saved orders reserve goods in Auftragsbestand until a linked delivery note
 * releases them. Saved delivery notes book stock out and write one stock movement per article.
 * Corrections and stocktakings set the stock and record the difference. Each step opens a fresh
 * context, so results are read back from the database rather than from tracked entities.
 */
using Microsoft.EntityFrameworkCore;
using NorbeVio.Data;
using NorbeVio.Domain;
using NorbeVio.SqliteDatenbank;

namespace NorbeVio.Tests.Data;

/// <summary>Lager: Mengen mit aufgelösten Sets und der Auftragsbestand offener Aufträge.</summary>
public class LagerTests : IDisposable
{
    private readonly FakturaSqlite daten = new();

    /// <summary>
    /// A constructor cannot await, so the seeding is run synchronously; the text-only set line
    /// carries no article number.
    /// </summary>
    public LagerTests()
    {
        using var db = daten.Oeffnen();
        Testdaten.ArtikelAsync(db).GetAwaiter().GetResult();
        new StammdatenService(db).SetPositionenSpeichernAsync("SET1",
            [new ArtikelSet { ArtNr = "SCHR", Menge = 2m }, new ArtikelSet { ArtNr = "DUEBEL", Menge = 1m }, new ArtikelSet { Bezeichnung = "Hinweis" }])
            .GetAwaiter().GetResult();
    }

    public void Dispose() => daten.Dispose();

    [Fact]
    public async Task Mengen_LoestSetsAuf_UndZaehltNurGefuehrteArtikel()
    {
        await using var db = daten.Oeffnen();
        // Expected: set1 × 3 gives 6 SCHR, and "schr" adds 1, for 7. DUEBEL is not tracked, T100
        // is unknown and the empty number is ignored. Matching ignores case and the key is the
        // stored "SCHR".
        var mengen = await new Lagerbuchung(db).MengenAsync([("set1", 3m), ("schr", 1m), ("DUEBEL", 4m), ("T100", 1m), ("", 2m)]);

        Assert.Equal(["SCHR"], mengen.Keys);
        Assert.Equal(7m, mengen["SCHR"]);
    }

    [Fact]
    public async Task Auftragsbestand_AusOffenenAuftraegen()
    {
        await using (var db = daten.Oeffnen())
        {
            // Stock management must be switched on in the company record, here since yesterday, or
            // Auftragsbestand is not maintained.
            db.Firma.Add(new Firma { Name = "Beispiel GmbH", Lagerverwaltung = true, LagerverwaltungAb = DateTime.Today.AddDays(-1) });
            await db.SaveChangesAsync();
        }

        // ein gespeicherter Auftrag reserviert seine Ware (Sets aufgelöst)
        var auftrag = new Beleg { Belegart = Belegart.Auftrag, BelegNr = 1, Name1 = "Müller",
            Positionen = [Testdaten.Zeile(1, "SET1", 2m, 30m), Testdaten.Zeile(2, "SCHR", 1m, 1m)] };
        await using (var db = daten.Oeffnen())
            await new BelegService(db).SpeichernAsync(auftrag);
        Assert.Equal(5m, await AuftragsbestandAsync("SCHR"));
        Assert.Null(await AuftragsbestandAsync("DUEBEL"));

        // ein Lieferschein zum Auftrag gibt die Reservierung frei
        await using (var db = daten.Oeffnen())
        {
            // The delivery note is added directly, not through BelegService, so the release only
            // happens when AuftragsbestandAsync recomputes after the link is saved.
            var ls = new Beleg { Belegart = Belegart.Lieferschein, BelegNr = 1, Name1 = "Müller" };
            db.Belege.Add(ls);
            await db.SaveChangesAsync();
            // The link needs both generated Ids, hence the save before it.
            db.BelegVerknuepfungen.Add(new BelegVerknuepfung { VonBelegId = auftrag.Id, NachBelegId = ls.Id });
            await db.SaveChangesAsync();
            await new Lagerbuchung(db).AuftragsbestandAsync();
        }
        // With no open reservation the value is null, not 0.
        Assert.Null(await AuftragsbestandAsync("SCHR"));
    }

    [Fact]
    public async Task Auftragsbestand_OhneLagerverwaltung_BleibtUnberuehrt()
    {
        // No company record exists, so even an explicit recompute leaves Auftragsbestand null.
        await using (var db = daten.Oeffnen())
        {
            db.Belege.Add(new Beleg { Belegart = Belegart.Auftrag, BelegNr = 1, Name1 = "Müller", Positionen = [Testdaten.Zeile(1, "SCHR", 4m, 1m)] });
            await db.SaveChangesAsync();
            await new Lagerbuchung(db).AuftragsbestandAsync();
        }
        Assert.Null(await AuftragsbestandAsync("SCHR"));
    }

    [Fact]
    public async Task Lieferschein_BuchtSeineArtikelAusDemBestand()
    {
        await using (var db = daten.Oeffnen())
        {
            db.Firma.Add(new Firma { Name = "Beispiel GmbH", Lagerverwaltung = true, LagerverwaltungAb = DateTime.Today.AddDays(-1) });
            (await db.Artikel.SingleAsync(a => a.ArtNr == "SCHR")).Lagerbestand = 10m;
            await db.SaveChangesAsync();
        }

        // Out: 2 × SET1 is 4 SCHR, plus 1 SCHR, giving 5; 10 − 5 leaves 5 in stock.
        var ls = new Beleg { Belegart = Belegart.Lieferschein, BelegNr = 1, Name1 = "Müller",
            Positionen = [Testdaten.Zeile(1, "SET1", 2m, 30m), Testdaten.Zeile(2, "SCHR", 1m, 1m)] };
        await using (var db = daten.Oeffnen())
            await new BelegService(db).SpeichernAsync(ls);

        await using var pruefen = daten.Oeffnen();
        Assert.Equal(5m, (await pruefen.Artikel.SingleAsync(a => a.ArtNr == "SCHR")).Lagerbestand);
        // SingleAsync proves both SCHR lines are booked as one movement and that the set and
        // DUEBEL produce none.
        var bewegung = await pruefen.Lagerbewegungen.SingleAsync();
        Assert.Equal(("SCHR", -5m, 5m, ls.Id), (bewegung.ArtNr, bewegung.Menge, bewegung.Bestand, bewegung.BelegId));
    }

    [Fact]
    public async Task Korrektur_UndInventur()
    {
        await using (var db = daten.Oeffnen())
            Assert.Equal(10m, await new Lagerbuchung(db).KorrekturBuchenAsync("SCHR", 10m, "Anfangsbestand"));

        var tag = new DateTime(2026, 12, 31);
        await using (var db = daten.Oeffnen())
            await new Lagerbuchung(db).InventurBuchenAsync([("SCHR", 8m)], tag);

        await using var pruefen = daten.Oeffnen();
        var artikel = await pruefen.Artikel.SingleAsync(a => a.ArtNr == "SCHR");
        // A stocktaking sets the stock, the counted quantity and the stocktaking date.
        Assert.Equal((8m, 8m, tag), (artikel.Lagerbestand, artikel.InventurBestand, artikel.InventurDatum));
        var inventur = await pruefen.Lagerbewegungen.SingleAsync(l => l.Art == LagerbewegungArt.Inventur);
        // The movement holds the difference 8 − 10 = −2 and the resulting stock of 8.
        Assert.Equal((-2m, 8m), (inventur.Menge, inventur.Bestand));
    }

    /// <summary>
    /// Reads untracked from a fresh context so the value comes from the database.
    /// </summary>
    private async Task<decimal?> AuftragsbestandAsync(string artNr)
    {
        await using var db = daten.Oeffnen();
        return (await db.Artikel.AsNoTracking().SingleAsync(a => a.ArtNr == artNr)).Auftragsbestand;
    }
}
