namespace NorbeVio.Domain;

/// <summary>
/// Ein Lagerbewegungs-Datensatz mit Menge und Bestand nach der Bewegung.
/// </summary>
public class Lagerbewegung
{
    public int Id { get; set; }
    public string ArtNr { get; set; } = "";
    /// <summary>
    /// Which kind of time Datum holds is not set here.
    /// </summary>
    public DateTime Datum { get; set; }
    public LagerbewegungArt Art { get; set; }
    /// <summary>Menge, negativ bei Abgängen.</summary>
    public decimal Menge { get; set; }
    /// <summary>Artikelbestand nach der Bewegung.</summary>
    public decimal Bestand { get; set; }
    public int? BelegId { get; set; }
    /// <summary>Buchungstext.</summary>
    public string? Text { get; set; }
    public int? BenutzerNr { get; set; }
}
