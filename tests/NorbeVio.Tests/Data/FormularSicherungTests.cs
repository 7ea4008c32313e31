/*
 * Backs up a client's form data from one SQLite database to a file and restores it into a second
 * SQLite database, then checks what the restore counts, copies, skips and reports. The first test
 * seeds templates, images, FoxPro forms and assignments in the source. It writes them to a
 * temporary file with LesenAsync followed by SpeichernAsync, reloads the file with LadenAsync and
 * imports it twice with EinspielenAsync. The second test shows that LadenAsync rejects a ZIP
 * archive that lacks the backup's contents.
 */
using Microsoft.EntityFrameworkCore;
using NorbeVio.Data;
using NorbeVio.Domain;
using NorbeVio.SqliteDatenbank;

namespace NorbeVio.Tests.Data;

/// <summary>Formulare eines Mandanten sichern und in eine andere Datenbank einspielen.</summary>
public class FormularSicherungTests : IDisposable
{
    /// <summary>
    /// Two separate databases, so the restore can only see what went through the backup file; xUnit
    /// builds a new instance per test, so each test starts empty.
    /// </summary>
    private readonly FakturaSqlite quelle = new();
    private readonly FakturaSqlite ziel = new();
    /// <summary>
    /// A unique name in the temp folder with the backup's own extension, so parallel tests never
    /// share a file.
    /// </summary>
    private readonly string datei = Path.Combine(Path.GetTempPath(), $"formulare-{Guid.NewGuid():N}{FormularSicherung.Endung}");

    /// <summary>
    /// File.Delete does not throw when the file was never written, so this is safe for a test that
    /// fails before saving.
    /// </summary>
    public void Dispose()
    {
        quelle.Dispose();
        ziel.Dispose();
        File.Delete(datei);
    }

    [Fact]
    public async Task Sichern_UndInAndereDatenbankEinspielen()
    {
        await using (var db = quelle.Oeffnen())
        {
            // The invoice template points to a background PDF that does not exist; the restore is
            // expected to report it in FehlendeHintergruende rather than fail.
            db.Formularvorlagen.AddRange(
                new Formularvorlage { Belegart = Belegart.Rechnung, Name = "Rechnung neu", Inhalt = """{"Hintergrund":"Eigenes","HintergrundPfad":"/nirgends/briefpapier.pdf"}""" },
                new Formularvorlage { Belegart = Belegart.Angebot, Name = "Angebot", Inhalt = "{}", AnzahlKopie = 2 });
            db.FormularBilder.Add(new FormularBild { Name = "Logo", Daten = [1, 2, 3] });
            db.Formulare.Add(new Formular { Name = "RECHNUNG", Frx = [4, 5] });
            // One standard assignment without AdrNr and one tied to customer 10001; only the first
            // is expected in the target.
            db.FormularZuordnungen.AddRange(
                new FormularZuordnung { Belegart = Belegart.Rechnung, Reihenfolge = 1, Formular = "Rechnung neu", Exemplare = 2 },
                new FormularZuordnung { Belegart = Belegart.Rechnung, AdrNr = 10001, Formular = "Sonder" });
            await db.SaveChangesAsync();
            // LesenAsync collects the package under the client name "Mandant A", which LadenAsync
            // later returns as paket.Mandant.
            await FormularSicherung.SpeichernAsync(await FormularSicherung.LesenAsync(db, "Mandant A"), datei);
        }

        // im Ziel steht schon eine aktive Rechnungsvorlage
        await using (var db = ziel.Oeffnen())
        {
            // An active invoice template named "Alt" already exists, so the imported invoice
            // template takes over and "Alt" must end up inactive.
            db.Formularvorlagen.Add(new Formularvorlage { Belegart = Belegart.Rechnung, Name = "Alt" });
            await db.SaveChangesAsync();
        }

        var paket = await FormularSicherung.LadenAsync(datei);
        Assert.Equal("Mandant A", paket.Mandant);
        FormularEinspielErgebnis ergebnis;
        await using (var db = ziel.Oeffnen())
            ergebnis = await FormularSicherung.EinspielenAsync(db, paket, ersetzen: false);

        // Expected: 2 new templates, none replaced or skipped, 1 image, 1 FoxPro form and 1
        // assignment (the customer-specific one is left out).
        Assert.Equal((2, 0, 0, 1, 1, 1), (ergebnis.VorlagenNeu, ergebnis.VorlagenErsetzt, ergebnis.VorlagenUebersprungen,
            ergebnis.Bilder, ergebnis.FoxProFormulare, ergebnis.Zuordnungen));
        // Missing backgrounds are reported as "template name: path".
        Assert.Equal(["Rechnung neu: /nirgends/briefpapier.pdf"], ergebnis.FehlendeHintergruende);
        await using (var db = ziel.Oeffnen())
        {
            var vorlagen = await db.Formularvorlagen.OrderBy(v => v.Name).ToListAsync();
            // Sorted by name, so index 2 below is "Rechnung neu".
            Assert.Equal([("Alt", false), ("Angebot", true), ("Rechnung neu", true)], vorlagen.Select(v => (v.Name, v.Aktiv)));
            Assert.StartsWith("eingespielt aus Mandant A", vorlagen[2].Herkunft);
            Assert.Equal([1, 2, 3], (await db.FormularBilder.SingleAsync()).Daten);
            // nur die Standardreihenfolge wird übertragen, keine kundenbezogene Zuordnung
            Assert.Equal([("Rechnung neu", (byte)2)], (await db.FormularZuordnungen.ToListAsync()).Select(z => (z.Formular, z.Exemplare)));
        }

        // ein zweites Einspielen ohne Ersetzen lässt alles stehen
        await using (var db = ziel.Oeffnen())
            ergebnis = await FormularSicherung.EinspielenAsync(db, paket, ersetzen: false);
        // With ersetzen false, both templates already exist by name and are skipped; images, forms
        // and assignments are expected to add nothing on the second run.
        Assert.Equal((0, 0, 2, 0, 0, 0), (ergebnis.VorlagenNeu, ergebnis.VorlagenErsetzt, ergebnis.VorlagenUebersprungen,
            ergebnis.Bilder, ergebnis.FoxProFormulare, ergebnis.Zuordnungen));
    }

    [Fact]
    public async Task Laden_EinerFremdenZipDatei_WirdAbgewiesen()
    {
        // A valid ZIP whose only entry is unrelated text, so the rejection must come from the
        // missing contents and not from a broken archive.
        await using (var zip = new System.IO.Compression.ZipArchive(File.Create(datei), System.IO.Compression.ZipArchiveMode.Create))
            zip.CreateEntry("anderes.txt");
        await Assert.ThrowsAsync<InvalidDataException>(() => FormularSicherung.LadenAsync(datei));
    }
}
