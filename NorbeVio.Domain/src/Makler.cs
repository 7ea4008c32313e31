/*
 * Holds a person with address, phone, bank details and a commission percentage, referenced from
 * Adresse through MaklerNr.
 */
namespace NorbeVio.Domain;

/// <summary>
/// Sachbearbeiter/Vertreter.
/// </summary>
public class Makler
{
    public int Nr { get; set; }
    public string? Kurzname { get; set; }
    public string Name1 { get; set; } = "";
    public string? Anrede { get; set; }
    public string? Name2 { get; set; }
    public string? Strasse { get; set; }
    public string? Plz { get; set; }
    public string? Ort { get; set; }
    public string? Telefon { get; set; }
    public string? Telefax { get; set; }

    public string? Bankname { get; set; }
    public string? IBAN { get; set; }
    public string? BIC { get; set; }

    public decimal? ProvisionProz { get; set; }

    public string? ProvisionOhneFracht { get; set; }

    public string? Notiz { get; set; }
    public byte[] RowVer { get; set; } = [];

    /// <summary>
    /// For Nr 12 and Name1 "Meyer" this gives "12: Meyer"; unlike Adresse.Anzeige, it always leads
    /// with the number.
    /// </summary>
    public string Anzeige => $"{Nr}: {Name1}";
}
