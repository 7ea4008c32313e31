namespace NorbeVio.Domain;

/// <summary>
/// Eine Belegart-Zeile.
/// </summary>
public class BelegartEintrag
{
    /// <summary>
    /// AltCode keeps the earlier abbreviation next to Code, so old data can be mapped to the
    /// current entry.
    /// </summary>
    public string Code { get; set; } = "";
    public string Bezeichnung { get; set; } = "";
    public byte Reihenfolge { get; set; }

    /// <summary>"V" = Verkauf, "E" = Einkauf.</summary>
    public string Bereich { get; set; } = "V";

    /// <summary>Das frühere Kürzel (z. B. "AN" für Angebot).</summary>
    public string? AltCode { get; set; }
}
