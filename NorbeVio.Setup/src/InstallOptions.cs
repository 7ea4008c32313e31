using System;
using System.IO;
using System.Linq;

namespace NorbeVio.Setup
{
    /// <summary>
    /// Eingaben für Installation bzw. Update. Die Vorgaben entsprechen den Feldern des
    /// Assistenten (SetupForm) vor der ersten Änderung.
    /// </summary>
    public sealed class InstallOptions
    {
        /// <summary>Testlauf: kein SQL Server Express, keine Registrierung, keine Zugriffsrechte.</summary>
        public bool Test { get; set; }

        /// <summary>Update einer vorhandenen Installation statt Neuinstallation.</summary>
        public bool Aktualisieren { get; set; }
        public bool DatenbankAktualisieren { get; set; } = true;
        /// <summary>Laufende Programme beim Update ohne Rückfrage beenden.</summary>
        public bool LaufendeBeenden { get; set; }

        // Datenbank
        public DatenbankModus Modus { get; set; } = DatenbankModus.ExpressNeu;
        public string InstanzName { get; set; } = "NORBEVIO";
        public string Server { get; set; } = "";
        public bool DatenbankEinrichten { get; set; } = true;
        public bool AlleBenutzerZulassen { get; set; } = true;

        // Firmendaten des ersten Mandanten
        public string Firmenname { get; set; } = "";
        public string Strasse { get; set; } = "";
        public string Plz { get; set; } = "";
        public string Ort { get; set; } = "";
        public string Telefon { get; set; } = "";
        public string Email { get; set; } = "";
        public string UstIdNr { get; set; } = "";

        // Ordner
        public string InstallDir { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), Installer.Anzeigename);
        public string DataDir { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), Installer.Anzeigename);
        public bool Verknuepfungen { get; set; } = true;

        /// <summary>Ablage der PDF-Belege (Firmenstamm „PdfPfad“).</summary>
        public string PdfOrdner => Path.Combine(DataDir, "PDF");
        /// <summary>Ablage der E-Rechnungen (Firmenstamm „ZugferdPfad“).</summary>
        public string ERechnungOrdner => Path.Combine(DataDir, "E-Rechnung");

        /// <summary>SQL Server, wie er in der Verbindung steht: neue Express-Instanz auf diesem Computer oder der angegebene.</summary>
        public string ServerAdresse
        {
            get
            {
                return Modus == DatenbankModus.ExpressNeu
                    ? Environment.MachineName + "\\" + InstanzName
                    : Server;
            }
        }

        /// <summary>
        /// Datenbankname des ersten Mandanten (Nr. 1) nach demselben Schema wie der Vorschlag im
        /// Programm (MandantenDb.DatenbankVorschlag): "RENDABEX-Faktura2-01-Wort1-Wort2".
        /// </summary>
        public string MandantDatenbank
        {
            get
            {
                var wort = new string((Firmenname ?? "").Where(c => char.IsLetterOrDigit(c) || c == ' ' || c == '-').ToArray()).Trim();
                wort = string.Join("-", wort.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Take(2));
                if (wort.Length > 40) wort = wort.Substring(0, 40);
                return "RENDABEX-Faktura2-01" + (wort.Length > 0 ? "-" + wort : "");
            }
        }

        /// <summary>Prüft Ordner und – falls der erste Mandant angelegt wird – die Firmendaten; Fehlermeldung oder null.</summary>
        public string Pruefen(bool firmaNoetig)
        {
            string fehler = OrdnerPruefen(InstallDir, "Programmordner") ?? OrdnerPruefen(DataDir, "Datenordner");
            if (fehler != null) return fehler;
            if (firmaNoetig && string.IsNullOrWhiteSpace(Firmenname))
                return "Bitte den Firmennamen angeben.";
            return null;
        }

        private static string OrdnerPruefen(string pfad, string name)
        {
            if (string.IsNullOrWhiteSpace(pfad)) return "Bitte den " + name + " angeben.";
            try
            {
                if (!Path.IsPathRooted(pfad) || Path.GetFullPath(pfad).Length == 0)
                    return "Der " + name + " muss ein vollständiger Pfad sein (z. B. C:\\...).";
            }
            catch (Exception ex)
            {
                return "Der " + name + " \"" + pfad + "\" ist ungültig: " + ex.Message;
            }
            return null;
        }
    }
}
