/*
 * Immutable records describing a backup: who made it, where, for which client and database, and
 * each table's rows and columns.
 */
using System.IO.Compression;

namespace NorbeVio.Data;

public sealed record SicherungsTabelle(string Name, long Zeilen, IReadOnlyList<SicherungsSpalte> Spalten);

public sealed record SicherungsInfo(
    int Format,
    string Programmversion,
    DateTime Erstellt,
    string ErstelltVon,
    string Computer,
    int MandantNr,
    string MandantName,
    string Notiz,
    string Datenbank,
    string Migration,
    IReadOnlyList<SicherungsTabelle> Tabellen)
{
    /// <summary>
    /// Recomputed on each access by summing every table's row count; an empty table list yields 0.
    /// </summary>
    public long Zeilen => Tabellen.Sum(t => t.Zeilen);
}
