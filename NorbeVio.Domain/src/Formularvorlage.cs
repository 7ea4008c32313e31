namespace NorbeVio.Domain;

/// <summary>
/// In der Datenbank angelegte Formularvorlage je Belegart.
/// </summary>
public class Formularvorlage
{
    public int Id { get; set; }
    public Belegart Belegart { get; set; }

    /// <summary>Eindeutiger Name.</summary>
    public string Name { get; set; } = "";

    /// <summary>
    /// New templates start out active.
    /// </summary>
    public bool Aktiv { get; set; } = true;

    /// <summary>Inhalt als HTML.</summary>
    public string Inhalt { get; set; } = "";

    /// <summary>Hinterlegter Herkunftstext.</summary>
    public string? Herkunft { get; set; }

    /// <summary>Anzahl der Originale und Kopien im Ausdruck.</summary>
    public byte AnzahlOriginal { get; set; } = 1;
    /// <summary>
    /// One copy is printed by default as well.
    /// </summary>
    public byte AnzahlKopie { get; set; } = 1;

    /// <summary>
    /// Set once to local time at creation; it is not updated when the template changes.
    /// </summary>
    public DateTime GeaendertAm { get; set; } = DateTime.Now;
}

/// <summary>
/// Kundenbezogene Anzahl der Ausdrucke je Belegart.
/// </summary>
public class FormularKunde
{
    /// <summary>
    /// Unlike FormularZuordnung, AdrNr is required here: the record always applies to one customer.
    /// </summary>
    public int Id { get; set; }
    public Belegart Belegart { get; set; }
    public int AdrNr { get; set; }
    /// <summary>Anzahl der Originale.</summary>
    public byte AnzahlOriginal { get; set; } = 1;
    public byte AnzahlKopie { get; set; } = 1;
}
