/*
 * Defines creation and change stamps, each a nullable user number plus a nullable time; Artikel
 * implements it.
 */
namespace NorbeVio.Domain;

/// <summary>
/// Anlage-/Änderungsstempel + Benutzer.
/// </summary>
public interface IProtokolliert
{
    int? ErstelltVon { get; set; }
    DateTime? ErstelltAm { get; set; }
    int? GeaendertVon { get; set; }
    DateTime? GeaendertAm { get; set; }
}
