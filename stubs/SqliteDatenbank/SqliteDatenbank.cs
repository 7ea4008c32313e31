// Stand-in for SQL Server, which cannot run here: opens the project's own FakturaDbContext and
// MandantenDbContext on SQLite in memory (schema by EnsureCreated) and fills the rowversion
// columns as SQL Server does — a new value on every insert and on every update of the row.
// Text columns compare without regard to case (COLLATE NOCASE), like SQL Server's default
// collation that the program's queries rely on.
// Only for tests and helpers; the program keeps UseSqlServer, and T-SQL that the program sends
// (OUTPUT, TOP, ISNULL, SqlCommand) is not run on SQLite.
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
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
