// Stand-in for SQL Server, which cannot run here: opens the project's own FakturaDbContext and
// MandantenDbContext on SQLite in memory (schema by EnsureCreated) and fills the rowversion
// columns as SQL Server does — a new value on every insert and on every update of the row.
// Text columns compare without regard to case (COLLATE NOCASE), like SQL Server's default
// collation that the program's queries rely on.
// The program's UPDATE … OUTPUT statements (Beleg numbers, stock bookings) run through
// TSqlUpdateOutput as SQL Server would run them.
// Only for tests and helpers; the program keeps UseSqlServer, and other T-SQL that the program
// sends (TOP, SqlCommand) is not run on SQLite.
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using NorbeVio.Data;

namespace NorbeVio.SqliteDatenbank;

/// <summary>Eine leere Firmendatenbank (FakturaDbContext) in SQLite im Speicher.</summary>
public sealed class FakturaSqlite : SqliteDatenbank<FakturaDbContext>
{
    public FakturaSqlite() : base(o => new FakturaDbContext(o)) { }

    /// <summary>Ein neuer Kontext auf dieser Datenbank, wie <see cref="FakturaDb.Oeffnen"/>.</summary>
    public FakturaDbContext Oeffnen(int? benutzerNr = null)
    {
        var db = Neu();
        db.BenutzerNr = benutzerNr;
        return db;
    }
}

/// <summary>Eine leere Mandantenverwaltung (MandantenDbContext) in SQLite im Speicher.</summary>
public sealed class MandantenSqlite : SqliteDatenbank<MandantenDbContext>
{
    public MandantenSqlite() : base(o => new MandantenDbContext(o)) { }

    /// <summary>Ein neuer Kontext auf dieser Datenbank, wie <see cref="MandantenDb.Oeffnen"/>.</summary>
    public MandantenDbContext Oeffnen() => Neu();
}

/// <summary>
/// Eine Datenbank in SQLite im Speicher; sie lebt, solange <see cref="Verbindung"/> offen ist (bis Dispose).
/// </summary>
public abstract class SqliteDatenbank<T> : IDisposable where T : DbContext
{
    private readonly Func<DbContextOptions<T>, T> erzeugen;

    /// <summary>Die offene Verbindung; jeder Kontext dieser Datenbank nutzt sie.</summary>
    public SqliteConnection Verbindung { get; }

    /// <summary>Die Optionen, mit denen die Kontexte geöffnet werden.</summary>
    public DbContextOptions<T> Optionen { get; }

    protected SqliteDatenbank(Func<DbContextOptions<T>, T> erzeugen)
    {
        this.erzeugen = erzeugen;
        Verbindung = new SqliteConnection("Data Source=:memory:");
        Verbindung.Open();
        Optionen = new DbContextOptionsBuilder<T>()
            .UseSqlite(Verbindung)
            .AddInterceptors(new TSqlUpdateOutput())
            .ReplaceService<IModelCustomizer, RowversionAnpassung>()
            .Options;

        using var db = erzeugen(Optionen);
        db.Database.EnsureCreated();
        // rowversion: neuer Wert bei jeder Änderung der Zeile
        foreach (var (tabelle, spalte) in RowversionSpalten(db.Model))
            db.Database.ExecuteSqlRaw(
                $"CREATE TRIGGER \"{tabelle}_{spalte}\" AFTER UPDATE ON \"{tabelle}\" FOR EACH ROW " +
                $"BEGIN UPDATE \"{tabelle}\" SET \"{spalte}\" = randomblob(8) WHERE rowid = NEW.rowid; END");
    }

    /// <summary>Ein neuer Kontext auf dieser Datenbank.</summary>
    protected T Neu() => erzeugen(Optionen);

    public void Dispose() => Verbindung.Dispose();

    internal static IEnumerable<(string Tabelle, string Spalte)> RowversionSpalten(IModel model) =>
        from e in model.GetEntityTypes()
        from p in e.GetProperties()
        where IstRowversion(p) && e.GetTableName() is not null
        select (e.GetTableName()!, p.GetColumnName());

    internal static bool IstRowversion(IReadOnlyProperty p) =>
        p.ClrType == typeof(byte[]) && p.IsConcurrencyToken && p.ValueGenerated == ValueGenerated.OnAddOrUpdate;
}

/// <summary>
/// Vergleicht Texte ohne Groß-/Kleinschreibung wie SQL Server, gibt jeder rowversion-Spalte den Startwert beim Einfügen und meldet EF den Trigger, der sie bei jeder
/// Änderung neu setzt (damit EF den Wert danach nachliest).
/// </summary>
internal sealed class RowversionAnpassung : RelationalModelCustomizer
{
    public RowversionAnpassung(ModelCustomizerDependencies dependencies) : base(dependencies) { }

    public override void Customize(ModelBuilder modelBuilder, DbContext context)
    {
        base.Customize(modelBuilder, context);
        foreach (var p in modelBuilder.Model.GetEntityTypes().SelectMany(e => e.GetProperties()).Where(p => p.ClrType == typeof(string)))
            p.SetCollation("NOCASE");
        foreach (var e in modelBuilder.Model.GetEntityTypes().ToList())
            foreach (var p in e.GetProperties().Where(SqliteDatenbank<DbContext>.IstRowversion).ToList())
            {
                modelBuilder.Entity(e.Name).Property(p.Name).HasDefaultValueSql("randomblob(8)");
                modelBuilder.Entity(e.Name).ToTable(t => t.HasTrigger($"{e.GetTableName()}_{p.GetColumnName()}"));
            }
    }
}

/// <summary>
/// Führt <c>UPDATE t SET … OUTPUT liste WHERE …</c> auf SQLite aus wie SQL Server: die Werte der Liste werden
/// von den getroffenen Zeilen gelesen, vor dem UPDATE für <c>deleted.</c>, danach für <c>inserted.</c>,
/// mit denselben Parametern, und kommen als Ergebnis des Befehls zurück; <c>ISNULL</c> wird <c>IFNULL</c>.
/// </summary>
internal sealed partial class TSqlUpdateOutput : DbCommandInterceptor
{
    [GeneratedRegex(@"^\s*UPDATE\s+(?<tabelle>\w+)\s+SET\s+(?<set>.+?)\s+OUTPUT\s+(?<liste>.+?)\s+WHERE\s+(?<where>.+?)\s*$",
                    RegexOptions.Singleline | RegexOptions.IgnoreCase)]
    private static partial Regex UpdateOutput();

    public override InterceptionResult<DbDataReader> ReaderExecuting(DbCommand command, CommandEventData eventData,
                                                                     InterceptionResult<DbDataReader> result)
    {
        Umschreiben(command);
        return result;
    }

    public override ValueTask<InterceptionResult<DbDataReader>> ReaderExecutingAsync(DbCommand command, CommandEventData eventData,
                                                                                    InterceptionResult<DbDataReader> result,
                                                                                    CancellationToken cancellationToken = default)
    {
        Umschreiben(command);
        return ValueTask.FromResult(result);
    }

    // Ein Befehl aus mehreren Anweisungen: die Ausgabe landet in einer temporären Tabelle, die letzte Anweisung liest sie.
    private static void Umschreiben(DbCommand command)
    {
        var m = UpdateOutput().Match(command.CommandText.Replace("ISNULL(", "IFNULL(", StringComparison.OrdinalIgnoreCase));
        if (!m.Success) return;
        var liste   = m.Groups["liste"].Value;
        var vorher  = liste.Contains("deleted.", StringComparison.OrdinalIgnoreCase);
        var lesen   = $"CREATE TEMP TABLE update_output AS SELECT {Regex.Replace(liste, @"\b(deleted|inserted)\.", "", RegexOptions.IgnoreCase)} " +
                      $"FROM {m.Groups["tabelle"].Value} WHERE {m.Groups["where"].Value};";
        var update  = $"UPDATE {m.Groups["tabelle"].Value} SET {m.Groups["set"].Value} WHERE {m.Groups["where"].Value};";
        command.CommandText = "DROP TABLE IF EXISTS temp.update_output;" + (vorher ? lesen + update : update + lesen) +
                              "SELECT * FROM temp.update_output;";
    }
}
