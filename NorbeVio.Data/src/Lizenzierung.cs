using System.Data;
using NorbeVio.Data;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.Data;

/// <summary>
/// Welche Fassung der Software läuft.
/// </summary>
public enum LizenzArt
{
    /// <summary>Die Demoversion (Testzeit abgelaufen, keine gültige Lizenz).</summary>
    Demo,

    /// <summary>Die Testversion mit voller Funktion bis zum Ende der Testzeit.</summary>
    Test,

    /// <summary>Eine gültige Lizenz ist eingetragen.</summary>
    Lizenziert
}

/// <summary>
/// Der Lizenzstatus einer Installation.
/// </summary>
/// <param name="Art">Welche Fassung der Software läuft.</param>
/// <param name="Installation">Die ID dieser Installation.</param>
/// <param name="Lizenz">Die eingetragene Lizenz bei <see cref="LizenzArt.Lizenziert"/>.</param>
/// <param name="TageRest">Die Restlaufzeit der Testversion in Tagen.</param>
/// <param name="Uebergang">Ob die verlängerte Frist (Übergangsfrist) gilt.</param>
/// <param name="Hinweis">Ein Hinweis, warum ein eingetragener Schlüssel trotzdem nicht angerechnet werden konnte.</param>
public sealed record LizenzStatus(LizenzArt Art, Guid Installation, LizenzDaten? Lizenz,
    int TageRest, bool Uebergang, string? Hinweis)
{
    /// <summary>Ob die Demoversion läuft.</summary>
    public bool IstDemo => Art == LizenzArt.Demo;

    /// <summary>Der Kurztext zum Status (leer bei einer Lizenz).</summary>
    public string Kurztext => Art switch
    {
        LizenzArt.Lizenziert => "",
        LizenzArt.Test => Uebergang
            ? $"Übergangsfrist – noch {TageRest} {(TageRest == 1 ? "Tag" : "Tage")}"
            : $"Testversion – noch {TageRest} {(TageRest == 1 ? "Tag" : "Tage")}",
        _ => "Demoversion"
    };

    /// <summary>Der Status, wenn keine zentrale Mandantenliste konfiguriert ist.</summary>
    public static LizenzStatus OhneMandantenliste => new(LizenzArt.Demo, Guid.Empty, null, 0, false,
        "Ohne zentrale Mandantenliste (appsettings „Zentrale“) kann keine Lizenz eingetragen werden.");
}

/// <summary>
/// Ein aktiver Arbeitsplatz an der zentralen Mandantenliste.
/// </summary>
public sealed record ArbeitsplatzInfo(string Computer, string Benutzer, DateTime Gestartet);

/// <summary>
/// Das Ergebnis der Anmeldung am Arbeitsplatz-Zähler.
/// </summary>
public sealed record ArbeitsplatzAnmeldung(bool Erlaubt, IReadOnlyList<ArbeitsplatzInfo> Belegt);

/// <summary>
/// Die Lizenzlogik: Eine <b>Testversion</b> mit begrenzter Laufzeit, danach die <b>Demoversion</b>; ein eingetragener
/// Lizenzschlüssel lizenziert die Installation. Dazu kommt der Zähler der Arbeitsplätze an der zentralen Mandantenliste.
/// </summary>
public static class Lizenzierung
{
    /// <summary>Die Laufzeit der Testversion in Tagen.</summary>
    public const int Testtage = 30;

    /// <summary>Die verlängerte Laufzeit in Tagen (Übergangsfrist).</summary>
    public const int Uebergangstage = 60;

    /// <summary>Die Zahl der Belege je Art im Demobetrieb.</summary>
    public const int DemoBelegeJeArt = 20;

    /// <summary>
    /// Nach so vielen Minuten ohne Meldung gilt ein Arbeitsplatz nicht mehr als aktiv.
    /// </summary>
    public const int ArbeitsplatzMinuten = 6;

    /// <summary>
    /// Den Lizenzstatus der lokalen Datenbank prüfen. Die Testzeit beginnt mit dem ersten Lauf.
    /// </summary>
    public static async Task<LizenzStatus> PruefenAsync(MandantenDbContext db, string? oeffentlich = null,
        DateTime? jetzt = null, CancellationToken ct = default)
    {
        var heute = jetzt ?? DateTime.Now;
        var e = await EintragAsync(db, heute, ct);

        // Zurückgestellte Uhr bricht nichts: kein Minus, nur der letzte bekannte Stand.
        var zurueckgestellt = heute < e.LetzterStart.AddDays(-1);
        // LetzterStart only ever moves forward, so a clock set back later is still measured
        // against the latest time seen.
        if (heute > e.LetzterStart)
        {
            e.LetzterStart = heute;
            await db.SaveChangesAsync(ct);
        }

        string? hinweis = null;
        if (!string.IsNullOrWhiteSpace(e.Schluessel))
        {
            try
            {
                var lizenz = LizenzSchluessel.Lesen(e.Schluessel, oeffentlich);
                // A general key is accepted for any installation; any other key must carry this
                // installation's ID.
                if (lizenz.Installation == e.Installation || lizenz.IstGeneralschluessel)
                    return new LizenzStatus(LizenzArt.Lizenziert, e.Installation, lizenz, 0, false, null);
                hinweis = "Die eingetragene Lizenz gehört zu einer anderen Installation.";
            }
            catch (LizenzFehler fehler)
            {
                // A key that cannot be read does not throw here. The installation falls back to
                // the test or demo result, and the reason goes into the hint.
                hinweis = fehler.Message;
            }
        }

        // The remaining days count calendar dates, not hours: with 30 test days, a start on the
        // 1st and today the 11th, the rest is 30 - 10 = 20. If the clock went back more than a
        // day, the rest is 0 and the status falls to demo until the clock catches up.
        var rest = zurueckgestellt ? 0 : Math.Max(0,
            e.Testtage - (int)(heute.Date - e.TestBeginn.Date).TotalDays);
        // The grace period is recognised only by a stored term longer than the normal 30 days.
        // Changing either constant changes which installations report it.
        var uebergang = e.Testtage > Testtage;
        return rest > 0
            ? new LizenzStatus(LizenzArt.Test, e.Installation, null, rest, uebergang, hinweis)
            : new LizenzStatus(LizenzArt.Demo, e.Installation, null, 0, uebergang, hinweis);
    }

    /// <summary>
    /// Einen Lizenzschlüssel übernehmen. Der Schlüssel wird gelesen und muss zu dieser Installation gehören
    /// (oder ein Generalschlüssel sein); dann wird er mit Zeitpunkt und Benutzer eingetragen.
    /// </summary>
    public static async Task<LizenzDaten> EintragenAsync(MandantenDbContext db, string schluessel, string? benutzer,
        string? oeffentlich = null, CancellationToken ct = default)
    {
        var lizenz = LizenzSchluessel.Lesen(schluessel, oeffentlich);
        var e = await EintragAsync(db, DateTime.Now, ct);
        if (lizenz.Installation != e.Installation && !lizenz.IstGeneralschluessel)
            throw new LizenzFehler($"Diese Lizenz wurde für eine andere Installation ausgestellt ({lizenz.Installation}). " +
                $"Die Installations-ID hier ist {e.Installation}.");

        // The key is checked in the form passed in but stored trimmed.
        e.Schluessel = schluessel.Trim();
        e.EingetragenAm = DateTime.Now;
        // The user name is cut to 100 characters, the same limit Kurz applies to the workstation
        // columns.
        e.EingetragenVon = benutzer?.Length > 100 ? benutzer[..100] : benutzer;
        await db.SaveChangesAsync(ct);
        return lizenz;
    }

    /// <summary>
    /// Der Lizenzeintrag aus der Datenbank. Beim allerersten Lauf wird er mit neuer Installations-ID angelegt und die Testzeit beginnt.
    /// </summary>
    private static async Task<LizenzEintrag> EintragAsync(MandantenDbContext db, DateTime heute, CancellationToken ct)
    {
        // The licence entry is a single row with Id 1. Every caller reads and writes that row.
        var vorhanden = await db.Lizenz.FirstOrDefaultAsync(x => x.Id == 1, ct);
        if (vorhanden is not null)
            return vorhanden;

        // Gibt es schon Mandanten, die älter als zwei Tage sind, war die Datenbank schon in Gebrauch –
        // dann gilt die verlängerte Frist.
        var uebergang = await db.Mandanten.AnyAsync(m => m.AngelegtAm < heute.AddDays(-2), ct);
        var neu = new LizenzEintrag
        {
            Id = 1,
            Installation = Guid.NewGuid(),
            TestBeginn = heute,
            Testtage = uebergang ? Uebergangstage : Testtage,
            LetzterStart = heute
        };
        db.Lizenz.Add(neu);
        try
        {
            await db.SaveChangesAsync(ct);
            return neu;
        }
        catch (DbUpdateException)
        {
            // Ein paralleler Start war schneller – dessen Zeile gilt.
            db.ChangeTracker.Clear();
            // After Clear the failed insert is no longer tracked, so this reads the row that the
            // other start saved.
            return await db.Lizenz.FirstAsync(x => x.Id == 1, ct);
        }
    }

    /// <summary>
    /// Meldet einen Arbeitsplatz an der zentralen Mandantenliste an. Zuvor werden Arbeitsplätze entfernt, die sich länger nicht
    /// gemeldet haben. Belegt die Anmeldung einen <b>neuen</b> Arbeitsplatz (Rechner und Benutzer) und ist die Zahl der Plätze
    /// schon erreicht, ist <see cref="ArbeitsplatzAnmeldung.Erlaubt"/> = <b>false</b>.
    /// </summary>
    public static async Task<ArbeitsplatzAnmeldung> AnmeldenAsync(string zentrale, Guid sitzung, string computer,
        string benutzer, int plaetze, CancellationToken ct = default)
    {
        await using var cn = new SqlConnection(zentrale);
        await cn.OpenAsync(ct);

        // Stale sessions are removed first so that workstations without a report for 6 minutes
        // free their seat before counting.
        await AusfuehrenAsync(cn, $"DELETE FROM dbo.Arbeitsplatz WHERE LetzteMeldung < DATEADD(minute, -{ArbeitsplatzMinuten}, SYSDATETIME())", ct);
        var aktiv = await AktiveAsync(cn, ct);

        // Ein aktiver Eintrag desselben Benutzers auf demselben Rechner belegt keinen weiteren Platz.
        var neu = aktiv.Any(a => Gleich(a.Computer, computer) && Gleich(a.Benutzer, benutzer));
        // Seats are distinct computer and user pairs, ignoring case, so several sessions of one
        // user on one machine count once. With 0 seats, only a pair already active can sign on.
        var belegt = aktiv.Select(a => (Rechner: a.Computer.ToUpperInvariant(), a.Benutzer.ToUpperInvariant())).Distinct().Count();
        // The check and the insert below are separate statements. The limit is only as exact as
        // the timing between concurrent sign-ons allows.
        if (!neu && belegt >= plaetze)
            return new ArbeitsplatzAnmeldung(false, aktiv);

        // Each session gets its own row keyed by its ID. An ID already present would make this
        // insert fail.
        await using var cmd = new SqlCommand(
            "INSERT INTO dbo.Arbeitsplatz (Id, Computer, Benutzer, Gestartet, LetzteMeldung)" +
            " VALUES (@id, @c, @b, SYSDATETIME(), SYSDATETIME())", cn);
        cmd.Parameters.AddWithValue("@id", sitzung);
        cmd.Parameters.AddWithValue("@c", Kurz(computer));
        cmd.Parameters.AddWithValue("@b", Kurz(benutzer));
        await cmd.ExecuteNonQueryAsync(ct);
        // The list returned is the state before this insert, so it does not contain the new
        // session.
        return new ArbeitsplatzAnmeldung(true, aktiv);
    }

    /// <summary>Meldet eine bestehende Sitzung; fehlt ihr Datensatz, wird sie <b>neu angelegt</b>.</summary>
    public static async Task MeldenAsync(string zentrale, Guid sitzung, string computer, string benutzer,
        CancellationToken ct = default)
    {
        await using var cn = new SqlConnection(zentrale);
        await cn.OpenAsync(ct);
        await using var cmd = new SqlCommand(
            "UPDATE dbo.Arbeitsplatz SET LetzteMeldung = SYSDATETIME() WHERE Id = @id;" +
            " IF @@ROWCOUNT = 0 INSERT INTO dbo.Arbeitsplatz (Id, Computer, Benutzer, Gestartet, LetzteMeldung)" +
            " VALUES (@id, @c, @b, SYSDATETIME(), SYSDATETIME())", cn);
        cmd.Parameters.AddWithValue("@id", sitzung);
        cmd.Parameters.AddWithValue("@c", Kurz(computer));
        cmd.Parameters.AddWithValue("@b", Kurz(benutzer));
        await cmd.ExecuteNonQueryAsync(ct);
    }

    /// <summary>
    /// Meldet die Sitzung ab und löscht ihren Datensatz.
    /// </summary>
    public static async Task AbmeldenAsync(string zentrale, Guid sitzung,
        CancellationToken ct = default)
    {
        await using var cn = new SqlConnection(zentrale);
        await cn.OpenAsync(ct);
        await using var cmd = new SqlCommand("DELETE FROM dbo.Arbeitsplatz WHERE Id = @id", cn);
        cmd.Parameters.AddWithValue("@id", sitzung);
        await cmd.ExecuteNonQueryAsync(ct);
    }

    /// <summary>
    /// Die Arbeitsplätze, die sich an der zentralen Datenbank <b>innerhalb von 6 Minuten</b> gemeldet haben.
    /// </summary>
    public static async Task<IReadOnlyList<ArbeitsplatzInfo>> AktiveAsync(string zentrale, CancellationToken ct = default)
    {
        await using var cn = new SqlConnection(zentrale);
        await cn.OpenAsync(ct);
        return await AktiveAsync(cn, ct);
    }

    private static async Task<List<ArbeitsplatzInfo>> AktiveAsync(SqlConnection cn, CancellationToken ct)
    {
        var liste = new List<ArbeitsplatzInfo>();
        await using var cmd = new SqlCommand(
            $"SELECT Computer, Benutzer, MIN(Gestartet) FROM dbo.Arbeitsplatz WHERE LetzteMeldung >= DATEADD(minute, -{ArbeitsplatzMinuten}, SYSDATETIME()) " +
            "GROUP BY Computer, Benutzer ORDER BY MIN(Gestartet)", cn);
        await using var r = await cmd.ExecuteReaderAsync(ct);
        while (await r.ReadAsync(ct))
            liste.Add(new ArbeitsplatzInfo(r.GetString(0), r.GetString(1), r.GetDateTime(2)));
        return liste;
    }

    private static async Task AusfuehrenAsync(SqlConnection cn, string sql, CancellationToken ct)
    {
        await using var cmd = new SqlCommand(sql, cn);
        await cmd.ExecuteNonQueryAsync(ct);
    }

    private static bool Gleich(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Values are cut to 100 characters. Comparisons in AnmeldenAsync use the full strings.
    /// </summary>
    private static string Kurz(string s) => s.Length <= 100 ? s : s[..100];
}
