/*
 * Holds a delivery term: a number and its text.
 */
namespace NorbeVio.Domain;

/// <summary>
/// Lieferbedingung.
/// </summary>
public class Lieferbedingung
{
    public int Nr { get; set; }
    public string Bezeichnung { get; set; } = "";
}
