namespace NorbeVio.Domain;

/// <summary>
/// Mengeneinheiten.
/// </summary>
public class Mengeneinheit
{
    public int Nr { get; set; }
    public string Bezeichnung { get; set; } = "";
    /// <summary>
    /// Only null makes Anzeige fall back to Bezeichnung; an empty string does not.
    /// </summary>
    public string? Kurzname { get; set; }

    /// <summary>UN-ECE-Code (REC 20), Vorgabe C62.</summary>
    public string UneceCode { get; set; } = "C62";

    /// <summary>Kurzname, sonst Bezeichnung.</summary>
    public string Anzeige => Kurzname ?? Bezeichnung;
}
