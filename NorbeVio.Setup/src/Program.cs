/*
 * Picks one of three paths from the command line: uninstalling, an unattended install or update
 * that writes to the console, or the windowed flow. The windowed flow first checks the program
 * folder for an existing installation and shows the update window; the install wizard runs only if
 * none is found or the update window sets NeuInstallation. The return value is the process exit
 * code: 0 for success, 1 when the uninstall or installation throws, and 2 when unattended input or
 * the setup sources fail their checks.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;

namespace NorbeVio.Setup
{
    /// <summary>
    /// Start des Setups. Ohne Schalter: Update-Fenster, wenn eine Installation gefunden wird,
    /// sonst (oder nach "Neu installieren ...") der Installationsassistent.
    /// Schalter:
    ///   /uninstall            Programm entfernen (Eintrag in „Apps &amp; Features“, Verknüpfungen)
    ///   /test                 Testlauf (kein SQL Server Express, keine Registrierung, keine Rechte)
    ///   /silent               unbeaufsichtigt ohne Fenster, Protokoll auf der Konsole; dazu
    ///     /dir=Ordner /datadir=Ordner /server=SERVER\INSTANZ /instance=NAME /company=Firmenname
    ///     /nodb (Datenbanken nicht einrichten bzw. nicht aktualisieren) /noshortcuts
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            string setupOrdner = AppDomain.CurrentDomain.BaseDirectory;
            bool test = Schalter(args, "/test");
            bool still = Schalter(args, "/silent");

            // /uninstall is checked before /silent, so both together uninstall without windows;
            // /test has no effect on uninstalling.
            if (Schalter(args, "/uninstall"))
                return Deinstallieren(still);
            if (still)
                return Unbeaufsichtigt(args, setupOrdner, test);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The folder comes from /dir, else from InstallLocation in the uninstall registry
            // entry, else from the default Program Files folder of a fresh InstallOptions.
            var bestand = Bestand.Ermitteln(Wert(args, "/dir") ?? InstallierterOrdner() ?? new InstallOptions().InstallDir);
            if (bestand != null)
            {
                using (var update = new UpdateForm(setupOrdner, bestand, test))
                {
                    Application.Run(update);
                    // If the update window did not set NeuInstallation, the setup ends here with 0
                    // and the wizard never opens.
                    if (!update.NeuInstallation) return 0;
                }
            }
            Application.Run(new SetupForm(setupOrdner, test));
            return 0;
        }

        private static bool Schalter(string[] args, string name)
        {
            // The whole argument must match, ignoring case: "/TEST" counts, "/test=1" does not.
            return args.Any(a => string.Equals(a, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Wert eines Schalters der Form /name=wert, sonst null.</summary>
        private static string Wert(string[] args, string name)
        {
            string praefix = name + "=";
            // Only the first argument with the prefix counts. For example, /dir="C:\Apps\X" gives
            // C:\Apps\X without the quotes. A bare "/dir=" gives an empty string rather than null,
            // so it still overrides the fallbacks.
            var a = args.FirstOrDefault(x => x.StartsWith(praefix, StringComparison.OrdinalIgnoreCase));
            return a == null ? null : a.Substring(praefix.Length).Trim('"');
        }

        /// <summary>Programmordner aus dem Eintrag in „Apps &amp; Features“, sonst null.</summary>
        private static string InstallierterOrdner()
        {
            // Any failure while reading the registry is treated like a missing entry. A value that
            // is not a string also gives null.
            try
            {
                using (var k = Registry.LocalMachine.OpenSubKey(Installer.UninstallSchluessel))
                    return k == null ? null : k.GetValue("InstallLocation") as string;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static int Deinstallieren(bool still)
        {
            // In windowed mode the messages are collected for a single box at the end; with
            // /silent each message is also printed as it arrives.
            var meldungen = new System.Text.StringBuilder();
            try
            {
                Installer.Deinstallieren(s => { meldungen.AppendLine(s); if (still) Console.WriteLine(s); });
            }
            catch (Exception ex)
            {
                if (still) Console.Error.WriteLine("FEHLER: " + ex.Message);
                else MessageBox.Show("Die Deinstallation ist fehlgeschlagen:\n\n" + ex.Message, Installer.Anzeigename,
                                     MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 1;
            }
            if (!still)
                MessageBox.Show(meldungen.ToString(), Installer.Anzeigename, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return 0;
        }

        private static int Unbeaufsichtigt(string[] args, string setupOrdner, bool test)
        {
            var o = new InstallOptions { Test = test };
            // Uses the same folder order as the windowed start, so both paths find the same
            // existing installation.
            o.InstallDir = Wert(args, "/dir") ?? InstallierterOrdner() ?? o.InstallDir;
            bool ohneDatenbank = Schalter(args, "/nodb");

            // An existing installation turns the run into an update. Running programs are then
            // ended without asking, and the databases are updated unless /nodb is given. /datadir,
            // /instance, /server, /company and /noshortcuts are ignored in that case, and Pruefen
            // is not run.
            if (Bestand.Ermitteln(o.InstallDir) != null)
            {
                o.Aktualisieren = true;
                o.LaufendeBeenden = true;
                o.DatenbankAktualisieren = !ohneDatenbank;
            }
            else
            {
                o.DataDir = Wert(args, "/datadir") ?? o.DataDir;
                o.InstanzName = Wert(args, "/instance") ?? o.InstanzName;
                // /server switches to an existing server, so ServerAdresse returns this value
                // instead of computer name plus instance.
                if (Wert(args, "/server") != null)
                {
                    o.Modus = DatenbankModus.Vorhanden;
                    o.Server = Wert(args, "/server");
                }
                o.Firmenname = Wert(args, "/company") ?? "";
                o.DatenbankEinrichten = !ohneDatenbank;
                o.Verknuepfungen = !Schalter(args, "/noshortcuts");
                // firmaNoetig is false, so a missing /company is accepted and only the two folders
                // are checked.
                string eingabeFehler = o.Pruefen(false);
                if (eingabeFehler != null)
                {
                    Console.Error.WriteLine(eingabeFehler);
                    return 2;
                }
            }

            // The sources are checked for both install and update. A failure exits with 2 before
            // anything is changed by the Installer.
            string fehler = Installer.QuellenPruefen(setupOrdner);
            if (fehler != null)
            {
                Console.Error.WriteLine(fehler);
                return 2;
            }
            try
            {
                // Log lines go to standard output; the second callback passed to the Installer
                // does nothing here.
                new Installer(o, setupOrdner, Console.WriteLine, delegate { }).Ausfuehren();
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("FEHLER: " + ex.Message);
                return 1;
            }
        }
    }
}
