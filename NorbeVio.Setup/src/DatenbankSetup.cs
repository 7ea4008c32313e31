/*
 * Runs the setup's database steps against a SQL Server with Windows authentication: connectivity
 * check, creating databases, reading and adding entries in the tenant list, creating the first
 * company record and granting the local Users group access. Each method builds its connection
 * string with Verbindung and opens a fresh connection per statement through Wert, Ausfuehren or
 * its own using block, so no connection or state is shared between calls. Server-level work runs
 * in master, the tenant list lives in the database named by Zentrale, and P turns null or empty
 * inputs into SQL NULL.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Security.Principal;

namespace NorbeVio.Setup
{
    /// <summary>
    /// Datenbankschritte des Setups über Windows-Authentifizierung: Verbindung testen,
    /// Datenbanken anlegen, Mandantenliste lesen und eintragen, Firmenstamm, Zugriffsrechte.
    /// </summary>
    public static class DatenbankSetup
    {
        /// <summary>
        /// Database that holds the tenant list table dbo.Mandant.
        /// </summary>
        private const string Zentrale = "NorbeVio-Mandanten";

        /// <summary>
        /// zeitlimit is the connect timeout in seconds, 15 unless given; Testen passes 10.
        /// </summary>
        public static string Verbindung(string server, string datenbank, int zeitlimit = 15)
        {
            return new SqlConnectionStringBuilder
            {
                DataSource = server,
                InitialCatalog = datenbank,
                IntegratedSecurity = true,
                ConnectTimeout = zeitlimit,
                ApplicationName = "NorbeVio Setup"
            }.ConnectionString;
        }

        /// <summary>Verbindung zum Server prüfen: null bei Erfolg, sonst die Fehlermeldung (wirft nie).</summary>
        public static string Testen(string server)
        {
            // Opens master and runs SELECT 1, which checks server reachability, login and
            // permission to query in one step.
            try
            {
                using (var cn = new SqlConnection(Verbindung(server, "master", 10)))
                {
                    cn.Open();
                    using (var cmd = new SqlCommand("SELECT 1", cn)) cmd.ExecuteScalar();
                }
                return null;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed login, is turned into its message, so the
                // caller only has to check for null.
                return ex.Message;
            }
        }

        /// <summary>
        /// Returns the first column of the first row; DBNull is mapped to null so callers can
        /// compare with null directly.
        /// </summary>
        private static object Wert(string server, string datenbank, string sql, params SqlParameter[] parameter)
        {
            using (var cn = new SqlConnection(Verbindung(server, datenbank)))
            using (var cmd = new SqlCommand(sql, cn))
            {
                cmd.Parameters.AddRange(parameter);
                cn.Open();
                var wert = cmd.ExecuteScalar();
                return wert == DBNull.Value ? null : wert;
            }
        }

        /// <summary>
        /// Runs one statement on its own connection; 300 seconds allow for slow statements such as
        /// CREATE DATABASE.
        /// </summary>
        private static void Ausfuehren(string server, string datenbank, string sql, params SqlParameter[] parameter)
        {
            using (var cn = new SqlConnection(Verbindung(server, datenbank)))
            using (var cmd = new SqlCommand(sql, cn))
            {
                cmd.Parameters.AddRange(parameter);
                cmd.CommandTimeout = 300;
                cn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// null and the empty string both become DBNull, e.g. an empty phone number is stored as
        /// NULL; every other value is passed unchanged and its SQL type is inferred by
        /// SqlParameter.
        /// </summary>
        private static SqlParameter P(string name, object wert)
        {
            var s = wert as string;
            return new SqlParameter(name, wert == null || (s != null && s.Length == 0) ? DBNull.Value : wert);
        }

        public static bool DatenbankExistiert(string server, string name)
        {
            // DB_ID returns NULL for an unknown database, which Wert turns into null.
            return Wert(server, "master", "SELECT DB_ID(@name)", P("@name", name)) != null;
        }

        /// <summary>Legt die Datenbank an, sofern es sie noch nicht gibt.</summary>
        public static void DatenbankAnlegen(string server, string name, Action<string> log)
        {
            if (DatenbankExistiert(server, name))
            {
                log("Datenbank " + name + " ist vorhanden.");
                return;
            }
            // CREATE DATABASE does not accept a parameter as name, so the statement is built
            // inside SQL with QUOTENAME around the parameter value and run with EXEC.
            Ausfuehren(server, "master",
                "DECLARE @sql nvarchar(max) = N'CREATE DATABASE ' + QUOTENAME(@name); EXEC (@sql);",
                P("@name", name));
            log("Datenbank " + name + " angelegt.");
        }

        /// <summary>
        /// Mandanten der Mandantenliste (Nr, Name, Datenbank, Server); leer, wenn es die
        /// Mandantenliste auf dem Server noch nicht gibt.
        /// </summary>
        public static List<Tuple<int, string, string, string>> Mandanten(string server)
        {
            var liste = new List<Tuple<int, string, string, string>>();
            // Without the central database there is no list yet, and an empty list is returned
            // instead of an error.
            if (!DatenbankExistiert(server, Zentrale)) return liste;
            using (var cn = new SqlConnection(Verbindung(server, Zentrale)))
            {
                cn.Open();
                // OBJECT_ID yields NULL when the table does not exist, which ExecuteScalar returns
                // as DBNull.
                using (var pruefen = new SqlCommand("SELECT OBJECT_ID(N'dbo.Mandant', N'U')", cn))
                    if (pruefen.ExecuteScalar() == DBNull.Value) return liste;
                using (var cmd = new SqlCommand("SELECT Nr, Name, Datenbank, Server FROM dbo.Mandant ORDER BY Nr", cn))
                using (var r = cmd.ExecuteReader())
                {
                    // Server may be NULL, meaning the tenant's database is on this same server; it
                    // is returned as null.
                    while (r.Read())
                        liste.Add(Tuple.Create(r.GetInt32(0), r.GetString(1), r.GetString(2),
                                               r.IsDBNull(3) ? null : r.GetString(3)));
                }
            }
            return liste;
        }

        /// <summary>Trägt den Mandanten in die Mandantenliste ein (Server leer = derselbe Server).</summary>
        public static void MandantEintragen(string server, int nr, string name, string datenbank, Action<string> log)
        {
            // Inserts only if no row with this number exists; an existing row with the same number
            // is left as it is, and Server is always written as NULL.
            Ausfuehren(server, Zentrale,
                "IF NOT EXISTS (SELECT 1 FROM dbo.Mandant WHERE Nr = @nr) " +
                "INSERT INTO dbo.Mandant (Nr, Name, Datenbank, Server, Aktiv, AngelegtAm, AngelegtVon) " +
                "VALUES (@nr, @name, @datenbank, NULL, 1, @am, @von)",
                P("@nr", nr), P("@name", name), P("@datenbank", datenbank),
                P("@am", DateTime.Now), P("@von", Environment.UserDomainName + "\\" + Environment.UserName));
            // This message is written whether or not a row was inserted.
            log("Mandant " + nr + " \"" + name + "\" in die Mandantenliste eingetragen (Datenbank " + datenbank + ").");
        }

        /// <summary>Firmenstamm des Mandanten aus den Eingaben anlegen, falls noch keiner existiert.</summary>
        public static void FirmaAnlegen(string server, string datenbank, InstallOptions o, Action<string> log)
        {
            // Inserts only when dbo.Firma is still empty, with the fixed Id 1 and fixed country
            // and option values; the remaining texts pass through P, so blank inputs are stored as
            // NULL.
            Ausfuehren(server, datenbank,
                "IF NOT EXISTS (SELECT 1 FROM dbo.Firma) " +
                "INSERT INTO dbo.Firma (Id, Name, Strasse, Plz, Ort, LandIso, Telefon, Email, UstIdNr, PdfPfad, ZugferdPfad, " +
                "PositionenMitBuchdatum, PositionenMitGewicht, Lagerverwaltung, BelegAnhaenge, MailVersand, SmtpSsl, " +
                "EkInArtikellisten, MailKopieAnAbsender, SatzPauschal24) " +
                "VALUES (1, @name, @strasse, @plz, @ort, 'DE', @telefon, @email, @ust, @pdf, @zugferd, " +
                "0, 0, 0, 0, 0, 1, 1, 1, 5.5)",
                P("@name", o.Firmenname.Trim()), P("@strasse", o.Strasse), P("@plz", o.Plz), P("@ort", o.Ort),
                P("@telefon", o.Telefon), P("@email", o.Email), P("@ust", o.UstIdNr),
                P("@pdf", o.PdfOrdner), P("@zugferd", o.ERechnungOrdner));
            log("Firmenstamm \"" + o.Firmenname.Trim() + "\" angelegt.");
        }

        /// <summary>
        /// Gibt der lokalen Gruppe „Benutzer“ (alle angemeldeten Windows-Benutzer, in der Domäne
        /// auch die Domänenbenutzer) Zugriff auf die Datenbank.
        /// </summary>
        public static void BenutzerZulassen(string server, string datenbank, Action<string> log)
        {
            // Name der Gruppe in der Sprache des Windows (z. B. VORDEFINIERT\Benutzer)
            string gruppe = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null)
                .Translate(typeof(NTAccount)).Value;
            // Creates the Windows login for the group at server level, only if it does not exist
            // yet; the name goes through QUOTENAME because it contains a backslash and may contain
            // spaces.
            Ausfuehren(server, "master",
                "IF SUSER_ID(@login) IS NULL BEGIN " +
                "DECLARE @sql nvarchar(max) = N'CREATE LOGIN ' + QUOTENAME(@login) + N' FROM WINDOWS'; EXEC (@sql); END",
                P("@login", gruppe));
            // In the target database: creates a user for that login if missing and then adds it to
            // db_owner on every call.
            Ausfuehren(server, datenbank,
                "IF USER_ID(@login) IS NULL BEGIN " +
                "DECLARE @sql nvarchar(max) = N'CREATE USER ' + QUOTENAME(@login) + N' FOR LOGIN ' + QUOTENAME(@login); EXEC (@sql); END; " +
                "DECLARE @rolle nvarchar(max) = N'ALTER ROLE db_owner ADD MEMBER ' + QUOTENAME(@login); EXEC (@rolle);",
                P("@login", gruppe));
            log("Zugriff für " + gruppe + " auf " + datenbank + " eingerichtet.");
        }
    }
}
