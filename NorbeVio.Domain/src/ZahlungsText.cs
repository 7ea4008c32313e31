using System.Globalization;
using System.Text.RegularExpressions;

namespace NorbeVio.Domain;

/// <summary>
/// Zahlungstext (Beleg-Zahlungsart) mit Platzhaltern im Format <c>{Name}</c>.
/// </summary>
public static partial class ZahlungsText
{
    /// <summary>Im Vorgabetext verwendete (und von der Oberfläche gezeigte)
    /// Platzhalter.</summary>
    public static IReadOnlyList<Platzhalter> Platzhalter { get; } =
    [
        new("SkontoTage", "Skontofrist in Tagen"),
        new("SkontoDatum", "Datum, bis zu dem Skonto abgezogen werden darf"),
        new("SkontoProzent", "Skonto in Prozent"),
        new("BetragMitSkonto", "Zahlbetrag nach Abzug des Skontos"),
        new("NettoTage", "Zahlungsziel in Tagen"),
        new("NettoDatum", "Fälligkeitsdatum"),
        new("Betrag", "Rechnungsbetrag (brutto)"),
        new("Waehrung", "Währung, z. B. EUR"),
    ];

    /// <summary>
    /// Fixed German culture, so the output does not depend on the machine locale. 1234.5 becomes
    /// "1.234,50" and a date becomes "31.01.2025".
    /// </summary>
    private static readonly CultureInfo De = CultureInfo.GetCultureInfo("de-DE");

    /// <summary>
    /// <paramref name="vorlage"/> mit den Daten des Belegs gefüllt.
    /// Unbekannte Platzhalter bleiben stehen, damit der Anwender sie
    /// am Ausdruck sieht statt sie verloren zu glauben.
    /// </summary>
    public static string Fuellen(string vorlage, Beleg b)
    {
        // A blank template gives an empty string, and b is not read at all.
        if (string.IsNullOrWhiteSpace(vorlage)) return "";

        // Case-insensitive, so {skontotage} also matches. Missing values print as 0 or as empty:
        // no Skonto1Tage gives "0" and no SkontoDatum gives "".
        var werte = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["SkontoTage"] = (b.Skonto1Tage ?? 0).ToString(De),
            ["SkontoDatum"] = b.SkontoDatum?.ToString("dd.MM.yyyy", De) ?? "",
            ["SkontoProzent"] = (b.Skonto1Proz ?? 0).ToString("0.##", De),
            ["BetragMitSkonto"] = BelegRechner.BetragMitSkonto(b).ToString("#,##0.00", De),
            ["NettoTage"] = (b.NettoTage ?? 0).ToString(De),
            ["NettoDatum"] = b.FaelligAm.ToString("dd.MM.yyyy", De),
            ["Betrag"] = b.Zahlbetrag.ToString("#,##0.00", De),
            ["Waehrung"] = b.Waehrung?.Kurz ?? "EUR",
        };

        // Only word characters inside the braces match, so "{Netto Datum}" stays as it is. An
        // unknown name keeps its original text.
        return PlatzhalterMuster().Replace(vorlage, m =>
            werte.TryGetValue(m.Groups[1].Value, out var w) ? w : m.Value);
    }

    /// <summary>Standardtext aus der Kondition gebaut. Skonto und Netto
    /// getrennt, je nachdem was die Kondition hergibt.</summary>
    public static string Standardtext(Zahlungskondition k)
    {
        var teile = new List<string>();
        // The Skonto part is added only when both the percent and the days are positive.
        if (k.Skonto1Proz is > 0 && k.Skonto1Tage is > 0)
            teile.Add(
                "Zahlbar innerhalb von {SkontoTage} Tagen bis zum {SkontoDatum} "
                + "mit {SkontoProzent} % Skonto = {BetragMitSkonto} {Waehrung}");
        // Starts with "oder" when a Skonto part comes before it, so the two lines read as one
        // sentence.
        if (k.NettoTage is > 0)
            teile.Add(
                (teile.Count > 0 ? "oder" : "Zahlbar") + " innerhalb von {NettoTage} Tagen "
                + "bis zum {NettoDatum} ohne Abzug = {Betrag} {Waehrung}");

        // With no positive terms, the fixed text holds no placeholders.
        return teile.Count > 0
            ? string.Join(Environment.NewLine, teile)
            : "Zahlbar sofort ohne Abzug.";
    }

    /// <summary>Alte Zahlungstexte mit <c>&lt;belege.…&gt;</c>-Platzhaltern.</summary>
    public static bool IstAltformat(string? text) =>
        text?.Contains("<belege.", StringComparison.OrdinalIgnoreCase) == true;

    /// <summary>Ersetzt einen Text im Altformat durch den Standardtext der
    /// Kondition, sonst wird der Text getrimmt übernommen.</summary>
    public static string AusAltsystem(string? text, Zahlungskondition k) =>
        IstAltformat(text) ? Standardtext(k) : text?.Trim()!;

    // {Name} im neuen Format
    [GeneratedRegex(@"\{(\w+)\}")]
    private static partial Regex PlatzhalterMuster();
}
