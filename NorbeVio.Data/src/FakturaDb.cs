using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace NorbeVio.Data;

public static class FakturaDb
{
    /// <summary>LocalDB für die Entwicklung.</summary>
    public const string EntwicklungsVerbindung =
        @"Server=(localdb)\MSSQLLocalDB;Database=NorbeVio_Entwicklung;Trusted_Connection=True;TrustServerCertificate=True";

    public static DbContextOptions<FakturaDbContext> Optionen(string connectionString)
        => new DbContextOptionsBuilder<FakturaDbContext>()
            .UseSqlServer(connectionString, sql =>
            {
                // The command timeout is 300 seconds, which leaves room for long-running commands
                // on large tenant databases.
                sql.CommandTimeout(300);
                // With retries turned on, explicit transactions have to run inside the execution
                // strategy, or EF will throw.
                sql.EnableRetryOnFailure(3, TimeSpan.FromSeconds(3), null);  // kurzer Aussetzer im lokalen Netz
            })
            .Options;

    /// <summary>Verbindung zu einer (Ziel-)Datenbank, optional mit Benutzer-Nr.</summary>
    public static FakturaDbContext Oeffnen(string connectionString, int? benutzerNr = null)
        => new(Optionen(connectionString)) { BenutzerNr = benutzerNr };
}

/// <summary>
/// Für die Entwicklungswerkzeuge (dotnet ef …): nutzt die LocalDB.
/// </summary>
public class DesignTimeFactory : IDesignTimeDbContextFactory<FakturaDbContext>
{
    /// <summary>
    /// Only the EF tooling calls this, so no user number is set.
    /// </summary>
    public FakturaDbContext CreateDbContext(string[] args)
        => FakturaDb.Oeffnen(FakturaDb.EntwicklungsVerbindung);
}
