/*
 * Holds a currency with short code, optional rate, decimal places defaulting to 2 and an IstEuro
 * flag.
 */
namespace NorbeVio.Domain;

public class Waehrung
{
    public int Nr { get; set; }
    public string Bezeichnung { get; set; } = "";
    public string? Kurz { get; set; }
    public decimal? Kurs { get; set; }
    public byte Nachkommastellen { get; set; } = 2;
    public int? FibuNr { get; set; }

    public bool IstEuro { get; set; }
}
