/*
 * Master-data classes for a customer or supplier address, its extra delivery addresses, its
 * contact persons and address groups. Adresse owns lists of Lieferadresse and Ansprechpartner,
 * both initialised empty, and refers to group, payment terms and broker both by number and by
 * navigation object. Adresse and Lieferadresse implement IProtokolliert and carry creator and
 * changer fields plus RowVer; Ansprechpartner has RowVer only. Adresse derives its customer or
 * supplier role and display name from stored fields, Lieferadresse a one-line display text.
 */
namespace NorbeVio.Domain;

/// <summary>
/// Adresse eines Kunden oder Lieferanten (Stammdaten).
/// </summary>
public class Adresse : IProtokolliert
{
    public int AdrNr { get; set; }
    /// <summary>
    /// New addresses start as customers; IstKunde and IstLieferant below are derived from this
    /// value.
    /// </summary>
    public Adresstyp AdressTyp { get; set; } = Adresstyp.Kunde;
    public string? Anrede { get; set; }
    /// <summary>
    /// When passed to MailVorlage.Fuellen as the salutation, a blank value falls back to the
    /// standard greeting and a missing trailing comma is appended.
    /// </summary>
    public string? Briefanrede { get; set; }
    public string Kurzname { get; set; } = "";
    public string Name1 { get; set; } = "";
    public string? Name2 { get; set; }
    public string? Branche { get; set; }
    public string? Branche1 { get; set; }
    public string? Strasse { get; set; }
    public string? Plz { get; set; }
    public string? Ort { get; set; }
    public string? Land { get; set; }
    /// <summary>ISO-Ländercode.</summary>
    public string LandIso { get; set; } = "DE";
    /// <summary>
    /// Domain.LandArt names the enum explicitly because the property has the same name; the default
    /// is Inland, and null is possible only when set.
    /// </summary>
    public LandArt? LandArt { get; set; } = Domain.LandArt.Inland;
    public string? Telefon { get; set; }
    public string? Telefax { get; set; }
    public string? Mobil { get; set; }
    /// <summary>
    /// MailVorlage.Empfaenger uses this as the last choice, after the contact person's address.
    /// </summary>
    public string? Email { get; set; }
    /// <summary>
    /// Consulted first by MailVorlage.Empfaenger, but only for invoice and credit-note types as
    /// decided by Codes.IstRechnung; blank values are skipped.
    /// </summary>
    public string? EmailRechnung { get; set; }
    /// <summary>Leitweg-ID von Kunden aus Behörden zur Verwendung als Käuferreferenz in XRechnung.</summary>
    public string? LeitwegId { get; set; }
    public string? Ansprechpartner { get; set; }
    public string? UstIdNr { get; set; }
    public string? SteuerNr { get; set; }
    public string? GLN { get; set; }
    public string? ILN { get; set; }
    public string? LiefGLN { get; set; }
    public string? LiefILN { get; set; }
    public string? VLiefNr { get; set; }
    public string? AHausId { get; set; }
    /// <summary>
    /// System.String? is the same type as string?.
    /// </summary>
    public System.String? ZentralReg { get; set; }
    public string? UnsereKdNrBeiLief { get; set; }
    public int? AdressgruppeNr { get; set; }
    /// <summary>
    /// Navigation object beside AdressgruppeNr; either may be null.
    /// </summary>
    public Adressgruppe? Adressgruppe { get; set; }
    /// <summary>
    /// Nullable, but starts at 1, so it is null only when set so explicitly.
    /// </summary>
    public byte? Preisliste { get; set; } = 1;
    public int? WaehrungNr { get; set; }
    public string? Bankname { get; set; }
    /// <summary>
    /// Stored as entered; Iban.Normalisieren and Iban.IstGueltig can clean and check it.
    /// </summary>
    public string? IBAN { get; set; }
    public string? BIC { get; set; }
    public short? BankNr { get; set; }
    public int? ZahlungskonditionNr { get; set; }
    public Zahlungskondition? Zahlungskondition { get; set; }
    /// <summary>Kundenspezifische Zahlungsart.</summary>
    public Zahlungsart? Zahlart { get; set; }
    public int? NettoTage { get; set; }
    public decimal? Skonto1Proz { get; set; }
    public int? Skonto1Tage { get; set; }
    public decimal? Skonto2Proz { get; set; }
    public int? Skonto2Tage { get; set; }
    public byte? Mahngruppe { get; set; }
    public decimal? Rabatt1Proz { get; set; }
    public decimal? Rabatt2Proz { get; set; }
    public decimal? Rabatt3Proz { get; set; }
    /// <summary>Kundenspezifische Voreinstellung für den Steuerfall im Beleg.</summary>
    public Steuerfall Steuerberechnung { get; set; } = Steuerfall.Normal;
    public int? SteuerschluesselNr { get; set; }
    public int? MaklerNr { get; set; }
    public Makler? Makler { get; set; }
    public decimal? ProvisionProz { get; set; }
    public decimal? Kreditlimit { get; set; }
    public int? VersandartNr { get; set; }
    public string? Lieferbedingung { get; set; }
    public int? Kilometer { get; set; }
    public int? FibuKonto { get; set; }
    public int? StdLieferAdrNr { get; set; }
    public int? StdRechnungAdrNr { get; set; }
    /// <summary>Versandart der AGB.</summary>
    public AgbVersand AgbVersand { get; set; }
    /// <summary>Adresse ist gesperrt.</summary>
    public bool Gesperrt { get; set; }
    public bool Entgeltminderung { get; set; }
    public decimal? MindestAuftragswert { get; set; }
    public string? Notiz { get; set; }
    public string? Bemerkung { get; set; }
    public string? Muster { get; set; }
    /// <summary>Zeilenversion zur Erkennung gleichzeitiger Änderungen.</summary>
    public byte[] RowVer { get; set; } = [];
    public int? ErstelltVon { get; set; }
    public DateTime? ErstelltAm { get; set; }
    public int? GeaendertVon { get; set; }
    public DateTime? GeaendertAm { get; set; }

    /// <summary>
    /// Starts empty, not null, so callers can add without a null check.
    /// </summary>
    public List<Lieferadresse> Lieferadressen { get; set; } = [];

    /// <summary>Ansprechpartner zur Adresse.</summary>
    public List<Ansprechpartner> AnsprechpartnerListe { get; set; } = [];

    /// <summary>
    /// Any type other than Lieferant counts as customer and any other than Kunde as supplier, so a
    /// type that is neither makes both true.
    /// </summary>
    public bool IstKunde => AdressTyp != Adresstyp.Lieferant;
    public bool IstLieferant => AdressTyp != Adresstyp.Kunde;
    /// <summary>
    /// Appends Branche after a space when it is not blank, e.g. Name1 "Alpha" and Branche "Bau"
    /// give "Alpha Bau"; otherwise only Name1 is shown.
    /// </summary>
    public string Anzeigename => string.IsNullOrWhiteSpace(Branche) ? Name1 : $"{Name1} {Branche}";
}

/// <summary>Zusätzliche Lieferadresse zur Stammdaten-Adresse.</summary>
public class Lieferadresse : IProtokolliert
{
    public int Id { get; set; }
    public int? AltNr { get; set; }
    public int AdrNr { get; set; }
    public string? Kurzname { get; set; }
    public string Name1 { get; set; } = "";
    public string? Name2 { get; set; }
    public string? Branche { get; set; }
    public string? Strasse { get; set; }
    public string? Plz { get; set; }
    public string? Ort { get; set; }
    public string LandIso { get; set; } = "DE";
    public string? Telefon { get; set; }
    public string? Telefax { get; set; }
    public string? Email { get; set; }
    public string? UstIdNr { get; set; }
    public string? Steuernummer { get; set; }
    public string? GLN { get; set; }
    public string? ILN { get; set; }
    public string? VLiefNr { get; set; }
    public string? AHausId { get; set; }
    public string? ZentralReg { get; set; }
    public int? Steuerschluessel { get; set; }
    public string? Filialnummer { get; set; }
    public string? Bemerkung { get; set; }
    /// <summary>Zeilenversion zur Erkennung gleichzeitiger Änderungen.</summary>
    public byte[] RowVer { get; set; } = [];
    public int? ErstelltVon { get; set; }
    public DateTime? ErstelltAm { get; set; }
    public int? GeaendertVon { get; set; }
    public DateTime? GeaendertAm { get; set; }

    /// <summary>Standardlieferadresse der Stammdaten-Adresse.</summary>
    public bool IstStandard { get; set; }

    /// <summary>
    /// Blank parts are dropped and the postcode-city part is trimmed: Kurzname null, Strasse
    /// "Hauptstr. 1", Plz "12345", Ort null gives "Name1, Hauptstr. 1, 12345". An empty Kurzname is
    /// not null, so Name1 is not substituted and the name part disappears.
    /// </summary>
    public string Anzeige => string.Join(", ", new[] { Kurzname ?? Name1, Strasse, $"{Plz} {Ort}".Trim() }
        .Where(t => !string.IsNullOrWhiteSpace(t)));
}

/// <summary>Ansprechpartner zu einer Stammdaten-Adresse.</summary>
public class Ansprechpartner
{
    public int Id { get; set; }
    public int AdrNr { get; set; }
    public string? Anrede { get; set; }
    public string? Briefanrede { get; set; }
    /// <summary>
    /// Defaults to an empty string, never null unless set so.
    /// </summary>
    public string Name { get; set; } = "";
    public string? Titel { get; set; }
    public string? Position { get; set; }
    public string? Abteilung { get; set; }
    public string? Telefon { get; set; }
    public string? Mobil { get; set; }
    public string? Telefax { get; set; }
    /// <summary>
    /// For invoice types MailVorlage.Empfaenger tries this second, after the address's invoice
    /// e-mail; for other types it tries this first.
    /// </summary>
    public string? Email { get; set; }
    public DateTime? Geburtsdatum { get; set; }
    public string? Notiz { get; set; }
    /// <summary>Zeilenversion zur Erkennung gleichzeitiger Änderungen.</summary>
    public byte[] RowVer { get; set; } = [];
}

/// <summary>Gruppierung von Adressen.</summary>
public class Adressgruppe
{
    public int Nr { get; set; }
    public string Bezeichnung { get; set; } = "";
}
