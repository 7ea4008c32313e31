/*
 * Maps document types, position kinds and tax cases to short codes and back. Document types use a
 * dictionary lookup that throws on unknown input; position kinds and tax cases use switch
 * expressions whose fallback arm means decoding never fails.
 */
namespace NorbeVio.Domain;

/// <summary>
/// Kennbuchstaben der Belegarten, Positionsarten und Steuerfälle.
/// </summary>
public static class Codes
{
    /// <summary>Kennbuchstaben je Belegart.</summary>
    private static readonly Dictionary<Belegart, string> BelegartCodes = new()
    {
        [Belegart.Angebot] = "AN",
        [Belegart.Auftrag] = "AU",
        [Belegart.Lieferschein] = "LS",
        [Belegart.Rechnung] = "RE",
        [Belegart.Abschlagsrechnung] = "AR",
        [Belegart.Gutschrift] = "GU",
        [Belegart.GutschriftEinkauf] = "GE",
        [Belegart.Intern] = "IN",
    };

    /// <summary>
    /// A Belegart without an entry in the dictionary throws KeyNotFoundException.
    /// </summary>
    public static string Code(this Belegart art) => BelegartCodes[art];

    /// <summary>
    /// The input is trimmed and upper-cased first, so " re " yields Rechnung; an unmatched code
    /// makes First throw InvalidOperationException.
    /// </summary>
    public static Belegart BelegartAus(string code) =>
        BelegartCodes.First(kv => kv.Value == code.Trim().ToUpperInvariant()).Key;

    public static IReadOnlyDictionary<Belegart, string> AlleBelegarten => BelegartCodes;

    public static char Code(this PositionsArt art) => art switch
    {
        PositionsArt.Text => 'T',
        PositionsArt.Trennlinie => 'L',
        PositionsArt.Zwischensumme => 'S',
        _ => 'A',
    };

    /// <summary>
    /// 'Z' also decodes to Text, but Text encodes back to 'T'; lower-case letters and any other
    /// character become Artikel.
    /// </summary>
    public static PositionsArt PositionsArtAus(char code) => code switch
    {
        'T' or 'Z' => PositionsArt.Text,
        'L' => PositionsArt.Trennlinie,
        'S' => PositionsArt.Zwischensumme,
        _ => PositionsArt.Artikel,
    };

    public static char Code(this Steuerfall s) => s switch
    {
        Steuerfall.Brutto => '2',
        Steuerfall.ReverseCharge => '3',
        Steuerfall.Steuerfrei => '4',
        Steuerfall.Pauschal24 => '5',
        _ => '1',
    };

    public static Steuerfall SteuerfallAus(char code) => code switch
    {
        '2' => Steuerfall.Brutto,
        '3' => Steuerfall.ReverseCharge,
        '4' => Steuerfall.Steuerfrei,
        '5' => Steuerfall.Pauschal24,
        _ => Steuerfall.Normal,
    };

    /// <summary>
    /// BelegRechner.Summen groups positions by rate only when this is true; otherwise every
    /// position falls into one group with rate 0.
    /// </summary>
    public static bool MitSteuersatz(this Steuerfall s) =>
        s is Steuerfall.Normal or Steuerfall.Brutto or Steuerfall.Pauschal24;

    public static bool IstRechnung(this Belegart art) =>
        art is Belegart.Rechnung or Belegart.Abschlagsrechnung or Belegart.Gutschrift or Belegart.GutschriftEinkauf;
}
