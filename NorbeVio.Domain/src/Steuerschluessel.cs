/*
 * Holds a tax key with its rate, name, an optional calculation code and several optional ledger
 * account numbers.
 */
namespace NorbeVio.Domain;

/// <summary>
/// Steuerschlüssel.
/// </summary>
public class Steuerschluessel
{
    public int Nr { get; set; }
    /// <summary>
    /// Artikel.Steuersatz returns this value directly.
    /// </summary>
    public decimal Steuersatz { get; set; }
    public string Bezeichnung { get; set; } = "";

    public byte? Berechnung { get; set; }

    public int? SteuerKonto { get; set; }

    public int? SkontoKonto { get; set; }
    public bool Erwerbsteuer { get; set; }
    public int? ErwerbsteuerKonto { get; set; }

    public int? ErloesKonto { get; set; }

    public int? ZwischenKonto { get; set; }
}
