/*
 * Tests backing up and restoring a client database. MandantSicherung.SichernAsync writes a zip
 * archive with the manifest sicherung.json, InfoLesenAsync reads the manifest back, and
 * ZurueckspielenAsync loads the data into another database. Every database is a fresh
 * FakturaSqlite marked as fully migrated and kept in _datenbanken. These databases are disposed
 * together with the temporary archive in Dispose.
 */
using System.IO.Compression;
using System.Text.Json.Nodes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using NorbeVio.Data;
using NorbeVio.Domain;
using NorbeVio.SqliteDatenbank;

namespace NorbeVio.Tests.Mandanten;

public sealed class MandantSicherungTests : IDisposable
{
    /// <summary>
    /// A GUID in format N keeps parallel test runs from sharing the archive path.
    /// </summary>
    private readonly string _datei = Path.Combine(Path.GetTempPath(), $"mandant-{Guid.NewGuid():N}{MandantSicherung.Endung}");
    /// <summary>
    /// These values must come back unchanged in the manifest, umlauts and the ampersand included.
    /// </summary>
    private readonly MandantEintrag _mandant = new() { Nr = 3, Name = "Müller & Söhne", Datenbank = "RENDABEX-Faktura2-03-Müller-Söhne" };

    private readonly List<FakturaSqlite> _datenbanken = [];

    public void Dispose()
    {
        File.Delete(_datei);
        _datenbanken.ForEach(d => d.Dispose());
    }

    /// <summary>
    /// Mandanten-Datenbank auf dem SQLite-Ersatz, als sei sie mit allen Migrationen dieses Programms angelegt.
    /// Das SQLite-Modell weicht stets vom Modellstand der (SQL-Server-)Migrationen ab; die Warnung dazu
    /// würde das Migrieren auf den schon erreichten Stand abbrechen.
    /// </summary>
    private FakturaDbContext Mandant()
    {
        var sqlite = new FakturaSqlite();
        _datenbanken.Add(sqlite);
        var db = new FakturaDbContext(new DbContextOptionsBuilder<FakturaDbContext>(sqlite.Optionen)
            .ConfigureWarnings(w => w.Ignore(RelationalEventId.PendingModelChangesWarning)).Options);
        var historie = db.GetService<IHistoryRepository>();
        // Creates the migrations history table if it is missing.
        db.Database.ExecuteSqlRaw(historie.GetCreateIfNotExistsScript());
        foreach (var m in db.Database.GetMigrations())
            db.Database.ExecuteSqlRaw(historie.GetInsertScript(new HistoryRow(m, "10.0")));
        return db;
    }

    private FakturaDbContext MandantMitBelegen()
    {
        var db = Mandant();
        db.Adressen.Add(new Adresse { AdrNr = 10001, Name1 = "Bauhof Süd GmbH" });
        db.Belege.Add(new Beleg
        {
            Belegart = Belegart.Rechnung, BelegNr = 2026001, AdrNr = 10001, Name1 = "Bauhof Süd GmbH",
            Belegdatum = new DateTime(2026, 3, 31, 14, 5, 9), Rabatt1Proz = 2.5m,
            Positionen = [new BelegPosition { PosNr = 1, ArtText = "Schalung", Menge = 12.75m, Einzelpreis = 1234.56m }],
        });
        // A second receipt without positions gives a Beleg row count of 2 and BelegNr 17 ahead of
        // 2026001 when sorted.
        db.Belege.Add(new Beleg { Belegart = Belegart.Angebot, BelegNr = 17, AdrNr = 10001, Belegdatum = new DateTime(2026, 1, 2) });
        db.SaveChanges();
        return db;
    }

    [Fact]
    public async Task Sicherung_mit_Belegen_wird_in_einen_anderen_Mandanten_zurueckgespielt()
    {
        // The source context is disposed before restoring, so the archive is complete and closed.
        await using (var quelle = MandantMitBelegen())
            await MandantSicherung.SichernAsync(quelle, _mandant, _datei, "2.4.1");

        await using var ziel = Mandant();
        await MandantSicherung.ZurueckspielenAsync(ziel, _datei);

        var belege = await ziel.Belege.AsNoTracking().Include(b => b.Positionen).OrderBy(b => b.BelegNr).ToListAsync();
        Assert.Equal([17, 2026001], belege.Select(b => b.BelegNr));
        var re = belege[1];
        Assert.Equal(Belegart.Rechnung, re.Belegart);
        // The time of day, seconds included, must survive the round trip.
        Assert.Equal(new DateTime(2026, 3, 31, 14, 5, 9), re.Belegdatum);
        Assert.Equal(2.5m, re.Rabatt1Proz);
        var pos = Assert.Single(re.Positionen);
        Assert.Equal((12.75m, 1234.56m, "Schalung"), (pos.Menge, pos.Einzelpreis, pos.ArtText));
        Assert.Equal("Bauhof Süd GmbH", (await ziel.Adressen.SingleAsync()).Name1);
        // Die Vorgaben, die schon das Schema anlegt, stehen danach genau einmal da.
        Assert.Equal(7, await ziel.Belegarten.CountAsync());
    }

    [Fact]
    public async Task Manifest_wird_aus_der_Sicherung_gelesen()
    {
        // Set before the backup so the manifest carries the note.
        _mandant.Notiz = "vor dem Jahreswechsel";
        await using (var quelle = MandantMitBelegen())
            await MandantSicherung.SichernAsync(quelle, _mandant, _datei, "2.4.1");

        var info = await MandantSicherung.InfoLesenAsync(_datei);

        Assert.Equal((MandantSicherung.Format, "2.4.1", 3, "Müller & Söhne", "RENDABEX-Faktura2-03-Müller-Söhne", "vor dem Jahreswechsel"),
            (info.Format, info.Programmversion, info.MandantNr, info.MandantName, info.Datenbank, info.Notiz));
        await using var db = Mandant();
        // The manifest stores the newest migration the source database knows.
        Assert.Equal(db.Database.GetMigrations().Last(), info.Migration);
        var belege = info.Tabellen.Single(t => t.Name == "Beleg");
        Assert.Equal(2, belege.Zeilen);
        // Every backed-up column carries a non-empty type name.
        Assert.Contains(belege.Spalten, s => s.Name == "BelegNr" && s.Typ.Length > 0);
        Assert.Equal(1, info.Tabellen.Single(t => t.Name == "BelegPosition").Zeilen);
        // Adresse, Belege, Position und die sieben Belegarten und sechs Lieferbedingungen des Schemas.
        Assert.Equal(1 + 2 + 1 + 7 + 6, info.Zeilen);
        // Tabellen mit Fremdschlüsseln stehen nach den Tabellen, auf die sie zeigen.
        var namen = info.Tabellen.Select(t => t.Name).ToList();
        Assert.True(namen.IndexOf("Adresse") < namen.IndexOf("Beleg") && namen.IndexOf("Beleg") < namen.IndexOf("BelegPosition"));
    }

    [Fact]
    public async Task Sicherung_eines_neueren_Programms_wird_abgelehnt_und_aendert_nichts()
    {
        await using (var quelle = MandantMitBelegen())
            await MandantSicherung.SichernAsync(quelle, _mandant, _datei, "2.4.1");
        // Update mode rewrites the archive in place; the manifest is given a migration and program
        // version newer than this program.
        using (var zip = ZipFile.Open(_datei, ZipArchiveMode.Update))
        {
            var eintrag = zip.GetEntry("sicherung.json")!;
            JsonNode manifest;
            // The read stream is closed before the entry is deleted.
            using (var s = eintrag.Open()) manifest = JsonNode.Parse(s)!;
            manifest["Migration"] = "29991231000000_Zukunft";
            manifest["Programmversion"] = "9.0.0";
            // Replacing the entry instead of writing into it leaves no bytes of the old JSON
            // behind.
            eintrag.Delete();
            using var w = zip.CreateEntry("sicherung.json").Open();
            await w.WriteAsync(System.Text.Encoding.UTF8.GetBytes(manifest.ToJsonString()));
        }

        await using var ziel = Mandant();
        // The restore must refuse with InvalidDataException and name the unknown migration.
        var fehler = await Assert.ThrowsAsync<InvalidDataException>(() => MandantSicherung.ZurueckspielenAsync(ziel, _datei));

        Assert.Contains("29991231000000_Zukunft", fehler.Message);
        // The target database is checked afterwards and still has no receipts.
        Assert.False(await ziel.Belege.AnyAsync());
    }
}
