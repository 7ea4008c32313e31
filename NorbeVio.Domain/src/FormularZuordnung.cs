namespace NorbeVio.Domain;

/// <summary>
/// Zuordnung eines Formulars zu einer Belegart, optional für einen Kunden
/// (<see cref="AdrNr"/>).
/// </summary>
public class FormularZuordnung
{
    public int Id { get; set; }
    public Belegart Belegart { get; set; }
    /// <summary>
    /// Null means the assignment holds for every customer.
    /// </summary>
    public int? AdrNr { get; set; }
    /// <summary>Reihenfolge im Ausdruck.</summary>
    public byte Reihenfolge { get; set; } = 1;
    /// <summary>
    /// Refers to the form by name, not by Id.
    /// </summary>
    public string Formular { get; set; } = "";
    /// <summary>Anzahl der Exemplare.</summary>
    public byte Exemplare { get; set; } = 1;
}
