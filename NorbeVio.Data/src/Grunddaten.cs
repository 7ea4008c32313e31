using System.IO;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.Data;

/// <summary>
/// Einmalige Befüllung der standardisierten Grunddaten: Zahlungskonditionen, Währungen, Lieferbedingungen,
/// Mengeneinheiten, Steuerschlüssel, Banken.
/// </summary>
public static class Grunddaten
{
    public static readonly string[] Tabellen =
    {
        "Zahlungskondition", "Waehrung", "Lieferbedingung", "Mengeneinheit", "Steuerschluessel", "Banken",
    };

    /// <summary>Tabellen, die der Wawi-Import je Lauf neu aufbaut und deshalb gelöscht werden müssen.</summary>
    public static readonly string[] AusWawi =
    {
        "Zahlungskondition", "Waehrung", "Mengeneinheit", "Steuerschluessel",
    };

    public static string Anzeigename(string tabelle) => tabelle switch
    {
        "Zahlungskondition" => "Zahlungskonditionen",
        "Waehrung"          => "Währungen",
        "Lieferbedingung"   => "Lieferbedingungen",
        "Mengeneinheit"     => "Einheiten",
        "Steuerschluessel"  => "Steuerschlüssel",
        "Banken"            => "Banken",
        _ => tabelle,
    };

    public static string Skript()
    {
        using var s = typeof(Grunddaten).Assembly.GetManifestResourceStream("Grunddaten.sql")
            ?? throw new InvalidOperationException("Grunddaten.sql fehlt im Programm.");
        using var r = new StreamReader(s);
        return r.ReadToEnd();
    }

    /// <summary>
    /// Legt die Grunddaten an, sofern mindestens eine der Tabellen leer ist. Gibt die leeren Tabellen zurück.
    /// </summary>
    public static async Task<List<string>> AnlegenAsync(FakturaDbContext db, CancellationToken ct = default)
    {
        var cn = db.Database.GetDbConnection();
        // A connection opened here is closed again in finally; one that was already open is left
        // open for the caller.
        bool schliessen = cn.State != System.Data.ConnectionState.Open;
        if (schliessen) await cn.OpenAsync(ct);
        try
        {
            var leer = new List<string>();
            foreach (var t in Tabellen)
                if (await Wert(cn, "SELECT COUNT(*) FROM (SELECT TOP 1 1 AS x FROM [" + t + "]) a", ct) == 0)
                    leer.Add(t);

            // The script only runs when at least one table is empty; it is run as a whole, so it
            // must itself cope with tables that already hold data.
            if (leer.Count == 0) return leer;

            // Die GO-Zeilen sind ein Trennzeichen der Abfragewerkzeuge, kein T-SQL.
            foreach (var stueck in Regex.Split(Skript(), @"^\s*GO\s*$",
                                               RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                // Splitting yields blank pieces, for example after a trailing GO, which must not
                // be sent to the server.
                if (string.IsNullOrWhiteSpace(stueck)) continue;
                await using var cmd = cn.CreateCommand();
                cmd.CommandText = stueck;
                // Five minutes per batch, since the seed script can be large.
                cmd.CommandTimeout = 300;
                await cmd.ExecuteNonQueryAsync(ct);
            }
            return leer;
        }
        finally { if (schliessen) await cn.CloseAsync(); }
    }

    /// <summary>
    /// Entleert die Tabellen, die der Wawi-Import je Lauf neu aufbaut.
    /// </summary>
    public static async Task FuerImportLeerenAsync(FakturaDbContext db, CancellationToken ct = default)
    {
        // Table names come from the fixed list above, so the bracketed names are built from known
        // constants only.
        foreach (var t in AusWawi)
            await db.Database.ExecuteSqlRawAsync("DELETE FROM [" + t + "]", ct);
    }

    private static async Task<int> Wert(System.Data.Common.DbConnection cn, string sql, CancellationToken ct)
    {
        await using var cmd = cn.CreateCommand();
        cmd.CommandText = sql;
        return Convert.ToInt32(await cmd.ExecuteScalarAsync(ct));
    }
}
