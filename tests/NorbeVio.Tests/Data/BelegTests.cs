/*
 * Drives BelegService the way document editing does: creating from a customer, converting Angebot
 * to Auftrag to Rechnung, saving and reloading with row-version checks, automatic numbering, a
 * collective invoice from delivery notes, and down payments closed by a final invoice. xUnit
 * creates a new class instance per test, so each test gets a fresh FakturaSqlite database. Every
 * save and load opens its own short-lived context, so reloaded objects show what was persisted,
 * not entities still being tracked. The predecessor Ids given to SpeichernAsync create the links
 * that Bezug and BezugAsync report later.
 */
using Microsoft.EntityFrameworkCore;
using NorbeVio.Data;
using NorbeVio.Domain;
using NorbeVio.SqliteDatenbank;

namespace NorbeVio.Tests.Data;

/// <summary>Belege über den BelegService, wie die Belegbearbeitung ihn aufruft.</summary>
public class BelegTests : IDisposable
{
    private readonly FakturaSqlite daten = new();

    public void Dispose() => daten.Dispose();

    /// <summary>
    /// Returns the same instance it was given, so callers can read the Id and BelegNr set during
    /// the save.
    /// </summary>
    private async Task<Beleg> SpeichernAsync(Beleg b, params int[] vorgaenger)
    {
        await using var db = daten.Oeffnen(1);
        await new BelegService(db).SpeichernAsync(b, vorgaenger);
        return b;
    }

    private async Task<Beleg> LadenAsync(int id)
    {
        await using var db = daten.Oeffnen(1);
        // A missing Beleg throws here, so the test fails at the load and not later on a null.
        return await new BelegService(db).LadenAsync(id) ?? throw new InvalidOperationException("fehlt");
    }

    [Fact]
    public async Task Neu_UebernimmtDieKonditionenDesKunden()
    {
        Adresse kunde;
        await using (var db = daten.Oeffnen())
            kunde = await Testdaten.KundeAsync(db);
        // The delivery address is only added in memory. Setting StdLieferAdrNr to its Id 5 makes
        // it the default that Neu should pick up.
        kunde.Lieferadressen.Add(new Lieferadresse { Id = 5, Name1 = "Baustelle Süd", Ort = "Bonn" });
        kunde.StdLieferAdrNr = 5;

        var b = BelegService.Neu(Belegart.Angebot, kunde);

        // These values are the customer's data from Testdaten.KundeAsync.
        Assert.Equal((10001, "Müller Bau GmbH", "Köln"), (b.AdrNr!.Value, b.Name1, b.Ort));
        // die Werte des Kunden gehen vor, die Kondition füllt die Lücken
        Assert.Equal((4, 14, 2m, 10), (b.ZahlungskonditionNr!.Value, b.NettoTage!.Value, b.Skonto1Proz!.Value, b.Skonto1Tage!.Value));
        // Price list, 3 % document discount, delivery terms and AGB shipping mode are all copied
        // from the customer.
        Assert.Equal(((byte?)2, 3m, "frei Haus", AgbVersand.AnBeleg), (b.Preisliste, b.Rabatt1Proz!.Value, b.Lieferbedingung, b.AgbVersand));
        // Neu resolves StdLieferAdrNr 5 to the matching delivery address and fills in its name.
        Assert.Equal((5, "Baustelle Süd"), (b.LieferadresseId!.Value, b.LiefName1));
    }

    [Fact]
    public async Task Umwandeln_AngebotAuftragRechnung_BehaeltPositionenUndVerknuepft()
    {
        Adresse kunde;
        await using (var db = daten.Oeffnen())
            kunde = await Testdaten.KundeAsync(db);
        var angebot = BelegService.Neu(Belegart.Angebot, kunde);
        angebot.BelegNr = 500;
        // Testdaten.Zeile takes position, article number, quantity, price and an optional tax
        // rate. Without a rate the line is taxed at 19 %, as the totals in the save test show.
        angebot.Positionen = [Testdaten.Zeile(1, "A1", 2m, 100m), Testdaten.Zeile(2, "B2", 1m, 50m, 7m)];
        await SpeichernAsync(angebot);

        var auftrag = BelegService.Umwandeln(await LadenAsync(angebot.Id), Belegart.Auftrag);
        auftrag.BelegNr = 600;
        // Passing the Angebot's Id links it as the predecessor of the Auftrag. The Rechnung is
        // then linked to the Auftrag the same way.
        await SpeichernAsync(auftrag, angebot.Id);
        var rechnung = BelegService.Umwandeln(await LadenAsync(auftrag.Id), Belegart.Rechnung);
        rechnung.BelegNr = 700;
        await SpeichernAsync(rechnung, auftrag.Id);

        var geladen = await LadenAsync(rechnung.Id);
        Assert.Equal(Belegart.Rechnung, geladen.Belegart);
        Assert.Equal(["A1", "B2"], geladen.Positionen.Select(p => p.ArtNr));
        Assert.Equal(angebot.SummeBrutto, geladen.SummeBrutto);
        // Ebene counts the steps back along the chain: the Auftrag is one step before the Rechnung
        // and the Angebot two.
        Assert.Equal((Belegart.Auftrag, 600, 1), (geladen.Bezug.Auftrag!.Belegart, geladen.Bezug.Auftrag.BelegNr, geladen.Bezug.Auftrag.Ebene));
        Assert.Equal((500, 2), (geladen.Bezug.Angebot!.BelegNr, geladen.Bezug.Angebot.Ebene));

        await using var db2 = daten.Oeffnen();
        var bezug = await new BelegService(db2).BezugAsync(angebot.Id);
        Assert.Empty(bezug.Vorbelege);
        // Seen from the start of the chain, BezugAsync has no predecessors and lists both
        // successors with their distance.
        Assert.Equal([(Belegart.Auftrag, 1), (Belegart.Rechnung, 2)], bezug.Folgebelege.Select(f => (f.Belegart, f.Ebene)));
        // das Angebot selbst behält seine Positionen
        Assert.Equal(2, (await LadenAsync(angebot.Id)).Positionen.Count);
    }

    [Fact]
    public async Task SpeichernUndLaden_MitVorgegebenerNummer_UndAenderung()
    {
        // A null customer is allowed and gives a document without address data.
        var b = BelegService.Neu(Belegart.Rechnung, null);
        b.Name1 = "Barverkauf";
        b.BelegNr = 4711;
        b.Positionen = [Testdaten.Zeile(1, "A1", 3m, 10m), Testdaten.Zeile(2, "B2", 2m, 5m, 7m)];
        await SpeichernAsync(b);
        Assert.True(b.Id > 0);
        Assert.Equal(4711, b.BelegNr);

        var geladen = await LadenAsync(b.Id);
        Assert.Equal((4711, "Barverkauf"), (geladen.BelegNr, geladen.Name1));
        Assert.Equal(40m, geladen.SummeNetto);
        // Worked totals: 3 × 10 = 30 at 19 % gives 5.70 tax, and 2 × 5 = 10 at 7 % gives 0.70.
        // That makes 40 net.
        Assert.Equal(40m + 5.70m + 0.70m, geladen.SummeBrutto);
        Assert.Equal([7m, 19m], geladen.Steuern.Select(s => s.Steuersatz).Order());
        // The row version is set on save and is the basis for the concurrency check below.
        Assert.NotEmpty(geladen.RowVer);

        // Änderung: Positionen werden ersetzt, die Nummer bleibt
        var alteVersion = geladen.RowVer;
        // Removing the 7 % line leaves 30 net; saving replaces the stored positions and keeps the
        // number.
        geladen.Positionen.RemoveAt(1);
        await SpeichernAsync(geladen);
        var wieder = await LadenAsync(b.Id);
        Assert.Equal((4711, 1, 30m), (wieder.BelegNr, wieder.Positionen.Count, wieder.SummeNetto));
        Assert.NotEqual(alteVersion, wieder.RowVer);

        // ein zweiter Bearbeiter mit dem alten Stand scheitert an der Zeilenversion
        b.RowVer = alteVersion;
        // b still holds the old row version, so saving it must fail. The reload afterwards shows
        // the stored Beleg is untouched.
        await Assert.ThrowsAsync<DbUpdateConcurrencyException>(() => SpeichernAsync(b));
        Assert.Equal(b.Id, (await LadenAsync(b.Id)).Id);
    }

    [Fact]
    public async Task NeueRechnung_NimmtDieNaechsteNummerDesKreises()
    {
        // ohne Nummernkreis: nach der höchsten Nummer von Rechnung und Abschlagsrechnung zusammen
        await SpeichernAsync(new Beleg { Belegart = Belegart.Rechnung, BelegNr = 3, Name1 = "A" });
        await SpeichernAsync(new Beleg { Belegart = Belegart.Abschlagsrechnung, BelegNr = 5, Name1 = "B" });
        var erste = await SpeichernAsync(new Beleg { Belegart = Belegart.Rechnung, Name1 = "C" });
        // Without a Nummernkreis, the highest existing number across both types, here 5, gives 6.
        Assert.Equal(6, erste.BelegNr);

        // eine von Hand vergebene Nummer wird übersprungen
        await SpeichernAsync(new Beleg { Belegart = Belegart.Rechnung, BelegNr = 7, Name1 = "D" });
        var zweite = await SpeichernAsync(new Beleg { Belegart = Belegart.Abschlagsrechnung, Name1 = "E" });
        // Number 7 is already taken by hand, so the next free number is 8, even though the
        // document type differs.
        Assert.Equal(8, zweite.BelegNr);
        await using var db = daten.Oeffnen();
        // Exactly one counter row exists afterwards, and it is shared by both types.
        Assert.Equal(9, (await db.Nummernkreise.SingleAsync()).NaechsteNr);
    }

    [Fact]
    public async Task Sammelrechnung_AusZweiLieferscheinen()
    {
        Adresse kunde;
        await using (var db = daten.Oeffnen())
            kunde = await Testdaten.KundeAsync(db);
        var ls1 = BelegService.Neu(Belegart.Lieferschein, kunde);
        ls1.BelegNr = 11;
        ls1.Belegdatum = new DateTime(2026, 5, 4);
        ls1.Positionen = [Testdaten.Zeile(1, "A1", 1m, 10m)];
        var ls2 = BelegService.Neu(Belegart.Lieferschein, kunde);
        ls2.BelegNr = 12;
        ls2.Belegdatum = new DateTime(2026, 5, 8);
        ls2.Positionen = [Testdaten.Zeile(1, "B2", 2m, 20m), Testdaten.Zeile(2, "C3", 1m, 5m)];
        await SpeichernAsync(ls2);
        // ls2 is saved first and also passed first to Sammelrechnung. The expected order below
        // therefore comes from the delivery notes themselves, where ls1 is earlier by both date
        // and number.
        await SpeichernAsync(ls1);

        var rechnung = BelegService.Sammelrechnung([await LadenAsync(ls2.Id), await LadenAsync(ls1.Id)]);
        rechnung.BelegNr = 90;
        await SpeichernAsync(rechnung, ls1.Id, ls2.Id);

        var geladen = await LadenAsync(rechnung.Id);
        Assert.Equal(Belegart.Rechnung, geladen.Belegart);
        Assert.Equal(
            ["Lieferschein Nr. 11 vom 04.05.2026", "Artikel A1", "Lieferschein Nr. 12 vom 08.05.2026", "Artikel B2", "Artikel C3"],
            geladen.Positionen.Select(p => p.ArtText));
        // Each delivery note gets a heading line before its articles, and all lines are renumbered
        // 1 to 5.
        Assert.Equal([1, 2, 3, 4, 5], geladen.Positionen.Select(p => p.PosNr));
        // 3 % Belegrabatt des Kunden
        Assert.Equal(53.35m, geladen.SummeNetto);
        // The service period runs from the earliest delivery note date to the latest.
        Assert.Equal((new DateTime(2026, 5, 4), new DateTime(2026, 5, 8)), (geladen.Leistungsdatum!.Value, geladen.LeistungBis!.Value));
        Assert.Equal([11, 12], geladen.Bezug.Lieferscheine.Select(l => l.BelegNr));
    }

    [Fact]
    public async Task Abschlaege_KontextUndSchlussrechnung()
    {
        Adresse kunde;
        await using (var db = daten.Oeffnen())
            kunde = await Testdaten.KundeAsync(db);
        var auftrag = BelegService.Neu(Belegart.Auftrag, kunde);
        auftrag.BelegNr = 300;
        auftrag.Rabatt1Proz = 3m;
        auftrag.Positionen = [Testdaten.Zeile(1, "A1", 10m, 100m)];
        await SpeichernAsync(auftrag);

        // The last argument numbers the down payments of this Auftrag. After 1 and 2,
        // NaechsteAbschlagNrAsync returns 3.
        var erster = BelegService.AbschlagPauschal(auftrag, 30m, null, 1);
        erster.BelegNr = 1001;
        await SpeichernAsync(erster, auftrag.Id);
        var zweiter = BelegService.AbschlagPauschal(auftrag, 20m, null, 2);
        zweiter.BelegNr = 1002;
        // The 20 % down payment works the same way: 20 % of 970 is 194 net.
        await SpeichernAsync(zweiter, auftrag.Id);
        Assert.Equal(291m, erster.SummeNetto);   // 30 % von 970 netto, der Rabatt nur einmal

        await using var db2 = daten.Oeffnen();
        var dienst = new BelegService(db2);
        var kontext = await dienst.AbschlagKontextAsync(await LadenAsync(zweiter.Id));
        Assert.NotNull(kontext);
        Assert.Equal(auftrag.Id, kontext.Auftrag?.Id);
        Assert.Equal([1001], kontext.Bisherige.Select(a => a.BelegNr));
        // The first down payment has no earlier down payments in its context.
        Assert.Empty((await dienst.AbschlagKontextAsync(await LadenAsync(erster.Id)))!.Bisherige);
        Assert.Equal(3, await dienst.NaechsteAbschlagNrAsync(auftrag.Id));

        // Schlussrechnung zum Auftrag zieht beide Abschläge ab
        var schluss = BelegService.Umwandeln(await LadenAsync(auftrag.Id), Belegart.Rechnung);
        schluss.BelegNr = 1003;
        schluss.IstSchlussrechnung = true;
        // The deductions are built from every down payment saved against the Auftrag, and both are
        // expected back after reload.
        schluss.Abzuege = BelegService.Abzuege(await dienst.AbschlaegeZuAsync(auftrag.Id));
        await SpeichernAsync(schluss, auftrag.Id);

        var geladen = await LadenAsync(schluss.Id);
        Assert.Equal([1001, 1002], geladen.Abzuege.OrderBy(a => a.BelegNr).Select(a => a.BelegNr));
        Assert.Equal(erster.SummeBrutto + zweiter.SummeBrutto, geladen.AbschlaegeBrutto);
        // The amount due is the gross total minus the gross of all deducted down payments.
        Assert.Equal(geladen.SummeBrutto - geladen.AbschlaegeBrutto, geladen.Zahlbetrag);

        var auswahl = await dienst.AbschlaegeFuerSchlussrechnungAsync(kunde.AdrNr, auftrag.Id, 0);
        // With 0 as the current final invoice, both down payments show as belonging to the
        // predecessor and as already deducted in BelegNr 1003.
        Assert.All(auswahl, a => Assert.Equal((true, 1003L), (a.ZumVorgaenger, a.AbgezogenIn!.Value)));
        // in der Schlussrechnung selbst zählen die eigenen Abzüge nicht als „schon abgezogen“
        Assert.All(await dienst.AbschlaegeFuerSchlussrechnungAsync(kunde.AdrNr, auftrag.Id, schluss.Id), a => Assert.Null(a.AbgezogenIn));
    }
}
