/*
 * Tests StammdatenService on a SQLite database in the way the company, address and article screens
 * call it. Company saves store the company together with its bank list and number ranges. Delivery
 * addresses are renumbered, one default is kept, and removed entries are unlinked from the
 * customer and from documents. Saves with a stale row version are rejected. Contacts are
 * reconciled against the list passed in, and set positions are replaced and renumbered. Each phase
 * opens its own context, so the checks read what was actually stored.
 */
using Microsoft.EntityFrameworkCore;
using NorbeVio.Data;
using NorbeVio.Domain;
using NorbeVio.SqliteDatenbank;

namespace NorbeVio.Tests.Data;

/// <summary>Stammdaten über den StammdatenService, wie Firmenstamm, Adressen und Artikel ihn aufrufen.</summary>
public class StammdatenTests : IDisposable
{
    private readonly FakturaSqlite daten = new();

    public void Dispose() => daten.Dispose();

    [Fact]
    public async Task FirmaSpeichern_FirmaBankenUndNummernkreise()
    {
        var firma = new Firma { Name = "Beispiel GmbH", Ort = "Köln" };
        // The empty second bank is expected to be dropped, and IBANs are stored without spaces.
        await using (var db = daten.Oeffnen())
            await new StammdatenService(db).FirmaSpeichernAsync(firma,
                [new FirmaBank { Bankname = "Commerzbank", IBAN = "DE89 3704 0044 0532 0130 00", BIC = "COBADEFFXXX" },
                 new FirmaBank(),
                 new FirmaBank { Bankname = "Sparkasse KölnBonn", IBAN = "DE02 3705 0198 0000 0000 11" }],
                [new Nummernkreis { Belegart = Belegart.Rechnung, NaechsteNr = 1000 }, new Nummernkreis { Belegart = Belegart.Angebot, NaechsteNr = 50 }]);

        await using (var db = daten.Oeffnen())
        {
            var gespeichert = await db.Firma.SingleAsync();
            Assert.Equal((1, "Beispiel GmbH"), (gespeichert.Id, gespeichert.Name));
            // Order numbers come from list position after the empty bank is removed, giving 1 and
            // 2.
            Assert.Equal([(1, "DE89370400440532013000"), (2, "DE02370501980000000011")],
                (await db.FirmaBanken.OrderBy(b => b.Reihenfolge).ToListAsync()).Select(b => ((int)b.Reihenfolge, b.IBAN)));

            // zweites Speichern: Firma geändert, Banken ersetzt, nur der übergebene Kreis neu gesetzt
            gespeichert.Name = "Beispiel AG";
            // The tracked company is saved again. Its banks are replaced by the new list, and only
            // the invoice number range is passed, so the offer range must keep 50.
            await new StammdatenService(db).FirmaSpeichernAsync(gespeichert,
                [new FirmaBank { Bankname = "GLS Bank", IBAN = "DE12 4306 0967 0000 0000 00" }],
                [new Nummernkreis { Belegart = Belegart.Rechnung, NaechsteNr = 2000 }]);
        }

        await using (var db = daten.Oeffnen())
        {
            Assert.Equal("Beispiel AG", (await db.Firma.SingleAsync()).Name);
            Assert.Equal(["GLS Bank"], await db.FirmaBanken.Select(b => b.Bankname).ToListAsync());
            // Sorted in memory by document type before comparing.
            Assert.Equal([(Belegart.Angebot, 50), (Belegart.Rechnung, 2000)],
                (await db.Nummernkreise.ToListAsync()).OrderBy(n => n.Belegart).Select(n => (n.Belegart, n.NaechsteNr)));
        }
    }

    [Fact]
    public async Task Lieferadressen_NummernStandardUndEntfernen()
    {
        await using (var db = daten.Oeffnen())
            await Testdaten.KundeAsync(db);

        // Both addresses claim number 3 and the default flag, so the service must resolve both
        // conflicts.
        var eins = new Lieferadresse { Name1 = "Lager Nord", AltNr = 3, IstStandard = true };
        var zwei = new Lieferadresse { Name1 = "Lager Süd", AltNr = 3, IstStandard = true };
        byte[] version;
        await using (var db = daten.Oeffnen())
            version = await new StammdatenService(db).LieferadressenSpeichernAsync(10001, [eins, zwei]);

        // The first keeps 3 and the duplicate on the second is renumbered to 1; only the first
        // stays the default.
        Assert.Equal((3, 1), (eins.AltNr!.Value, zwei.AltNr!.Value));
        Assert.Equal((true, false), (eins.IstStandard, zwei.IstStandard));
        await using (var db = daten.Oeffnen())
        {
            var kunde = await db.Adressen.SingleAsync();
            Assert.Equal(eins.Id, kunde.StdLieferAdrNr);
            // The returned value is the customer's row version after the save, for the caller's
            // next concurrency check.
            Assert.Equal(version, kunde.RowVer);
            // A delivery note pointing at the default address, to show that removing it unlinks
            // the note.
            db.Belege.Add(new Beleg { Belegart = Belegart.Lieferschein, BelegNr = 1, Name1 = "Müller", AdrNr = 10001, LieferadresseId = eins.Id });
            await db.SaveChangesAsync();
        }

        // die Standard-Lieferadresse wird entfernt, obwohl ein Beleg auf sie zeigt
        var geladen = await LieferadressenAsync();
        await using (var db = daten.Oeffnen())
            await new StammdatenService(db).LieferadressenSpeichernAsync(10001, geladen.Where(l => l.Id != eins.Id).ToList());

        await using (var db = daten.Oeffnen())
        {
            Assert.Equal(["Lager Süd"], await db.Lieferadressen.Select(l => l.Name1).ToListAsync());
            Assert.Null((await db.Adressen.SingleAsync()).StdLieferAdrNr);
            Assert.Null((await db.Belege.SingleAsync()).LieferadresseId);
        }
    }

    [Fact]
    public async Task Lieferadresse_MitVeralteterVersion_WirdNichtUeberschrieben()
    {
        await using (var db = daten.Oeffnen())
            await Testdaten.KundeAsync(db);
        await using (var db = daten.Oeffnen())
            await new StammdatenService(db).LieferadressenSpeichernAsync(10001, [new Lieferadresse { Name1 = "Lager" }]);

        // Two independent untracked copies carry the same row version.
        var erster = await LieferadressenAsync();
        var zweiter = await LieferadressenAsync();
        erster[0].Ort = "Bonn";
        // The first save succeeds and changes the version, so the second copy is now stale.
        await using (var db = daten.Oeffnen())
            await new StammdatenService(db).LieferadressenSpeichernAsync(10001, erster);

        zweiter[0].Ort = "Bergheim";
        await using (var db = daten.Oeffnen())
            await Assert.ThrowsAsync<DbUpdateConcurrencyException>(() =>
                new StammdatenService(db).LieferadressenSpeichernAsync(10001, zweiter));
        Assert.Equal("Bonn", (await LieferadressenAsync())[0].Ort);
    }

    [Fact]
    public async Task Ansprechpartner_AbgleichAendertEntferntUndLegtAn()
    {
        await using (var db = daten.Oeffnen())
        {
            await Testdaten.KundeAsync(db);
            await new StammdatenService(db).AnsprechpartnerSpeichernAsync(10001,
                [new Ansprechpartner { Name = "Frau Schmitz" }, new Ansprechpartner { Name = "Herr Weber" }]);
        }

        List<Ansprechpartner> liste;
        await using (var db = daten.Oeffnen())
            liste = await db.Ansprechpartner.AsNoTracking().OrderBy(a => a.Name).ToListAsync();
        liste[0].Telefon = "0221 12345";
        // Keeps Schmitz with a new phone number, drops Weber and adds Klein.
        await using (var db = daten.Oeffnen())
            await new StammdatenService(db).AnsprechpartnerSpeichernAsync(10001,
                [liste[0], new Ansprechpartner { Name = "Herr Klein" }]);

        await using (var db = daten.Oeffnen())
            Assert.Equal([("Frau Schmitz", "0221 12345"), ("Herr Klein", null)],
                (await db.Ansprechpartner.OrderBy(a => a.Name).ToListAsync()).Select(a => (a.Name, a.Telefon)));
    }

    [Fact]
    public async Task SetPositionen_WerdenErsetzt_UndDasSetNichtInSichSelbst()
    {
        await using var db = daten.Oeffnen();
        await Testdaten.ArtikelAsync(db);
        var dienst = new StammdatenService(db);
        // The second call replaces the ALT position completely.
        await dienst.SetPositionenSpeichernAsync("SET1", [new ArtikelSet { ArtNr = "ALT", Menge = 9m }]);
        await dienst.SetPositionenSpeichernAsync("SET1",
            [new ArtikelSet { ArtNr = "SCHR", Menge = 4m }, new ArtikelSet { Bezeichnung = "Montagehinweis", Menge = 5m }]);

        // Positions are renumbered 1 and 2, and the text line is stored with no article and
        // quantity 0 even though 5 was passed.
        Assert.Equal([(1, "SCHR", 4m), (2, null, 0m)],
            (await db.ArtikelSets.AsNoTracking().OrderBy(s => s.PosNr).ToListAsync()).Select(s => (s.PosNr, s.ArtNr, s.Menge)));
        // "set1" names the set itself regardless of case, which the service refuses with
        // InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() =>
            dienst.SetPositionenSpeichernAsync("SET1", [new ArtikelSet { ArtNr = "set1" }]));
        // The refused call leaves the two earlier positions unchanged.
        Assert.Equal(2, await db.ArtikelSets.CountAsync());
    }

    /// <summary>
    /// Loads untracked in Id order, so index 0 is the first address saved.
    /// </summary>
    private async Task<List<Lieferadresse>> LieferadressenAsync()
    {
        await using var db = daten.Oeffnen();
        return await db.Lieferadressen.AsNoTracking().OrderBy(l => l.Id).ToListAsync();
    }
}
