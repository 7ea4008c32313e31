/*
 * Holds the master record of a customer or supplier: address and contact data, bank and SEPA
 * mandate data, payment, shipping and price settings, and the link to a Makler. Each linked record
 * appears as a nullable number plus an optional object, such as ZahlungskonditionNr with
 * Zahlungskondition. Anzeige joins Matchcode and Name1, e.g. "MUELL – Müller GmbH", and falls back
 * to Name1 alone when Matchcode is null or whitespace.
 */
namespace NorbeVio.Domain;

/// <summary>
/// Kunden-/Lieferantenstamm.
/// </summary>
public class Adresse
{
    public int Nr { get; set; }
    /// <summary>
    /// New records start as Kunde; the other values are Lieferant and Beides.
    /// </summary>
    public Adresstyp Typ { get; set; } = Adresstyp.Kunde;

    public string? Matchcode { get; set; }
    public string Name1 { get; set; } = "";
    public string? Name2 { get; set; }
    public string? Strasse { get; set; }
    public string? Plz { get; set; }
    public string? Ort { get; set; }
    public string? Land { get; set; } = "DE";
    public string? Telefon { get; set; }
    public string? Telefax { get; set; }
    public string? Email { get; set; }
    public string? Internet { get; set; }

    /// <summary>
    /// Nothing here derives LandArt from Land; the two are set independently.
    /// </summary>
    public LandArt LandArt { get; set; } = LandArt.Inland;
    public string? UstIdNr { get; set; }

    // Bankverbindung
    public string? Bankname { get; set; }
    public string? Blz { get; set; }
    public string? Bic { get; set; }
    public string? Iban { get; set; }
    public string? Kontonr { get; set; }
    public string? Kontoinhaber { get; set; }

    public bool SepaAktiv { get; set; }
    public string? Mandatsref { get; set; }
    public DateTime? MandatsrefAm { get; set; }

    public Zahlungsart? Zahlungsart { get; set; }
    public int? ZahlungskonditionNr { get; set; }
    public Zahlungskondition? Zahlungskondition { get; set; }
    public int? VersandartNr { get; set; }
    public Versandart? Versandart { get; set; }

    public int? Preisliste { get; set; }
    public int? Preisgruppe { get; set; }
    public int? Zielgruppe { get; set; }

    public int? MaklerNr { get; set; }
    public Makler? Makler { get; set; }

    public MailVersandArt MailVersand { get; set; } = MailVersandArt.Outlook;
    public AgbVersand AgbVersand { get; set; } = AgbVersand.MailAnhang;

    public string? AdressliPerson { get; set; }

    public string? Notiz { get; set; }
    public int? ErstelltVon { get; set; }
    public DateTime? ErstelltAm { get; set; }
    /// <summary>
    /// Starts as an empty array, never null.
    /// </summary>
    public byte[] RowVer { get; set; } = [];

    /// <summary>Für Anzeige in Auswahllisten.</summary>
    public string Anzeige =>
        string.IsNullOrWhiteSpace(Matchcode)
            ? Name1
            : $"{Matchcode} – {Name1}";
}
