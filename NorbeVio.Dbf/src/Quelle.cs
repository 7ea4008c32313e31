namespace NorbeVio.Dbf;

/// <summary>Eine Quelle von .dbf-Sätzen: eine einzelne Tabelle oder ein Verbund mehrerer.</summary>
public interface IDbfQuelle : IDisposable
{
    /// <summary>
    /// Each call starts a new pass from the first record.
    /// </summary>
    IEnumerable<DbfSatz> Saetze();

    /// <summary>
    /// Field names are compared without regard to case.
    /// </summary>
    bool HatFeld(string name);

    /// <summary>
    /// For a merged source this can cost a full pass over all tables.
    /// </summary>
    int AnzahlDatensaetze { get; }
}

/// <summary>
/// Wie eine Tabelle aus mehreren .dbf-Dateien zusammengesetzt wird und welcher Satz gilt, wo der
/// Schlüsselwert mehrfach vorkommt.
/// </summary>
public enum Zusammenfuehrung
{
    /// <summary>Nur die jüngste Tabelle.</summary>
    Neuestes,

    /// <summary>
    /// Je Schlüsselwert der Satz der jüngsten Tabelle, in der er lebt; stand der Wert nur in einer älteren,
    /// dann der aus dieser.
    /// </summary>
    Schluessel,

    /// <summary>
    /// Wie <see cref="Schluessel"/>, über den Gruppenschlüssel.
    /// </summary>
    Gruppe,

    /// <summary>
    /// Die Tabelle je Schlüssel kommt aus einer mitgegebenen Belegzuordnung; Schlüssel ohne Zuordnung gelten in
    /// der jüngsten Tabelle.
    /// </summary>
    Positionen
}
