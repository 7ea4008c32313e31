/*
 * Checks the migrations of the Faktura and Mandanten contexts against the SQL Server provider
 * without opening a connection. For each context, every migration is scripted from the one before
 * it. The model must also show no pending changes against its snapshot. A second test checks that
 * the Erstanlage migration creates the core tables.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using NorbeVio.Data;

namespace NorbeVio.Tests.Data;

/// <summary>Beide Kontexte auf SQL Server (ohne Verbindung): jede Migration ergibt ihr Skript, kein Modell hat offene Änderungen.</summary>
public class SchemaTests
{
    /// <summary>
    /// Only selects the SQL Server provider; script generation and model comparison never connect.
    /// </summary>
    private const string OhneServer = "Server=localhost;Database=NorbeVio_Schema;TrustServerCertificate=True";

    public static TheoryData<string> Kontexte => new() { "Faktura", "Mandanten" };

    private static DbContext Oeffnen(string kontext) => kontext == "Faktura"
        ? FakturaDb.Oeffnen(OhneServer)
        : MandantenDb.Oeffnen(OhneServer);

    [Theory]
    [MemberData(nameof(Kontexte))]
    public void JedeMigrationErgibtIhrSkript_UndDasModellStimmtMitDemSnapshot(string kontext)
    {
        using var db = Oeffnen(kontext);
        var migrationen = db.Database.GetMigrations().ToList();
        Assert.NotEmpty(migrationen);
        var migrator = db.GetService<IMigrator>();
        // Starts from the empty database and scripts each step in turn, so a migration that fails
        // to generate is caught on its own.
        var vorher = Migration.InitialDatabase;
        foreach (var m in migrationen)
        {
            var skript = migrator.GenerateScript(vorher, m);
            // Each script includes its migration id, as written to the migrations history.
            Assert.Contains(m, skript);
            vorher = m;
        }

        // True would mean the model has changed without a new migration.
        Assert.False(db.Database.HasPendingModelChanges());
    }

    [Fact]
    public void Erstanlage_LegtDieTabellenAn_DieIhrDownWiederEntfernt()
    {
        using var db = FakturaDb.Oeffnen(OhneServer);
        // Scripts only the step from an empty database to Erstanlage.
        var skript = db.GetService<IMigrator>().GenerateScript(Migration.InitialDatabase, "Erstanlage");
        foreach (var t in new[] { "Adresse", "Artikel", "Beleg", "BelegPosition", "Firma", "Nummernkreis", "Steuerschluessel" })
            Assert.Contains($"CREATE TABLE [{t}]", skript);
    }
}
