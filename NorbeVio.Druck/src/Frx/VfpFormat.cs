/*
 * Turns values into text in Visual FoxPro style, always using German number and date formatting.
 * Str rounds and right-pads a number to a fixed width. Transform passes the picture to Zerlege,
 * which splits it into function letters and a mask. It then formats the value by its runtime type,
 * sending numbers to Zahl or Standard and strings to Maske. Finally it applies the '!' and 'T'
 * letters to the whole result. Ausrichtung reads only the function letters.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace NorbeVio.Druck.Frx;

/// <summary>
/// VFP-Formatierung: STR(), TRANSFORM()-Pictures und ALIGNMENT-Codes.
/// </summary>
public static class VfpFormat
{
    /// <summary>
    /// Every conversion uses this culture, so output always has a decimal comma and period
    /// thousands separators, whatever the thread culture is.
    /// </summary>
    private static readonly CultureInfo De = CultureInfo.GetCultureInfo("de-DE");

    /// <summary>
    /// VFP STR(zahl, länge, nachkomma). Rechtsbündig auf die volle Breite
    /// mit Leerzeichen auffüllen, wenn es in die vorgegebene Breite passt;
    /// bei Überlauf volle Breite in Sternchen.
    /// </summary>
    public static string Str(decimal zahl, int laenge, int nachkomma)
    {
        // A negative nachkomma counts as 0. Str(3.456m, 6, 2) rounds to 3.46, gives "3,46" and
        // pads it to "  3,46". Str(12345.6m, 5, 1) gives "12345,6", which is 7 characters, so the
        // result is "*****".
        decimal gerundet = Math.Round(
            zahl, Math.Max(0, nachkomma), MidpointRounding.AwayFromZero);
        string ausgabe = gerundet.ToString(
            "F" + Math.Max(0, nachkomma).ToString(), De);
        if (ausgabe.Length <= laenge)
        {
            return ausgabe.PadLeft(laenge);
        }
        return new string('*', Math.Max(0, laenge));
    }

    /// <summary>
    /// TRANSFORM(wert, "@JRB99.999,99"). Die Reihenfolge der
    /// Funktionszeichen ist unerheblich.
    /// </summary>
    public static string Transform(object? wert, string? picture)
    {
        (string funktion, string maske) = Zerlege(picture ?? "");

        // With 'Z', an empty value that is not a string gives empty output. Strings are still
        // formatted.
        if (funktion.Contains('Z') && VfpAusdruck.Leer(wert) && wert is not string)
        {
            return "";
        }

        // An int takes the decimal path through Zahl by implicit conversion. A date shows its time
        // only when its time of day is not midnight.
        string text = wert switch
        {
            null => "",
            decimal d => maske.Length > 0 ? Zahl(d, maske) : Standard(d),
            int i => maske.Length > 0 ? Zahl(i, maske) : i.ToString(De),
            DateTime dt => dt.TimeOfDay == TimeSpan.Zero
                ? dt.ToString("dd.MM.yyyy", De)
                : dt.ToString("dd.MM.yyyy HH:mm:ss", De),
            bool b => b ? ".T." : ".F.",
            string s => maske.Length > 0 ? Maske(s, maske) : s,
            _ => Convert.ToString(wert, De) ?? ""
        };

        // Uppercasing comes after formatting, so it also affects literal characters from the mask.
        if (funktion.Contains('!'))
        {
            text = text.ToUpperInvariant();
        }
        if (funktion.Contains('T'))
        {
            text = text.Trim();
        }
        return text;
    }

    /// <summary>ALIGNMENT-Code: 0 links, 1 rechts, 2 zentriert.</summary>
    public static int? Ausrichtung(string? picture)
    {
        string funktion = Zerlege(picture ?? "").funktion;
        // The letters are checked in the order J, I, B, so "@JI" gives 1. With none of them the
        // result is null.
        if (funktion.Contains('J'))
        {
            return 1;
        }
        if (funktion.Contains('I'))
        {
            return 2;
        }
        return funktion.Contains('B') ? 0 : null;
    }

    private static (string funktion, string maske) Zerlege(string picture)
    {
        if (string.IsNullOrWhiteSpace(picture))
        {
            return ("", "");
        }
        string p = picture.Trim();
        if (!p.StartsWith('@'))
        {
            return ("", p);
        }
        int blank = p.IndexOf(' ');
        return blank < 0
            ? (p[1..].ToUpperInvariant(), "")
            : (p[1..blank].ToUpperInvariant(), p[(blank + 1)..]);
    }

    /// <summary>
    /// VFP-Standardausgabe ohne Picture: ganze Beträge ohne
    /// Tausendertrenner oder Dezimalstellen, sonst mindestens zwei
    /// Nachkommastellen.
    /// </summary>
    private static string Standard(decimal d) =>
        d == decimal.Truncate(d)
            ? d.ToString("0", De)
            : d.ToString("0.00##", De);

    /// <summary>
    /// Each '9' or '#' after the first '.' adds one decimal place, and any ',' turns on grouping.
    /// "99,999.99" with 1234.567 gives "1.234,57", which is returned without padding. Too long a
    /// result becomes asterisks of the mask's length.
    /// </summary>
    private static string Zahl(decimal d, string vorlage)
    {
        int punkt = vorlage.IndexOf('.');
        int nachkomma = punkt < 0
            ? 0
            : vorlage[(punkt + 1)..].Count(c => c is '9' or '#');
        string format = (vorlage.Contains(',') ? "#,##0" : "0")
            + (nachkomma > 0 ? "." + new string('0', nachkomma) : "");
        string ausgabe = Math.Round(d, nachkomma, MidpointRounding.AwayFromZero)
            .ToString(format, De);
        return ausgabe.Length <= vorlage.Length
            ? ausgabe
            : new string('*', vorlage.Length);
    }

    /// <summary>
    /// Each placeholder takes one input character, and '!' uppercases it. Other characters are
    /// copied as literals. The output stops at the first placeholder after the input runs out.
    /// "AA-999" with "ab12" gives "ab-12".
    /// </summary>
    private static string Maske(string s, string vorlage)
    {
        StringBuilder aus = new();
        int index = 0;
        foreach (char c in vorlage)
        {
            bool platz = c is '!' or '#' or '9' or 'A' or 'L' or 'N' or 'X' or 'Y';
            if (platz)
            {
                if (index >= s.Length)
                {
                    break;
                }
                aus.Append(c == '!' ? char.ToUpperInvariant(s[index]) : s[index]);
                index++;
            }
            else
            {
                aus.Append(c);
            }
        }
        return aus.ToString();
    }
}
