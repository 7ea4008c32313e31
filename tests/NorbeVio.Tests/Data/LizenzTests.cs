/*
 * Tests the license check on the client-management database with an explicit "now" passed in, so
 * the test needs no real clock. The first check starts a 30-day trial with a new installation id,
 * and later checks count down the days. A clock set back before the last seen check gives Demo.
 * Existing clients make the check grant a 60-day transition period instead. EintragenAsync rejects
 * malformed keys and keys with a foreign signature. A foreign key written straight into the
 * database is ignored by the check, which reports it as a hint.
 */
using System.Text;
using Microsoft.EntityFrameworkCore;
using NorbeVio.Data;
using NorbeVio.SqliteDatenbank;

namespace NorbeVio.Tests.Data;

/// <summary>Lizenzprüfung auf der Mandantenverwaltung, wie LizenzDienst sie aufruft.</summary>
public class LizenzTests : IDisposable
{
    private readonly MandantenSqlite mandanten = new();
    /// <summary>
    /// Fixed reference time; all checks are offsets from it.
    /// </summary>
    private static readonly DateTime Start = new(2026, 3, 1, 9, 0, 0);

    public void Dispose() => mandanten.Dispose();

    /// <summary>
    /// Opens a new context for every check, so state carries over only through the database.
    /// </summary>
    private async Task<LizenzStatus> PruefenAsync(DateTime jetzt)
    {
        await using var db = mandanten.Oeffnen();
        return await Lizenzierung.PruefenAsync(db, jetzt: jetzt);
    }

    [Fact]
    public async Task ErsterStart_BeginntDieTestzeit_DanachDemo()
    {
        var erster = await PruefenAsync(Start);
        Assert.Equal(LizenzArt.Test, erster.Art);
        Assert.Equal(30, erster.TageRest);
        Assert.NotEqual(Guid.Empty, erster.Installation);
        Assert.False(erster.Uebergang);

        // Ten days later: 20 days left and the same installation id.
        var spaeter = await PruefenAsync(Start.AddDays(10));
        Assert.Equal((LizenzArt.Test, 20, erster.Installation), (spaeter.Art, spaeter.TageRest, spaeter.Installation));

        // On day 30 the trial is over and the mode is Demo.
        var abgelaufen = await PruefenAsync(Start.AddDays(30));
        Assert.Equal(LizenzArt.Demo, abgelaufen.Art);
        Assert.True(abgelaufen.IstDemo);
    }

    [Fact]
    public async Task ZurueckgestellteUhr_IstDemo()
    {
        await PruefenAsync(Start);
        await PruefenAsync(Start.AddDays(5));

        // Day 2 comes after a check on day 5 was already seen, so time went backwards and the
        // result is Demo.
        var zurueck = await PruefenAsync(Start.AddDays(2));
        Assert.Equal(LizenzArt.Demo, zurueck.Art);
        // auch ein Start vor dem ersten bleibt Demo
        Assert.Equal(LizenzArt.Demo, (await PruefenAsync(Start.AddDays(-3))).Art);
    }

    [Fact]
    public async Task DatenbankSchonInGebrauch_GibtDieUebergangsfrist()
    {
        await using (var db = mandanten.Oeffnen())
        {
            // A client created ten days before the first check marks the database as already in
            // use.
            db.Mandanten.Add(new MandantEintrag { Nr = 1, Name = "Alt", Datenbank = "Alt", AngelegtAm = Start.AddDays(-10) });
            await db.SaveChangesAsync();
        }

        var status = await PruefenAsync(Start);
        // An in-use database gets a 60-day trial with the transition flag set.
        Assert.Equal((LizenzArt.Test, 60, true), (status.Art, status.TageRest, status.Uebergang));
    }

    [Fact]
    public async Task UnlesbarerSchluessel_WirdAbgewiesen()
    {
        await PruefenAsync(Start);
        await using var db = mandanten.Oeffnen();

        // Three format errors in turn: wrong prefix, no signature part after a dot, and a
        // character outside the base64url alphabet.
        var fehler = await Assert.ThrowsAsync<LizenzFehler>(() => Lizenzierung.EintragenAsync(db, "ABCDE-12345", "tester"));
        Assert.Contains("beginnt mit „CSGF2-“", fehler.Message);
        fehler = await Assert.ThrowsAsync<LizenzFehler>(() => Lizenzierung.EintragenAsync(db, "CSGF2-abc", "tester"));
        Assert.Contains("unvollständig", fehler.Message);
        fehler = await Assert.ThrowsAsync<LizenzFehler>(() => Lizenzierung.EintragenAsync(db, "CSGF2-a*c.def", "tester"));
        Assert.Contains("ungültige Zeichen", fehler.Message);
        // The first check created the single license row; rejected keys leave its key empty.
        Assert.Null((await db.Lizenz.AsNoTracking().SingleAsync()).Schluessel);
    }

    [Fact]
    public async Task FremderSchluessel_WirdAbgewiesen_UndBeimPruefenAlsHinweisGemeldet()
    {
        var erster = await PruefenAsync(Start);
        // wohlgeformt, aber nicht vom Hersteller unterschrieben
        var inhalt = Encoding.UTF8.GetBytes(
            $$"""{"nummer":7,"firma":"Fremd GmbH","installation":"{{erster.Installation}}","arbeitsplaetze":5,"ausgestellt":"2026-01-01T00:00:00"}""");
        var signatur = new byte[64];
        // A fixed seed makes the 64 signature bytes the same on every run.
        new Random(4).NextBytes(signatur);
        // Key layout: prefix, base64url payload, a dot, base64url signature.
        var fremd = "CSGF2-" + B64(inhalt) + "." + B64(signatur);

        await using (var db = mandanten.Oeffnen())
        {
            var fehler = await Assert.ThrowsAsync<LizenzFehler>(() => Lizenzierung.EintragenAsync(db, fremd, "tester"));
            Assert.Contains("nicht vom Hersteller", fehler.Message);
            // steht der Schlüssel trotzdem in der Datenbank, zählt er nicht
            var eintrag = await db.Lizenz.SingleAsync();
            // Writes the key past EintragenAsync to check that the check itself ignores it.
            eintrag.Schluessel = fremd;
            await db.SaveChangesAsync();
        }

        var status = await PruefenAsync(Start.AddDays(1));
        Assert.Equal(LizenzArt.Test, status.Art);
        Assert.Null(status.Lizenz);
        Assert.Contains("nicht vom Hersteller", status.Hinweis);
        // The stored key does not extend anything; day 40 is past the trial and gives Demo.
        Assert.Equal(LizenzArt.Demo, (await PruefenAsync(Start.AddDays(40))).Art);
    }

    /// <summary>
    /// Base64url without padding: "+" becomes "-", "/" becomes "_", and trailing "=" are removed.
    /// </summary>
    private static string B64(byte[] d) => Convert.ToBase64String(d).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}
