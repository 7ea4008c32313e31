/*
 * Locates the SQL files in the Sql folder beside the setup and runs them against a database.
 * Anwenden reads a migration script, backs up the database first if asked and the database already
 * has EF migration history, then executes the script. GrunddatenAnlegen runs the seed file only
 * when at least one of the six listed tables is empty. Both hand the script text to Stapelweise,
 * which splits it at GO lines and runs the batches in turn on the one open connection.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;

namespace NorbeVio.Setup
{
    /// <summary>
    /// SQL-Dateien im Ordner "Sql" neben Setup.exe: die idempotenten Migrationsskripte des
    /// Programms (Mandantenliste.sql, Mandant.sql) und die Grunddaten (Grunddaten.sql).
    /// </summary>
    public static class EfSkripte
    {
        /// <summary>Tabellen der Grunddaten (wie NorbeVio.Data.Grunddaten.Tabellen).</summary>
        private static readonly string[] GrunddatenTabellen =
        {
            "Zahlungskondition", "Waehrung", "Lieferbedingung", "Mengeneinheit", "Steuerschluessel", "Banken",
        };

        public static string Pfad(string setupOrdner, string datei)
        {
            // For example, setup folder C:\S and file Mandant.sql give C:\S\Sql\Mandant.sql;
            // nothing here checks whether that file exists.
            return Path.Combine(setupOrdner, "Sql", datei);
        }

        /// <summary>
        /// Wendet ein idempotentes Migrationsskript auf die Datenbank an; fehlende Migrationen
        /// werden nachgetragen, vorhandene übersprungen. Mit <paramref name="sichern"/> wird eine
        /// bereits eingerichtete Datenbank vorher auf dem SQL Server gesichert.
        /// </summary>
        public static void Anwenden(string server, string datenbank, string pfad, bool sichern, Action<string> log)
        {
            // The file is read before any connection opens, so a missing script throws before a
            // backup is taken.
            string skript = File.ReadAllText(pfad);
            using (var cn = new SqlConnection(DatenbankSetup.Verbindung(server, datenbank)))
            {
                cn.Open();
                if (sichern)
                {
                    using (var cmd = new SqlCommand("SELECT OBJECT_ID(N'dbo.__EFMigrationsHistory', N'U')", cn))
                    {
                        // OBJECT_ID yields NULL when the history table is absent, and
                        // ExecuteScalar returns that as DBNull.Value. A database without migration
                        // history is therefore never backed up.
                        if (cmd.ExecuteScalar() != DBNull.Value)
                        {
                            // relativer Dateiname: landet im Standard-Sicherungsordner des Servers
                            string datei = datenbank + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".bak";
                            // COPY_ONLY keeps this backup out of the server's regular backup
                            // sequence, and INIT overwrites a file of the same name. The file name
                            // carries the time to the second.
                            using (var sicherung = new SqlCommand("BACKUP DATABASE @db TO DISK = @datei WITH COPY_ONLY, INIT", cn))
                            {
                                sicherung.Parameters.AddWithValue("@db", datenbank);
                                sicherung.Parameters.AddWithValue("@datei", datei);
                                // Zero removes the time limit, because backing up a large database
                                // can take longer than the default 30 seconds.
                                sicherung.CommandTimeout = 0;
                                sicherung.ExecuteNonQuery();
                            }
                            log("Sicherung von " + datenbank + ": " + datei + " (Sicherungsordner des SQL Servers)");
                        }
                    }
                }
                Stapelweise(cn, skript);
            }
            log(Path.GetFileName(pfad) + " auf " + datenbank + " angewendet.");
        }

        /// <summary>Legt die Grunddaten an, sofern mindestens eine der Tabellen leer ist.</summary>
        public static void GrunddatenAnlegen(string server, string datenbank, string pfad, Action<string> log)
        {
            // Unlike Anwenden, a missing seed file only logs a warning and returns without
            // throwing.
            if (!File.Exists(pfad))
            {
                log("WARNUNG: " + pfad + " fehlt - die Grunddaten werden nicht angelegt.");
                return;
            }
            using (var cn = new SqlConnection(DatenbankSetup.Verbindung(server, datenbank)))
            {
                cn.Open();
                bool leer = false;
                // TOP 1 limits each count to 0 or 1 without reading the whole table. The loop
                // checks all six tables even after it finds an empty one.
                foreach (var t in GrunddatenTabellen)
                    using (var cmd = new SqlCommand("SELECT COUNT(*) FROM (SELECT TOP 1 1 AS x FROM [" + t + "]) a", cn))
                        if (Convert.ToInt32(cmd.ExecuteScalar()) == 0) leer = true;
                if (!leer)
                {
                    log("Grunddaten sind vorhanden.");
                    return;
                }
                // The whole file runs even if only one table is empty; for example, an empty
                // Banken with a filled Waehrung still executes every statement.
                Stapelweise(cn, File.ReadAllText(pfad));
            }
            log("Grunddaten angelegt (Zahlungskonditionen, Währungen, Lieferbedingungen, Einheiten, Steuerschlüssel, Banken).");
        }

        private static void Stapelweise(SqlConnection cn, string skript)
        {
            // Die GO-Zeilen sind ein Trennzeichen der Abfragewerkzeuge, kein T-SQL.
            foreach (var stueck in Regex.Split(skript, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                // Text before the first GO or after the last one can be blank, and such pieces are
                // skipped rather than sent as empty commands.
                if (string.IsNullOrWhiteSpace(stueck)) continue;
                using (var cmd = new SqlCommand(stueck, cn))
                {
                    cmd.CommandTimeout = 300;
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
