/*
 * Describes a country record that derives its display text and tax class from its code and EU
 * flag, along with a fixed list of European countries searched by code. LandArt checks the code
 * first, so "DE" is Inland whatever IstEu says. That check is case-sensitive, which is why codes
 * must be stored upper-case: a lower-case "de" entry flagged as EU would be classed as EU.
 */
using NorbeVio.Domain;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Ein Land für Adressen und Umsatzsteuer-Einteilung (LandArt).
/// </summary>
/// <param name="Iso">ISO-3166-Alpha-2, Upper-Case</param>
/// <param name="Name">deutscher Name</param>
/// <param name="IstEu">Mitgliedstaat der Europäischen Union</param>
public record Land(string Iso, string Name, bool IstEu)
{
    /// <summary>
    /// Also returned by ToString, e.g. "CH – Schweiz".
    /// </summary>
    public string Anzeige => $"{Iso} – {Name}";

    /// <summary>
    /// Steuerliche Einteilung zum Stammdatum – siehe <see cref="LandArt"/>.
    /// Deutschland allein ist Inland, übrige EU-Staaten sind Ausland EU,
    /// alle anderen Länder sind Ausland.
    /// </summary>
    public LandArt LandArt => Iso == "DE" ? LandArt.Inland
        : IstEu ? LandArt.EU
        : LandArt.Ausland;

    /// <summary>
    /// Any display of a Land that falls back to ToString shows the same text as Anzeige.
    /// </summary>
    public override string ToString() => Anzeige;
}

/// <summary>
/// Europa inkl. der nicht-EU-Nachbarn (für die deutschsprachige Oberfläche ausreichend).
/// ISO 3166-1.
/// </summary>
public static class Laender
{
    /// <summary>
    /// Built once when Laender is first used and shared by all callers. DE, AT and CH come first,
    /// and the remaining entries follow in alphabetical order of their codes. Each code occurs
    /// exactly once.
    /// </summary>
    public static IReadOnlyList<Land> Europa { get; } =
    [
        new("DE", "Deutschland", IstEu: true),
        new("AT", "Österreich", IstEu: true),
        new("CH", "Schweiz", IstEu: false),
        new("AD", "Andorra", IstEu: false),
        new("AL", "Albanien", IstEu: false),
        new("BA", "Bosnien und Herzegowina", IstEu: false),
        new("BE", "Belgien", IstEu: true),
        new("BG", "Bulgarien", IstEu: true),
        new("BY", "Belarus", IstEu: false),
        new("CY", "Zypern", IstEu: true),
        new("CZ", "Tschechien", IstEu: true),
        new("DK", "Dänemark", IstEu: true),
        new("EE", "Estland", IstEu: true),
        new("ES", "Spanien", IstEu: true),
        new("FI", "Finnland", IstEu: true),
        new("FR", "Frankreich", IstEu: true),
        new("GB", "Vereinigtes Königreich", IstEu: false),
        new("GR", "Griechenland", IstEu: true),
        new("HR", "Kroatien", IstEu: true),
        new("HU", "Ungarn", IstEu: true),
        new("IE", "Irland", IstEu: true),
        new("IS", "Island", IstEu: false),
        new("IT", "Italien", IstEu: true),
        new("LI", "Liechtenstein", IstEu: false),
        new("LT", "Litauen", IstEu: true),
        new("LU", "Luxemburg", IstEu: true),
        new("LV", "Lettland", IstEu: true),
        new("MC", "Monaco", IstEu: false),
        new("MD", "Moldau", IstEu: false),
        new("ME", "Montenegro", IstEu: false),
        new("MK", "Nordmazedonien", IstEu: false),
        new("MT", "Malta", IstEu: true),
        new("NL", "Niederlande", IstEu: true),
        new("NO", "Norwegen", IstEu: false),
        new("PL", "Polen", IstEu: true),
        new("PT", "Portugal", IstEu: true),
        new("RO", "Rumänien", IstEu: true),
        new("RS", "Serbien", IstEu: false),
        new("SE", "Schweden", IstEu: true),
        new("SI", "Slowenien", IstEu: true),
        new("SK", "Slowakei", IstEu: true),
        new("SM", "San Marino", IstEu: false),
        new("TR", "Türkei", IstEu: false),
        new("UA", "Ukraine", IstEu: false),
        new("VA", "Vatikanstadt", IstEu: false),
    ];

    /// <summary>
    /// Uses an ordinal, case-sensitive comparison, so "de", an unknown code or null all return null
    /// instead of throwing.
    /// </summary>
    public static Land? Finde(string? iso)
        => Europa.FirstOrDefault(l => l.Iso == iso);
}
