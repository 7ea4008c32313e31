namespace NorbeVio.Domain;

public enum Belegart
{
    /// <summary>
    /// The numbers are stored values. 8 is not used, and renumbering would change the meaning of
    /// stored receipts.
    /// </summary>
    Angebot = 1,
    Auftrag = 2,
    Lieferschein = 3,
    Rechnung = 4,
    Gutschrift = 5,
    Abschlagsrechnung = 6,
    GutschriftEinkauf = 7,
    Intern = 9,
}

public enum PositionsArt
{
    Artikel = 1,

    /// <summary>Gibt auf dem Beleg einfach einen Text aus – ohne Preis,
    /// Steuer oder Lagerbewegung.</summary>
    Text = 2,

    /// <summary>Trennlinie – Zeile ohne Preis/Menge.</summary>
    Trennlinie = 3,

    Zwischensumme = 4,
}

public enum Adresstyp
{
    /// <summary>
    /// Char values are stored as their character codes ('K' is 75). Changing a letter breaks stored
    /// data.
    /// </summary>
    Kunde = 'K',
    Lieferant = 'L',
    Beides = 'B',
}

public enum Belegstatus
{
    Offen = 'O',
    Fertig = 'F',
}

public enum Steuerfall
{
    /// <summary>Normal – die Steuer des Artikels bzw. der Warengruppe</summary>
    Normal = 1,

    /// <summary>Brutto – Preis inkl. Steuer</summary>
    Brutto = 2,

    /// <summary>Innergemeinschaftlich / Reverse Charge – Steuer 0</summary>
    ReverseCharge = 3,

    /// <summary>Steuerfrei</summary>
    Steuerfrei = 4,

    /// <summary>Pauschal nach § 24 UStG</summary>
    Pauschal24 = 5,
}

public enum Zahlungsart
{
    /// <summary>
    /// '1' has code 49, not 1, so casting a stored digit 1 does not give Ueberweisung.
    /// </summary>
    Ueberweisung = '1',
    Bar = '2',
    Lastschrift = '3',      // SEPA
    Verrechnung = '4',
    Uebernahme = '9',
}

public enum LandArt
{
    Inland = 'i',
    EU = 'e',
    Ausland = 'a',      // Drittland
}

public enum SetBerechnung
{
    Bestandteile = 1,

    Gesamtpreis = 2,
}

public enum MailVersandArt
{
    /// <summary>
    /// 0 is the default of the enum, so an unset value means Outlook.
    /// </summary>
    Outlook = 0,
    Smtp = 1,
}

public enum AgbVersand
{
    /// <summary>Als Anhang an jede ausgehende Mail – die Standardeinstellung.</summary>
    MailAnhang = 0,

    /// <summary>An jeden Beleg anhängen, ungeachtet des Mailversands.</summary>
    AnBeleg = 1,

    /// <summary>Weder noch.</summary>
    Ohne = 2,
}

public enum LagerbewegungArt
{
    /// <summary>Durch einen Beleg (Rechnung, Lieferschein, Gutschrift …).</summary>
    Beleg = 'B',

    /// <summary>Durch eine Inventur-Korrektur.</summary>
    Inventur = 'I',

    /// <summary>Sonstige manuelle Korrektur.</summary>
    Korrektur = 'K',
}
