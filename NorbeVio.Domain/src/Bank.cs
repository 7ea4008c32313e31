/*
 * Holds a bank's name, location, BIC and BLZ; Land is non-nullable and defaults to "DE".
 */
namespace NorbeVio.Domain;

/// <summary>
/// Bank.
/// </summary>
public class Bank
{
    public int Nr { get; set; }
    public string Name { get; set; } = "";
    public string? Plz { get; set; }
    public string? Ort { get; set; }
    public string Land { get; set; } = "DE";
    public string? Bic { get; set; }
    public string? Blz { get; set; }
}
