/*
 * Normalises IBAN input to upper-case letters and digits, then checks it or extracts its bank
 * code. Bankcode only answers for countries in the table whose exact length matches, and Blz
 * narrows that to DE. IstGueltig does not consult the table beyond the DE length.
 */
namespace NorbeVio.Domain;

/// <summary>ISO-13616-Aufbau der IBAN-Länder (Gesamtlänge, Stellen der Bankleitzahl).</summary>
public static class Iban
{
    public static string? Blz(string? iban)
    {
        var bc = Bankcode(iban);
        return bc?.Land == "DE" ? bc.Value.Bankcode : null;
    }

    public static (string Land, string Bankcode)? Bankcode(string? iban)
    {
        var n = Normalisieren(iban);
        // The bank code follows the country and two check digits, so a 22-character DE IBAN yields
        // the 8 characters starting at index 4.
        return n.Length >= 4 && Aufbau.TryGetValue(n[..2], out var a) && n.Length == a.Laenge
            ? (n[..2], n.Substring(4, a.Bankcode))
            : null;
    }

    /// <summary>
    /// Gültigkeit einer IBAN: Länge 15 bis 34, Ländercode und Prüfziffern, bei DE
    /// Länge 22, Prüfsumme nach Mod 97.
    /// </summary>
    public static bool IstGueltig(string? iban)
    {
        var n = Normalisieren(iban);
        if (n.Length < 15 || n.Length > 34 || !char.IsAsciiLetterUpper(n[0]) ||
            !char.IsAsciiLetterUpper(n[1]) || !char.IsAsciiDigit(n[2]) || !char.IsAsciiDigit(n[3]))
            return false;
        if (n.StartsWith("DE") && n.Length != 22) return false;
        // Moving the first four characters to the end and reading letters as 10 to 35 gives the
        // mod-97 number; the remainder is folded step by step, so no big integer is needed.
        var rest = n[4..] + n[..4];
        var r = 0;
        foreach (var ch in rest)
        {
            // A letter stands for two digits, hence r * 100.
            if (char.IsAsciiDigit(ch)) r = (r * 10 + (ch - '0')) % 97;
            else if (char.IsAsciiLetterUpper(ch)) r = (r * 100 + (ch - 'A' + 10)) % 97;
            else return false;
        }
        return r == 1;
    }

    public static string Normalisieren(string? iban) =>
        new((iban ?? "").Where(char.IsLetterOrDigit).Select(char.ToUpperInvariant).ToArray());

    private static readonly Dictionary<string, (int Laenge, int Bankcode)> Aufbau = new()
    {
        ["DE"] = (22, 8),
        ["AT"] = (20, 5),
        ["CH"] = (21, 5),
        ["LI"] = (21, 5),
        ["CZ"] = (24, 4),
        ["SK"] = (24, 4),
        ["PL"] = (28, 8),
        ["NL"] = (18, 4),
        ["BE"] = (16, 3),
        ["LU"] = (20, 3),
        ["HU"] = (28, 3),
        ["SI"] = (19, 5),
        ["HR"] = (21, 7),
        ["DK"] = (18, 4),
        ["ES"] = (24, 4),
        ["FR"] = (27, 5),
        ["GB"] = (22, 4),
        ["IE"] = (22, 4),
    };
}
