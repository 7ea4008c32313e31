/*
 * Holds a shipping method with two text lines, an optional amount and an optional tax key number.
 */
namespace NorbeVio.Domain;

/// <summary>
/// Versandart.
/// </summary>
public class Versandart
{
    public int Nr { get; set; }
    public string Bezeichnung1 { get; set; } = "";
    public string? Bezeichnung2 { get; set; }
    public decimal? Betrag { get; set; }
    public int? SteuerschluesselNr { get; set; }
}
