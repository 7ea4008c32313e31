namespace NorbeVio.Domain;

/// <summary>
/// Platzhalter der Versandmail: {Anrede} {Belegart} {unsere Belegart} {Nr}
/// {Datum} {Betrag} {Betreff} {Name} {Firma}. {Anrede} ist die übergebene
/// Briefanrede, sonst "Sehr geehrte Damen und Herren,".
/// </summary>
public static class MailVorlage
{
    public const string StandardBetreff = "{Belegart} Nr. {Nr} vom {Datum}";
    public const string StandardText =
        "{Anrede}\n\n" +
        "anbei erhalten Sie {unsere Belegart} Nr. {Nr} vom {Datum} als PDF.\n\n" +
        "Mit freundlichen Grüßen\n" +
        "{Firma}";

    public static string Fuellen(
        string vorlage, string standard,
        Beleg b, Firma firma, string titel, string? briefanrede)
    {
        // Number, date and amount always use German formatting, whatever the current culture.
        var de = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
        var anrede = string.IsNullOrWhiteSpace(briefanrede) ? "Sehr geehrte Damen und Herren," : briefanrede.Trim();
        // The salutation always ends with a comma, even when the given text lacks one.
        if (!anrede.EndsWith(',')) anrede += ",";
        // "{unsere Belegart}" must be replaced before "{Belegart}", because both use the same
        // title text.
        return (string.IsNullOrWhiteSpace(vorlage) ? standard : vorlage)
            .Replace("{Anrede}", anrede)
            .Replace("{unsere Belegart}", Unsere(b.Belegart) + " " + titel)
            .Replace("{Belegart}", titel)
            .Replace("{Nr}", b.BelegNr.ToString(de))
            .Replace("{Datum}", b.Belegdatum.ToString("dd.MM.yyyy", de))
            .Replace("{Betrag}", b.Zahlbetrag.ToString("#,##0.00", de) + " " + (b.Waehrung?.Kurz ?? "EUR"))
            .Replace("{Betreff}", b.Kundenreferenz ?? "")
            .Replace("{Name}", b.Name1 ?? "")
            .Replace("{Firma}", firma.Name)
            .Replace("\r\n", "\n");
    }

    /// <summary>
    /// Picks the article by the grammatical gender of the document type; every other type gets
    /// "unsere".
    /// </summary>
    private static string Unsere(Belegart art) =>
        art is Belegart.Angebot ? "unser"
        : art is Belegart.Auftrag or Belegart.Lieferschein or Belegart.Intern ? "unseren"
        : "unsere";

    /// <summary>
    /// Ziel der Mail: bei Rechnungen und Gutschriften zuerst die Rechnungs-Mailadresse,
    /// dann der Ansprechpartner, zuletzt die Mailadresse der Adresse.
    /// </summary>
    public static string? Empfaenger(Belegart art, Adresse? adresse, Ansprechpartner? ansprechpartner)
    {
        // Only for a document that is not an invoice is the invoice e-mail address skipped.
        var keineRechnung = !art.IstRechnung();
        return (keineRechnung
            ? new[] { ansprechpartner?.Email, adresse?.Email }
            : new[] { adresse?.EmailRechnung, ansprechpartner?.Email, adresse?.Email })
            .FirstOrDefault(e => !string.IsNullOrWhiteSpace(e))
            ?.Trim();
    }

    /// <summary>
    /// Help list for the user only; Fuellen replaces the placeholders itself and does not read this
    /// list.
    /// </summary>
    public static readonly IReadOnlyList<(string Platzhalter, string Bedeutung)> Platzhalter =
    [
        ("{Anrede}", "Briefanrede des Ansprechpartners, sonst „Sehr geehrte Damen und Herren,“"),
        ("{Belegart}", "z. B. Rechnung, Angebot, 2. Abschlagsrechnung"),
        ("{unsere Belegart}", "mit passendem Artikel: unser Angebot, unseren Auftrag, unsere Rechnung"),
        ("{Nr}", "Belegnummer"),
        ("{Datum}", "Belegdatum"),
        ("{Betrag}", "Bruttobetrag bzw. Restbetrag mit Währung"),
        ("{Betreff}", "Betreff/BV des Belegs"),
        ("{Name}", "Name des Kunden"),
        ("{Firma}", "eigener Firmenname"),
    ];
}
