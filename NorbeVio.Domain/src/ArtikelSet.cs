/*
 * Holds one component row of a set: SetArtNr names the set, PosNr orders the rows and Menge
 * defaults to 1, while ArtNr and Komponente are nullable.
 */
namespace NorbeVio.Domain;

/// <summary>
/// Komponente eines Artikel-Sets.
/// </summary>
public class ArtikelSet
{
    public int Id { get; set; }
    public string SetArtNr { get; set; } = "";

    /// <summary>Sortierung innerhalb des Sets.</summary>
    public int PosNr { get; set; }

    public string? Bezeichnung { get; set; }

    public string? ArtNr { get; set; }
    public Artikel? Komponente { get; set; }

    public decimal Menge { get; set; } = 1m;

    public string? Spalte { get; set; }

    public decimal? VkPreis { get; set; }
    public decimal? Gesamt { get; set; }
}
