/*
 * Holds a payment term: net days and two discount tiers, plus an optional text.
 */
namespace NorbeVio.Domain;

/// <summary>
/// Zahlungskondition.
/// </summary>
public class Zahlungskondition
{
    public int Nr { get; set; }
    public string Bezeichnung { get; set; } = "";

    public int? NettoTage { get; set; }

    public decimal? Skonto1Proz { get; set; }
    /// <summary>
    /// ZahlungsText.Standardtext writes the discount sentence only when Skonto1Proz and Skonto1Tage
    /// are both above zero; it does not use the second tier.
    /// </summary>
    public int? Skonto1Tage { get; set; }
    public decimal? Skonto2Proz { get; set; }
    public int? Skonto2Tage { get; set; }

    public string? Text { get; set; }
}
