/*
 * Maps the domain enumerations to German display texts for combo boxes. Each switch falls back to
 * the member's own name via ToString for any value it does not list, so a new enum member shows
 * its raw name instead of throwing. Belegtitel builds on Belegart to form document titles. Liste
 * pairs every value of an enum with its text as an Auswahl entry, which displays that text.
 */
namespace NorbeVio.App.ViewModels;

using System.Collections.Generic;
using System.Linq;
using NorbeVio.Domain;

/// <summary>
/// Deutsche Anzeigetexte zu den Aufzählungen, für die ComboBoxen.
/// </summary>
public static class Texte
{
    /// <summary>
    /// Singular label per document type. Belegtitel also uses it as its fallback, so a change here
    /// alters document titles too.
    /// </summary>
    public static string Belegart(Domain.Belegart a) => a switch
    {
        Domain.Belegart.Angebot => "Angebot",
        Domain.Belegart.Auftrag => "Auftrag",
        Domain.Belegart.Lieferschein => "Lieferschein",
        Domain.Belegart.Rechnung => "Rechnung",
        Domain.Belegart.Gutschrift => "Gutschrift",
        Domain.Belegart.Abschlagsrechnung => "Abschlagsrechnung",
        Domain.Belegart.GutschriftEinkauf => "Gutschrift Einkauf",
        Domain.Belegart.Intern => "Interner Beleg",
        _ => a.ToString()
    };

    /// <summary>Dokumenttitel, bei Abschlags-, Schlussrechnung und Rechnungskorrektur statt der Standard-Benennung.</summary>
    public static string Belegtitel(Beleg b) => b is { Belegart: Domain.Belegart.Abschlagsrechnung, AbschlagNr: { } n }
        ? $"{n}. Abschlagsrechnung"
        : b is { Belegart: Domain.Belegart.Rechnung, IstSchlussrechnung: true }
            ? "Schlussrechnung"
            : b is { Belegart: Domain.Belegart.Gutschrift, IstRechnungskorrektur: true }
                ? "Rechnungskorrektur"
                : Belegart(b.Belegart);

    /// <summary>
    /// Plural counterpart to Belegart. A member added to only one of the two switches shows its raw
    /// name in the other.
    /// </summary>
    public static string BelegartMehrzahl(Domain.Belegart a) => a switch
    {
        Domain.Belegart.Angebot => "Angebote",
        Domain.Belegart.Auftrag => "Aufträge",
        Domain.Belegart.Lieferschein => "Lieferscheine",
        Domain.Belegart.Rechnung => "Rechnungen",
        Domain.Belegart.Gutschrift => "Gutschriften",
        Domain.Belegart.Abschlagsrechnung => "Abschlagsrechnungen",
        Domain.Belegart.GutschriftEinkauf => "Gutschriften Einkauf",
        Domain.Belegart.Intern => "Interne Belege",
        _ => a.ToString()
    };

    /// <summary>
    /// The ReverseCharge and Pauschal24 labels name the paragraph of the German VAT act they refer
    /// to, so the text is longer than the member name.
    /// </summary>
    public static string Steuerfall(Domain.Steuerfall s) => s switch
    {
        Domain.Steuerfall.Normal => "Normal (USt ausweisen)",
        Domain.Steuerfall.Brutto => "Brutto (Preise inkl. USt)",
        Domain.Steuerfall.ReverseCharge => "§ 13b UStG – Steuerschuld Leistungsempfänger",
        Domain.Steuerfall.Steuerfrei => "Steuerfrei",
        Domain.Steuerfall.Pauschal24 => "§ 24 UStG – Durchschnittssatz (Land- und Forstwirt)",
        _ => s.ToString()
    };

    /// <summary>
    /// AnBeleg means the terms are appended as the last pages of the document itself, while
    /// MailAnhang sends them as a separate attachment.
    /// </summary>
    public static string AgbVersand(Domain.AgbVersand a) => a switch
    {
        Domain.AgbVersand.MailAnhang => "als Anhang an die E-Mail",
        Domain.AgbVersand.AnBeleg => "an den Beleg anhängen (letzte Seiten)",
        Domain.AgbVersand.Ohne => "ohne AGB",
        _ => a.ToString()
    };

    /// <summary>
    /// Uebernahme is shown as "Übernahme Altsystem"; the label is not derived
    /// from the member name.
    /// </summary>
    public static string Zahlungsart(Domain.Zahlungsart z) => z switch
    {
        Domain.Zahlungsart.Ueberweisung => "Überweisung",
        Domain.Zahlungsart.Bar => "Bar",
        Domain.Zahlungsart.Lastschrift => "Lastschrift",
        Domain.Zahlungsart.Verrechnung => "Verrechnung",
        Domain.Zahlungsart.Uebernahme => "Übernahme Altsystem",
        _ => z.ToString()
    };

    /// <summary>
    /// The Outlook label tells the user that the mail only opens and must be sent by hand, unlike
    /// Smtp.
    /// </summary>
    public static string MailVersand(Domain.MailVersandArt m) => m switch
    {
        Domain.MailVersandArt.Outlook => "Outlook – Mail öffnet sich, Sie senden selbst",
        Domain.MailVersandArt.Smtp => "Direkt über den Mailserver (SMTP)",
        _ => m.ToString()
    };

    /// <summary>
    /// Beides is shown as "Kunde und Lieferant" rather than its member name.
    /// </summary>
    public static string Adresstyp(Domain.Adresstyp t) => t switch
    {
        Domain.Adresstyp.Kunde => "Kunde",
        Domain.Adresstyp.Lieferant => "Lieferant",
        Domain.Adresstyp.Beides => "Kunde und Lieferant",
        _ => t.ToString()
    };

    /// <summary>
    /// Ausland is labelled "Drittland", which separates it from EU countries.
    /// </summary>
    public static string LandArt(Domain.LandArt l) => l switch
    {
        Domain.LandArt.EU => "EU",
        Domain.LandArt.Ausland => "Drittland",
        Domain.LandArt.Inland => "Inland",
        _ => l.ToString()
    };

    /// <summary>
    /// Unlike the other methods here, this is an extension method, so it is called as
    /// status.Bezeichnung(). Its labels are lower case.
    /// </summary>
    public static string Bezeichnung(this Domain.Belegstatus s) => s switch
    {
        Domain.Belegstatus.Offen => "offen",
        Domain.Belegstatus.Fertig => "fertig",
        _ => s.ToString()
    };

    /// <summary>Auswahlpaare für eine ComboBox.</summary>
    public static IReadOnlyList<Auswahl<T>> Liste<T>(System.Func<T, string> text)
        where T : struct, System.Enum =>
        System.Enum.GetValues<T>().Select(w => new Auswahl<T>(w, text(w))).ToList();
}

/// <summary>
/// Record equality compares both Wert and Text, so two entries with the same value but different
/// texts are not equal.
/// </summary>
public record Auswahl<T>(T Wert, string Text)
{
    /// <summary>
    /// Returns only the text, so a control that shows items through ToString displays the label and
    /// not the record's default form.
    /// </summary>
    public override string ToString() => Text;
}
