/*
 * Copies every table of a tenant's database into a ZIP archive and restores such an archive into
 * another database. SichernAsync streams each table row by row as JSON lines and writes the
 * manifest last, because only then are the row counts known. ZurueckspielenAsync reads the
 * manifest, migrates the target to the backup's migration, replaces the table contents inside one
 * transaction and then migrates to the program's newest state. Reihenfolge supplies the
 * foreign-key order for both directions, Schreiben and Wert are a matching pair of value
 * encodings, and Name quotes every table and column name that goes into SQL text.
 */
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO.Compression;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage;

namespace NorbeVio.Data;

/// <summary>
/// Sicherung eines ganzen Mandanten in eine Datei und das Zurückspielen in eine neue Datenbank.
///
/// Die Datei ist ein ZIP: „sicherung.json“ enthält die <see cref="SicherungsInfo"/> (Tabellen mit Zeilenzahl,
/// Spalten mit SQL-Typ, Stand der Migrationen), „tabellen/&lt;Tabelle&gt;.jsonl“ je Tabelle die Zeilen –
/// eine Zeile je Datensatz als JSON-Array der Werte in der Spaltenfolge des Manifests.
/// </summary>
public static class MandantSicherung
{
    public const string Endung = ".csgsicherung";
    /// <summary>Version des Dateiaufbaus; eine Sicherung mit höherer Nummer wird abgelehnt.</summary>
    public const int Format = 1;
    /// <summary>
    /// Name of the manifest entry; InfoLesenAsync rejects an archive without it as not being a
    /// backup.
    /// </summary>
    private const string InfoEintrag = "sicherung.json";
    /// <summary>
    /// Entry path of a table's rows, e.g. table Kunde gives tabellen/Kunde.jsonl; writing and
    /// restoring both build the name here, so they always agree.
    /// </summary>
    private static string TabellenEintrag(string tabelle) => "tabellen/" + tabelle + ".jsonl";

    /// <summary>
    /// Shared options for writing and reading the manifest only; the row lines are written directly
    /// with Utf8JsonWriter and are not indented.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new() { WriteIndented = true };

    // ---------- Sichern ----------

    /// <summary>
    /// Schreibt alle Tabellen der Datenbank <paramref name="db"/> in die Datei <paramref name="datei"/>
    /// (eine vorhandene Datei wird überschrieben) und gibt das Manifest zurück.
    /// </summary>
    public static async Task<SicherungsInfo> SichernAsync(FakturaDbContext db, MandantEintrag mandant, string datei,
        string programmversion, CancellationToken ct = default)
    {
        // Der Stand der Datenbank ist die zuletzt eingespielte Migration, nicht die neueste des Programms.
        var migration = (await db.Database.GetAppliedMigrationsAsync(ct)).LastOrDefault() ?? "";
        // Uses the context's own connection; it is opened here only if it was closed, and
        // schliessen makes the finally block close it only in that case, so a connection the
        // caller already opened stays open.
        var cn = db.Database.GetDbConnection();
        bool schliessen = cn.State != ConnectionState.Open;
        if (schliessen) await cn.OpenAsync(ct);
        try
        {
            // Collects one manifest entry per table in the order the tables are written.
            var tabellen = new List<SicherungsTabelle>();
            // File.Create truncates an existing file; the archive is declared after the stream, so
            // it is disposed first and can finish the ZIP before the file is closed.
            await using var strom = File.Create(datei);
            using var zip = new ZipArchive(strom, ZipArchiveMode.Create);
            // Tables go out in Reihenfolge order, principal tables before the tables that
            // reference them.
            foreach (var t in Reihenfolge(db))
            {
                await using var cmd = cn.CreateCommand();
                // The column order of this result is both the order of values in every JSON line
                // and the order of the manifest's spalten, which the restore relies on to match
                // values by index.
                cmd.CommandText = "SELECT * FROM " + Name(t);
                // Allows up to 300 seconds per table query instead of the provider's default
                // timeout.
                cmd.CommandTimeout = 300;
                // The reader belongs to this loop pass and is disposed before the next table's
                // command runs on the same connection.
                await using var r = await cmd.ExecuteReaderAsync(ct);
                var spalten = r.GetColumnSchema().Select(s => new SicherungsSpalte(s.ColumnName, SqlTyp(s))).ToList();

                long zeilen = 0;
                // ZipArchive in Create mode allows only one open entry at a time, so this entry
                // stream is closed before the next entry is created.
                await using (var s = zip.CreateEntry(TabellenEintrag(t), CompressionLevel.Optimal).Open())
                {
                    await using var w = new Utf8JsonWriter(s);
                    // One line per row: e.g. a row with 7, NULL and "Müller" becomes
                    // [7,null,"Müller"] followed by a newline byte.
                    while (await r.ReadAsync(ct))
                    {
                        w.WriteStartArray();
                        for (int i = 0; i < r.FieldCount; i++) Schreiben(w, r.GetValue(i));
                        w.WriteEndArray();
                        // The writer buffers its output, so flushing first puts the complete array
                        // into the entry stream before the newline byte is written straight to it.
                        await w.FlushAsync(ct);
                        s.WriteByte((byte)'\n');
                        // Jede Zeile ist ein eigener JSON-Wert.
                        w.Reset();
                        zeilen++;
                    }
                }
                tabellen.Add(new SicherungsTabelle(t, zeilen, spalten));
            }

            // Built only after all tables, so it carries their row counts; DateTime.Now is local
            // time, and a missing note becomes an empty string.
            var info = new SicherungsInfo(Format, programmversion, DateTime.Now, Environment.UserName, Environment.MachineName,
                mandant.Nr, mandant.Name, mandant.Notiz ?? "", mandant.Datenbank, migration, tabellen);
            // The manifest is the last entry; disposing the archive afterwards completes the file.
            await using (var s = zip.CreateEntry(InfoEintrag, CompressionLevel.Optimal).Open())
                await JsonSerializer.SerializeAsync(s, info, Json, ct);
            return info;
        }
        finally { if (schliessen) await cn.CloseAsync(); }
    }

    // ---------- Lesen ----------

    /// <summary>Liest nur das Manifest einer Sicherung.</summary>
    public static async Task<SicherungsInfo> InfoLesenAsync(string datei, CancellationToken ct = default)
    {
        await using var strom = File.OpenRead(datei);
        // Opens the archive read-only and hands it to the overload that works on an open archive.
        using var zip = new ZipArchive(strom, ZipArchiveMode.Read);
        return await InfoLesenAsync(zip, ct);
    }

    private static async Task<SicherungsInfo> InfoLesenAsync(ZipArchive zip, CancellationToken ct)
    {
        // An archive without sicherung.json is rejected as not being a backup.
        var eintrag = zip.GetEntry(InfoEintrag)
                      ?? throw new InvalidDataException("Die Datei ist keine Mandanten-Sicherung von NorbeVio.");
        await using var s = eintrag.Open();
        // A manifest whose JSON content is the literal null is reported as empty instead of
        // returning null.
        return await JsonSerializer.DeserializeAsync<SicherungsInfo>(s, Json, ct)
               ?? throw new InvalidDataException("Die Mandanten-Sicherung ist leer.");
    }

    // ---------- Zurückspielen ----------

    /// <summary>
    /// Spielt die Sicherung in die (neue) Datenbank <paramref name="db"/> ein: Die Datenbank wird zuerst auf den
    /// Stand der Sicherung migriert, dann ersetzen die Zeilen der Sicherung den Inhalt ihrer Tabellen, zuletzt
    /// wird auf den Stand dieses Programms migriert.
    /// </summary>
    public static async Task<SicherungsInfo> ZurueckspielenAsync(FakturaDbContext db, string datei, CancellationToken ct = default)
    {
        // The archive stays open for the whole restore, because the table entries are read later
        // inside the transaction.
        await using var strom = File.OpenRead(datei);
        using var zip = new ZipArchive(strom, ZipArchiveMode.Read);
        var info = await InfoLesenAsync(zip, ct);

        // Equal or lower format numbers are accepted; e.g. a backup with Format 2 is refused while
        // this code knows Format 1.
        if (info.Format > Format)
            throw new InvalidDataException($"Die Sicherung hat das Format {info.Format}; dieses Programm kennt nur bis Format {Format}. "
                                           + "Bitte zuerst das Programm aktualisieren.");
        // All migrations this program contains; the backup's last applied migration must be among
        // them so the schema can be rebuilt at exactly that state.
        var bekannt = db.Database.GetMigrations().ToList();
        if (!bekannt.Contains(info.Migration))
            throw new InvalidDataException($"Die Sicherung hat den Datenbankstand „{info.Migration}“ (Programmversion {info.Programmversion}), "
                                           + $"den dieses Programm nicht kennt (sein Stand: „{bekannt.LastOrDefault()}“). Bitte zuerst das Programm aktualisieren.");

        // Legt die Datenbank bei Bedarf an und bringt das Schema auf den Stand der Sicherung.
        await db.GetService<IMigrator>().MigrateAsync(info.Migration, ct);

        // The order comes from this program's model, not from the manifest.
        var reihenfolge = Reihenfolge(db);
        // Manifest tables sorted by their position in the model order; a name missing from the
        // model gets int.MaxValue, and because OrderBy is stable such tables stay at the end in
        // manifest order.
        var tabellen = info.Tabellen
            .OrderBy(t => reihenfolge.IndexOf(t.Name) is var i and >= 0 ? i : int.MaxValue).ToList();
        // SQL Server-specific statements (constraint switching, identity insert) are issued only
        // when this is true.
        bool sqlServer = db.Database.IsSqlServer();

        // The transaction runs inside the execution strategy so that a retrying strategy can
        // repeat the whole block; retrying strategies reject a user-started transaction outside
        // ExecuteAsync.
        await db.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
        {
            // Deleting and inserting share this one transaction; if anything throws, disposing it
            // without commit rolls back the whole restore.
            await using var tx = await db.Database.BeginTransactionAsync(ct);
            var cn = db.Database.GetDbConnection();
            // The ADO.NET transaction that every raw command below must carry.
            var dbTx = tx.GetDbTransaction();

            // Switches off foreign-key and check constraints on every restored table, so
            // self-references or rows whose referenced rows come later cannot make a delete or
            // insert fail.
            if (sqlServer)
                foreach (var t in tabellen)
                    await Ausfuehren(cn, dbTx, "ALTER TABLE " + Name(t.Name) + " NOCHECK CONSTRAINT ALL", ct);

            // Was die Migrationen selbst angelegt haben (Vorgaben), weicht dem Inhalt der Sicherung.
            for (int i = tabellen.Count - 1; i >= 0; i--)
                await Ausfuehren(cn, dbTx, "DELETE FROM " + Name(tabellen[i].Name), ct);

            // Inserted in model order, referenced tables before their dependents.
            foreach (var t in tabellen)
                await TabelleEinspielen(zip, cn, dbTx, t, sqlServer, ct);

            // WITH CHECK re-validates all rows already in the tables, so restored data that breaks
            // a constraint makes this statement throw before the commit and the transaction rolls
            // back.
            if (sqlServer)
                foreach (var t in tabellen)
                    await Ausfuehren(cn, dbTx, "ALTER TABLE " + Name(t.Name) + " WITH CHECK CHECK CONSTRAINT ALL", ct);

            await tx.CommitAsync(ct);
        });

        // Danach auf den Stand dieses Programms.
        await db.Database.MigrateAsync(ct);
        // Returns the manifest that was read, so the caller can show what was restored.
        return info;
    }

    /// <summary>
    /// Inserts one table's lines from the archive with a single INSERT command whose parameters are
    /// refilled for every line.
    /// </summary>
    private static async Task TabelleEinspielen(ZipArchive zip, DbConnection cn, DbTransaction tx, SicherungsTabelle t,
        bool sqlServer, CancellationToken ct)
    {
        // A table listed in the manifest without its rows entry aborts the restore, and with it
        // the transaction.
        var eintrag = zip.GetEntry(TabellenEintrag(t.Name))
                      ?? throw new InvalidDataException($"In der Sicherung fehlen die Zeilen der Tabelle {t.Name}.");

        // Die Spalten, wie die Zieldatenbank sie führt: .NET-Typ, Identität, von der Datenbank gesetzt (rowversion).
        Dictionary<string, DbColumn> ziel;
        await using (var cmd = cn.CreateCommand())
        {
            // Commands on a connection with an open transaction must carry it, otherwise SQL
            // Server refuses to run them.
            cmd.Transaction = tx;
            // WHERE 1 = 0 returns no rows; SchemaOnly with KeyInfo still yields the target's
            // column metadata including IsIdentity and IsExpression.
            cmd.CommandText = "SELECT * FROM " + Name(t.Name) + " WHERE 1 = 0";
            await using var r = await cmd.ExecuteReaderAsync(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo, ct);
            // Case-insensitive lookup, so a backup column name matches the target column
            // regardless of case.
            ziel = r.GetColumnSchema().ToDictionary(s => s.ColumnName, StringComparer.OrdinalIgnoreCase);
        }

        // Index in der Zeile der Sicherung -> Zielspalte; rowversion-Spalten setzt der SQL Server selbst.
        var spalten = t.Spalten.Select((s, i) => (Index: i, s.Name, Ziel: ziel.GetValueOrDefault(s.Name)))
            .Where(s => s.Ziel is null || !(s.Ziel.DataTypeName is "timestamp" or "rowversion" || s.Ziel.IsExpression == true))
            .ToList();
        // Identity insert is needed only when at least one inserted column is an identity column,
        // and only on SQL Server.
        bool identitaet = sqlServer && spalten.Any(s => s.Ziel?.IsIdentity == true);

        // Allows explicit values in the identity column so the restored keys keep their values;
        // SQL Server permits this for one table per session at a time, hence it is switched off
        // again after this table.
        if (identitaet) await Ausfuehren(cn, tx, "SET IDENTITY_INSERT " + Name(t.Name) + " ON", ct);

        await using (var cmd = cn.CreateCommand())
        {
            cmd.Transaction = tx;
            cmd.CommandTimeout = 300;
            // Column list and placeholders follow spalten, e.g. columns Id and Name give INSERT
            // INTO [T] ([Id], [Name]) VALUES (@p0, @p1).
            cmd.CommandText = "INSERT INTO " + Name(t.Name) + " (" + string.Join(", ", spalten.Select(s => Name(s.Name)))
                              + ") VALUES (" + string.Join(", ", spalten.Select((_, i) => "@p" + i)) + ")";
            // ToList creates and adds the parameters exactly once; the lazy Select alone would add
            // a new set each time it was enumerated.
            var parameter = spalten.Select((_, i) =>
            {
                var p = cmd.CreateParameter();
                p.ParameterName = "@p" + i;
                cmd.Parameters.Add(p);
                return p;
            }).ToList();

            await using var s = eintrag.Open();
            using var leser = new StreamReader(s);
            // ReadLineAsync returns null at the end of the entry, which ends the loop.
            while (await leser.ReadLineAsync(ct) is { } zeile)
            {
                // Skips empty lines instead of failing to parse them.
                if (zeile.Length == 0) continue;
                // Each line is a separate JSON document, parsed and disposed per row.
                using var doc = JsonDocument.Parse(zeile);
                var werte = doc.RootElement;
                for (int i = 0; i < spalten.Count; i++)
                {
                    var typ = spalten[i].Ziel?.DataType;
                    // The value is taken by its position in the backup line, so columns left out
                    // of spalten are simply not read.
                    var wert = Wert(werte[spalten[i].Index], typ);
                    // Der Typ der Zielspalte, auch für NULL (nvarchar ließe sich nicht in varbinary wandeln).
                    parameter[i].DbType = Parametertyp(typ ?? wert.GetType());
                    parameter[i].Value = wert;
                }
                // One round trip per row, all inside the caller's transaction.
                await cmd.ExecuteNonQueryAsync(ct);
            }
        }

        // Switched off again so the next table can switch it on.
        if (identitaet) await Ausfuehren(cn, tx, "SET IDENTITY_INSERT " + Name(t.Name) + " OFF", ct);
    }

    // ---------- Hilfen ----------

    /// <summary>Die Tabellen des Modells, jede nach den Tabellen, auf die ihre Fremdschlüssel zeigen.</summary>
    private static List<string> Reihenfolge(FakturaDbContext db)
    {
        // Tables are first sorted by name with ordinal comparison, so the same model always yields
        // the same order.
        var tabellen = db.Model.GetRelationalModel().Tables.OrderBy(t => t.Name, StringComparer.Ordinal).ToList();
        var liste = new List<string>();
        var besucht = new HashSet<string>();
        // Depth-first visit: a table is marked before its principal tables are visited and added
        // after them, so every principal precedes its dependents; marking first also ends
        // recursion when references run in a circle.
        void Besuchen(Microsoft.EntityFrameworkCore.Metadata.ITable t)
        {
            if (!besucht.Add(t.Name)) return;
            foreach (var fk in t.ForeignKeyConstraints)
                if (fk.PrincipalTable != t) Besuchen(fk.PrincipalTable);
            liste.Add(t.Name);
        }
        foreach (var t in tabellen) Besuchen(t);
        return liste;
    }

    /// <summary>Name in eckigen Klammern, schließende Klammern verdoppelt.</summary>
    private static string Name(string name) => "[" + name.Replace("]", "]]") + "]";

    /// <summary>
    /// Runs one statement inside the restore transaction with the same 300-second timeout as the
    /// inserts.
    /// </summary>
    private static async Task Ausfuehren(DbConnection cn, DbTransaction tx, string sql, CancellationToken ct)
    {
        await using var cmd = cn.CreateCommand();
        cmd.Transaction = tx;
        cmd.CommandTimeout = 300;
        cmd.CommandText = sql;
        await cmd.ExecuteNonQueryAsync(ct);
    }

    /// <summary>Der volle SQL-Typ einer Spalte, z. B. nvarchar(60), decimal(12,2), varbinary(max).</summary>
    private static string SqlTyp(DbColumn s)
    {
        // Prefers the provider's type name and falls back to the .NET type name; matching below is
        // case-insensitive, while the output keeps the original casing.
        var typ = s.DataTypeName ?? s.DataType?.Name ?? "";
        // E.g. nvarchar with ColumnSize 60 gives nvarchar(60), with int.MaxValue nvarchar(max); a
        // size between 8001 and int.MaxValue minus one falls through to the bare name.
        return typ.ToLowerInvariant() switch
        {
            "char" or "varchar" or "nchar" or "nvarchar" or "binary" or "varbinary"
                when s.ColumnSize is > 0 and <= 8000 => $"{typ}({s.ColumnSize.Value.ToString(CultureInfo.InvariantCulture)})",
            "char" or "varchar" or "nchar" or "nvarchar" or "binary" or "varbinary"
                when s.ColumnSize == int.MaxValue => $"{typ}(max)",
            "decimal" or "numeric" => $"{typ}({s.NumericPrecision},{s.NumericScale})",
            "datetime2" or "time" or "datetimeoffset" when s.NumericScale is not null => $"{typ}({s.NumericScale})",
            _ => typ,
        };
    }

    /// <summary>
    /// Encodes one value so that Wert can read it back: integers widened to Int64 numbers, byte
    /// arrays as Base64, date and time values as invariant format strings, Guid as its string form,
    /// and any other type as its invariant string.
    /// </summary>
    private static void Schreiben(Utf8JsonWriter w, object? wert)
    {
        switch (wert)
        {
            // Database NULL and a null reference both become JSON null.
            case null or DBNull: w.WriteNullValue(); break;
            case bool b: w.WriteBooleanValue(b); break;
            // E.g. a short 5 and an int 5 both become the JSON number 5.
            case byte or short or int or long: w.WriteNumberValue(Convert.ToInt64(wert, CultureInfo.InvariantCulture)); break;
            case decimal d: w.WriteNumberValue(d); break;
            case double d: w.WriteNumberValue(d); break;
            case float f: w.WriteNumberValue(f); break;
            case byte[] b: w.WriteBase64StringValue(b); break;
            // The "O" format keeps the Kind and all fractional digits, which DateTime.Parse with
            // RoundtripKind restores.
            case DateTime d: w.WriteStringValue(d.ToString("O", CultureInfo.InvariantCulture)); break;
            case DateTimeOffset d: w.WriteStringValue(d.ToString("O", CultureInfo.InvariantCulture)); break;
            // The "c" format matches the TimeSpan.ParseExact call in Wert.
            case TimeSpan t: w.WriteStringValue(t.ToString("c", CultureInfo.InvariantCulture)); break;
            case Guid g: w.WriteStringValue(g); break;
            default: w.WriteStringValue(Convert.ToString(wert, CultureInfo.InvariantCulture)); break;
        }
    }

    /// <summary>Ein Wert der Sicherung im Typ der Zielspalte.</summary>
    private static object Wert(JsonElement e, Type? typ)
    {
        var inv = CultureInfo.InvariantCulture;
        // The JSON kind chooses the branch, the target column's .NET type chooses the conversion
        // within it.
        switch (e.ValueKind)
        {
            // JSON null becomes DBNull, the value a parameter needs for SQL NULL.
            case JsonValueKind.Null: return DBNull.Value;
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            // E.g. 42 for an int column gives Int32 42; for a type not listed, 42 gives long 42
            // and 12.5 gives decimal 12.5.
            case JsonValueKind.Number:
                if (typ == typeof(int)) return e.GetInt32();
                if (typ == typeof(long)) return e.GetInt64();
                if (typ == typeof(short)) return e.GetInt16();
                if (typ == typeof(byte)) return e.GetByte();
                // A numeric value in a bool column counts as true when non-zero.
                if (typ == typeof(bool)) return e.GetInt64() != 0;
                if (typ == typeof(double)) return e.GetDouble();
                if (typ == typeof(float)) return e.GetSingle();
                // A string column gets the number's JSON text, e.g. 12.50 stays "12.50".
                if (typ == typeof(string)) return e.GetRawText();
                return e.TryGetInt64(out var l) ? l : e.GetDecimal();
            default:
                // All remaining kinds are read as strings, the form Schreiben uses for dates,
                // times, Guids, Base64 bytes and other types.
                var s = e.GetString()!;
                if (typ == typeof(DateTime)) return DateTime.Parse(s, inv, DateTimeStyles.RoundtripKind);
                if (typ == typeof(DateTimeOffset)) return DateTimeOffset.Parse(s, inv, DateTimeStyles.RoundtripKind);
                if (typ == typeof(TimeSpan)) return TimeSpan.ParseExact(s, "c", inv);
                if (typ == typeof(Guid)) return Guid.Parse(s);
                if (typ == typeof(byte[])) return Convert.FromBase64String(s);
                if (typ == typeof(decimal)) return decimal.Parse(s, inv);
                // Types without a conversion here keep the plain string.
                return s;
        }
    }

    /// <summary>DateTime als datetime2, sonst schneidet der SQL Server auf datetime ab.</summary>
    private static DbType Parametertyp(Type typ) =>
        typ == typeof(bool) ? DbType.Boolean :
        typ == typeof(byte) ? DbType.Byte :
        typ == typeof(short) ? DbType.Int16 :
        typ == typeof(int) ? DbType.Int32 :
        typ == typeof(long) ? DbType.Int64 :
        typ == typeof(decimal) ? DbType.Decimal :
        typ == typeof(double) ? DbType.Double :
        typ == typeof(float) ? DbType.Single :
        typ == typeof(Guid) ? DbType.Guid :
        typ == typeof(DateTime) ? DbType.DateTime2 :
        typ == typeof(DateTimeOffset) ? DbType.DateTimeOffset :
        typ == typeof(TimeSpan) ? DbType.Time :
        typ == typeof(byte[]) ? DbType.Binary :
        DbType.String;
}
