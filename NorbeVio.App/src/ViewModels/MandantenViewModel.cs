/*
 * Manages the entries of a central client list (MandantenDb) and each client's own database, which
 * is opened through a connection built from the central list and the entry. Creating a client
 * migrates and seeds a new database before adding the entry. Deleting can back up and drop the
 * database before removing the entry. Restoring a backup writes only into a database that does not
 * exist yet. Each step is written through Melden to the page log and the program log, and
 * NeuLadenAsync reloads both this list and the session's client selection after changes.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.App.Services;
using NorbeVio.App.Views;
using NorbeVio.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Mandanten-Seite: die Mandanten der zentralen Mandantenliste. Neu anlegen, löschen, in eine Datei sichern
/// und eine Sicherung als neuen Mandanten zurückspielen; was dabei geschieht, steht im Protokoll der Seite.
/// </summary>
public partial class MandantenViewModel : SeiteViewModel
{
    private readonly MainViewModel _main;

    /// <summary>Alle Einträge der zentralen Mandantenliste, auch die inaktiven.</summary>
    public ObservableCollection<MandantEintrag> Mandanten { get; } = new();

    /// <summary>
    /// The selection enables deleting and backing up.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoeschenCommand), nameof(SichernCommand))]
    private MandantEintrag? _gewaehlterMandant;

    /// <summary>Firmenname des neuen Mandanten.</summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(AnlegenCommand))]
    private string _neuerName = "";

    /// <summary>Die Meldungen dieser Seite, je eine Zeile.</summary>
    [ObservableProperty] private string _protokollText = "";

    public MandantenViewModel(MainViewModel main)
    {
        _main = main;
        Titel = "Mandanten";
    }

    /// <summary>Ohne zentrale Mandantenliste (appsettings „Zentrale“) gibt es hier nichts zu verwalten.</summary>
    public bool HatMandantenliste => _main.Sitzung.Zentrale is not null;

    /// <summary>
    /// Throws when no central list is configured; the commands catch this through Fehler, and
    /// LadenAsync checks HatMandantenliste first.
    /// </summary>
    private string Zentrale => _main.Sitzung.Zentrale
        ?? throw new InvalidOperationException("In appsettings.json ist keine zentrale Mandantenliste („Zentrale“) eingetragen.");

    /// <summary>
    /// Three-part version of the entry assembly, such as "2.4.1", or "?" when there is none.
    /// </summary>
    private static string Programmversion =>
        System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "?";

    public override async Task LadenAsync()
    {
        // Cleared first, so the list stays empty when no central list exists.
        Mandanten.Clear();
        if (!HatMandantenliste)
        {
            Melden("Ohne zentrale Mandantenliste („Zentrale“ in appsettings.json) lassen sich keine Mandanten verwalten.");
            return;
        }
        await using var db = MandantenDb.Oeffnen(Zentrale);
        foreach (var m in await db.Mandanten.AsNoTracking().OrderBy(m => m.Nr).ToListAsync())
            Mandanten.Add(m);
    }

    /// <summary>Liste neu lesen und die Mandantenauswahl des Programms nachziehen.</summary>
    private async Task NeuLadenAsync()
    {
        // The page list is read first, then the session's own client list.
        await LadenAsync();
        await _main.Sitzung.MandantenLadenAsync();
    }

    private void Melden(string text)
    {
        // Each entry gets the time as HH:mm:ss and a line break, so the page log grows by one line
        // per message.
        ProtokollText += $"{DateTime.Now:HH:mm:ss}  {text}{Environment.NewLine}";
        Protokoll.Schreibe("Mandanten: " + text);
    }

    private void Fehler(string was, Exception ex)
    {
        // Line breaks are flattened to keep the log entry on one line; the dialog shows the full
        // message.
        Melden($"FEHLER – {was}: {Dialoge.Meldung(ex).ReplaceLineEndings(" ")}");
        Dialoge.Fehler($"{was}.\n\n{Dialoge.Meldung(ex)}", "Mandanten");
    }

    private FakturaDbContext Oeffnen(MandantEintrag m) => FakturaDb.Oeffnen(MandantenDb.Verbindung(Zentrale, m));

    // ---------- Neuer Mandant ----------

    private bool KannAnlegen() => HatMandantenliste && !string.IsNullOrWhiteSpace(NeuerName);

    [RelayCommand(CanExecute = nameof(KannAnlegen))]
    private async Task AnlegenAsync()
    {
        var name = NeuerName.Trim();
        try
        {
            Laedt = true;
            await using var zentral = MandantenDb.Oeffnen(Zentrale);
            // The next number is the largest in the central list plus one, or 1 for an empty list.
            var nr = (await zentral.Mandanten.MaxAsync(m => (int?)m.Nr) ?? 0) + 1;
            var eintrag = new MandantEintrag
            {
                Nr = nr, Name = name, Datenbank = MandantenDb.DatenbankVorschlag(nr, name),
                AngelegtVon = _main.Sitzung.WindowsLogin,
            };
            Melden($"Mandant {nr} „{name}“: Datenbank {eintrag.Datenbank} wird angelegt …");
            // The database is created and seeded before the entry is added to the central list, so
            // a failure here leaves the list unchanged.
            await using (var db = Oeffnen(eintrag))
            {
                // Migrate legt die Datenbank an, falls es sie noch nicht gibt.
                await db.Database.MigrateAsync();
                // Returns what it created; an empty result means the basic data already existed.
                var leer = await Grunddaten.AnlegenAsync(db);
                Melden(leer.Count > 0
                    ? "Grunddaten angelegt: " + string.Join(", ", leer.Select(Grunddaten.Anzeigename))
                    : "Die Grunddaten waren schon vorhanden.");
            }
            zentral.Mandanten.Add(eintrag);
            await zentral.SaveChangesAsync();
            Melden($"Mandant {nr} „{name}“ in die Mandantenliste eingetragen.");
            // Clearing the name disables the create command again.
            NeuerName = "";
            await NeuLadenAsync();
            GewaehlterMandant = Mandanten.FirstOrDefault(m => m.Nr == nr);
        }
        catch (Exception ex) { Fehler("Der Mandant konnte nicht angelegt werden", ex); }
        finally { Laedt = false; }
    }

    // ---------- Löschen ----------

    private bool IstGewaehlt() => GewaehlterMandant is not null;

    [RelayCommand(CanExecute = nameof(IstGewaehlt))]
    private async Task LoeschenAsync()
    {
        if (GewaehlterMandant is not { } m) return;
        string inhalt;
        try
        {
            await using var db = Oeffnen(m);
            // The counts are shown in the confirmation dialog. If the database cannot be read, the
            // error text replaces them, so the entry can still be removed.
            inhalt = $"{await db.Belege.CountAsync():N0} Belege, {await db.Adressen.CountAsync():N0} Adressen";
        }
        catch (Exception ex) { inhalt = "Datenbank nicht lesbar: " + Dialoge.Meldung(ex).ReplaceLineEndings(" "); }

        var dlg = new MandantLoeschenDialog(m.Name, m.Datenbank, inhalt) { Owner = Application.Current.MainWindow };
        if (dlg.ShowDialog() != true) return;

        string? datei = null;
        // Ohne gewählte Datei wird nicht gelöscht, wenn eine Sicherung gewünscht ist.
        if (dlg.DatenbankLoeschen && dlg.SicherungAnlegen && (datei = SicherungsdateiWaehlen(m)) is null) return;
        try
        {
            Laedt = true;
            if (dlg.DatenbankLoeschen)
            {
                // The backup runs first. If it throws, the catch below is reached and the database
                // is neither dropped nor removed from the list.
                if (datei is not null) await SichernNachAsync(m, datei);
                await using var db = Oeffnen(m);
                await db.Database.EnsureDeletedAsync();
                Melden($"Datenbank {m.Datenbank} gelöscht.");
            }
            await using var zentral = MandantenDb.Oeffnen(Zentrale);
            // An entry that is already gone from the central list is skipped without error.
            if (await zentral.Mandanten.FindAsync(m.Nr) is { } eintrag)
            {
                zentral.Mandanten.Remove(eintrag);
                await zentral.SaveChangesAsync();
            }
            // The message shows whether the database was dropped or kept.
            Melden($"Mandant {m.Nr} „{m.Name}“ aus der Mandantenliste entfernt"
                   + (dlg.DatenbankLoeschen ? "." : $"; die Datenbank {m.Datenbank} bleibt erhalten."));
            await NeuLadenAsync();
        }
        catch (Exception ex) { Fehler($"Der Mandant „{m.Name}“ konnte nicht gelöscht werden", ex); }
        finally { Laedt = false; }
    }

    // ---------- Sichern ----------

    [RelayCommand(CanExecute = nameof(IstGewaehlt))]
    private async Task SichernAsync()
    {
        if (GewaehlterMandant is not { } m || SicherungsdateiWaehlen(m) is not { } datei) return;
        try
        {
            Laedt = true;
            var info = await SichernNachAsync(m, datei);
            Dialoge.Info($"Der Mandant „{m.Name}“ wurde gesichert nach\n{datei}\n\n{info.Tabellen.Count} Tabellen, {info.Zeilen:N0} Datensätze.",
                "Mandant sichern");
        }
        catch (Exception ex) { Fehler($"Der Mandant „{m.Name}“ konnte nicht gesichert werden", ex); }
        finally { Laedt = false; }
    }

    /// <summary>
    /// Used both by the backup command and before deleting a database.
    /// </summary>
    private async Task<SicherungsInfo> SichernNachAsync(MandantEintrag m, string datei)
    {
        Melden($"Mandant {m.Nr} „{m.Name}“ wird gesichert nach {datei} …");
        await using var db = Oeffnen(m);
        var info = await MandantSicherung.SichernAsync(db, m, datei, Programmversion);
        Melden($"Gesichert: {info.Tabellen.Count} Tabellen, {info.Zeilen:N0} Datensätze (Stand {info.Migration}).");
        return info;
    }

    private static string? SicherungsdateiWaehlen(MandantEintrag m)
    {
        // Example pattern: "Mandant <Nr> <Name> <yyyy-MM-dd>", with characters not allowed in file
        // names replaced by "_".
        var name = $"Mandant {m.Nr} {m.Name} {DateTime.Today:yyyy-MM-dd}";
        foreach (var c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
        var dlg = new SaveFileDialog
        {
            Title = $"Mandant „{m.Name}“ sichern",
            FileName = name + MandantSicherung.Endung,
            Filter = $"Mandanten-Sicherung (*{MandantSicherung.Endung})|*{MandantSicherung.Endung}",
        };
        // Null when the user cancels.
        return dlg.ShowDialog() == true ? dlg.FileName : null;
    }

    // ---------- Zurückspielen ----------

    [RelayCommand(CanExecute = nameof(HatMandantenliste))]
    private async Task ZurueckspielenAsync()
    {
        var dateiDialog = new OpenFileDialog
        {
            Title = "Sicherung als neuen Mandanten zurückspielen",
            Filter = $"Mandanten-Sicherung (*{MandantSicherung.Endung})|*{MandantSicherung.Endung}",
        };
        if (dateiDialog.ShowDialog() != true) return;
        try
        {
            // The backup's header is read first so the dialog can show it and check the new entry
            // against the existing clients.
            var info = await MandantSicherung.InfoLesenAsync(dateiDialog.FileName);
            var dlg = new MandantRuecksicherungDialog(info, Mandanten.ToList()) { Owner = Application.Current.MainWindow };
            // The dialog's Ergebnis supplies the number, name and database name of the new client.
            if (dlg.ShowDialog() != true || dlg.Ergebnis is not { } eintrag) return;
            eintrag.AngelegtVon = _main.Sitzung.WindowsLogin;

            Laedt = true;
            await using (var db = Oeffnen(eintrag))
            {
                // Zurückgespielt wird nur in eine neue Datenbank, nie über eine vorhandene.
                if (await db.Database.CanConnectAsync())
                {
                    Dialoge.Fehler($"Die Datenbank „{eintrag.Datenbank}“ gibt es auf dem Server schon. Bitte einen anderen Namen wählen.",
                        "Sicherung zurückspielen");
                    return;
                }
                Melden($"Sicherung {dateiDialog.FileName} von „{info.MandantName}“ wird als Mandant {eintrag.Nr} „{eintrag.Name}“ "
                       + $"in die Datenbank {eintrag.Datenbank} zurückgespielt …");
                // Restores the backup file into the database opened above, which was checked not
                // to exist yet.
                await MandantSicherung.ZurueckspielenAsync(db, dateiDialog.FileName);
            }
            await using var zentral = MandantenDb.Oeffnen(Zentrale);
            // The entry is added only after the restore succeeded.
            zentral.Mandanten.Add(eintrag);
            await zentral.SaveChangesAsync();
            Melden($"Zurückgespielt: {info.Tabellen.Count} Tabellen, {info.Zeilen:N0} Datensätze; Mandant {eintrag.Nr} „{eintrag.Name}“ eingetragen.");
            await NeuLadenAsync();
            GewaehlterMandant = Mandanten.FirstOrDefault(m => m.Nr == eintrag.Nr);
        }
        catch (Exception ex) { Fehler("Die Sicherung konnte nicht zurückgespielt werden", ex); }
        finally { Laedt = false; }
    }
}
