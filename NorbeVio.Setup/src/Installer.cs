/*
 * Installs or updates the application on Windows and removes it again. Ausfuehren opens a log file
 * and then runs one of two paths. A fresh install sets up SQL Server Express if requested, creates
 * the central and first tenant databases, copies the program, creates data folders and
 * appsettings.json, adds shortcuts and writes the uninstall registry key. An update checks the
 * installed version, stops running instances, applies the scripts to the central and every listed
 * tenant database, then copies files while keeping appsettings.json. Every message goes through
 * one wrapped callback that reports to the caller and also appends a timestamped line to the log.
 * The static uninstall deletes shortcuts and the registry key, then hands removal of the folder to
 * a delayed cmd.exe.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using Microsoft.Win32;

namespace NorbeVio.Setup
{
    /// <summary>
    /// Ablauf einer Installation bzw. eines Updates: SQL Server Express →
    /// Datenbanken → Programmdateien → Datenordner → Verknüpfungen → Eintrag in
    /// „Apps &amp; Features". Jeder Schritt wird protokolliert.
    /// </summary>
    public sealed class Installer
    {
        /// <summary>
        /// File name of the main program. It is checked in the source folder, targeted by the
        /// shortcuts and the registry icon, and its name without extension is the fallback match
        /// when looking for running instances.
        /// </summary>
        public const string AnwendungExe = "NorbeVio.exe";
        /// <summary>
        /// Shown name used for the registry DisplayName, the shortcut file names and the Start menu
        /// folder.
        /// </summary>
        public const string Anzeigename = "NorbeVio#2";
        /// <summary>
        /// Earlier shortcut name. Uninstall removes shortcuts under this name as well, and an
        /// update recreates shortcuts only when some under this name were found and removed.
        /// </summary>
        private const string FruehererName = "NorbeVio 2";
        /// <summary>
        /// Key under HKEY_LOCAL_MACHINE that DeinstallationRegistrieren writes and Deinstallieren
        /// reads to find InstallLocation before deleting the key.
        /// </summary>
        public const string UninstallSchluessel =
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\NorbeVio2";

        /// <summary>
        /// Options for the whole run; they are read throughout and never changed here.
        /// </summary>
        private readonly InstallOptions _o;
        /// <summary>
        /// Folder containing Setup.exe, from which the program files and SQL scripts are resolved.
        /// </summary>
        private readonly string _setupOrdner;
        /// <summary>
        /// Message callback; after construction every message also goes to the log file.
        /// </summary>
        private readonly Action<string> _log;
        /// <summary>
        /// Progress callback; file copying reports percent values here, and it is also handed to
        /// the SQL Server Express installation.
        /// </summary>
        private readonly Action<int> _fortschritt;

        public Installer(InstallOptions options, string setupOrdner,
                         Action<string> log, Action<int> fortschritt)
        {
            _o = options;
            _setupOrdner = setupOrdner;
            // Wraps the caller's callback so each message also lands in the log file. Until
            // ProtokollBeginnen sets _protokoll, Protokollieren returns at once and messages reach
            // only the caller.
            _log = s => { log(s); Protokollieren(s); };
            _fortschritt = fortschritt;
        }

        /// <summary>
        /// File name of the log inside the program folder.
        /// </summary>
        public const string ProtokollName = "Setup-Protokoll.log";

        /// <summary>
        /// Log path. It stays null until ProtokollBeginnen runs, and while it is null
        /// Protokollieren writes nothing.
        /// </summary>
        private string _protokoll;
        /// <summary>
        /// Serializes appends to the log file in case messages arrive from more than one thread.
        /// </summary>
        private readonly object _protokollSperre = new object();

        /// <summary>Setup-Protokoll im Programmordner (ersatzweise im Temp-Ordner).</summary>
        private void ProtokollBeginnen()
        {
            // Tries the program folder first: creating it and appending an empty string must both
            // succeed before the path is kept.
            try
            {
                Directory.CreateDirectory(_o.InstallDir);
                _protokoll = Path.Combine(_o.InstallDir, ProtokollName);
                File.AppendAllText(_protokoll, "", Encoding.UTF8);     // Zugriff prüfen
            }
            catch
            {
                // Any failure, such as missing rights or an invalid path, falls back to a fixed
                // file in the temp folder, so even a failed installation is still logged.
                _protokoll = Path.Combine(Path.GetTempPath(), "NorbeVio-Setup-Protokoll.log");
            }

            // Header block written without a time prefix. It holds a 100-character separator, the
            // start time, the setup version and mode, the machine and user, and the folders. An
            // update adds its database choice; a fresh install adds the data folder, SQL Server
            // and database choice. A TESTLAUF line marks test runs.
            Protokollieren(new string('=', 100) + Environment.NewLine
                + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + "  NorbeVio#2 Setup " + Version
                + (_o.Aktualisieren ? "  (Update)" : "  (Installation)") + Environment.NewLine
                + "Computer: " + Environment.MachineName + "   Benutzer: " + Environment.UserDomainName
                + "\\" + Environment.UserName + "   Windows: " + Environment.OSVersion.VersionString + Environment.NewLine
                + "Setup-Ordner: " + _setupOrdner + Environment.NewLine
                + "Programmordner: " + _o.InstallDir + Environment.NewLine
                + (_o.Aktualisieren
                    ? "Datenbanken aktualisieren: " + (_o.DatenbankAktualisieren ? "ja" : "nein")
                    : "Datenordner: " + _o.DataDir + (Netzwerkpfad(_o.DataDir) ? " (Netzwerk)" : "")
                      + Environment.NewLine
                      + "SQL Server: " + _o.ServerAdresse
                      + " (" + (_o.Modus == DatenbankModus.ExpressNeu ? "neue Express-Instanz" : "vorhanden") + ")"
                      + "   Datenbanken einrichten: " + (_o.DatenbankEinrichten ? "ja" : "nein"))
                + (_o.Test ? Environment.NewLine + "TESTLAUF" : ""),
                false);
            // Goes through _log now that the path is set, so the caller sees where the log is and
            // the file records it too.
            _log("Protokoll: " + _protokoll);
        }

        private void Protokollieren(string text, bool zeit = true)
        {
            if (_protokoll == null) return;
            lock (_protokollSperre)
            {
                try
                {
                    // Each call opens, appends and closes the file, so everything written so far
                    // stays in the file even if the run stops midway. Passing zeit as true
                    // prepends HH:mm:ss.
                    File.AppendAllText(
                        _protokoll,
                        (zeit ? DateTime.Now.ToString("HH:mm:ss") + " " : "") + text + Environment.NewLine,
                        Encoding.UTF8);
                }
                catch (Exception)
                {
                    // Protokoll ist Komfort, kein Grund, die Installation scheitern zu lassen
                }
            }
        }

        /// <summary>Version des Setups (also der Programmpakete rundherum).</summary>
        public static string Version
            => Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

        /// <summary>Ordner "Programm" neben Setup.exe.</summary>
        public static string ProgrammQuelle(string setupOrdner) => Path.Combine(setupOrdner, "Programm");

        /// <summary>Fehlermeldung, wenn neben Setup.exe etwas zur Installation Nötiges fehlt; sonst null.</summary>
        public static string QuellenPruefen(string setupOrdner)
        {
            // Checks only that files exist: the main exe in Programm and the tenant-list and
            // tenant scripts. It returns the message for the first missing item, or null when all
            // are present.
            if (!File.Exists(Path.Combine(ProgrammQuelle(setupOrdner), AnwendungExe)))
                return "Der Ordner \"Programm\" mit " + AnwendungExe + " fehlt neben Setup.exe.";
            if (!File.Exists(EfSkripte.Pfad(setupOrdner, "Mandantenliste.sql"))
                || !File.Exists(EfSkripte.Pfad(setupOrdner, "Mandant.sql")))
                return "Die SQL-Dateien (Sql\\Mandantenliste.sql, Sql\\Mandant.sql) fehlen neben Setup.exe.";
            return null;
        }

        /// <summary>
        /// Führt Installation oder Update durch (je nach <see cref="InstallOptions.Aktualisieren"/>).
        /// Protokolliert alle Schritte, auch Fehler.
        /// </summary>
        public void Ausfuehren()
        {
            // Starts the log before branching, so the header and any exception are recorded in
            // both modes.
            ProtokollBeginnen();
            try
            {
            if (_o.Aktualisieren)
                Aktualisieren();
            else
                Installieren();
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, goes only to the file; the
                // rethrow hands the original exception on to the caller.
                Protokollieren("FEHLER: " + ex);
                throw;
            }
        }

        /// <summary>
        /// Fresh installation in a fixed order. Each step relies on the earlier ones, and an
        /// exception stops the run with the completed steps left in place.
        /// </summary>
        private void Installieren()
        {
            // --- 1. SQL Server --------------------------------------------------
            if (_o.Modus == DatenbankModus.ExpressNeu && !_o.Test)
            {
                // A new Express instance is installed and opened in the firewall only in a real
                // run. With an existing server, or in a test run, the given address is used as it
                // is.
                Schritt("SQL Server Express");
                SqlExpressInstaller.Installieren(_o, _setupOrdner, _log, _fortschritt);
                SqlExpressInstaller.FirewallOeffnen(_o.InstanzName, _log);
            }

            // Server address used for all database calls and written into appsettings.json.
            string server = _o.ServerAdresse;

            // --- 2. Datenbanken -------------------------------------------------
            if (_o.DatenbankEinrichten)
            {
                Schritt("Datenbanken");
                // Connection test first: a non-null message aborts the run before any database is
                // created.
                string fehler = DatenbankSetup.Testen(server);
                if (fehler != null)
                    throw new InvalidOperationException("Der SQL Server \"" + server + "\" ist nicht erreichbar: " + fehler);

                // Zentraldatenbank und Mandantenliste
                const string zentrale = "NorbeVio-Mandanten";
                // The central database and tenant list come first, because the tenant count read
                // below decides whether a first tenant is needed.
                DatenbankSetup.DatenbankAnlegen(server, zentrale, _log);
                EfSkripte.Anwenden(server, zentrale, EfSkripte.Pfad(_setupOrdner, "Mandantenliste.sql"), true, _log);
                if (_o.AlleBenutzerZulassen)
                    DatenbankSetup.BenutzerZulassen(server, zentrale, _log);

                // Erster Mandant nur, wenn die Liste noch leer ist (Neuinstallation)
                var mandanten = DatenbankSetup.Mandanten(server);
                // Example: a new server returns 0 tenants, so tenant 1 is created from Firmenname.
                // A server that already holds 2 tenants gets no new one, only the log line below.
                if (mandanten.Count == 0)
                {
                    // The company name is required only here, so a missing one fails the run only
                    // when a first tenant is actually needed.
                    if (string.IsNullOrWhiteSpace(_o.Firmenname))
                        throw new InvalidOperationException(
                            "Die Mandantenliste ist leer - für den ersten Mandanten wird der Firmenname gebraucht "
                            + "(/company=...).");
                    var db = _o.MandantDatenbank;
                    DatenbankSetup.DatenbankAnlegen(server, db, _log);
                    // Order matters: the database exists before the schema script, the base data
                    // and the company record are written. The tenant is entered in the list last,
                    // with number 1 and the trimmed company name.
                    EfSkripte.Anwenden(server, db, EfSkripte.Pfad(_setupOrdner, "Mandant.sql"), true, _log);
                    EfSkripte.GrunddatenAnlegen(
                        server, db, EfSkripte.Pfad(_setupOrdner, "Grunddaten.sql"), _log);
                    DatenbankSetup.FirmaAnlegen(server, db, _o, _log);
                    DatenbankSetup.MandantEintragen(server, 1, _o.Firmenname.Trim(), db, _log);
                    if (_o.AlleBenutzerZulassen)
                        DatenbankSetup.BenutzerZulassen(server, db, _log);
                }
                else
                    _log("Mandantenliste vorhanden (" + mandanten.Count + " Mandanten: "
                         + string.Join(", ", mandanten.Select(m => m.Item2)) + ") - es wird kein neuer Mandant angelegt. "
                         + "Weitere Mandanten legt man im Programm unter „Mandanten“ an.");
            }
            else
                _log("Datenbanken werden nicht eingerichtet (vorhandene Mandantenliste auf " + server + " wird verwendet).");

            // --- 3. Programmdateien ---------------------------------------------
            Schritt("Programmdateien");
            // Files are copied only after the databases, so a database failure aborts before any
            // program file is copied.
            KopiereProgramm();

            // --- 4. Einstellungen -----------------------------------------------
            Schritt("Einstellungen");
            // Creates the data, PDF and e-invoice folders and sets permissions, then overwrites
            // appsettings.json with the connection to the chosen server.
            DatenordnerAnlegen();
            SchreibeAppSettings(server);

            // --- 5. Verknüpfungen -------------------------------------------------
            Schritt("Verknüpfungen");
            // Shortcuts are optional; the step header is logged either way.
            if (_o.Verknuepfungen)
                VerknuepfungenAnlegen();

            // --- 6. Deinstallation registrieren -----------------------------------
            if (!_o.Test)
                DeinstallationRegistrieren();

            _log("Installation abgeschlossen.");
        }

        /// <summary>
        /// Logs a section header in the form "== name ==", which shows in both the caller's output
        /// and the log file.
        /// </summary>
        private void Schritt(string name) => _log("== " + name + " ==");

        /// <summary>
        /// Update: Programmdateien ersetzen (Einstellungen bleiben), Datenbanken
        /// fortschreiben. Datenordner, Mandant und Lizenz bleiben unangetastet.
        /// </summary>
        private void Aktualisieren()
        {
            // The existing installation found in the install folder supplies the old version and
            // server. Null means nothing is installed there, and the update stops.
            var alt = Bestand.Ermitteln(_o.InstallDir);
            if (alt == null)
                throw new InvalidOperationException(
                    "Im Ordner \"" + _o.InstallDir + "\" wurde keine installierte Version von "
                    + Anzeigename + " gefunden.");

            // Compares Version objects, so an installed 2.1.0 against a setup of 2.0.5 aborts
            // here, before anything is changed.
            var neu = new Version(Version);
            if (alt.Version > neu)
                throw new InvalidOperationException(
                    "Installiert ist Version " + alt.Version.ToString(3) + ", dieses Setup enthält nur Version "
                    + Version + ". Ein Rückschritt auf eine ältere Version ist nicht vorgesehen.");

            _log("Installiert: Version " + alt.Version.ToString(3) + "  ->  neu: Version " + Version);

            // --- 1. laufende Programme beenden ------------------------------------
            Schritt("Programm beenden");
            // Running instances are stopped before any database or file changes, so locked program
            // files cannot break the copy.
            LaufendeProgrammeBeenden();

            // --- 2. Datenbanken ---------------------------------------------------
            if (_o.DatenbankAktualisieren)
            {
                Schritt("Datenbanken");
                // The server comes from the existing appsettings.json; without it the databases
                // cannot be reached.
                if (string.IsNullOrEmpty(alt.Server))
                    throw new InvalidOperationException(
                        "In der appsettings.json ist keine lesbare Verbindung „Zentrale“ eingetragen.");
                string fehler = DatenbankSetup.Testen(alt.Server);
                if (fehler != null)
                    throw new InvalidOperationException(
                        "Der SQL Server \"" + alt.Server + "\" ist nicht erreichbar: " + fehler);

                const string zentrale = "NorbeVio-Mandanten";
                // Applies the tenant-list script first, then the tenant script to each listed
                // tenant. Unlike a fresh install, no databases are created here.
                EfSkripte.Anwenden(alt.Server, zentrale,
                                   EfSkripte.Pfad(_setupOrdner, "Mandantenliste.sql"), true, _log);
                foreach (var m in DatenbankSetup.Mandanten(alt.Server))
                {
                    // A tenant entry with its own server in Item4 is updated on that server; an
                    // empty entry falls back to the central server.
                    var server = string.IsNullOrWhiteSpace(m.Item4) ? alt.Server : m.Item4;
                    // Missing tenant databases are logged and skipped instead of aborting, so one
                    // stale entry does not block the other tenants.
                    if (!DatenbankSetup.DatenbankExistiert(server, m.Item3))
                    {
                        _log("Mandant " + m.Item1 + " \"" + m.Item2 + "\": Datenbank " + m.Item3
                             + " fehlt - übersprungen.");
                        continue;
                    }
                    EfSkripte.Anwenden(server, m.Item3, EfSkripte.Pfad(_setupOrdner, "Mandant.sql"), true, _log);
                }
            }
            else
                _log("Datenbanken werden nicht aktualisiert (auf diesem Arbeitsplatz nicht gewünscht "
                     + "- das Programm fragt beim Start selbst nach).");

            // --- 3. Programmdateien -----------------------------------------------
            Schritt("Programmdateien");
            // Keeps this workstation's appsettings.json; all other files are overwritten.
            KopiereProgramm(einstellungenBehalten: true);

            // --- 4. Registrierung (Version) + Verknüpfungen -----------------------
            if (!_o.Test)
            {
                // Rewrites the registry values so Apps & Features shows the new version.
                DeinstallationRegistrieren();
                // Shortcuts are recreated only when some under the earlier name were removed,
                // which moves them to the current name. Otherwise the existing shortcuts are left
                // alone.
                if (VerknuepfungenEntfernen(FruehererName))
                    VerknuepfungenAnlegen();
            }

            _log("Update auf Version " + Version + " abgeschlossen.");
        }

        /// <summary>
        /// Programm im Programmordner noch aktiv? Beim Update müssen die Dateien ersetzt
        /// werden können; anderenfalls wird das gemeldet (in unbeaufsichtigten Läufen
        /// mit <see cref="InstallOptions.LaufendeBeenden"/> beendet).
        /// </summary>
        private void LaufendeProgrammeBeenden()
        {
            // Every process from the install folder counts, except this setup itself.
            var laufende = Laufende(_o.InstallDir);
            if (laufende.Count == 0) return;
            // Without permission to close them, the update stops here, before any database or file
            // change.
            if (!_o.LaufendeBeenden)
                throw new InvalidOperationException(
                    Anzeigename + " läuft noch (" + laufende.Count + " Instanz(en)). Bitte das Programm "
                    + "schließen und das Update wiederholen.");
            foreach (var p in laufende)
            {
                try
                {
                    // Asks the window to close first. After 8 s without exiting, the process is
                    // killed and given 5 s more. An exception for any instance aborts the whole
                    // update.
                    p.CloseMainWindow();
                    if (!p.WaitForExit(8000)) { p.Kill(); p.WaitForExit(5000); }
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(
                        "Das laufende Programm konnte nicht beendet werden: " + ex.Message);
                }
            }
            _log(laufende.Count + " laufende Instanz(en) beendet.");
        }

        /// <summary>Anzahl laufender NorbeVio-Instanzen (unter dem Programmordner).</summary>
        public static int LaufendeInstanzen(string installDir) => Laufende(installDir).Count;

        /// <summary>
        /// Matches processes by the folder of their main module, compared case-insensitively after
        /// removing a trailing backslash. Where the module cannot be read, it falls back to the
        /// process name, which can also match an instance from another folder.
        /// </summary>
        private static List<Process> Laufende(string installDir)
        {
            var dir = installDir.TrimEnd('\\');
            // Excludes this setup process, which may itself be running from the install folder as
            // Setup.exe.
            int eigener = Process.GetCurrentProcess().Id;
            string name = Path.GetFileNameWithoutExtension(AnwendungExe);
            return Process.GetProcesses().Where(p =>
            {
                if (p.Id == eigener) return false;
                try
                {
                    return string.Equals(Path.GetDirectoryName(p.MainModule.FileName), dir,
                                         StringComparison.OrdinalIgnoreCase);
                }
                catch   // Zugriff verwehrt (anderer Benutzer/erhöht)
                {
                    try { return string.Equals(p.ProcessName, name, StringComparison.OrdinalIgnoreCase); }
                    catch (InvalidOperationException) { return false; }   // inzwischen beendet
                }
            }).ToList();
        }

        /// <param name="einstellungenBehalten">
        /// Update: vorhandene appsettings.json (Arbeitsplatz-Zentraleinstellung) nicht
        /// überschreiben.
        /// </param>
        private void KopiereProgramm(bool einstellungenBehalten = false)
        {
            string quelle = ProgrammQuelle(_setupOrdner);
            Directory.CreateDirectory(_o.InstallDir);

            var dateien = Directory.GetFiles(quelle, "*", SearchOption.AllDirectories);
            _log("Programmdateien werden kopiert (" + dateien.Length + " Dateien) ...");
            int i = 0;
            foreach (var datei in dateien)
            {
                // The relative path is the part after the source folder. For example,
                // C:\Setup\Programm\de\x.dll gives de\x.dll, which is recreated under the install
                // folder.
                string relativ = datei.Substring(quelle.Length).TrimStart('\\', '/');
                string ziel = Path.Combine(_o.InstallDir, relativ);
                i++;
                // Only a top-level appsettings.json is kept, and only if it already exists at the
                // target; a missing one is still copied.
                if (einstellungenBehalten && relativ.Equals("appsettings.json", StringComparison.OrdinalIgnoreCase)
                    && File.Exists(ziel))
                    continue;
                Directory.CreateDirectory(Path.GetDirectoryName(ziel));
                File.Copy(datei, ziel, overwrite: true);
                // Integer percent: with 40 files, the 10th reports 25. A skipped file reports
                // nothing but still advances the counter.
                _fortschritt(i * 100 / dateien.Length);
            }

            // Deinstallationsprogramm (dieses Ausführbare) mitlegen
            string setupZiel = Path.Combine(_o.InstallDir, "Setup.exe");
            // Copies the running executable as Setup.exe so it can serve as the uninstaller,
            // unless it already is that file, which cannot be copied onto itself.
            string eigen = Process.GetCurrentProcess().MainModule.FileName;
            if (!string.Equals(Path.GetFullPath(eigen), Path.GetFullPath(setupZiel),
                               StringComparison.OrdinalIgnoreCase))
                File.Copy(eigen, setupZiel, overwrite: true);
        }

        private void DatenordnerAnlegen()
        {
            // CreateDirectory does nothing for folders that already exist, so a rerun does not
            // fail here.
            foreach (var ordner in new[] { _o.DataDir, _o.PdfOrdner, _o.ERechnungOrdner })
                Directory.CreateDirectory(ordner);
            _log("Datenordner angelegt: " + _o.DataDir);

            // A test run only creates folders and changes no permissions.
            if (_o.Test) return;
            // appsettings.json im Programmordner für Benutzer änderbar machen
            // (*S-1-5-32-545 = Benutzer).
            Icacls("\"" + Path.Combine(_o.InstallDir, "appsettings.json") + "\" /grant *S-1-5-32-545:M /C /Q");

            // Datenordner für alle Benutzer schreibbar machen.
            // Ausnahme: liegt er im Netzwerk, gelten dort die Rechte der Freigabe.
            if (Netzwerkpfad(_o.DataDir))
            {
                _log("Datenordner liegt im Netzwerk - Zugriffsrechte werden nicht geändert "
                     + "(es gelten die Rechte der Freigabe).");
                return;
            }
            // Grants Modify recursively. (OI)(CI) makes files and subfolders created later inherit
            // it, and /C continues past errors.
            Icacls("\"" + _o.DataDir + "\" /grant *S-1-5-32-545:(OI)(CI)M /T /C /Q");
        }

        /// <summary>UNC-Pfad oder Netzlaufwerk.</summary>
        public static bool Netzwerkpfad(string pfad)
        {
            // Null or blank paths count as local.
            if (string.IsNullOrWhiteSpace(pfad)) return false;
            // A leading double backslash marks a UNC path.
            if (pfad.StartsWith("\\\\")) return true;
            try
            {
                // Otherwise the drive root of the full path decides, so a mapped drive letter
                // counts as network. Any failure to resolve the root counts as local.
                return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(pfad))).DriveType
                       == DriveType.Network;
            }
            catch { return false; }
        }

        private void Icacls(string argumente)
        {
            // icacls kann auf einem nicht erreichbaren Laufwerk hängen - ohne Zeitlimit hinge
            // die ganze Installation. Nach 2 Minuten wird abgebrochen.
            var psi = new ProcessStartInfo("icacls", argumente)
            {
                UseShellExecute = false, CreateNoWindow = true
            };
            // On timeout the process is killed and a warning is logged instead of throwing, so the
            // installation continues without the rights being set.
            using (var p = Process.Start(psi))
            {
                if (p.WaitForExit(120000)) return;
                try { p.Kill(); } catch { /* bereits beendet */ }
                _log("WARNUNG: Zugriffsrechte konnten nicht in angemessener Zeit gesetzt werden (icacls "
                     + argumente + ") - bitte bei Bedarf von Hand vergeben.");
            }
        }

        private void SchreibeAppSettings(string server)
        {
            string J(string s) => s.Replace("\\", "\\\\");     // JSON-Escaping für Backslash
            var sb = new StringBuilder();
            sb.AppendLine("{");
            // Builds a connection string to the central database with Windows authentication. For
            // example, the server .\SQLEXPRESS is written as .\\SQLEXPRESS in the JSON text.
            sb.AppendLine("  \"Zentrale\": \"Server=" + J(server)
                          + ";Database=NorbeVio-Mandanten;Trusted_Connection=True;TrustServerCertificate=True\"");
            sb.AppendLine("}");
            // Written without a byte-order mark and replacing any existing file, so on a fresh
            // install the appsettings.json copied with the program is overwritten.
            File.WriteAllText(Path.Combine(_o.InstallDir, "appsettings.json"), sb.ToString(), new UTF8Encoding(false));
            _log("Verbindung eingetragen: " + server + " / NorbeVio-Mandanten");
        }

        private void VerknuepfungenAnlegen()
        {
            string ziel = Path.Combine(_o.InstallDir, AnwendungExe);
            // Test runs use the current user's desktop and Start menu; real runs use the all-users
            // folders.
            string desktop = _o.Test
                ? Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)
                : Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
            string startmenu = _o.Test
                ? Environment.GetFolderPath(Environment.SpecialFolder.Programs)
                : Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);

            // A Start menu subfolder named after the display name holds the program shortcut and
            // the uninstall shortcut.
            string ordner = Path.Combine(startmenu, Anzeigename);
            Directory.CreateDirectory(ordner);
            Verknuepfung(Path.Combine(desktop, Anzeigename + ".lnk"), ziel);
            Verknuepfung(Path.Combine(ordner, Anzeigename + ".lnk"), ziel);
            // The uninstall shortcut starts the copied Setup.exe with /uninstall, matching the
            // registry UninstallString.
            Verknuepfung(Path.Combine(ordner, Anzeigename + " deinstallieren.lnk"),
                         Path.Combine(_o.InstallDir, "Setup.exe"), "/uninstall");
            _log("Verknüpfungen auf dem Desktop und im Startmenü angelegt.");
        }

        /// <summary>Verknüpfungen unter Desktop und Startmenü entfernen; true, wenn etwas entfernt wurde.</summary>
        private static bool VerknuepfungenEntfernen(string name)
        {
            // Checks both the all-users and the current user's locations, since the shortcuts may
            // exist in either.
            bool getan = false;
            foreach (var startmenu in new[]
            {
                Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms),
                Environment.GetFolderPath(Environment.SpecialFolder.Programs)
            })
            {
                string ordner = Path.Combine(startmenu, name);
                if (!Directory.Exists(ordner)) continue;
                // Deletes the whole Start menu folder, including anything else placed in it.
                Directory.Delete(ordner, recursive: true);
                getan = true;
            }
            foreach (var desktop in new[]
            {
                Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory),
                Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)
            })
            {
                string lnk = Path.Combine(desktop, name + ".lnk");
                if (!File.Exists(lnk)) continue;
                File.Delete(lnk);
                getan = true;
            }
            return getan;
        }

        /// <summary>Verknüpfung über WScript.Shell.</summary>
        public static void Verknuepfung(string lnkPfad, string ziel, string argumente = "")
        {
            // Late-bound COM through dynamic, so no interop reference is needed. CreateShortcut
            // returns an object that writes the .lnk file only on Save.
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
            dynamic link = shell.CreateShortcut(lnkPfad);
            link.TargetPath = ziel;
            link.Arguments = argumente;
            link.WorkingDirectory = Path.GetDirectoryName(ziel);
            // Uses icon index 0 of the target file.
            link.IconLocation = ziel + ",0";
            link.Save();
        }

        private void DeinstallationRegistrieren()
        {
            // CreateSubKey opens the key if it already exists, so an update overwrites the values
            // in place.
            using (var k = Registry.LocalMachine.CreateSubKey(UninstallSchluessel))
            {
                k.SetValue("DisplayName", Anzeigename);
                k.SetValue("DisplayVersion", Version);
                k.SetValue("Publisher", "RENDABEX");
                k.SetValue("InstallLocation", _o.InstallDir);
                k.SetValue("DisplayIcon", Path.Combine(_o.InstallDir, AnwendungExe));
                // The path is quoted so that spaces in the install folder survive.
                k.SetValue("UninstallString", "\"" + Path.Combine(_o.InstallDir, "Setup.exe") + "\" /uninstall");
                // NoModify and NoRepair set to DWORD 1 leave only the uninstall action in the
                // Windows list.
                k.SetValue("NoModify", 1, RegistryValueKind.DWord);
                k.SetValue("NoRepair", 1, RegistryValueKind.DWord);
            }
            _log("In \"Apps & Features\" eingetragen.");
        }

        // --- Deinstallation -----------------------------------------------------

        public static void Deinstallieren(Action<string> log)
        {
            string installDir;
            // The install folder is read before the key is deleted below. If the key is missing,
            // the folder stays null and only shortcuts and the registry are cleaned.
            using (var k = Registry.LocalMachine.OpenSubKey(UninstallSchluessel))
                installDir = k?.GetValue("InstallLocation") as string;

            // Removes shortcuts under both the current and the earlier name.
            VerknuepfungenEntfernen(Anzeigename);
            VerknuepfungenEntfernen(FruehererName);
            Registry.LocalMachine.DeleteSubKeyTree(UninstallSchluessel, throwOnMissingSubKey: false);

            // Programmdateien: sich selbst (Setup.exe) löschen geht nicht — ein kurz
            // verzögerter Hilfsbefehl räumt den Ordner (Dateien + gerade laufendes Setup-Programm).
            if (!string.IsNullOrEmpty(installDir) && Directory.Exists(installDir))
            {
                // ping with -n 3 waits about two seconds, giving this process time to exit before
                // rmdir removes the folder, including Setup.exe and the log file.
                string cmd = "/c ping 127.0.0.1 -n 3 >nul & rmdir /s /q \"" + installDir + "\"";
                Process.Start(new ProcessStartInfo("cmd.exe", cmd) { CreateNoWindow = true, UseShellExecute = false });
            }
            // Databases are untouched, and the data folders survive unless they lie inside the
            // install folder, which rmdir deletes as a whole.
            log("Programm entfernt. Die Datenbanken und die Datenordner wurden NICHT gelöscht.");
        }
    }
}
