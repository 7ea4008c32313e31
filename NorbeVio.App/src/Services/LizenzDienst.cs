/*
 * Tracks this workstation's license status and registers the workstation with the Zentrale of the
 * current Sitzung, as an observable object the UI can bind to. StartenAsync reads the status,
 * registers a per-instance random ID with the seat count from the license, and on success starts a
 * two-minute timer that reports a sign of life. NeuPruefenAsync and EintragenAsync read the status
 * again, and each change of Status also notifies IstDemo, Kurztext and ZeigeHinweis. Beenden stops
 * the timer and unregisters only if StartenAsync registered successfully.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using NorbeVio.Data;
using System.Windows.Threading;

namespace NorbeVio.App.Services;

/// <summary>
/// Der Lizenzstatus und die Anmeldung dieses Arbeitsplatzes.
/// </summary>
public partial class LizenzDienst : ObservableObject
{
    private readonly Sitzung _sitzung;
    private readonly Guid _arbeitsplatz;
    private DispatcherTimer? _lebenszeichen;
    private bool _angemeldet;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IstDemo), nameof(Kurztext), nameof(ZeigeHinweis))]
    private LizenzStatus _status;

    public LizenzDienst(Sitzung sitzung)
    {
        _sitzung = sitzung;
        // A fresh ID per instance, so each program start counts as a separate workstation, even on
        // the same computer.
        _arbeitsplatz = Guid.NewGuid();
        // Set through the field, so the constructor raises no change notification.
        _status = LizenzStatus.OhneMandantenliste;
    }

    public bool IstDemo => Status.IstDemo;

    public string Kurztext => Status.Kurztext;

    public bool ZeigeHinweis => Status.Art != LizenzArt.Lizenziert;

    public static string Computer => Environment.MachineName;

    /// <summary>Lizenz prüfen und den Arbeitsplatz eintragen. Gibt <c>false</c>, wenn keine Plätze frei sind.</summary>
    public async Task<bool> StartenAsync()
    {
        var zentrale = _sitzung.Zentrale;
        if (zentrale is null)
        {
            // Without a Zentrale there is nothing to check or register; the program is allowed to
            // start.
            Status = LizenzStatus.OhneMandantenliste;
            return true;
        }
        try
        {
            await using (var db = MandantenDb.Oeffnen(zentrale))
                Status = await Lizenzierung.PruefenAsync(db);
            // When the status carries no license data, int.MaxValue is passed as the seat count.
            var plaetze = Status.Lizenz?.Arbeitsplaetze ?? int.MaxValue;
            var anmeldung = await Lizenzierung.AnmeldenAsync(zentrale, _arbeitsplatz, Computer, _sitzung.WindowsLogin, plaetze);
            // On refusal the occupied seats are listed and false is returned; _angemeldet stays
            // false, so Beenden will not unregister.
            if (!anmeldung.Erlaubt)
            {
                Dialoge.Info(
                    $"Alle {plaetze} lizenzierten Arbeitsplätze sind belegt:\n\n"
                    + string.Join("\n", anmeldung.Belegt.Select(a => $"•  {a.Benutzer} an {a.Computer} (seit {a.Gestartet:HH:mm} Uhr)"))
                    + "\n\nBitte an einem dieser Arbeitsplätze NorbeVio#2 beenden oder weitere Arbeitsplätze lizenzieren.\n"
                    + "(Ein abgestürztes Programm gibt seinen Platz nach spätestens 6 Minuten frei.)",
                    "Arbeitsplätze belegt");
                return false;
            }
            _angemeldet = true;
            _lebenszeichen = new DispatcherTimer { Interval = TimeSpan.FromMinutes(2) };
            // Errors are caught inside the handler, so a failed report is only logged and the
            // timer keeps ticking.
            _lebenszeichen.Tick += async (_, _) =>
            {
                try { await Lizenzierung.MeldenAsync(zentrale, _arbeitsplatz, Computer, _sitzung.WindowsLogin); }
                catch (Exception ex) { Protokoll.Schreibe("Lebenszeichen fehlgeschlagen: " + ex.Message); }
            };
            _lebenszeichen.Start();
            Protokoll.Schreibe($"Lizenz: {Status.Art}" + (Status.Lizenz is { } l ? $" Nr. {l.Nummer}, {l.Arbeitsplaetze} Arbeitsplätze" : ", " + Status.Kurztext));
        }
        catch (Exception ex) { Protokoll.Schreibe("Lizenzprüfung nicht möglich: " + ex.Message); }
        // Also reached after a logged failure of the check or registration, so startup continues
        // with whatever Status was last set.
        return true;
    }

    /// <summary>Den Lizenzstatus neu bestimmen.</summary>
    public async Task NeuPruefenAsync()
    {
        var zentrale = _sitzung.Zentrale;
        if (zentrale is null)
            return;
        await using var db = MandantenDb.Oeffnen(zentrale);
        Status = await Lizenzierung.PruefenAsync(db);
    }

    /// <summary>Einen Lizenzschlüssel eintragen, den Status neu prüfen und den Eintrag protokollieren.</summary>
    public async Task<LizenzDaten> EintragenAsync(string schluessel)
    {
        // Without a Zentrale this throws, using the hint text of the OhneMandantenliste status.
        var zentrale = _sitzung.Zentrale ?? throw new LizenzFehler(LizenzStatus.OhneMandantenliste.Hinweis);
        LizenzDaten lizenz;
        await using (var db = MandantenDb.Oeffnen(zentrale))
            lizenz = await Lizenzierung.EintragenAsync(db, schluessel, _sitzung.WindowsLogin);
        // Opens its own connection after the one above has been disposed.
        await NeuPruefenAsync();
        Protokoll.Schreibe($"Lizenz Nr. {lizenz.Nummer} ({lizenz.Firma}, {lizenz.Arbeitsplaetze} Arbeitsplätze) eingetragen von {_sitzung.WindowsLogin}");
        return lizenz;
    }

    /// <summary>Die derzeit angemeldeten Arbeitsplätze.</summary>
    public Task<IReadOnlyList<ArbeitsplatzInfo>> ArbeitsplaetzeAsync() =>
        _sitzung.Zentrale is { } zentrale ? Lizenzierung.AktiveAsync(zentrale) : Task.FromResult<IReadOnlyList<ArbeitsplatzInfo>>([]);

    public void Beenden()
    {
        // Stopped even when registration never happened.
        _lebenszeichen?.Stop();
        if (!_angemeldet || _sitzung.Zentrale is not { } zentrale)
            return;
        // The unregistration runs on the thread pool so its awaits do not need the thread blocked
        // by Wait; the caller waits at most three seconds, and errors surfacing through Wait are
        // logged.
        try { Task.Run(() => Lizenzierung.AbmeldenAsync(zentrale, _arbeitsplatz)).Wait(TimeSpan.FromSeconds(3)); }
        catch (Exception ex) { Protokoll.Schreibe("Arbeitsplatz nicht abgemeldet: " + ex.Message); }
    }
}
