/*
 * Provides a local SQL Server Express instance for the setup and opens firewall access to it.
 * Installieren reuses an instance whose Windows service already exists; otherwise it finds the
 * setup medium next to the setup folder or in a temp cache, downloads it if needed, runs it
 * silently and waits for it to exit. Both paths end in StarteDienst, which starts the service and
 * polls DatenbankSetup.Testen until a connection succeeds. FirewallOeffnen is called separately:
 * it reads the engine executable from the service's registry entry and adds two netsh rules for
 * the domain and private profiles. Messages and progress reach the caller only through the log and
 * fortschritt callbacks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using Microsoft.Win32;

namespace NorbeVio.Setup
{
    /// <summary>
    /// Lädt SQL Server Express 2022 herunter und installiert ihn,
    /// öffnet die SQL-Ports in der Windows-Firewall (für Arbeitsplätze im Domänen-/Privatnetz).
    /// </summary>
    public static class SqlExpressInstaller
    {
        public const string DownloadUrl =
            "https://download.microsoft.com/download/3/8/d/38de7036-2433-4207-8eae-06e247e17b25/SQLEXPR_x64_ENU.exe";

        public const string Dateiname = "SQLEXPR_x64_ENU.exe";

        /// <summary>Gibt es auf diesem Computer bereits die Instanz-Dienste?</summary>
        public static bool InstanzVorhanden(string instanz)
        {
            // An instance counts as present when a service named MSSQL$ plus the instance name
            // exists, compared case-insensitively, so instance "NORBEVIO" matches service
            // "mssql$norbevio".
            return ServiceController.GetServices().Any(
                s => string.Equals(s.ServiceName, "MSSQL$" + instanz, StringComparison.OrdinalIgnoreCase));
        }

        public static void Installieren(InstallOptions o, string setupOrdner, Action<string> log, Action<int> fortschritt)
        {
            // An existing instance is never reinstalled, only started and tested, so options other
            // than InstanzName have no effect on this path.
            if (InstanzVorhanden(o.InstanzName))
            {
                log("SQL-Server-Instanz \"" + o.InstanzName + "\" ist auf diesem Computer bereits vorhanden - sie wird weiterverwendet.");
                StarteDienst(o.InstanzName, log);
                return;
            }

            // Installationsmedium: ggf. neben der Setup.exe mitgeliefert, sonst herunterladen
            string medium = Path.Combine(setupOrdner, "SqlExpress", Dateiname);
            // The medium is looked up in the SqlExpress subfolder of the setup folder first, then
            // in a cached copy under the temp folder.
            if (!File.Exists(medium))
            {
                medium = Path.Combine(Path.GetTempPath(), "NorbeVioSetup", Dateiname);
                Directory.CreateDirectory(Path.GetDirectoryName(medium));
                // A cached file under 100 MiB (104,857,600 bytes) is taken as incomplete and
                // downloaded again; a file of at least that size is reused without further checks.
                if (!File.Exists(medium) || new FileInfo(medium).Length < 100L * 1024 * 1024)
                    Herunterladen(medium, log, fortschritt);
                else
                    log("Bereits heruntergeladenes Installationsmedium wird verwendet.");
            }
            else
                log("Installationsmedium gefunden: " + medium);

            string admin = Environment.UserDomainName + "\\" + Environment.UserName;
            // Instanzinstallation unbeaufsichtigt (als Administrator starten!)
            string argumente =
                "/Q " + // unbeaufsichtigt: keine Fortschrittsanzeige, kein Fenster des Setups (kein /QS)
                "/IACCEPTSQLSERVERLICENSETERMS " +
                "/ACTION=Install /FEATURES=SQLENGINE /INSTANCENAME=" + o.InstanzName.Trim().Replace("\"", "") + " " +
                "/SQLSYSADMINACCOUNTS=\"" + admin + "\" \"BUILTIN\\Administrators\" " +
                "/TCPENABLED=1 /NPENABLED=0 " +
                "/BROWSERSVCSTARTUPTYPE=Automatic " +
                "/UPDATEENABLED=0 " + // keine Express-Setup-Selbstaktualisierung nebenbei
                "/SQLCOLLATION=Latin1_General_CI_AS";

            log("SQL Server Express wird installiert (das dauert einige Minuten) ...");
            // While setup runs, -1 is sent as progress; a receiver that clamps to 0..100, like
            // UpdateForm.Fortschritt, shows it as 0.
            fortschritt(-1);
            var psi = new System.Diagnostics.ProcessStartInfo(medium, argumente) { UseShellExecute = false, CreateNoWindow = true };
            using (var p = System.Diagnostics.Process.Start(psi))
            {
                // Blocks the calling thread for the whole installation, which can take minutes; no
                // timeout applies.
                p.WaitForExit();
                // Exit code 0 means success and 3010 means success with a recommended restart; any
                // other code throws, and the service is then not started.
                int code = p.ExitCode;
                // 3010 = Erfolg, Neustart empfohlen (SQL ist ohne Neustart nutzbar)
                if (code != 0 && code != 3010)
                    throw new InvalidOperationException(
                        "Die Installation von SQL Server Express ist mit Code " + code +
                        " fehlgeschlagen. Protokoll: C:\\Program Files\\Microsoft SQL Server\\160\\Setup Bootstrap\\Log\\Summary.txt");
                if (code == 3010)
                    log("Hinweis: Windows empfiehlt einen Neustart nach der SQL-Server-Installation.");
            }
            log("SQL Server Express installiert (Instanz " + o.InstanzName + ").");
            StarteDienst(o.InstanzName, log);
        }

        private static void Herunterladen(string ziel, Action<string> log, Action<int> fortschritt)
        {
            log("Installationsmedium wird von Microsoft heruntergeladen ...");
            // Adds TLS 1.2 to the process-wide set of enabled protocols instead of replacing it,
            // so it also applies to later requests in the process.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            // The download is written to a ".teil" file and renamed only after the stream ends, so
            // an interrupted download does not replace the file at the final path.
            string temp = ziel + ".teil";
            var req = (HttpWebRequest)WebRequest.Create(DownloadUrl);
            // Timeout limits getting the response and ReadWriteTimeout each single read, both 60
            // seconds.
            req.Timeout = 60000;
            req.ReadWriteTimeout = 60000;
            using (var resp = (HttpWebResponse)req.GetResponse())
            using (var stream = resp.GetResponseStream())
            using (var datei = File.Create(temp))
            {
                // ContentLength is -1 when the server sends no length; then no percentages are
                // reported at all.
                long gesamt = resp.ContentLength;
                byte[] puffer = new byte[256 * 1024];
                long gelesen = 0;
                int zuletzt = -1;
                int n;
                while ((n = stream.Read(puffer, 0, puffer.Length)) > 0)
                {
                    datei.Write(puffer, 0, n);
                    gelesen += n;
                    if (gesamt > 0)
                    {
                        // Multiplying before dividing in long arithmetic keeps precision without
                        // overflow, and a callback happens only when the whole percentage changes;
                        // e.g. 52,428,800 of 209,715,200 bytes gives 25.
                        int prozent = (int)(gelesen * 100 / gesamt);
                        if (prozent != zuletzt) { zuletzt = prozent; fortschritt(prozent); }
                    }
                }
            }

            // File.Move fails when the target exists, so an older, too small copy is deleted
            // first.
            if (File.Exists(ziel)) File.Delete(ziel);
            File.Move(temp, ziel);
            log("Download abgeschlossen.");
        }

        private static void StarteDienst(string instanz, Action<string> log)
        {
            string dienst = "MSSQL$" + instanz;
            using (var sc = new ServiceController(dienst))
            {
                // The service is started only if not running; WaitForStatus then waits up to 90
                // seconds for Running and throws if that is not reached.
                if (sc.Status != ServiceControllerStatus.Running)
                {
                    log("SQL-Server-Dienst wird gestartet ...");
                    sc.Start();
                }
                sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(90));
            }

            // Erreichbarkeit prüfen
            string server = Environment.MachineName + "\\" + instanz;
            string fehler = null;
            for (int i = 0; i < 30; i++)
            {
                fehler = DatenbankSetup.Testen(server);
                if (fehler == null) return;
                System.Threading.Thread.Sleep(2000);
            }
            throw new InvalidOperationException("SQL Server läuft, nimmt aber keine Verbindung an: " + fehler);
        }

        /// <summary>
        /// Öffnet den SQL-Server-Port in der Windows-Firewall - ausschließlich für das
        /// Domänen- und Private-Profil (kein öffentlich erreichbarer SQL Server).
        /// </summary>
        public static void FirewallOeffnen(string instanz, Action<string> log)
        {
            // Any failure here, such as a missing sqlservr.exe or a nonzero netsh exit, is only
            // logged as a warning, so the setup continues without the rules.
            try
            {
                string exe = SqlServrPfad(instanz);
                // The TCP rule is bound to the engine executable instead of a port, which also
                // covers named instances on dynamic ports; UDP 1434 serves the SQL Server Browser
                // that clients ask for the instance port.
                Netsh("advfirewall firewall add rule name=\"NorbeVio SQL Server (" + (instanz ?? "").Replace("\"", "") + ")\" dir=in action=allow " +
                      "protocol=TCP program=\"" + exe.Replace("\"", "") + "\" enable=yes profile=domain,private");
                Netsh("advfirewall firewall add rule name=\"NorbeVio SQL Browser\" dir=in action=allow " +
                      "protocol=UDP localport=1434 enable=yes profile=domain,private");
                log("Windows-Firewall für den SQL Server (Domänen-/Privatnetz) geöffnet.");
            }
            catch (Exception ex)
            {
                log("WARNUNG: Firewall-Regeln konnten nicht angelegt werden (" + ex.Message +
                    "). Arbeitsplätze im Netz erreichen den Server evtl. nicht.");
            }
        }

        private static string SqlServrPfad(string instanz)
        {
            using (var k = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\MSSQL$" + instanz))
            {
                // ImagePath usually holds a quoted executable path followed by arguments, e.g.
                // "\"D:\SQL\sqlservr.exe\" -sNAME"; the text is cut right after sqlservr.exe and
                // the quote trimmed, giving D:\SQL\sqlservr.exe.
                string pfad = k == null ? null : k.GetValue("ImagePath") as string;
                if (!string.IsNullOrEmpty(pfad))
                {
                    int i = pfad.IndexOf("sqlservr.exe", StringComparison.OrdinalIgnoreCase);
                    if (i > 0) return pfad.Substring(0, i + "sqlservr.exe".Length).Trim('"');
                }
            }
            throw new FileNotFoundException("sqlservr.exe der Instanz " + instanz + " wurde nicht gefunden.");
        }

        private static void Netsh(string argumente)
        {
            var psi = new System.Diagnostics.ProcessStartInfo("netsh", argumente) { UseShellExecute = false, CreateNoWindow = true };
            using (var p = System.Diagnostics.Process.Start(psi))
            {
                p.WaitForExit();
                // A nonzero netsh exit code becomes an exception, which FirewallOeffnen turns into
                // a warning.
                if (p.ExitCode != 0) throw new InvalidOperationException("netsh Code " + p.ExitCode);
            }
        }
    }
}
