/*
 * Builds, once, a fixed catalogue of the fields a template can use, and looks fields up by key
 * without regard to case. Erstellen fills a list in catalogue order through its local helper Fest,
 * and that list becomes Alle. NachSchluessel is then built from Alle. Finden trims the given key
 * and reads it from that dictionary, so every lookup sees exactly the entries that Erstellen
 * added.
 */
namespace NorbeVio.Druck.Vorlagen;

/// <summary>
/// Ein Feld, das in einer Vorlage verwendet werden kann: Schlüssel (<c>:schlüssel:</c>),
/// Gruppe, Bezeichnung, der Ausdruck für den Report-Generator (Datenbankfelder bzw.
/// arbeitsplatz- und berechnungsabhängige Ausdrücke), ein festes Anzeigeformat und ein
/// Kennzeichen, ob das Feld im Einzelteil (Positionen) steht.
/// </summary>
public sealed record VorlageFeld(
    string Schluessel,
    string Gruppe,
    string Bezeichnung,
    string Ausdruck,
    string? Format = null,
    bool Position = false);

/// <summary>
/// Die festen Felder der Register-Vorlage (FRX) – nachempfunden dem Feldkatalog der
/// bisherigen Berichtsvorlagen (ausführliche Rechnung, Lieferschein, Zusammendruck). Die
/// Spaltenausdrücke verweisen auf die Felder der aus der Vorlage gebildeten Berichtsdatei
/// (je Rechnung <c>belege</c>, je Position <c>temp_pos</c>, Anschriften/Stammdaten über
/// eindeutige <c>LEFT JOIN</c>s).
/// </summary>
public static class VorlageFelder
{
    /// <summary>Anzeigeformat mit Tausendertrennzeichen und 2 Nachkommastellen (im Vorlagentext ohne Leerzeichen zu schreiben).</summary>
    public const string Betrag = "#,##0.00";

    /// <summary>Feld für ein eigenes „Exemplar (Original/Kopie)" (berechnet aus <c>exemplar</c> und <c>belege.doc_vorsatz</c>).</summary>
    public const string ExemplarFeld = "Exemplar";

    /// <summary>Alle Felder in der Reihenfolge des Katalogs.</summary>
    public static readonly IReadOnlyList<VorlageFeld> Alle = Erstellen();

    /// <summary>
    /// Static field initializers run in textual order, so Alle must stay declared above this field.
    /// Otherwise Alle would still be null here and type initialization would fail. ToDictionary
    /// throws on duplicate keys, and keys are compared case-insensitively, so adding "firma.name"
    /// next to "Firma.Name" would also break initialization of the whole class.
    /// </summary>
    private static readonly Dictionary<string, VorlageFeld> NachSchluessel = Alle
        .ToDictionary(f => f.Schluessel, StringComparer.OrdinalIgnoreCase);

    /// <summary>Sucht ein Feld anhand des (ohne Doppelpunkte angegebenen) Schlüssels.</summary>
    public static VorlageFeld? Finden(string schluessel) =>
        NachSchluessel.GetValueOrDefault(schluessel.Trim());

    /// <summary>
    /// Returns the catalogue in the order the Fest calls appear. That order is what Alle exposes,
    /// so moving a call changes the order callers see, not the lookup.
    /// </summary>
    private static List<VorlageFeld> Erstellen()
    {
        // Captured by the local function Fest below. Each call appends one field, so this list
        // holds the result.
        var f = new List<VorlageFeld>();

        // ---- Eigene Firma (Stammdaten) ----
        Fest("Firma.Name", "Eigene Firma", "Name", "firmenstamm.f_name");
        // Every "Eigene Firma" entry reads a firmenstamm column. None of them sets a format or the
        // position flag.
        Fest("Firma.Branche", "Eigene Firma", "Branche / Zusatz", "firmenstamm.branche");
        Fest("Firma.Strasse", "Eigene Firma", "Straße", "firmenstamm.strasse");
        Fest("Firma.PlzOrt", "Eigene Firma", "PLZ und Ort", "firmenstamm.plz_ort");
        Fest("Firma.Telefon", "Eigene Firma", "Telefon", "firmenstamm.tel");
        Fest("Firma.Fax", "Eigene Firma", "Telefax", "firmenstamm.fax");
        Fest("Firma.Email", "Eigene Firma", "E-Mail", "firmenstamm.e_mail");
        Fest("Firma.Internet", "Eigene Firma", "Internet", "firmenstamm.internet");
        Fest("Firma.UstIdNr", "Eigene Firma", "USt-IdNr.", "firmenstamm.usti_nr");
        Fest("Firma.SteuerNr", "Eigene Firma", "Steuernummer", "firmenstamm.steuer_nr");

        // ---- Beleg ----
        Fest("Beleg.Titel", "Beleg", "Überschrift (Rechnung, Rechnungskorrektur, 2. Abschlagsrechnung …)", "belege.titel");
        // The format "0" prints a whole number without thousands separators. For example, 10234
        // stays 10234 rather than becoming 10,234.
        Fest("Beleg.Nummer", "Beleg", "Belegnummer", "belege.bel_nr", "0");
        // Date fields use day.month.four-digit-year. For example, the third of March 2024 prints
        // as 03.03.2024.
        Fest("Beleg.Datum", "Beleg", "Belegdatum", "belege.bel_datum", "dd.MM.yyyy");
        Fest("Beleg.Lieferdatum", "Beleg", "Liefer-/Leistungsdatum", "belege.lief_datum", "dd.MM.yyyy");
        Fest("Beleg.Bestelldatum", "Beleg", "Bestelldatum", "belege.bestdatum", "dd.MM.yyyy");
        Fest("Beleg.BestellNr", "Beleg", "Bestellnummer des Kunden", "belege.bestnr");
        Fest("Beleg.Referenz", "Beleg", "Ihr Zeichen / Referenz", "belege.bel_nr_li");
        Fest("Beleg.Projekt", "Beleg", "Projektnummer", "belege.projekt_nr");
        Fest("Beleg.KundenAuftragsNr", "Beleg", "Auftragsnummer des Kunden (Feld „Auftrags-Nr.“)", "belege.kd_auftr_nr");
        // Unlike its neighbours, this expression has no table prefix, so it is written exactly as
        // stored.
        Fest("Beleg.Zahlungsbedingung", "Beleg", "Zahlungsbedingung (Text)", "sk_text");
        Fest("Beleg.Lieferbedingung", "Beleg", "Lieferbedingung", "belege.lief_bed");
        Fest("Beleg.Schlusstext", "Beleg", "Schlusstext (Reiter Texte, nach den Summen – mehrzeilig)", "belege.fuss_text");
        Fest("Beleg.Notiz", "Beleg", "Notiz", "belege.notiz");
        Fest("Beleg.Waehrung", "Beleg", "Währung (Kürzel)", "waehrung.kurz");
        // The key comes from the ExemplarFeld constant, so other code can name this field without
        // repeating the text. Its expression is a quoted empty text constant, not a column
        // reference.
        Fest(ExemplarFeld, "Beleg", "Exemplar (Original/Kopie)", "\"\"");

        // ---- Anschrift Kunde ----
        Fest("Anschrift.KundenNr", "Anschrift", "Kundennummer", "belege.adr_nr", "0");
        // Address fields read the address columns stored on belege itself, not the customer master
        // data.
        Fest("Anschrift.Anrede", "Anschrift", "Anrede", "belege.anrede");
        Fest("Anschrift.Name1", "Anschrift", "Name 1", "belege.name1");
        Fest("Anschrift.Name2", "Anschrift", "Name 2", "belege.name2");
        Fest("Anschrift.Zusatz", "Anschrift", "Zusatz (sonst Name 2)", "belege.branche");
        Fest("Anschrift.Strasse", "Anschrift", "Straße", "belege.strasse");
        Fest("Anschrift.Plz", "Anschrift", "PLZ", "belege.lkz_plz");
        Fest("Anschrift.Ort", "Anschrift", "Ort", "belege.ortsname");

        // ---- Lieferanschrift (von der Kundenanschrift abweichend) ----
        Fest("Lieferung.Name1", "Lieferanschrift", "Name 1", "belege.lief_name1");
        // These columns are separate from the customer address fields above. A template can
        // therefore print a delivery address that differs from it.
        Fest("Lieferung.Name2", "Lieferanschrift", "Name 2", "belege.lief_name2");
        Fest("Lieferung.Zusatz", "Lieferanschrift", "Zusatz", "belege.lief_name3");
        Fest("Lieferung.Strasse", "Lieferanschrift", "Straße", "belege.lief_str");
        Fest("Lieferung.Plz", "Lieferanschrift", "PLZ", "belege.lief_plz");
        Fest("Lieferung.Ort", "Lieferanschrift", "Ort", "belege.lief_ort");

        // ---- Kunde (Stammdaten) ----
        Fest("Kunde.UstIdNr", "Kunde", "USt-IdNr. des Kunden", "adr_stamm.ust_idnr");
        // Customer master data comes from adr_stamm, not from the copy on belege.
        Fest("Kunde.Telefon", "Kunde", "Telefon", "adr_stamm.telefon");
        Fest("Kunde.Fax", "Kunde", "Telefax", "adr_stamm.telefax");
        Fest("Kunde.Email", "Kunde", "E-Mail", "adr_stamm.e_mail");
        Fest("Kunde.ILN", "Kunde", "ILN/GLN", "adr_stamm.iln_nr");

        // ---- Position (Einzelteil) ----
        Fest("Position.Nr", "Position", "Positionsnummer", "temp_pos.pos_nr1", null, position: true);
        // From here to Position.EAN, every entry passes position: true and reads temp_pos, marking
        // a per-line field. The explicit null means the field has no format, because the flag is
        // the sixth positional argument.
        Fest("Position.ArtikelNr", "Position", "Artikelnummer", "temp_pos.art_nr", null, position: true);
        Fest("Position.Text", "Position", "Bezeichnung / Text", "temp_pos.art_text", null, position: true);
        // The three sections follow the positive;negative;zero pattern of custom numeric formats.
        // The empty literal in the third section leaves zero blank, so 1234.5 prints as 1,234.50,
        // -3 as -3.00, and 0 as nothing.
        Fest("Position.Menge", "Position", "Menge (gerechnet, mit Gewicht)", "temp_pos.menge", "#,##0.00;-#,##0.00;''", position: true);
        // With #,##0.###, up to three decimals are shown and trailing zeros are dropped. For
        // example, 2.5 prints as 2.5 and 1500 as 1,500. Zero prints as nothing.
        Fest("Position.MengeEingabe", "Position", "Menge (wie eingegeben, ohne Gewicht)", "temp_pos.menge_eingabe", "#,##0.###;-#,##0.###;''", position: true);
        Fest("Position.Gewicht", "Position", "Gewicht", "temp_pos.gewicht", "#,##0.###;-#,##0.###;''", position: true);
        Fest("Position.Gewichtseinheit", "Position", "Einheit des Gewichts", "temp_pos.gew_einh", null, position: true);
        Fest("Position.EinheitEingabe", "Position", "Einheit der Menge (wie eingegeben)", "temp_pos.einh_eingabe", null, position: true);
        Fest("Position.Buchdatum", "Position", "Buchdatum", "temp_pos.buch_dat", "dd.MM.yyyy", position: true);
        Fest("Position.Einheit", "Position", "Einheit", "temp_pos.txt_p_einh", null, position: true);
        Fest("Position.Einzelpreis", "Position", "Einzelpreis", "temp_pos.einzel_pr", "#,##0.00;-#,##0.00;''", position: true);
        // With 0.##, a discount of 10 prints as 10 and 12.5 as 12.5. A zero discount leaves the
        // cell empty.
        Fest("Position.Rabatt", "Position", "Rabatt %", "temp_pos.rabatt_p", "0.##;-0.##;''", position: true);
        Fest("Position.Gesamt", "Position", "Gesamtbetrag", "temp_pos.ges_betrag", "#,##0.00;-#,##0.00;''", position: true);
        // Exactly one decimal is shown. For example, 19 prints as 19.0 and 7 as 7.0, while a zero
        // rate prints as nothing.
        Fest("Position.Steuersatz", "Position", "Steuersatz %", "temp_pos.st_satz_p", "0.0;-0.0;''", position: true);
        Fest("Position.EAN", "Position", "EAN", "temp_pos.ean_code", null, position: true);

        // ---- Summen / Beträge (Beleg) ----
        Fest("Summe.Positionen", "Summen", "Summe der Positionen (netto)", "belege.sum_ne_pos", Betrag);
        // All totals share the Betrag format, so a changed constant changes every amount field at
        // once.
        Fest("Summe.Netto", "Summen", "Nettobetrag", "belege.ges_ne_bel", Betrag);
        Fest("Summe.Steuer", "Summen", "Steuerbetrag", "belege.ges_mw_bel", Betrag);
        Fest("Summe.Brutto", "Summen", "Gesamtbetrag (brutto)", "belege.sum_br_pos", Betrag);
        Fest("Summe.Skonto", "Summen", "Skontobetrag", "belege.e_sk_eu", Betrag);
        Fest("Summe.Offen", "Summen", "Offener Betrag", "belege.offen_betr", Betrag);
        // Also without a table prefix. Per its label, this is the running total of lines printed
        // so far, not a stored document column.
        Fest("Summe.Uebertrag", "Summen", "Übertrag (Summe der bisher gedruckten Positionen)", "uebertrag", Betrag);

        // ---- Bezug (Vorbelege) ----
        Fest("Bezug.LieferscheinNr", "Bezug (Vorbelege)", "Nummer des (ersten) Lieferscheins, aus dem der Beleg entstanden ist", "belege.bez_ls_nr");
        // The date fields in this group reuse the same dd.MM.yyyy pattern as the document dates.
        Fest("Bezug.LieferscheinDatum", "Bezug (Vorbelege)", "Datum des (ersten) Lieferscheins", "belege.bez_ls_datum", "dd.MM.yyyy");
        Fest("Bezug.Lieferscheine", "Bezug (Vorbelege)", "Alle Lieferscheine (Sammelrechnung): „Nr. … vom …, Nr. … vom …“", "belege.bez_ls_liste");
        Fest("Bezug.AuftragNr", "Bezug (Vorbelege)", "Nummer des Auftrags in der Kette der Vorbelege", "belege.bez_au_nr");
        Fest("Bezug.AuftragDatum", "Bezug (Vorbelege)", "Datum des Auftrags", "belege.bez_au_datum", "dd.MM.yyyy");
        Fest("Bezug.AngebotNr", "Bezug (Vorbelege)", "Nummer des Angebots in der Kette der Vorbelege", "belege.bez_an_nr");
        Fest("Bezug.AngebotDatum", "Bezug (Vorbelege)", "Datum des Angebots", "belege.bez_an_datum", "dd.MM.yyyy");

        // ---- Abschläge (Schlussrechnung) ----
        Fest("Abschlaege.Brutto", "Abschläge (Schlussrechnung)", "Summe der Abschlagsrechnungen (brutto) – 0 ohne Abschläge", "belege.abschlag", Betrag);
        // In this group, 0 means no deductions exist, as the label of Abschlaege.Brutto states.
        // The Betrag format still prints that as 0.00 rather than leaving it empty.
        Fest("Abschlaege.Netto", "Abschläge (Schlussrechnung)", "Summe der Abschlagsrechnungen (netto)", "belege.abzug_netto", Betrag);
        Fest("Abschlaege.Steuer", "Abschläge (Schlussrechnung)", "Summe der Abschlagsrechnungen (USt.)", "belege.abzug_mwst", Betrag);
        // The key starts with "Summe." but the group is the final-invoice group. Lookup uses only
        // the key, so the key prefix and the group need not match.
        Fest("Summe.Restbetrag", "Abschläge (Schlussrechnung)", "Restbetrag (Gesamtbetrag abzgl. Abschlagsrechnungen)", "belege.rest_betrag", Betrag);
        // The text fields of this group are multi-line. The matching amount columns further down
        // are meant to sit right-aligned next to them, line for line.
        Fest("Abschlaege.Texte", "Abschläge (Schlussrechnung)", "Aufstellung: je Abschlag eine Zeile „abzgl. 1. Abschlagsrechnung Nr. … vom …: netto … + USt. … = …“ (mehrzeilig)", "belege.abzug_texte");
        Fest("Abschlaege.TexteNetto", "Abschläge (Schlussrechnung)", "Aufstellung nur netto: je Abschlag eine Zeile „abzgl. 1. Abschlagsrechnung Nr. … vom …: netto …“ (mehrzeilig)", "belege.abzug_texte_ne");
        Fest("Abschlaege.TexteBrutto", "Abschläge (Schlussrechnung)", "Aufstellung nur brutto: je Abschlag eine Zeile „abzgl. 1. Abschlagsrechnung Nr. … vom …: brutto …“ (mehrzeilig)", "belege.abzug_texte_br");
        Fest("Abschlaege.Betraege", "Abschläge (Schlussrechnung)", "Aufstellung: je Abschlag der Bruttobetrag (mehrzeilig, rechtsbündig neben die Texte)", "belege.abzug_betraege");
        Fest("Abschlaege.BetraegeNetto", "Abschläge (Schlussrechnung)", "Aufstellung: je Abschlag der Nettobetrag (mehrzeilig, rechtsbündig neben die Texte)", "belege.abzug_betr_ne");

        // ---- Abschlagsrechnung (alle Abschlagsrechnungen) ----
        Fest("Auftrag.Art", "Abschlagsrechnung", "Art des Auftragsbelegs (Auftragsbestätigung, Angebot, Lieferschein)", "belege.auftrag_art");
        // The format "0" prints the order number as a plain integer, and 0 when there is no order.
        Fest("Auftrag.Nummer", "Abschlagsrechnung", "Nummer des Auftrags – 0 ohne Auftrag", "belege.auftrag_nr", "0");
        Fest("Auftrag.Datum", "Abschlagsrechnung", "Datum des Auftrags", "belege.auftrag_datum", "dd.MM.yyyy");
        Fest("Auftrag.Netto", "Abschlagsrechnung", "Auftragssumme netto", "belege.auftrag_netto", Betrag);
        Fest("Abschlag.LeistungNetto", "Abschlagsrechnung", "Leistungsstand insgesamt netto (bisherige Abschläge + dieser)", "belege.leistung_netto", Betrag);
        // Exactly one decimal is shown. For example, 37.25 would print as 37.3, rounded by the
        // formatter.
        Fest("Abschlag.LeistungProzent", "Abschlagsrechnung", "Leistungsstand in % der Auftragssumme", "belege.leistung_proz", "0.0");
        Fest("Abschlag.BisherNetto", "Abschlagsrechnung", "Bereits berechnet (frühere Abschläge netto)", "belege.bisher_netto", Betrag);
        Fest("Abschlag.KumuliertTexte", "Abschlagsrechnung", "Kumulierte Darstellung: Textspalte (Auftragssumme, Leistungsstand, abzgl. …, dieser Abschlag; mehrzeilig)", "belege.kumuliert_texte");
        Fest("Abschlag.KumuliertBetraege", "Abschlagsrechnung", "Kumulierte Darstellung: Betragsspalte (mehrzeilig, rechtsbündig neben die Texte)", "belege.kumuliert_betraege");
        Fest("Abschlag.Hinweis", "Abschlagsrechnung", "Hinweis „Dies ist eine Abschlagsrechnung … Schlussrechnung“", "belege.abschlag_hinweis");

        // ---- Steuer je Satz ----
        for (var n = 1; n <= 3; n++)
        {
            // The loop over n = 1..3 adds nine fields in the order Satz, Basis, Betrag per rate.
            // For example, n = 2 yields Steuer2.Satz → belege.st_schl_2, Steuer2.Basis →
            // belege.ne_br_sum2 and Steuer2.Betrag → belege.mwst_2. The column names differ in
            // their underscore use, so each interpolation must keep its own pattern.
            Fest($"Steuer{n}.Satz", "Steuer je Satz", $"{n}. Steuersatz %", $"belege.st_schl_{n}", "0.##");
            Fest($"Steuer{n}.Basis", "Steuer je Satz", $"{n}. Steuersatz: Bemessungsgrundlage", $"belege.ne_br_sum{n}", Betrag);
            Fest($"Steuer{n}.Betrag", "Steuer je Satz", $"{n}. Steuersatz: Steuerbetrag", $"belege.mwst_{n}", Betrag);
        }

        // ---- Seite ----
        Fest("Seite.Nummer", "Seite", "Seitennummer", "_pageno", "0");
        // Page number and page count come from the _pageno and _pagetotal expressions, not from
        // belege. The "0" format prints them as plain integers.
        Fest("Seite.Anzahl", "Seite", "Seitenanzahl", "_pagetotal", "0");

        // The list itself is handed back and stored as Alle. Through the IReadOnlyList type,
        // callers only get read access.
        return f;

        // The short parameters are, in order, key, group, label, expression, format and position
        // flag, passed straight to VorlageFeld. The function runs only after f is assigned,
        // because every call sits below its initialization.
        void Fest(string s, string g, string b, string a, string? fm = null, bool position = false) =>
            f.Add(new VorlageFeld(s, g, b, a, fm, position));
    }
}
