/*
 * Data record for an imported form template; Frx defaults to an empty array, Frt may stay null,
 * and ImportiertAm takes local time at construction.
 */
namespace NorbeVio.Domain;

/// <summary>
/// Importierte Formularvorlage.
/// </summary>
public class Formular
{
    public int Id { get; set; }

    /// <summary>Eindeutiger Name.</summary>
    public string Name { get; set; } = "";

    public string? Bezeichnung { get; set; }

    public byte[]? Frt { get; set; }

    public byte[] Frx { get; set; } = [];

    public string? Herkunft { get; set; }

    public DateTime ImportiertAm { get; set; } = DateTime.Now;
}
