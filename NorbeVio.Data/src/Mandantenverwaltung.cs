using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace NorbeVio.Data;

/// <summary>
/// Eintrag in der Mandantenverwaltung.
/// </summary>
public class MandantEintrag
{
    /// <summary>
    /// The number is assigned by hand (ValueGeneratedNever) and also serves as the primary key.
    /// </summary>
    public int Nr { get; set; }
    public string Name { get; set; } = "";
    public string Datenbank { get; set; } = "";
    public string? Server { get; set; }            // null = selber Server wie bei der Anmeldung
    public bool Aktiv { get; set; } = true;
    public string? Notiz { get; set; }
    public string? ImportQuelle { get; set; }
    public DateTime? ImportiertAm { get; set; }
    public DateTime AngelegtAm { get; set; } = DateTime.Now;
    public string? AngelegtVon { get; set; }
}

/// <summary>Lizenzeintrag der Installation.</summary>
public class LizenzEintrag
{
    /// <summary>
    /// The table holds a single row, and that row always has Id 1; this is why the database does
    /// not generate the value.
    /// </summary>
    public int Id { get; set; } = 1;              // genau eine Zeile
    public Guid Installation { get; set; }
    public string? Schluessel { get; set; }
    public DateTime TestBeginn { get; set; }
    public int Testtage { get; set; }
    public DateTime LetzterStart { get; set; }
    public DateTime? EingetragenAm { get; set; }
    public string? EingetragenVon { get; set; }
}

/// <summary>Eine offene Anmeldung eines Arbeitsplatzes.</summary>
public class ArbeitsplatzSitzung
{
    public Guid Id { get; set; }
    public string Computer { get; set; } = "";  // Arbeitsstation
    public string Benutzer { get; set; } = "";
    public DateTime Gestartet { get; set; }
    public DateTime LetzteMeldung { get; set; }
}

/// <summary>
/// Datenbank der Mandantenverwaltung: Mandanten, Lizenz und
/// Arbeitsplatz-Sitzungen.
/// </summary>
public class MandantenDbContext : DbContext
{
    public DbSet<MandantEintrag> Mandanten => Set<MandantEintrag>();
    public DbSet<LizenzEintrag> Lizenz => Set<LizenzEintrag>();
    public DbSet<ArbeitsplatzSitzung> Arbeitsplaetze => Set<ArbeitsplatzSitzung>();

    public MandantenDbContext(DbContextOptions<MandantenDbContext> options) : base(options) { }

    protected override void OnModelCreating(ModelBuilder m)
    {
        // ── Lizenz ──
        m.Entity<LizenzEintrag>(e =>
        {
            e.ToTable("Lizenz");
            // If this were left out, EF would treat Id as an identity column, and the fixed value
            // 1 could not be inserted.
            e.Property(x => x.Id).ValueGeneratedNever();
            e.Property(x => x.EingetragenVon).HasMaxLength(100);
        });

        m.Entity<ArbeitsplatzSitzung>(e =>
        {
            e.ToTable("Arbeitsplatz");
            e.Property(x => x.Computer).HasMaxLength(100);
            e.Property(x => x.Benutzer).HasMaxLength(100);
        });

        // ── Mandantenverwaltung ──
        m.Entity<MandantEintrag>(e =>
        {
            e.ToTable("Mandant");
            e.HasKey(x => x.Nr);
            e.Property(x => x.Nr).ValueGeneratedNever();  // von Hand vergeben

            e.Property(x => x.Name).HasMaxLength(100);
            e.Property(x => x.Datenbank).HasMaxLength(128);
            e.Property(x => x.Server).HasMaxLength(128);
            e.Property(x => x.Notiz).HasMaxLength(1000);
            e.Property(x => x.ImportQuelle).HasMaxLength(260);
            e.Property(x => x.AngelegtVon).HasMaxLength(100);

            // Each database may be registered for only one tenant per server. A null Server takes
            // part in this unique key as well, so it is not an unlimited wildcard.
            e.HasIndex(x => new { x.Server, x.Datenbank }).IsUnique();
        });
    }
}

public static class MandantenDb
{
    /// <summary>Datenbankname der Mandantenverwaltung.</summary>
    public const string Datenbankname = "NorbeVio-Mandanten";

    /// <summary>LocalDB (Entwicklung): Server „(localdb)\MSSQLLocalDB", keine Zugangs-
    /// daten (Trusted_Connection).</summary>
    public const string EntwicklungsVerbindung =
        @"Server=(localdb)\MSSQLLocalDB;Database=NorbeVio_Mandanten_Entwicklung;Trusted_Connection=True;TrustServerCertificate=True";

    public static MandantenDbContext Oeffnen(string connectionString)
        => new(new DbContextOptionsBuilder<MandantenDbContext>()
            .UseSqlServer(connectionString, sql =>
            {
                // Up to 3 retries with a wait of at most 3 seconds between them, covering short
                // network outages. User-initiated transactions then have to be run through the
                // execution strategy.
                sql.EnableRetryOnFailure(3, TimeSpan.FromSeconds(3), null);
            })
            .Options);

    /// <summary>Verbindungszeichenfolge eines Mandanten: gleiche Zugangsdaten wie
    /// die Verwaltung selbst, nur der andere Datenbankname – bzw. der Server
    /// aus <see cref="MandantEintrag.Server"/>, falls angegeben.</summary>
    public static string Verbindung(string zentrale, MandantEintrag m)
    {
        // Credentials and all other settings are copied from the central connection; only the
        // database name is replaced.
        var csb = new SqlConnectionStringBuilder(zentrale) { InitialCatalog = m.Datenbank };
        if (!string.IsNullOrWhiteSpace(m.Server))
            csb.DataSource = m.Server;
        return csb.ConnectionString;
    }

    /// <summary>Vorschlag für den Datenbank-Namen nach Nr. und Firmenname.</summary>
    public static string DatenbankVorschlag(int nr, string name)
    {
        // Only letters, digits, spaces and hyphens are kept, and then at most the first two words
        // are joined with "-" and cut to 40 characters. For example, nr 3 with "Müller & Söhne
        // GmbH" gives "RENDABEX-Faktura2-03-Müller-Söhne".
        var wort = new string(name.Where(c => char.IsLetterOrDigit(c) || c is ' ' or '-').ToArray()).Trim();
        wort = string.Join("-", wort.Split([' '], StringSplitOptions.RemoveEmptyEntries).Take(2));
        if (wort.Length > 40) wort = wort[..40];
        return $"RENDABEX-Faktura2-{nr:00}" + (wort.Length > 0 ? "-" + wort : "");
    }
}

/// <summary>
/// Used only by the EF tooling, and always against the LocalDB development database.
/// </summary>
public class MandantenDesignTimeFactory : IDesignTimeDbContextFactory<MandantenDbContext>
{
    public MandantenDbContext CreateDbContext(string[] args)
        => MandantenDb.Oeffnen(MandantenDb.EntwicklungsVerbindung);
}
