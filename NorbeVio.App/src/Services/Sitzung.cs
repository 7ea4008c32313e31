using CommunityToolkit.Mvvm.ComponentModel;
using NorbeVio.Data;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.App.Services;

/// <summary>
/// Sitzungsstamm: beim Start wird die Mandantenliste aus der zentralen Datenbank gelesen
/// (die Einstellungen liefern Startwerte und ergänzende Mandanten) und der angemeldete
/// Windows-Benutzer in der Mandanten-Datenbank gesucht. Unbekannte Benutzer werden
/// dabei automatisch angelegt.
/// </summary>
public partial class Sitzung : ObservableObject
{
    public string? Zentrale { get; }
    public string WindowsLogin { get; } = Environment.UserDomainName + "\\" + Environment.UserName;

    /// <summary>Meldung, falls die zentrale Mandantenliste nicht erreichbar ist (Betrieb mit Ersatzliste).</summary>
    public string? MandantenHinweis { get; private set; }

    [ObservableProperty] private IReadOnlyList<Mandant> _mandanten;

    private readonly IReadOnlyList<Mandant> _ausEinstellungen;

    [ObservableProperty] private Mandant _mandant;
    private bool _laedt;

    partial void OnMandantChanged(Mandant value)
    {
        // A new tenant needs a fresh sign-in, because user numbers belong to that tenant's
        // database.
        BenutzerNr = null;
        // Only while _laedt is false does a change count as a user choice; the placeholder with an
        // empty connection string is never remembered.
        if (!_laedt && value.ConnectionString.Length > 0) LokaleEinstellungen.Schreiben("Mandant", value.Schluessel);
    }

    /// <summary>Gesetzt nach der Anmeldung.</summary>
    public int? BenutzerNr { get; private set; }

    public Sitzung(Microsoft.Extensions.Configuration.IConfiguration config)
    {
        // A blank Zentrale counts as absent, so then only tenants from the settings are used.
        Zentrale = string.IsNullOrWhiteSpace(config["Zentrale"]) ? null : config["Zentrale"];
        _ausEinstellungen = [.. config.GetSection("Mandanten").GetChildren()
            .Select(m => new Mandant(m["Name"] ?? "Mandant", m["ConnectionString"] ?? "", null))
            .Where(m => m.ConnectionString.Length > 0)];
        if (Zentrale is null && _ausEinstellungen.Count == 0)
            throw new InvalidOperationException("In appsettings.json ist weder die Mandantenliste („Zentrale“) noch ein Mandant eingetragen.");
        _mandanten = _ausEinstellungen;
        // With only a central list configured, a placeholder with an empty connection string
        // stands in until MandantenLadenAsync runs.
        _mandant = _ausEinstellungen.FirstOrDefault() ?? new Mandant("(Mandantenliste wird geladen)", "", null);
    }

    /// <summary>
    /// Lädt die aktiven Mandanten der zentralen Mandantenliste, ergänzt sie um die Mandanten aus
    /// den Einstellungen und wählt den zuletzt gemerkten Mandanten aus.
    /// </summary>
    public async Task MandantenLadenAsync()
    {
        var liste = new List<Mandant>();
        MandantenHinweis = null;
        if (Zentrale is not null)
            try
            {
                await using var db = MandantenDb.Oeffnen(Zentrale);
                // Migrating the central database before reading keeps its schema in step with the
                // tenant query.
                await db.Database.MigrateAsync();
                liste.AddRange((await db.Mandanten.AsNoTracking().Where(m => m.Aktiv).OrderBy(m => m.Nr).ToListAsync())
                    .Select(m => new Mandant(m.Name, MandantenDb.Verbindung(Zentrale, m), m.Nr)));
            }
            catch (Exception ex)
            {
                // The error is kept as a hint rather than thrown, so the settings tenants can
                // still serve as a fallback list.
                MandantenHinweis = "Die zentrale Mandantenliste ist nicht erreichbar: " + Dialoge.Meldung(ex).ReplaceLineEndings(" ");
                Protokoll.Schreibe(MandantenHinweis);
            }
        // Ergänzend aus den Einstellungen – Mandanten, die nicht in der zentralen Liste stehen.
        liste.AddRange(_ausEinstellungen.Where(e => !liste.Any(m => GleicheDatenbank(m.ConnectionString, e.ConnectionString))));
        // Only when neither source yields a tenant does loading fail, preferably with the central
        // list's error text.
        if (liste.Count == 0) throw new InvalidOperationException(MandantenHinweis ?? "Es ist kein aktiver Mandant eingetragen.");

        var gemerkt = LokaleEinstellungen.Lesen("Mandant");
        _laedt = true;
        Mandanten = liste;
        // Choice order: remembered key, then the same name as the current tenant, then the first
        // entry.
        Mandant = liste.FirstOrDefault(m => m.Schluessel == gemerkt)
            ?? liste.FirstOrDefault(m => m.Name == Mandant.Name) ?? liste[0];
        _laedt = false;
    }

    /// <summary>Zwei Verbindungen zeigen auf dieselbe Datenbank – auch wenn ihre Schreibweise abweicht.</summary>
    private static bool GleicheDatenbank(string a, string b)
    {
        // Comparing only server and database ignores differences in other options such as
        // credentials or timeouts.
        var ba = new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(a);
        var bb = new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(b);
        return string.Equals(ba.DataSource, bb.DataSource, StringComparison.OrdinalIgnoreCase)
            && string.Equals(ba.InitialCatalog, bb.InitialCatalog, StringComparison.OrdinalIgnoreCase);
    }

    public NorbeVio.Data.FakturaDbContext Db() => FakturaDb.Oeffnen(Mandant.ConnectionString, BenutzerNr);

    /// <summary>Meldet den angemeldeten Windows-Benutzer per WindowsLogin an; ein unbekannter Benutzer wird automatisch angelegt.</summary>
    public async Task<NorbeVio.Domain.Benutzer?> AnmeldenAsync()
    {
        await using var db = Db();
        var u = await db.Benutzer.FirstOrDefaultAsync(x => x.WindowsLogin == WindowsLogin);
        if (u is null)
        {
            // The next number is max plus one, starting at 1 in an empty table.
            var nr = (await db.Benutzer.MaxAsync(x => (int?)x.Nr) ?? 0) + 1;
            u = new() { Nr = nr, Name = Environment.UserName, WindowsLogin = WindowsLogin, Aktiv = true };
            db.Benutzer.Add(u);
        }
        // Saved on every sign-in, so a new user and the login time are written together in one
        // SaveChanges.
        u.LetzteAnmeldung = DateTime.Now;
        await db.SaveChangesAsync();
        BenutzerNr = u.Nr;
        return u;
    }
}
