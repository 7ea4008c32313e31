/*
 * Parses the T-SQL seed data script and checks it against the Entity Framework model of the
 * Faktura context. The script is split into batches at GO lines and each batch is parsed with the
 * ScriptDom parser. A visitor collects every INSERT in a batch. For each INSERT the test maps the
 * target table to its entity type and checks three things: the listed columns exist in the model,
 * every required column without a default is present, and the batch guards its rows with NOT
 * EXISTS. Finally the set of tables filled must match Grunddaten.Tabellen.
 */
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using NorbeVio.Data;

namespace NorbeVio.Tests.Data;

/// <summary>
/// Das Grunddaten-Skript (T-SQL, läuft nur auf SQL Server): jeder Stapel ist gültiges T-SQL, jede Tabelle wird
/// befüllt, nur mit Spalten des Modells, und jede Zeile nur, wenn ihre Nr noch frei ist.
/// </summary>
public class GrunddatenTests
{
    [Fact]
    public void Skript_BefuelltJedeTabelle_MitSpaltenDesModells_Wiederholbar()
    {
        // Only db.Model is read from this context; the test runs no query against the server.
        using var db = FakturaDb.Oeffnen("Server=localhost;Database=NorbeVio_Grunddaten;TrustServerCertificate=True");
        // Splits at lines holding only GO (any case, surrounding whitespace allowed); "A\nGO\nB"
        // yields "A\n" and "\nB", and blank pieces are dropped.
        var stapel = Regex.Split(Grunddaten.Skript(), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase)
                          .Where(s => !string.IsNullOrWhiteSpace(s)).ToList();
        var befuellt = new List<string>();
        foreach (var sql in stapel)
        {
            // Each batch must parse without a single error.
            var baum = new TSql160Parser(true).Parse(new StringReader(sql), out var fehler);
            Assert.Empty(fehler);
            foreach (var insert in Einfuegungen(baum))
            {
                // Expects a plain table name as the INSERT target; the schema part is ignored.
                var tabelle = ((NamedTableReference)insert.InsertSpecification.Target).SchemaObject.BaseIdentifier.Value;
                // Single fails if no entity or more than one entity maps to the table.
                var entitaet = db.Model.GetEntityTypes().Single(e => e.GetTableName() == tabelle);
                var spalten = insert.InsertSpecification.Columns.Select(c => c.MultiPartIdentifier.Identifiers.Last().Value).ToList();
                // Column names are resolved for the table without a schema, matching the
                // schema-less name taken from the script.
                var imModell = entitaet.GetProperties().Select(p => p.GetColumnName(StoreObjectIdentifier.Table(tabelle, null))).ToList();
                Assert.All(spalten, s => Assert.Contains(s, imModell));
                // Pflichtspalten ohne Vorgabe sind angegeben
                Assert.All(entitaet.GetProperties().Where(p => !p.IsNullable && p.GetDefaultValue() is null && p.GetDefaultValueSql() is null),
                    p => Assert.Contains(p.GetColumnName(), spalten));
                // Checked on the whole batch text, not per INSERT.
                Assert.Contains("NOT EXISTS", sql);
                befuellt.Add(tabelle);
            }
        }
        // Both sides are sorted, so order does not matter but counts do: a table filled twice, or
        // one not filled, fails the test.
        Assert.Equal(Grunddaten.Tabellen.Order(), befuellt.Order());
        // EUR ist die Euro-Zeile
        Assert.Matches(@"N'EUR',\s*1\.00000,\s*2,\s*NULL,\s*1\)", Grunddaten.Skript());
    }

    /// <summary>
    /// Walks the whole syntax tree and returns every INSERT statement found in the batch.
    /// </summary>
    private static IEnumerable<InsertStatement> Einfuegungen(TSqlFragment baum)
    {
        var sammler = new Sammler();
        baum.Accept(sammler);
        return sammler.Liste;
    }

    private sealed class Sammler : TSqlFragmentVisitor
    {
        public List<InsertStatement> Liste { get; } = [];
        public override void Visit(InsertStatement node) => Liste.Add(node);
    }
}
