using NorbeVio.Domain;

namespace NorbeVio.Druck;

/// <summary>
/// Alles, was XRechnung/ZUGFeRD aus einem Beleg herleiten.
/// </summary>
public record ERechnungDaten(
    Beleg Beleg,
    Firma Firma,
    IReadOnlyList<FirmaBank> Banken,
    Adresse Kaeufer,
    IReadOnlyDictionary<int, string> Einheiten,
    string ZahlungsVorlage,
    Beleg? Vorgaenger = null);
