/*
 * Holds a product group whose number is a string, matching Artikel.WarengruppeNr.
 */
namespace NorbeVio.Domain;

/// <summary>
/// Warengruppe. Standardwerte, die ein Artikel der Gruppe zugeordnet bekommt.
/// </summary>
public class Warengruppe
{
    public string Nr { get; set; } = "";
    public string Bezeichnung { get; set; } = "";

    // Vorgabe-Schalter
    public bool VorgabeProvision { get; set; }
    public bool VorgabeRabatt { get; set; }
    public bool VorgabeBonus { get; set; }
    public bool VorgabeBestand { get; set; }
    public bool VorgabeSkonto { get; set; }

    public int? SteuerschlWE { get; set; }
    public int? SteuerschlWA { get; set; }
    public string? FibuKontoWE { get; set; }
    public string? FibuKontoWA { get; set; }
}
