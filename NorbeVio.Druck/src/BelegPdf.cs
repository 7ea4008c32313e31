/*
 * Renders a sales document as a PDF, either through configured print templates or through a
 * built-in A4 layout drawn in millimetres. In the built-in path, Zeilen turns the document into a
 * flat list of measured print rows and Seitenumbruch spreads them over pages, keeping room for the
 * closing block after the last row. Inhalt then draws the letterhead, the header and the rows of
 * each page, carries the running total from page to page, and draws Schluss below the final row.
 * Erzeugen adds terms pages and a demo watermark after the content. Speichern writes the file and
 * embeds invoice XML only for invoice types.
 */
using NorbeVio.Druck.Frx;
using NorbeVio.Domain;
using NorbeVio.Druck.Vorlagen;

using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

using System.Globalization;
using System.Text;


namespace NorbeVio.Druck;

/// <summary>
/// Erzeugt PDF-Belege im Stil der mwd-Druckvorlagen (GIGA_A4-Formate 630 bis 635):
/// A4-hoch, Fenster-Anschrift, Kopfbox, Positionstabelle mit Seitenumbruch,
/// Summen-Block, Kundentext und Fußzeile.
///
/// Diese Version verwendet PDFsharp 6 und zeichnet direkt auf XGraphics (kein
/// HTML). Die Koordinaten in [mm] sind an den mwD-FastReports ausgerichtet.
/// </summary>
public static class BelegPdf
{
    /// <summary>
    /// Every amount, quantity and date on the page is formatted with this German culture, so 1234.5
    /// prints as "1.234,50".
    /// </summary>
    private static readonly CultureInfo De = CultureInfo.GetCultureInfo("de-DE");

    /// <summary>
    /// The fonts are static readonly, so they can only be assigned here, and the Windows font
    /// switch above has to be set before the first XFont is built.
    /// </summary>
    static BelegPdf()
    {
        // Unter Windows die installierten Schriften verwenden – vor dem Anlegen der Schriften
        if (OperatingSystem.IsWindows()) GlobalFontSettings.UseWindowsFontsUnderWindows = true;
        // Sizes are in points, and Schrift converts them to the millimetre page unit: 10 pt
        // becomes 10 × 25.4 / 72 ≈ 3.53 mm.
        Normal = Schrift(10);
        Fett = Schrift(10, XFontStyleEx.Bold);
        Anschriftschrift = Schrift(11);
        Titelschrift = Schrift(14, XFontStyleEx.Bold);
        Dankschrift = Schrift(11, XFontStyleEx.BoldItalic);
        Kursiv = Schrift(9, XFontStyleEx.Italic);
        Klein = Schrift(7);
    }

    // ---------------------------------------------------------------- Geometrie

    private const double SeiteBreite = 210;       // A4 [mm]
    /// <summary>
    /// Every built-in page and both measure contexts use this A4 portrait size, so text measured in
    /// Zeilen and Schluss matches what is drawn.
    /// </summary>
    private const double SeiteHoehe = 297;

    /// <summary>
    /// This is where the first address line starts. Each further line moves down Zeilenabstand +
    /// 0.7 = 5.3 mm.
    /// </summary>
    private const double XAnschrift = 20.6;       // Adresse im Sichtfenster
    private const double YAnschrift = 54.5;

    /// <summary>
    /// One text line takes this height in mm and is the unit for every row height. A position with
    /// three text lines is 3 × 4.6 = 13.8 mm tall.
    /// </summary>
    private const double Zeilenabstand = 4.6;

    /// <summary>
    /// Names ending in "Rechts" are right edges, drawn through Rechts with TopRight alignment. The
    /// others are left edges. The unit begins 1.2 mm right of the right-aligned quantity.
    /// </summary>
    private const double XMengeRechts = 32.6;
    private const double XEinheit = 33.8;
    private const double XText = 44.4;
    private const double BreiteText = 100;        // Breite einer Bezeichnungs-Gruppe
    private const double XPreisRechts = 165.5;    // rechtsbündig
    private const double XGesamtRechts = 193.5;

    /// <summary>
    /// The grey header bar is 6.4 mm high, so it ends at 111.2 mm. The first row starts 3.8 mm
    /// below it.
    /// </summary>
    private const double YKopfBox = 104.8;        // Tabellenkopf
    private const double YErsteZeile = 115;
    /// <summary>
    /// Seitenumbruch checks each row plus its reserve against this lower limit.
    /// </summary>
    private const double YInhaltEnde = 258;       // darunter beginnt der Schluss-Block

    // -------------------------------------------------------------------- Fonts

    private static readonly XFont Normal;
    private static readonly XFont Fett;
    private static readonly XFont Anschriftschrift;
    private static readonly XFont Titelschrift;
    private static readonly XFont Dankschrift;
    private static readonly XFont Kursiv;
    private static readonly XFont Klein;

    /// <summary>Schrift nach mwD-Metrik: Punkt in [mm] umrechnen (1 pt = 1/72 inch).</summary>
    private static XFont Schrift(double punkt, XFontStyleEx stil = XFontStyleEx.Regular)
        => new("Arial", punkt * 25.4 / 72, stil);

    // ------------------------------------------------------------------ Dateiname

    /// <summary>mwD-Dateiname: Art-Kz-Beleg-Beleg-Nr-Beleg-Datum-Suchbegriff--Ort.pdf.</summary>
    public static string Kuerzel(Belegart art) => art switch
    {
        Belegart.Angebot => "AG",
        Belegart.Auftrag => "AB",
        Belegart.Lieferschein => "LS",
        Belegart.Rechnung => "AR",
        Belegart.Abschlagsrechnung => "ABR",
        Belegart.Gutschrift => "GU",
        Belegart.GutschriftEinkauf => "GE",
        _ => "BEL",
    };

    /// <summary>
    /// The name is built from the type abbreviation, number, date, trimmed Name1 and trimmed Ort,
    /// joined with "-". A missing name or city leaves an empty segment. For example, invoice 1042
    /// for "Meier" with no city gives "AR-1042-&lt;date&gt;-Meier--.pdf".
    /// </summary>
    public static string Dateiname(Beleg b)
    {
        var s = $"{Kuerzel(b.Belegart)}-{b.BelegNr}-{b.Belegdatum:dd.MM.yyyy}-{b.Name1?.Trim()}--{b.Ort?.Trim()}.pdf";
        // Each character the platform forbids in file names, such as a slash in a customer name,
        // becomes an underscore. The result is therefore a bare file name and never a path.
        foreach (char c in Path.GetInvalidFileNameChars()) s = s.Replace(c, '_');
        return s;
    }

    /// <summary>
    /// This gives the plain title for a type. Both credit-note types share the title "Gutschrift".
    /// </summary>
    public static string Titel(Belegart art) => art switch
    {
        Belegart.Angebot => "Angebot",
        Belegart.Auftrag => "Auftragsbestätigung",
        Belegart.Lieferschein => "Lieferschein",
        Belegart.Rechnung => "Rechnung",
        Belegart.Abschlagsrechnung => "Abschlagsrechnung",
        Belegart.Gutschrift or Belegart.GutschriftEinkauf => "Gutschrift",
        _ => "Beleg",
    };

    /// <summary>
    /// Anzeigetitel mit Nummer: Abschlagsrechnung mit ihrer Nummer, Schlussrechnung,
    /// Rechnungskorrektur; sonst der Titel der Belegart.
    /// </summary>
    public static string Titel(Beleg? b)
    {
        // A special title applies only when its flag matches its own type. For example,
        // Abschlagsrechnung with AbschlagNr 3 gives "3. Abschlagsrechnung". Without a number, or
        // with a flag on another type, the plain type title is used.
        return b?.Belegart switch
        {
            Belegart.Abschlagsrechnung when b.AbschlagNr is not null => $"{b.AbschlagNr}. Abschlagsrechnung",
            Belegart.Rechnung when b.IstSchlussrechnung => "Schlussrechnung",
            Belegart.Gutschrift when b.IstRechnungskorrektur => "Rechnungskorrektur",
            _ => Titel(b!.Belegart),
        };
    }

    /// <summary>
    /// Codes decides which types count as invoices. The result controls the performance-date line,
    /// the payment text and the invoice note.
    /// </summary>
    private static bool IstRechnung(Belegart art) => Codes.IstRechnung(art);

    /// <summary>Auf diesem Beleg stehen Preise (ein Lieferschein nicht).</summary>
    private static bool MitPreisen(Belegart art) => art != Belegart.Lieferschein;

    // ----------------------------------------------------------------- Erzeugen

    /// <summary>
    /// Schreibt den Beleg nach <paramref name="datei"/>. Ist <paramref name="eRechnung"/>
    /// gegeben, wird daraus eine ZUGFeRD-Rechnung: die XRechnung hängt als
    /// <c>factur-x.xml</c>-Anlage im PDF-Container, Profil EN 16931 – Rechnungen,
    /// Gutschriften und deren Korrekturen, bei Anfragen, Angeboten und
    /// Auftragsbestätigungen bleibt es beim gewöhnlichen PDF.
    /// </summary>
    public static void Speichern(BelegDruckDaten d, string datei, ERechnungDaten? eRechnung = null)
    {
        using PdfDocument dok = Erzeugen(d);
        // The target folder is created first. A folder that already exists is left as it is.
        Directory.CreateDirectory(Path.GetDirectoryName(datei)!);
        // Both conditions are required. When e-invoice data is passed for a non-invoice type, the
        // document is still saved as a plain PDF.
        if (eRechnung is not null && ERechnung.IstRechnung(d.Beleg.Belegart))
        {
            // The XML is built from the data together with the ERechnung.IstXRechnung flag. The
            // document title serves as the attachment description, and the same attachment name is
            // passed to both calls.
            ZugferdPdf.Einbetten(dok, ERechnung.Xml(eRechnung, ERechnung.IstXRechnung(eRechnung)), "factur-x.xml", dok.Info.Title);
            ZugferdPdf.Speichern(dok, datei, "factur-x.xml", "EN 16931");
        }
        else dok.Save(datei);
    }

    /// <summary>
    /// The order matters: content first, then terms pages, then the watermark. Because
    /// Wasserzeichen walks all pages, the appended terms pages are stamped as well.
    /// </summary>
    public static PdfDocument Erzeugen(BelegDruckDaten d)
    {
        // Die AGB kommen nach dem Beleg
        PdfDocument pdf = Inhalt(d);
        // Agb is a path to an existing PDF file whose pages are appended unchanged.
        if (d.Agb is { } agb) AgbAnfuegen(pdf, agb);
        if (d.Demo) Wasserzeichen(pdf);
        return pdf;
    }

    /// <summary>Hängt ein übernommenes (nicht verändertes) PDF-Dokument an.</summary>
    public static void AgbAnfuegen(PdfDocument dok, string agb)
    {
        // The file is opened in Import mode because pages can only be copied into another document
        // from a file opened that way.
        PdfDocument quelle;
        try
        {
            quelle = PdfReader.Open(agb, PdfDocumentOpenMode.Import);
        }
        catch (Exception ex) when (ex is not OutOfMemoryException)
        {
            // Read errors are rethrown with the file path and the original exception as inner
            // exception. OutOfMemoryException is excluded from the filter and passes through
            // unwrapped.
            throw new InvalidOperationException($"Die AGB „{agb}“ können nicht gelesen werden: {ex.Message}", ex);
        }
        // AddPage imports each source page into dok, so the source document can be disposed once
        // all pages are copied.
        using (quelle)
            foreach (PdfPage seite in quelle.Pages) dok.AddPage(seite);    // übernimmt die Seite, nichts wird verändert
    }

    /// <summary>Diagonales „DEMOVERSION" auf alle Seiten – Demoversion.</summary>
    private static void Wasserzeichen(PdfDocument dok)
    {
        // 72 pt converts to about 25.4 mm letter height.
        XFont schrift = Schrift(72, XFontStyleEx.Bold);
        // The alpha value 70 of 255 leaves the red text mostly transparent, so the content
        // underneath stays readable.
        XBrush farbe = new XSolidBrush(XColor.FromArgb(70, 200, 40, 40));
        foreach (PdfPage seite in dok.Pages)
        {
            using XGraphics g = XGraphics.FromPdfPage(seite, XGraphicsPdfPageOptions.Append, XGraphicsUnit.Millimeter);
            // The centre is taken from each page's own size, so terms pages of another format are
            // stamped in their middle too. The graphics are opened in Append mode so the text lies
            // over the existing content.
            XPoint mitte = new(seite.Width.Millimeter / 2, seite.Height.Millimeter / 2);
            // The page is rotated by −50 degrees around the centre, and the text is drawn centred
            // on that same point, so it runs diagonally through the middle.
            g.RotateAtTransform(-50, mitte);
            g.DrawString("DEMOVERSION", schrift, farbe, mitte, XStringFormats.Center);
        }
    }

    /// <summary>Der eigentliche Beleg – ohne AGB und Wasserzeichen.</summary>
    private static PdfDocument Inhalt(BelegDruckDaten d)
    {
        PdfDocument dok = new();
        // Speichern reuses this title as the description of the embedded invoice XML.
        dok.Info.Title = $"{Titel(d.Beleg)} {d.Beleg.BelegNr}";
        dok.Info.Author = d.Firma.Name;

        // Druckvorlagen (630–645.vdr): ein Beleg kann aus mehreren Formularen
        // bestehen (Nachschlag); jedes kommt als Kopie in der eingestellten Anzahl,
        // mit den in der .frm-Datei vorgeschriebenen Ausgabekanälen und dem
        // Briefpapier des erzeugenden Programms
        if (d.Formulare is { Vorlage: { } vorlage } fv)
        {
            fv.Hinweise.Clear();    // je Drucklauf frisch – sonst stünde Übersprungenes doppelt im Protokoll
            var bogen = d.MitBriefpapier ? fv.Briefpapier?.Oeffnen() : null;    // hinter die Druckvorlage gelegt – die deckt sich dort
            // Each copy is printed anzahl times, so an entry with zero copies prints nothing. The
            // list branch below prints every form at least once through Math.Max.
            foreach (var (exemplar, anzahl) in fv.Exemplare)
                for (int k = 0; k < anzahl; k++)
                    fv.Hinweise.AddRange(VorlageDruck.Drucken(vorlage,
                        new BelegFrxDaten(d.Beleg, fv.Nachschlag, d.Abschlag), dok, fv.Bild, exemplar, fv.AlsPdf, bogen)
                        .Where(h => !fv.Hinweise.Contains(h)));
            // When templates print the document, the built-in layout below is skipped entirely.
            // Erzeugen still appends the terms pages and the watermark.
            return dok;
        }
        // This branch runs only when no template is set but the form list has entries.
        if (d.Formulare is { Formulare: { Count: > 0 } formulare } ffv)
        {
            ffv.Hinweise.Clear();
            var bogen = d.MitBriefpapier ? ffv.Briefpapier?.Oeffnen() : null;
            foreach (var (formular, anzahl) in ffv.Formulare)
                for (int k = 0; k < Math.Max(1, anzahl); k++)
                    ffv.Hinweise.AddRange(FrxDruck.Drucken(formular,
                        new BelegFrxDaten(d.Beleg, ffv.Nachschlag, d.Abschlag), dok, ffv.Bild, 4, 4, 4, bogen).Where(h => !ffv.Hinweise.Contains(h)).ToList());
            return dok;
        }

        // This is null when letterhead printing is off or Briefpapier.Von finds nothing for the
        // two configured paths.
        Briefpapier.Zeichner? bp = d.MitBriefpapier
            ? Briefpapier.Von(d.Firma.BriefpapierPfad, d.Firma.BriefpapierFolgePfad)?.Oeffnen() : null;

        // Schluss(d) is built here only for its height, so Seitenumbruch can keep room for it. It
        // is built again at the end for drawing.
        List<List<DruckZeile>> seiten = Seitenumbruch(Zeilen(d.Beleg, d.Abschlag), Schluss(d).Hoehe);
        decimal uebertrag = 0;    // „Übertrag"-Summe der Folgeseiten

        for (int s = 0; s < seiten.Count; s++)
        {
            // Width and height are set on every page so the millimetre coordinates below map onto
            // A4.
            PdfPage seite = dok.AddPage();
            seite.Width = XUnit.FromMillimeter(SeiteBreite);
            seite.Height = XUnit.FromMillimeter(SeiteHoehe);

            using XGraphics g = XGraphics.FromPdfPage(seite, XGraphicsUnit.Millimeter);
            // The letterhead is drawn first, so the header and rows lie on top of it. The page
            // number passed is 1-based.
            bp?.Zeichnen(g, s + 1);
            // The window address, tax ID and performance date appear only on the first page. The
            // header fields, title, page number and table header are repeated on every page.
            Kopf(g, d, s + 1, ersteSeite: s == 0);

            double y = YErsteZeile;
            bool preise = MitPreisen(d.Beleg.Belegart);
            // The carry-forward line at the top of a follow page is 1.5 × 4.6 = 6.9 mm high.
            // Seitenumbruch uses the same offset as its starting height.
            if (s > 0 && preise)
            {
                Rechts(g, "Übertrag:", Fett, XPreisRechts, y);
                Rechts(g, Betrag(uebertrag), Fett, XGesamtRechts, y);
                y += Zeilenabstand * 1.5;
            }

            // The running total adds each row's amount, and only position rows carry one. For
            // example, rows of 100 and 50 on page 1 show "Übertrag: 150,00" at the foot of page 1
            // and again at the top of page 2.
            foreach (DruckZeile zeile in seiten[s])
            {
                zeile.Zeichnen(g, y);
                y += zeile.Hoehe;
                uebertrag += zeile.Betrag;
            }

            // Every page except the last ends with the carry-forward. The last page ends with the
            // closing block instead.
            if (s < seiten.Count - 1)
            {
                // Trennlinie und Übertrag zur nächsten Seite
                if (!preise) continue;                    // auf einem Lieferschein gibt es nichts zu übertragen
                // The rule is 1 mm below the last row, and the total is printed 2 mm below it.
                // This fits inside the 8 mm that Seitenumbruch keeps free for it.
                g.DrawLine(new XPen(XColors.Black, 0.2), 140.5, y + 1, XGesamtRechts, y + 1);
                Rechts(g, "Übertrag:", Fett, XPreisRechts, y + 2);
                Rechts(g, Betrag(uebertrag), Fett, XGesamtRechts, y + 2);
            }
            else
            {
                // The closing block starts 2 mm below the last row. Its height was reserved when
                // the rows were split into pages.
                Schluss(d).Zeichnen(g, y + 2);
            }
        }

        return dok;
    }

    // ------------------------------------------------------------- Kopfbereich

    private static void Kopf(XGraphics g, BelegDruckDaten d, int seite, bool ersteSeite)
    {
        Beleg b = d.Beleg;

        // Anschrift im Fenster
        if (ersteSeite)
        {
            // The fixed blank line from Anschrift is not drawn but still advances y. This keeps
            // the postcode/city line at its own position even when name lines are missing.
            double y = YAnschrift;
            foreach (string zeile in Anschrift(b))
            {
                if (zeile.Length > 0) T(g, zeile, Anschriftschrift, XAnschrift, y);
                y += Zeilenabstand + 0.7;
            }

            // USt-IdNr. / Steuer-Nr. über der Kopfbox
            string steuer = !string.IsNullOrWhiteSpace(d.Firma.UstIdNr) ? "USt-IdNr. " + d.Firma.UstIdNr
                : !string.IsNullOrWhiteSpace(d.Firma.SteuerNr) ? "Steuer-Nr. " + d.Firma.SteuerNr : "";
            // A VAT ID takes precedence over a tax number. With neither set, an empty string is
            // drawn.
            T(g, steuer, Normal, 132.6, 77.6);
        }

        // Kopfbox rechts
        Feld(g, "Datum:", b.Belegdatum.ToString("dd.MM.yyyy", De), 83);
        // The header fields sit 5 mm apart at 83, 88 and 93 mm. The customer or supplier number
        // appears only when AdrNr has a value, and its label depends on whether the type is a
        // purchasing credit note.
        Feld(g, "Beleg-Nr.:", b.BelegNr.ToString(De), 88);
        if (b.AdrNr is int nr)
            Feld(g, b.Belegart == Belegart.GutschriftEinkauf ? "Lieferanten-Nr.:" : "Kunden-Nr.:", nr.ToString(De), 93);
        // The page number is right-aligned on the same baseline as the customer reference.
        Rechts(g, $"Seite: {seite}", Normal, XGesamtRechts, 98.6);

        // Titel
        T(g, Titel(b), Titelschrift, 19, 91.5);

        // Bestellzeile des Kunden („Ihr Zeichen"; AK1 auf JOBS), mwD-Schlüssel 520
        if (!string.IsNullOrWhiteSpace(b.Kundenreferenz))
            T(g, b.Kundenreferenz, Fett, 19, 98.6);

        // Leistungsdatum bei den Rechnungen (mwD-Schlüssel 505 je Formular);
        // liegt es weiter zurück, hätte der Empfänger andernfalls keinen Vorsteuerabzug
        if (IstRechnung(b.Belegart) && ersteSeite)
        {
            // Ohne eigenes Datum in diesem Sinne leistet der Verkäufer sogleich, am
            // Rechnungstag (§ 14 Abs. 4 Satz 1 Nr. 7 UStG). Mit null stünde da nichts.
            string leistung = b.Leistungsdatum is not { } von
                ? "Das Leistungsdatum entspricht dem Rechnungsdatum."
                : b.LeistungBis is { } bis && bis.Date != von.Date
                    ? $"Leistungszeitraum: {von:dd.MM.yyyy} – {bis:dd.MM.yyyy}"
                    : $"Leistungsdatum: {von:dd.MM.yyyy}";
            // With no performance date, the fixed sentence is printed. An end date on another day
            // gives a "von – bis" range, and an end date on the same day gives a single date.
            T(g, leistung, Kursiv, 85, 98.9);
        }

        // Tabellenkopf
        g.DrawRectangle(new XPen(XColors.Black, 0.25), new XSolidBrush(XColor.FromArgb(225, 225, 225)),
            13, YKopfBox, 182.6, 6.4);
        // The header labels are drawn 1.4 mm below the top edge of the grey bar.
        double yk = 106.2;
        Rechts(g, "Menge", Fett, XMengeRechts, yk);
        T(g, "Bezeichnung", Fett, XText, yk);
        // A delivery note shows only the quantity and description headers, matching the rows,
        // which print no prices.
        if (MitPreisen(b.Belegart))
        {
            Rechts(g, "E-Preis", Fett, XPreisRechts, yk);
            Rechts(g, "Gesamt EUR", Fett, XGesamtRechts, yk);
        }
    }

    /// <summary>
    /// Anschriftzeilen ohne leere Felder; vor der Plz-/Ort-Zeile steht eine feste
    /// Leerzeile, ein Land außer Deutschland kommt darunter.
    /// </summary>
    private static IEnumerable<string> Anschrift(Beleg b)
    {
        // The local Zeile helper trims its text and skips empty or whitespace-only fields. Only
        // the fixed blank line is added without that check.
        List<string> zeilen = [];
        void Zeile(string? t) { if (!string.IsNullOrWhiteSpace(t)) zeilen.Add(t.Trim()); }

        Zeile(b.Anrede);
        Zeile(b.Name1);
        Zeile(b.Name2);
        Zeile(b.Branche);
        Zeile(b.Strasse);
        zeilen.Add("");                                // feste Zeile auf ihrem Raster
        // The postcode and city are joined and then trimmed, so a missing part leaves no stray
        // space. If both are missing, the empty result is skipped.
        Zeile((b.Plz + " " + b.Ort).Trim());
        // Only a country code other than "DE" is printed, below the city line.
        if (!string.IsNullOrWhiteSpace(b.LandIso) && b.LandIso != "DE")
            Zeile(b.LandIso);
        return zeilen;
    }

    /// <summary>
    /// The label starts at a fixed left edge, and the value is right-aligned to the total column so
    /// values of different lengths line up.
    /// </summary>
    private static void Feld(XGraphics g, string bezeichnung, string wert, double y)
    {
        T(g, bezeichnung, Normal, 156.4, y);
        Rechts(g, wert, Normal, XGesamtRechts, y);
    }

    // ------------------------------------------------------------ Positionen

    private sealed class DruckZeile(double hoehe, decimal betrag, Action<XGraphics, double> zeichnen)
    {
        /// <summary>
        /// Height and amount are known before anything is drawn. This lets Seitenumbruch place rows
        /// and Inhalt add up the carry-forward.
        /// </summary>
        public double Hoehe { get; } = hoehe;
        public decimal Betrag { get; } = betrag;
        /// <summary>
        /// Drawing is deferred to the stored closure, which receives the row's top y once the page
        /// exists.
        /// </summary>
        public void Zeichnen(XGraphics g, double y) => zeichnen(g, y);
    }

    private static List<DruckZeile> Zeilen(Beleg b, AbschlagKontext? abschlag = null)
    {
        List<DruckZeile> liste = [];
        // The measure context uses the same size and unit as the pages, so word-wrap widths match
        // the final output.
        using var mess = XGraphics.CreateMeasureContext(new XSize(SeiteBreite, SeiteHoehe), XGraphicsUnit.Millimeter, XPageDirection.Downwards);

        bool preise = MitPreisen(b.Belegart);    // ohne Preise, Steuer und Summen

        // Lieferanschrift auf dem Lieferschein (mwD-Skript 250: „Lieferanschrift:" bold
        // mit den Adressfeldern) – eine auf dem Beleg hinterlegte Abweichung würde sonst
        // nirgends erscheinen
        if (!preise && b.HatLieferanschrift)
        {
            // The delivery-address fields are joined with commas and blank fields are skipped. The
            // postcode and city form one part.
            string liefAdr = string.Join(", ", new[] { b.LiefName1, b.LiefName2, b.LiefZusatz, b.LiefStrasse,
                (b.LiefPlz + " " + b.LiefOrt).Trim() }.Where(t => !string.IsNullOrWhiteSpace(t)));
            liste.Add(Textblock(mess, "Lieferanschrift: " + liefAdr, Fett, 0));
            // This empty row only adds one line of spacing and carries no amount.
            liste.Add(new DruckZeile(Zeilenabstand, 0, (_, _) => { }));
        }

        // Rechnung zu einem Auftrag: „zu unserem Auftrag Nr. … vom …" am
        // Rechnungskopf (mwD-Skript 250 „Bestellung"/„Auftrag")
        Beleg? auftrag = abschlag?.Auftrag;    // „Rechnung zum Bauvertrag Nr. …"
        if (auftrag is not null)
        {
            liste.Add(Textblock(mess, $"zu unserem {BelegFrxDaten.AuftragsArt(auftrag.Belegart)} Nr. {auftrag.BelegNr} vom {auftrag.Belegdatum:dd.MM.yyyy}",
                Fett, 0));
            // This spacer is only 2.3 mm high, half a regular line.
            liste.Add(new DruckZeile(2.3, 0, (_, _) => { }));    // eine Zeile frei, [mm]
        }

        // Kopftext – steht über der Positionstabelle (mwD-Skript 250: ptrKopftext), leere Zeilen
        // im Text bleiben erhalten
        if (!string.IsNullOrWhiteSpace(b.Kopftext))
        {
            liste.Add(Textblock(mess, b.Kopftext, Normal, 0));
        }

        // The subtotal counter is reset at each subtotal row, so a subtotal covers only the
        // positions since the previous one. For example, 40 + 60, then a subtotal row, then 25
        // shows 100,00 and restarts at 25.
        decimal zwischensumme = 0;
        // Positions are printed in PosNr order, whatever order the list holds them in.
        foreach (BelegPosition p in b.Positionen.OrderBy(p => p.PosNr))
        {
            switch (p.Zeilenart)
            {
                case PositionsArt.Trennlinie:
                    // The separator line runs 2.3 mm below the row top, from the text column to
                    // 144.4 mm.
                    liste.Add(new DruckZeile(Zeilenabstand, 0,
                        (g, y) => g.DrawLine(new XPen(XColors.Black, 0.2), XText, y + 2.3, 144.4, y + 2.3)));
                    break;

                case PositionsArt.Zwischensumme:
                    // The closure runs later, when the page is drawn. Without this copy it would
                    // read zwischensumme after the reset and after later positions had been added.
                    decimal summe = zwischensumme;
                    var summenSchrift = ZeilenSchrift(p, Fett);
                    var summenFarbe = ZeilenFarbe(p);
                    // On a delivery note the subtotal row is left out entirely, but the counter is
                    // still reset below.
                    if (preise)
                        liste.Add(new DruckZeile(Zeilenabstand * 1.3, 0, (g, y) =>
                        {
                            T(g, string.IsNullOrWhiteSpace(p.ArtText) ? "Zwischensumme" : p.ArtText, summenSchrift, XText, y, summenFarbe);
                            Rechts(g, Betrag(summe), summenSchrift, XGesamtRechts, y, summenFarbe);
                        }));
                    zwischensumme = 0;
                    break;

                case PositionsArt.Text:
                    // Text rows wrap like descriptions but carry no quantity, price or amount.
                    liste.Add(Textblock(mess, MitPosNr(p, p.ArtText), ZeilenSchrift(p, Normal), 0, ZeilenFarbe(p)));
                    break;

                default:
                    var schrift = ZeilenSchrift(p, Normal);
                    var farbe = ZeilenFarbe(p);
                    // This list is extended below with the weight, discount and long text.
                    // Together these lines set the row height.
                    var text = Umbruch(mess, MitPosNr(p, p.ArtText), schrift, BreiteText);
                    // Gewicht unter der Bezeichnung (mwD-Skript 250; die Aussparung
                    // Gewicht*Einzelpreis > 25 € gilt hier nicht)
                    if (p.Gewicht.HasValue && p.Menge != 0 && ERechnung.GewichtText(p) is { } gewicht) text.Add(gewicht);
                    // A nonzero discount percentage adds a line such as "abzgl. 12,5 % Rabatt" for
                    // 12.5. Delivery notes never show it.
                    if (preise && p.RabattProz != 0) text.Add("abzgl. " + p.RabattProz.ToString("0.##", De) + " % Rabatt");
                    if (!string.IsNullOrWhiteSpace(p.Langtext))
                        text.AddRange(Umbruch(mess, p.Langtext, schrift, BreiteText));

                    // The row is at least one line high. Three text lines give 13.8 mm.
                    int zeilen = Math.Max(1, text.Count);
                    // The position's total is the row amount, so it counts toward the
                    // carry-forward.
                    liste.Add(new DruckZeile(zeilen * Zeilenabstand, p.Gesamtbetrag, (g, y) =>
                    {
                        // The quantity and unit are printed only on the first text line. Further
                        // lines hold only description text.
                        Rechts(g, Menge(p.Berechnungsmenge), schrift, XMengeRechts, y, farbe);
                        T(g, p.Berechnungseinheit ?? "", schrift, XEinheit, y, farbe);
                        for (int i = 0; i < text.Count; i++)
                            T(g, text[i], schrift, XText, y + i * Zeilenabstand, farbe);
                        // Without prices, the row ends after the text, leaving the price columns
                        // empty.
                        if (!preise) return;
                        Rechts(g, Betrag(p.Einzelpreis), schrift, XPreisRechts, y, farbe);
                        Rechts(g, Betrag(p.Gesamtbetrag), schrift, XGesamtRechts, y, farbe);
                    }));
                    zwischensumme += p.Gesamtbetrag;
                    break;
            }
        }

        // nur auf Rechnungen und nur, wenn es etwas aufzugliedern gibt: Abschlag → abzgl.
        // Abschlag → zzgl. Gewicht → abzgl. Rabatt → Endbetrag (mwD-Skript 250: Variable Kumulierung)
        List<(string Text, string Betrag)> kumulierung = BelegFrxDaten.Kumulierung(b, abschlag);
        // The breakdown rows come from BelegFrxDaten.Kumulierung, which supplies both texts and
        // amounts already formatted. A blank spacer row precedes them.
        if (preise && kumulierung.Count > 0)
        {
            liste.Add(new DruckZeile(Zeilenabstand, 0, (_, _) => { }));
            for (int i = 0; i < kumulierung.Count; i++)
            {
                var (text, betrag) = kumulierung[i];
                bool letzte = i == kumulierung.Count - 1;      // der Endbetrag ist halbfett und unterstrichen
                var schrift = letzte ? Fett : Normal;
                // The last breakdown row is 1.3 × 4.6 = 5.98 mm high, to make room for the rule
                // drawn above it.
                liste.Add(new DruckZeile(Zeilenabstand * (letzte ? 1.3 : 1), 0, (g, y) =>
                {
                    // The rule runs 0.4 mm above the last row's top, from the text column to the
                    // right edge of the totals.
                    if (letzte) g.DrawLine(new XPen(XColors.Black, 0.2), XText, y - 0.4, XGesamtRechts, y - 0.4);
                    T(g, text, schrift, XText, y);
                    Rechts(g, betrag, schrift, XGesamtRechts, y);
                }));
            }
        }

        // Fußtext – steht unter Summen und Zahlungshinweis; PptFusstext ist RichEdit (mwD-Skript 250)
        if (!string.IsNullOrWhiteSpace(b.Fusstext))
        {
            // One blank line separates the footer text from what precedes it.
            liste.Add(new DruckZeile(Zeilenabstand, 0, (_, _) => { }));
            liste.Add(Textblock(mess, b.Fusstext, Normal, 0));
        }

        return liste;
    }

    /// <summary>
    /// „Pos. 2   Glühbirne …": die im Vertrag stehende Positionsnummer (mwD-Feld
    /// „Pos-Nr") steht vor dem Text der Zeile.
    /// </summary>
    private static string MitPosNr(BelegPosition p, string text)
        => string.IsNullOrWhiteSpace(p.PosNrText) ? text ?? "" : p.PosNrText + "  " + text;

    /// <summary>Mehrzeilige Bezeichnung ohne Mengen- und Preisspalten (schwebende Texte).</summary>
    private static DruckZeile Textblock(XGraphics mess, string text, XFont f, decimal betrag, XBrush? farbe = null)
    {
        // The block's height is its wrapped line count times 4.6 mm, with a minimum of one line.
        // Each caller passes 0 as the amount.
        var zeilen = Umbruch(mess, text, f, BreiteText);
        return new DruckZeile(Math.Max(1, zeilen.Count) * Zeilenabstand, betrag, (g, y) =>
        {
            for (int i = 0; i < zeilen.Count; i++)
                T(g, zeilen[i], f, XText, y + i * Zeilenabstand, farbe);
        });
    }

    /// <summary>Schrift der Zeile: Hervorhebungsstil der FRM-Vorlage 645, sonst die Grundschrift.</summary>
    private static XFont ZeilenSchrift(BelegPosition p, XFont standard)
        => Hervorhebung.Von(p) is { } h ? h.Schrift("Arial", standard.Size, standard.Style) : standard;

    /// <summary>Schriftfarbe der Zeile: Hervorhebungsstil der FRM-Vorlage 645.</summary>
    private static XBrush? ZeilenFarbe(BelegPosition p)
        => Hervorhebung.Von(p)?.Textfarbe is { } f ? new XSolidBrush(f) : null;

    /// <summary>Wortumbruch auf die Breite <paramref name="breite"/> [mm].</summary>
    private static List<string> Umbruch(XGraphics g, string text, XFont f, double breite)
    {
        // Paragraphs are separated after CRLF is normalised to LF, so empty paragraphs keep blank
        // lines. For example, "A\n\nB" gives "A", "", "B".
        List<string> zeilen = [];
        foreach (string absatz in text.Replace("\r\n", "\n").Split('\n'))
        {
            StringBuilder zeile = new();
            foreach (string wort in absatz.Split(' '))
            {
                string probe = zeile.Length == 0 ? wort : zeile + " " + wort;
                // A word is carried to a new line only when the current line already has text. A
                // single word wider than breite therefore stays on its own line, unbroken.
                if (zeile.Length > 0 && g.MeasureString(probe, f).Width > breite)
                {
                    zeilen.Add(zeile.ToString());
                    zeile.Clear().Append(wort);
                }
                else zeile.Clear().Append(probe);
            }
            // Runs of spaces produce empty words, which add trailing blanks. TrimEnd removes them
            // before the line is stored.
            zeilen.Add(zeile.ToString().TrimEnd());
        }
        while (zeilen.Count > 1 && zeilen[^1].Length == 0) zeilen.RemoveAt(zeilen.Count - 1);
        // Trailing blank lines have been dropped above, but at least one line always remains.
        return zeilen;
    }

    /// <summary>Verteilt die Zeilen auf Seiten (Summen-Block bleibt auf der letzten Seite).</summary>
    private static List<List<DruckZeile>> Seitenumbruch(List<DruckZeile> zeilen, double schlussHoehe)
    {
        // Splitting starts with one empty page and y at the first row.
        List<List<DruckZeile>> seiten = [[]];
        double y = YErsteZeile;

        for (int i = 0; i < zeilen.Count; i++)
        {
            DruckZeile z = zeilen[i];
            bool letzte = i == zeilen.Count - 1;
            // Each row needs its own height plus room below it. The last row needs room for the
            // closing block, and any other row needs 8 mm for the carry-forward line.
            double bedarf = z.Hoehe + (letzte ? schlussHoehe : 8);
            // A new page starts only when the current page already holds a row. A row taller than
            // a whole page is therefore placed anyway rather than looping on empty pages.
            if (y + bedarf > YInhaltEnde && seiten[^1].Count > 0)
            {
                seiten.Add([]);
                // Follow pages start 6.9 mm lower, below the carry-forward line that Inhalt draws
                // there.
                y = YErsteZeile + Zeilenabstand * 1.5;        // Folgeseiten beginnen unter der „Übertrag"-Zeile
            }
            seiten[^1].Add(z);
            y += z.Hoehe;
        }

        // If the closing block still does not fit after the final row, an empty last page is
        // added. Inhalt then draws only the carry-forward line and the closing block on it.
        if (y + schlussHoehe > YInhaltEnde && seiten[^1].Count > 0)
            seiten.Add([]);

        return seiten;
    }

    // -------------------------------------------------------------- Schlussblock

    private sealed record SchlussBlock(double Hoehe, Action<XGraphics, double> Zeichnen);

    /// <summary>
    /// This returns the closing block's height in advance and a closure that draws it. The height
    /// is estimated from the same line lists the closure later prints.
    /// </summary>
    private static SchlussBlock Schluss(BelegDruckDaten d)
    {
        Beleg b = d.Beleg;
        // Ein Lieferschein hat keine Summen – nur die Empfangsbestätigung
        if (!MitPreisen(b.Belegart)) return SchlussLieferschein();

        // The payment text, invoice note and down-payment text are wrapped here, before drawing,
        // so their line counts can go into the height.
        using var mess = XGraphics.CreateMeasureContext(new XSize(SeiteBreite, SeiteHoehe), XGraphicsUnit.Millimeter, XPageDirection.Downwards);
        var steuern = BelegRechner.Summen(b.Positionen, b.BelegRabattProzent, b.Steuerberechnung);
        // Only a purchasing credit note counts here. It gets the self-billing lines and different
        // totals labels, and no invoice note.
        bool gutschrift = b.Belegart == Belegart.GutschriftEinkauf;

        // Payment text is filled only for invoice types that are not credit notes of either kind.
        string zahlung = IstRechnung(b.Belegart) && b.Belegart is not Belegart.Gutschrift
            and not Belegart.GutschriftEinkauf
            ? ZahlungsText.Fuellen(d.ZahlungsVorlage, b) : "";   // Rechnungskorrektur: kein Zahlungstext
        List<string> zahlungZeilen = string.IsNullOrWhiteSpace(zahlung)
            ? [] : Umbruch(mess, zahlung, Kursiv, 138);

        string? hinweis = IstRechnung(b.Belegart) && !gutschrift ? d.Firma.Rechnungshinweis : null;

        List<string> steuerZeilen = [];
        // A self-billing credit note adds the legal line and, where available, the partner's tax
        // number and VAT ID, e.g. "Ihre Steuernummer …, USt-IdNr. …".
        if (gutschrift)
        {
            steuerZeilen.Add("Gutschrift im Gutschriftverfahren (§ 14 Abs. 2 Satz 2 UStG).");
            var nummern = new[] { string.IsNullOrWhiteSpace(d.Partner?.SteuerNr) ? null : "Steuernummer " + d.Partner!.SteuerNr.Trim(),
                string.IsNullOrWhiteSpace(d.Partner?.UstIdNr) ? null : "USt-IdNr. " + d.Partner!.UstIdNr.Trim() }.Where(t => t is not null);
            if (nummern.Any()) steuerZeilen.Add("Ihre " + string.Join(", ", nummern));
        }
        if (b.Steuerberechnung == Steuerfall.Pauschal24)
            steuerZeilen.Add(ERechnung.Pauschal24Hinweis(b));      // die seit dem 1. Januar 2024 zu nennende Rechtsgrundlage
        List<string> hinweisZeilen = string.IsNullOrWhiteSpace(hinweis)
            ? [] : Umbruch(mess, hinweis, Klein, 150);
        List<string> abschlagZeilen = b.Belegart == Belegart.Abschlagsrechnung
            ? Umbruch(mess, "Dies ist eine Abschlagsrechnung (§ 632a BGB bzw. § 16 VOB/B). Die endgültige Abrechnung erfolgt mit der Schlussrechnung.", Kursiv, 138)
            : [];
        // Schlussrechnung: die gerechneten Abschläge werden hier abgezogen
        List<BelegAbschlagAbzug> abzuege = b.IstSchlussrechnung ? b.Abzuege : [];

        // The lines counted are the net amount, the total, one per tax rate, two for a document
        // discount, and two per deduction plus two more when deductions exist. With one tax rate
        // and nothing else, this gives 3 lines, so 4 + 13.8 + 3 + 2 + 2 = 24.8 mm. Any line added
        // to the drawing below has to be counted here too.
        int zeilen = 2 + steuern.Steuern.Count + (steuern.Rabatt != 0 ? 2 : 0)
            + (abzuege.Count > 0 ? abzuege.Count * 2 + 2 : 0);
        double hoehe = 4 + zeilen * Zeilenabstand + 3;
        // One extra line is kept for tax cases other than Normal and Pauschal24. Payment and
        // down-payment lines count 4 mm each, and note lines count 3 mm each.
        hoehe += (b.Steuerberechnung != Steuerfall.Normal && b.Steuerberechnung != Steuerfall.Pauschal24 ? Zeilenabstand : 0)
            + steuerZeilen.Count * Zeilenabstand + zahlungZeilen.Count * 4 + 2 + hinweisZeilen.Count * 3 + 2
            + abschlagZeilen.Count * 4;

        return new SchlussBlock(hoehe, (g, y0) =>
        {
            double y = y0;
            // The closing block opens with a rule across the page from 55.8 mm to the right edge
            // of the totals.
            g.DrawLine(new XPen(XColors.Black, 0.3), 55.8, y, XGesamtRechts, y);
            y += 2;
            // The thank-you line depends on the type: offers thank for the request, purchasing
            // credit notes for the delivery, and every other type for the order.
            T(g, b.Belegart switch { Belegart.Angebot => "Vielen Dank für Ihre Anfrage.", Belegart.GutschriftEinkauf => "Vielen Dank für Ihre Lieferung.", _ => "Vielen Dank für Ihren Auftrag." }, Dankschrift, 19, y);

            // Steuer-Aufstellung
            if (steuern.Rabatt != 0)
            {
                // The positions total and the discount appear only when there is a discount. The
                // discount is shown negated so it prints as a deduction.
                SummenZeile(g, "Summe Positionen", steuern.PositionenNetto, 120, ref y, Normal);
                SummenZeile(g, "abzgl. " + b.BelegRabattProzent.ToString("0.##", De) + " % Rabatt", -steuern.Rabatt, 120, ref y, Normal);
            }
            SummenZeile(g, "Nettobetrag", steuern.Netto, 120, ref y, Fett);
            foreach (SteuerSumme st in steuern.Steuern)
                SummenZeile(g, st.Steuersatz.ToString("0.##", De) + " % MwSt. auf " + Betrag(st.Netto), st.Steuer, 120, ref y, Normal);
            g.DrawLine(new XPen(XColors.Black, 0.3), 120, y + 0.5, XGesamtRechts, y + 0.5);
            y += 1.2;
            // The gross amount is labelled by type: offer sum, credit-note amount, or total
            // amount.
            SummenZeile(g, b.Belegart == Belegart.Angebot ? "Angebotssumme"
                : gutschrift ? "Gutschriftsbetrag" : "Gesamtbetrag",
                steuern.Brutto, 120, ref y, Fett, " EUR");

            // Abschläge, Abzug und Restbetrag der Schlussrechnung
            if (abzuege.Count > 0)
            {
                // Each deduction takes 3.91 + 4.83 = 8.74 mm, within the two lines (9.2 mm)
                // reserved for it in the height.
                y += 1.5;
                foreach (BelegAbschlagAbzug a in abzuege)
                {
                    T(g, "abzgl. " + a.Bezeichnung, Normal, 85, y);
                    Rechts(g, "-" + Betrag(a.Brutto), Normal, XGesamtRechts, y);
                    y += 3.91;
                    T(g, "netto " + Betrag(a.Netto) + " + MwSt. " + Betrag(a.MwSt), Kursiv, 89, y);
                    y += 4.83;
                }
                g.DrawLine(new XPen(XColors.Black, 0.3), 120, y + 0.5, XGesamtRechts, y + 0.5);
                y += 1.2;
                // The remaining amount is the gross total minus b.AbschlaegeBrutto, taken from the
                // document rather than summed from the rows above.
                SummenZeile(g, "Restbetrag", steuern.Brutto - b.AbschlaegeBrutto, 120, ref y, Fett, " EUR");
            }

            // Steuerhinweis (Steuerfall)
            y += 3;
            // At most one tax-case sentence is printed, and only for these three cases.
            if (b.Steuerberechnung == Steuerfall.ReverseCharge)
            {
                T(g, "Steuerschuldnerschaft des Leistungsempfängers (§ 13b UStG).", Fett, 19, y);
                y += Zeilenabstand;
            }
            else if (b.Steuerberechnung == Steuerfall.Brutto)
            {
                T(g, "Alle Preise einschließlich Mehrwertsteuer.", Normal, 19, y);
                y += Zeilenabstand;
            }
            else if (b.Steuerberechnung == Steuerfall.Steuerfrei)
            {
                T(g, "Steuerfreie Leistung.", Fett, 19, y);
                y += Zeilenabstand;
            }
            // The self-billing and Pauschal24 lines follow, in bold, one line each.
            foreach (string sz in steuerZeilen) { T(g, sz, Fett, 19, y); y += Zeilenabstand; }

            // Down-payment lines come before payment lines, 4 mm apart, matching the 4 mm each
            // that the height estimate counts.
            foreach (string az in abschlagZeilen) { T(g, az, Kursiv, 55.8, y); y += 4; }
            foreach (string zz in zahlungZeilen) { T(g, zz, Kursiv, 55.8, y); y += 4; }

            y += 2;
            // The invoice note is printed last in the small font, 3 mm per line, matching its
            // share of the height.
            foreach (string hz in hinweisZeilen) { T(g, hz, Klein, XText, y); y += 3; }
        });
    }

    /// <summary>Lieferschein-Empfangsbestätigung mit Unterschriftslinien unten links.</summary>
    private static SchlussBlock SchlussLieferschein() => new(38, (g, y0) =>
    {
        // The 38 mm height is fixed rather than measured: 2 + 10 + 16 mm down to the signature
        // lines, plus the captions below them.
        double y = y0;
        // The block opens with the same rule and thank-you line as the priced closing block.
        g.DrawLine(new XPen(XColors.Black, 0.3), 55.8, y, XGesamtRechts, y);
        y += 2;
        T(g, "Vielen Dank für Ihren Auftrag.", Dankschrift, 19, y);
        y += 10;
        T(g, "Ware vollständig und in einwandfreiem Zustand erhalten:", Normal, 19, y);
        y += 16;
        var linie = new XPen(XColors.Black, 0.25);
        // There are two signature lines, one for the date on the left and one for the signature
        // from 95 mm to the right edge, each captioned 1 mm below.
        g.DrawLine(linie, 19, y, 75, y);
        g.DrawLine(linie, 95, y, XGesamtRechts, y);
        T(g, "Datum", Kursiv, 19, y + 1);
        T(g, "Unterschrift / Name in Druckbuchstaben", Kursiv, 95, y + 1);
    });

    /// <summary>
    /// Passing y by ref lets the caller keep drawing directly below each totals line, which
    /// advances it by one line.
    /// </summary>
    private static void SummenZeile(XGraphics g, string text, decimal wert, double x, ref double y, XFont f, string einheit = "")
    {
        T(g, text, f, x, y);
        Rechts(g, Betrag(wert) + einheit, f, XGesamtRechts, y);
        y += Zeilenabstand;
    }

    // -------------------------------------------------------------- Hilfsfunktionen

    private static void T(XGraphics g, string text, XFont f, double x, double y, XBrush? farbe = null)
        => g.DrawString(text, f, farbe ?? XBrushes.Black, x, y, XStringFormats.TopLeft);

    /// <summary>
    /// TopRight places the text's right edge at x, which lines up amounts and numbers by their last
    /// digit.
    /// </summary>
    private static void Rechts(XGraphics g, string text, XFont f, double rechts, double y, XBrush? farbe = null)
        => g.DrawString(text, f, farbe ?? XBrushes.Black, rechts, y, XStringFormats.TopRight);

    /// <summary>
    /// Two decimals are always shown, with thousands grouping: 1234.5 prints as "1.234,50" and −50
    /// as "-50,00".
    /// </summary>
    private static string Betrag(decimal v) => v.ToString("#,##0.00", De);

    /// <summary>Mengen wie mwD „FormatFloat('#,###,###,###.###')".</summary>
    private static string Menge(decimal v) => v.ToString("#,##0.###", De);
}
