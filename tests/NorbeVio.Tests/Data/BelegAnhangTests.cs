/*
 * Runs BelegAnhangService end to end against a FakturaSqlite database and a temp folder unique to
 * each test instance. A fake PDF is filed twice into an archive under that folder, attached to two
 * Belege, listed for one Beleg and for both, and then one attachment is removed. Dispose closes
 * the database and deletes the folder recursively, archive copies included.
 */
using NorbeVio.Data;
using NorbeVio.Domain;
using NorbeVio.SqliteDatenbank;

namespace NorbeVio.Tests.Data;

/// <summary>Anhänge eines Belegs: ablegen, speichern, auflisten, entfernen.</summary>
public class BelegAnhangTests : IDisposable
{
    private readonly FakturaSqlite daten = new();
    /// <summary>
    /// The Guid in "N" format (32 hex digits, no hyphens) keeps parallel test runs from sharing a
    /// folder.
    /// </summary>
    private readonly string ordner = Path.Combine(Path.GetTempPath(), $"anhaenge-{Guid.NewGuid():N}");

    public void Dispose()
    {
        daten.Dispose();
        if (Directory.Exists(ordner)) Directory.Delete(ordner, true);
    }

    [Fact]
    public async Task Anhang_Ablegen_Speichern_Auflisten_Entfernen()
    {
        Directory.CreateDirectory(ordner);
        var scan = Path.Combine(ordner, "scan.pdf");
        // Only a PDF header is needed. Ablegen is called twice with this same source, so the first
        // call must leave the file in place.
        File.WriteAllText(scan, "%PDF-1.4");
        var ablage = Path.Combine(ordner, "Ablage");

        await using var db = daten.Oeffnen(1);
        var beleg = new Beleg { Belegart = Belegart.Rechnung, BelegNr = 1, Name1 = "Müller" };
        var zweiter = new Beleg { Belegart = Belegart.Rechnung, BelegNr = 2, Name1 = "Müller" };
        db.Belege.AddRange(beleg, zweiter);
        // Saving first gives both Belege the Ids that SpeichernAsync and LadenAsync use below.
        await db.SaveChangesAsync();

        // derselbe Scan zweimal abgelegt: die Kopie bekommt einen freien Namen im Jahresordner
        var pfad1 = BelegAnhangService.Ablegen(scan, ablage, new DateTime(2026, 6, 1));
        var pfad2 = BelegAnhangService.Ablegen(scan, ablage, new DateTime(2026, 6, 1));
        Assert.Equal(Path.Combine(ablage, "2026", "scan.pdf"), pfad1);
        Assert.Equal(Path.Combine(ablage, "2026", "scan (2).pdf"), pfad2);

        var dienst = new BelegAnhangService(db);
        await dienst.SpeichernAsync(beleg.Id, [new BelegAnhang { Pfad = pfad1, Bemerkung = "Lieferantenrechnung" }, new BelegAnhang { Pfad = pfad2 }]);
        // The second Beleg gets the first path in upper case. The count of 2 below, not 3, shows
        // paths are compared without regard to case.
        await dienst.SpeichernAsync(zweiter.Id, [new BelegAnhang { Pfad = pfad1.ToUpperInvariant() }]);

        var liste = await dienst.LadenAsync(beleg.Id);
        // Attachments come back in the order they were saved, and the Bemerkung stays with its own
        // entry.
        Assert.Equal([pfad1, pfad2], liste.Select(a => a.Pfad));
        Assert.Equal("Lieferantenrechnung", liste[0].Bemerkung);
        // über mehrere Belege zählt dieselbe Datei nur einmal
        Assert.Equal(2, (await dienst.LadenAsync([beleg.Id, zweiter.Id])).Count);

        // The entry is removed by its attachment Id, not by path, so only pfad2 is left on the
        // first Beleg.
        await dienst.EntfernenAsync(liste[0].Id);
        Assert.Equal([pfad2], (await dienst.LadenAsync(beleg.Id)).Select(a => a.Pfad));
    }
}
