namespace NorbeVio.Domain;

/// <summary>
/// Nummernkreis je Belegart.
/// </summary>
public class Nummernkreis
{
    /// <summary>
    /// One counter per Belegart.
    /// </summary>
    public Belegart Belegart { get; set; }

    /// <summary>Nächste freie Nummer.</summary>
    public int NaechsteNr { get; set; }
}
