/*
 * Holds the company's own master data: address, contact, tax and register identifiers, debtor and
 * creditor number ranges, output paths, module switches, and mail and SMTP settings. FirmaBank
 * adds bank accounts, any number of them, each with a Reihenfolge.
 */
namespace NorbeVio.Domain;

/// <summary>
/// Firmenstammdaten.
/// </summary>
public class Firma
{
    public int Id { get; set; } = 1;

    public string Name { get; set; } = "";
    public string? Branche { get; set; }

    // Adresse
    public string? Strasse { get; set; }
    public string? Plz { get; set; }
    public string? Ort { get; set; }
    /// <summary>
    /// Unlike Adresse.Land, LandIso is non-nullable.
    /// </summary>
    public string LandIso { get; set; } = "DE"; // ISO 3166-1 Alpha-2

    // Kontakt
    public string? Telefon { get; set; }
    public string? Fax { get; set; }
    public string? Email { get; set; }
    public string? EmailRechnung { get; set; }
    public string? EmailInfo { get; set; }
    public string? Internet { get; set; }

    // Steuer/Registrierung
    public string? UstIdNr { get; set; }
    public string? SteuerNr { get; set; }
    public string? TaxId { get; set; }
    public string? GLN { get; set; }
    public string? ILN { get; set; }

    // Geschäftsführung/Handelsregister
    public string? Geschaeftsfuehrer { get; set; }
    public string? Registergericht { get; set; }
    public string? Handelsregister { get; set; }

    /// <summary>Debitoren-/Kreditorennummernkreis.</summary>
    public int? DebitorVon { get; set; }
    /// <summary>
    /// Each range is two separate nullable bounds, Von and Bis.
    /// </summary>
    public int? DebitorBis { get; set; }
    public int? KreditorVon { get; set; }
    public int? KreditorBis { get; set; }

    // Ausgabe
    public string? PdfPfad { get; set; }
    public string? ZugferdPfad { get; set; }
    public string? BildPfad { get; set; }
    public string? BriefpapierPfad { get; set; }
    public string? BriefpapierFolgePfad { get; set; }

    /// <summary>AGB als separate PDF.</summary>
    public string? AgbPfad { get; set; }

    // Belegerfassung/Module
    public bool PositionenMitBuchdatum { get; set; }
    public bool PositionenMitGewicht { get; set; }
    public bool Lagerverwaltung { get; set; }
    /// <summary>
    /// Optional start date kept next to the Lagerverwaltung switch.
    /// </summary>
    public DateTime? LagerverwaltungAb { get; set; }
    public bool BelegAnhaenge { get; set; }

    public string? AnhangPfad { get; set; }

    public string? Rechnungshinweis { get; set; }

    public string? Notiz { get; set; }

    /// <summary>
    /// Company-wide mail channel; Adresse carries its own MailVersand with the same Outlook
    /// default.
    /// </summary>
    public MailVersandArt MailVersand { get; set; } = MailVersandArt.Outlook;

    // SMTP-Verbindungsdaten
    public string? SmtpServer { get; set; }
    public int? SmtpPort { get; set; }
    /// <summary>
    /// SSL starts on, while SmtpPort stays null until set.
    /// </summary>
    public bool SmtpSsl { get; set; } = true;
    public string? SmtpBenutzer { get; set; }

    public string? SmtpAbsender { get; set; }

    public string? MailBetreff { get; set; }
    public string? MailText { get; set; }

    /// <summary>
    /// Defaults to true, as does MailKopieAnAbsender.
    /// </summary>
    public bool EkInArtikellisten { get; set; } = true;

    public bool MailKopieAnAbsender { get; set; } = true;

    /// <summary>
    /// Rate for the Pauschal24 case, held as a percent figure like the 19 fallback in
    /// Artikel.Steuersatz; the default is 5.5.
    /// </summary>
    public decimal SatzPauschal24 { get; set; } = 5.5m;

    /// <summary>
    /// Starts as an empty array, never null.
    /// </summary>
    public byte[] RowVer { get; set; } = [];
}

/// <summary>
/// Bankverbindung der Firma, mehrere möglich.
/// </summary>
public class FirmaBank
{
    public int Id { get; set; }
    public string Bankname { get; set; } = "";
    public string IBAN { get; set; } = "";
    public string? BIC { get; set; }
    /// <summary>
    /// A byte, so positions run from 0 to 255.
    /// </summary>
    public byte Reihenfolge { get; set; }
}
