/*
 * Renders a template of page header, position rows, closing and page footer areas as A4 PDF pages,
 * one positions area per data row of IFrxDaten. Drucken runs Ausfuehren twice: a first pass into a
 * throwaway document only counts pages, and a second pass, which knows the total, draws the real
 * output. Per row, Ausfuehren measures the positions area, breaks the page when it would reach the
 * footer, updates the report variables and then draws. The class itself serves as the expression
 * environment, so formulas see report variables, _pageno and _pagetotal before the data source.
 * Several members share one mutable state: the current page graphics, the vertical cursor _y, the
 * page counter and the row highlight, which BereichHoehe sets before anything is measured or
 * drawn.
 */
using System.Globalization;
using NorbeVio.Druck.Frx;
using NorbeVio.Druck.Vorlagen;

using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace NorbeVio.Druck.Vorlagen;

/// <summary>
/// Druckt eine Vorlage (JSON) als PDF.
///
/// <para>Seitenumbruch und Summen hängen am Ausgabebereich. Ein erster Lauf druckt in ein
/// Wegwerfdokument und liefert nur dessen Seitenzahl; erst im zweiten Lauf steht fest, wie
/// viele Seiten es gibt und ob eine Seite die letzte ist.</para></summary>
public sealed class VorlageDruck : IVfpUmgebung
{
    /// <summary>
    /// Page size in millimetres; every coordinate below is in mm because the page graphics are
    /// created with the millimetre unit.
    /// </summary>
    private const double SeiteBreite = 210;   // A4 hoch
    private const double SeiteHoehe = 297;
    /// <summary>
    /// 25.4/72, the length of one typographic point in mm; a 10 pt font becomes about 3.53 mm.
    /// </summary>
    private const double PunktInMm = 0.35277777777777775;
    /// <summary>
    /// German culture for numbers and dates, so decimals print with a comma, for example 3,50.
    /// </summary>
    private static readonly CultureInfo De = CultureInfo.GetCultureInfo("de-DE");

    private readonly Vorlage _v;
    private readonly List<VorlageElement> _elemente;
    private readonly List<VorlageVariable> _variablenListe;
    private readonly IFrxDaten _daten;
    private readonly PdfDocument _dokument;
    /// <summary>
    /// Loads the raw bytes of an image by its name; a null result means the image is missing.
    /// </summary>
    private readonly Func<string, byte[]?> _bild;
    private readonly Exemplar _exemplar;
    /// <summary>
    /// Zero in the first pass, where the total is not yet known; LetzteSeite is then never true.
    /// </summary>
    private readonly int _seitenGesamt;
    /// <summary>
    /// Image cache shared by both passes and keyed case-insensitively; a null entry records a
    /// missing image.
    /// </summary>
    private readonly Dictionary<string, XImage?> _bilder;
    private readonly Briefpapier.Zeichner? _hintergrund;
    /// <summary>
    /// Current value of every report variable, looked up without regard to case.
    /// </summary>
    private readonly Dictionary<string, object?> _variablen = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// How often Berechnen has run for each variable since its last reset; serves as n for the mean
    /// and to pick the first value for minimum and maximum.
    /// </summary>
    private readonly Dictionary<string, int> _anzahl = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// A set, so the same message raised on many rows is reported only once.
    /// </summary>
    private readonly HashSet<string> _hinweise = new();
    /// <summary>
    /// Graphics of the page being drawn; replaced by NeueSeite and disposed by Drucken after each
    /// pass.
    /// </summary>
    private XGraphics? _g;
    private int _seite;
    /// <summary>
    /// Top edge in mm of the next area to be drawn.
    /// </summary>
    private double _y;
    /// <summary>
    /// Highlight of the current data row; set by BereichHoehe and read by Schrift and TextZeichnen.
    /// </summary>
    private Hervorhebung? _hervorhebung;

    static VorlageDruck()
    {
        // Forces the static constructor of BelegPdf to run before this type is first used.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(BelegPdf).TypeHandle);
    }

    private VorlageDruck(Vorlage v, IFrxDaten daten, PdfDocument dokument,
        Func<string, byte[]?> bild, Exemplar exemplar, bool alsPdf, int seitenGesamt,
        Dictionary<string, XImage?> bilder, Briefpapier.Zeichner? hintergrund = null)
    {
        _hintergrund = hintergrund;
        _v = v;
        _daten = daten;
        _dokument = dokument;
        _bild = bild;
        _exemplar = exemplar;
        _seitenGesamt = seitenGesamt;
        _bilder = bilder;
        // Nur die Elemente, die für dieses Exemplar und diese Ausgabeart gelten.
        _elemente = v.Elemente.Where(e =>
            (e.Exemplar == ExemplarBedingung.NurOriginal ? exemplar == Exemplar.Original :
             e.Exemplar == ExemplarBedingung.NurKopie ? exemplar == Exemplar.Kopie : true)
            && (e.Ausgabe == AusgabeBedingung.NurPapier ? !alsPdf :
                e.Ausgabe == AusgabeBedingung.NurPdf ? alsPdf : true)).ToList();
        // Works on a copy, so the inserts below leave the template's own list unchanged.
        _variablenListe = v.Variablen.ToList();
        // A template without its own uebertrag gets a default one over temp_pos.ges_betrag;
        // because it and akt_zeile are both inserted at index 0, they are evaluated before the
        // template's variables, and later variables see their new values for the same row.
        if (!_variablenListe.Any(x => x.Name.Equals("uebertrag", StringComparison.OrdinalIgnoreCase)))
            _variablenListe.Insert(0, new VorlageVariable("uebertrag", "temp_pos.ges_betrag", 2, "0", false));
        // Zeilenzähler wie im FRX
        if (!_variablenListe.Any(x => x.Name.Equals("akt_zeile", StringComparison.OrdinalIgnoreCase)))
            _variablenListe.Insert(0, new VorlageVariable("akt_zeile", "0", 1, "0", false));
    }

    public static IReadOnlyCollection<string> Drucken(Vorlage vorlage, IFrxDaten daten,
        PdfDocument dokument, Func<string, byte[]?> bild, Exemplar exemplar, bool alsPdf,
        Briefpapier.Zeichner? hintergrund = null)
    {
        var bilder = new Dictionary<string, XImage?>(StringComparer.OrdinalIgnoreCase);
        int gesamt;
        // Throwaway document: its only use is its page count after a full pass.
        using (var vorlauf = new PdfDocument())
        {
            // No background in the counting pass, and a page total of 0, so nothing may depend on
            // the last page here.
            var ersterLauf = new VorlageDruck(vorlage, daten, vorlauf, bild, exemplar, alsPdf, 0, bilder);
            // The last page's graphics stays open after Ausfuehren, so it is disposed here, even
            // when printing fails.
            try { ersterLauf.Ausfuehren(); } finally { ersterLauf._g?.Dispose(); }
            gesamt = vorlauf.PageCount;
        }
        // Same image cache as the first pass, so every image is loaded and decoded only once.
        var druck = new VorlageDruck(vorlage, daten, dokument, bild, exemplar, alsPdf, gesamt, bilder, hintergrund);
        try { druck.Ausfuehren(); } finally { druck._g?.Dispose(); }
        // Only the second pass's messages are returned; those of the counting pass are dropped
        // with it.
        return druck._hinweise;
    }

    /// <summary>Obere Kante des Seitenfußes.</summary>
    private double FussOben => SeiteHoehe - _v.RandUnten - _v.Hoehe(BereichArt.Seitenfuss);

    private void Ausfuehren()
    {
        // Counters, sums and means start at 0; every other variable starts with its evaluated
        // start value, or null.
        foreach (var v in _variablenListe) Zuruecksetzen(v);
        // The first record is selected before the first page header, so header fields and start
        // values see the first row.
        if (_daten.AnzahlZeilen > 0) _daten.Gehe(0);
        NeueSeite();
        for (int i = 0; i < _daten.AnzahlZeilen; i++)
        {
            _daten.Gehe(i);
            double hoehe = BereichHoehe(BereichArt.Positionen);
            // The 0.01 mm tolerance absorbs rounding, so an area that fits exactly does not force
            // a break.
            if (_y + hoehe > FussOben + 0.01)                 // reale Höhe, nicht nur die Planung
            {
                // Der Seitenfuß zeigt noch den Datensatz der zuletzt gedruckten Zeile.
                if (i > 0) _daten.Gehe(i - 1);
                SeiteAbschliessen();
                // Returns to the row about to be printed, so the per-page resets and the new page
                // header see it.
                _daten.Gehe(i);
                foreach (var v in _variablenListe.Where(v => v.JeSeite)) Zuruecksetzen(v);
                NeueSeite();
            }
            // Variables are updated after any page break and before drawing, so the footer of the
            // old page holds totals without the moved row, while the row itself sees the updated
            // values.
            Berechnen();
            BereichDrucken(BereichArt.Positionen);
        }
        if (_v.Bereich(BereichArt.Abschluss) is not null)
        {
            // The closing area moves whole to a new page when it would reach the footer.
            if (_y + BereichHoehe(BereichArt.Abschluss) > FussOben + 0.01)   // passt der Abschluss nicht mehr auf die Seite...
            {
                SeiteAbschliessen();
                NeueSeite();                                                 // ...neue Seite, erst dann seine Summen
            }
            BereichDrucken(BereichArt.Abschluss);
        }
        // The last page gets its footer too, positioned at the footer top as on every other page.
        SeiteAbschliessen();
    }

    private void NeueSeite()
    {
        // The previous page's graphics are released before the next page is started.
        _g?.Dispose();
        var seite = _dokument.AddPage();
        seite.Width = XUnit.FromMillimeter(SeiteBreite);
        seite.Height = XUnit.FromMillimeter(SeiteHoehe);
        _g = XGraphics.FromPdfPage(seite, XGraphicsUnit.Millimeter);
        // The counter rises before the background and the header are drawn, so both see the new
        // page number.
        _seite++;
        _hintergrund?.Zeichnen(_g, _seite);     // Briefpapier unter dem Text
        _y = _v.RandOben;
        BereichDrucken(BereichArt.Seitenkopf);
    }

    private void SeiteAbschliessen()
    {
        // The footer is always anchored at its fixed position, wherever the content ended.
        _y = FussOben;
        BereichDrucken(BereichArt.Seitenfuss);
    }

    /// <summary>
    /// Example: with 3 pages in total, only page 3 counts as last; in the counting pass, none does.
    /// </summary>
    private bool LetzteSeite => _seitenGesamt > 0 && _seite >= _seitenGesamt;

    private void Zuruecksetzen(VorlageVariable v)
    {
        _anzahl[v.Name] = 0;
        // A failing start expression is reported through Sicher and leaves the variable null.
        _variablen[v.Name] = v.Summenart is 1 or 2 or 3
            ? decimal.Zero
            : (v.Startwert.Length > 0 ? Sicher(() => VfpAusdruck.Auswerten(v.Startwert, this), v.Startwert) : null);
    }

    private void Berechnen()
    {
        foreach (var v in _variablenListe)
        {
            // Each variable's formula is evaluated once per row; an error yields null and a
            // message.
            var wert = Sicher(() => VfpAusdruck.Auswerten(v.Formel, this), v.Formel);
            var alt = _variablen.GetValueOrDefault(v.Name);
            // Stores the incremented count and also keeps it as n for the mean below.
            int n = _anzahl[v.Name] = _anzahl.GetValueOrDefault(v.Name) + 1;
            // Running mean example: old mean 10, new value 16, n = 2 gives 10 + (16 − 10) / 2 =
            // 13. For minimum and maximum, a comparison that is not true keeps the old value.
            _variablen[v.Name] = v.Summenart switch
            {
                1 => VfpAusdruck.Zahl(alt) + 1,                                       // Anzahl
                2 => VfpAusdruck.Zahl(alt) + VfpAusdruck.Zahl(wert),                  // Summe
                3 => VfpAusdruck.Zahl(alt) + (VfpAusdruck.Zahl(wert) - VfpAusdruck.Zahl(alt)) / n,  // Mittelwert
                4 => n == 1 || VfpAusdruck.Vergleichen("<", wert, alt) is true ? wert : alt,        // Minimum
                5 => n == 1 || VfpAusdruck.Vergleichen(">", wert, alt) is true ? wert : alt,        // Maximum
                _ => wert,
            };
        }
    }

    // ===================================================================
    //  IVfpUmgebung
    // ===================================================================
    object? IVfpUmgebung.Feld(string alias, string feld, out bool gefunden)
        => _daten.Feld(alias, feld, out gefunden);

    object? IVfpUmgebung.Variable(string name, out bool gefunden)
    {
        // Report variables win over page numbers and data-source variables of the same name.
        if (_variablen.TryGetValue(name, out var v)) { gefunden = true; return v; }
        gefunden = true;
        if (name.Equals("_pageno", StringComparison.OrdinalIgnoreCase)) return (decimal)_seite;
        // Math.Max makes _pagetotal in the counting pass equal the current page, for example 2 on
        // page 2.
        if (name.Equals("_pagetotal", StringComparison.OrdinalIgnoreCase)) return (decimal)Math.Max(_seitenGesamt, _seite);
        // Only here can gefunden become false, as the data source decides.
        return _daten.Variable(name, out gefunden);
    }

    bool IVfpUmgebung.Seek(object? schluessel, string alias, string tag) => _daten.Seek(schluessel, alias, tag);

    /// <summary>Ein Lese- oder Ausdrucksfehler gilt für das ganze Feld/den ganzen Ausdruck:
    /// er wird gemeldet, das Feld bleibt leer – nicht der Druck.</summary>
    private T? Sicher<T>(Func<T?> f, string ausdruck)
    {
        // Only VfpFehler is caught; any other exception stops the print. The default is null for
        // values and false for conditions.
        try { return f(); }
        catch (VfpFehler ex) { _hinweise.Add(ex.Message + " – „" + Kurz(ausdruck) + "“"); return default; }
    }

    private static string Kurz(string s)
    {
        s = s.Replace("\r", " ").Replace("\n", " ").Trim();
        // Line breaks become spaces, and the text is capped at 80 characters plus an ellipsis.
        return s.Length <= 80 ? s : s[..80] + "…";
    }

    // ===================================================================
    //  Text
    // ===================================================================
    private object? Feldwert(string schluessel)
    {
        // Exemplar is a built-in field that needs no field definition.
        if (schluessel.Equals("Exemplar", StringComparison.OrdinalIgnoreCase))
            return _exemplar == Exemplar.Original ? "Original" : "Kopie";
        var f = VorlageFelder.Finden(schluessel);
        // An unknown field name is reported and prints as empty.
        if (f is null) { _hinweise.Add("Unbekanntes Feld {" + schluessel + "}"); return null; }
        return Sicher(() => VfpAusdruck.Auswerten(f.Ausdruck, this), f.Ausdruck);
    }

    /// <summary>{Feld} bzw. {Feld:Format} → Wert; {{ und }} stehen für die Klammern selbst.</summary>
    public string Einsetzen(string inhalt)
    {
        // Text without braces is returned unchanged, without any scan.
        if (inhalt.IndexOfAny(['{', '}']) < 0) return inhalt;
        var sb = new System.Text.StringBuilder();
        for (int i = 0; i < inhalt.Length; i++)
        {
            char c = inhalt[i];
            if (c == '{' && i + 1 < inhalt.Length && inhalt[i + 1] == '{') { sb.Append('{'); i++; continue; }
            if (c == '}' && i + 1 < inhalt.Length && inhalt[i + 1] == '}') { sb.Append('}'); i++; continue; }
            // A single closing brace is copied as it stands.
            if (c != '{') { sb.Append(c); continue; }
            int zu = inhalt.IndexOf('}', i + 1);
            // An opening brace with no closing brace is kept literally along with the rest of the
            // text.
            if (zu < 0) { sb.Append(inhalt[i..]); break; }
            string innen = inhalt[(i + 1)..zu];
            int doppelpunkt = innen.IndexOf(':');
            string schluessel = doppelpunkt < 0 ? innen : innen[..doppelpunkt];
            // nach dem Doppelpunkt ein eigenes Format, sonst das Format des Feldes
            string? format = doppelpunkt < 0 ? null : innen[(doppelpunkt + 1)..];
            // Example: "{{Nr}} {Menge:0.00}" with Menge 3.5 gives "{Nr} 3,50".
            sb.Append(Formatieren(Feldwert(schluessel), format ?? VorlageFelder.Finden(schluessel)?.Format));
            i = zu;
        }
        return sb.ToString();
    }

    public static string Formatieren(object? wert, string? format)
    {
        try
        {
            // Without a format, 12 prints as "12", 12.5 as "12,50" and 1.23456 as "1,2346". An
            // empty date prints nothing, and other values lose trailing spaces.
            return wert switch
            {
                null => "",
                decimal d => string.IsNullOrEmpty(format) ? d.ToString(d == decimal.Truncate(d) ? "0" : "0.00##", De) : d.ToString(format, De),
                DateTime t => t == default ? "" : t.ToString(string.IsNullOrEmpty(format) ? "dd.MM.yyyy" : format, De),
                bool b => b ? "ja" : "nein",
                _ => wert.ToString()?.TrimEnd() ?? "",
            };
        }
        catch (FormatException)
        {
            // ungültiges Format: Wert unformatiert ausgeben
            return Convert.ToString(wert, De) ?? "";
        }
    }

    /// <summary>„Nur wenn nicht leer": Null, leere Zeichenkette, 0, .F. und ein leeres Datum
    /// gelten als leer.</summary>
    private static bool HatWert(object? wert) => wert switch
    {
        null => false,
        decimal d => d != decimal.Zero,
        string s => s.Trim().Length > 0,
        bool b => b,
        DateTime t => t != default,
        _ => true,
    };

    private bool Sichtbar(VorlageElement e)
    {
        // Three checks in order: the page rule, then the NurWenn field, then the formula
        // condition.
        bool seite = e.Seite switch
        {
            SeitenBedingung.NurErsteSeite => _seite == 1,
            SeitenBedingung.NichtErsteSeite => _seite > 1,
            SeitenBedingung.NurLetzteSeite => LetzteSeite,
            SeitenBedingung.NichtLetzteSeite => !LetzteSeite,
            _ => true,
        };
        if (!seite) return false;
        if (!string.IsNullOrWhiteSpace(e.NurWenn) && !HatWert(Feldwert(e.NurWenn))) return false;
        // A formula condition that fails to evaluate hides the element, because Sicher returns
        // false.
        return string.IsNullOrWhiteSpace(e.FormelBedingung)
            || Sicher(() => VfpAusdruck.Bedingung(e.FormelBedingung, this), e.FormelBedingung);
    }

    private string Text(VorlageElement e)
    {
        // A formula takes precedence over the placeholder content and is shaped by its own format
        // string.
        if (!string.IsNullOrEmpty(e.Formel))
            return VfpFormat.Transform(Sicher(() => VfpAusdruck.Auswerten(e.Formel, this), e.Formel), e.FormelFormat ?? "");
        return Einsetzen(e.Inhalt);
    }

    // ===================================================================
    //  Zeichnen
    // ===================================================================
    /// <summary>Wie hoch der Bereich reicht: mindestens die Planhöhe, bei mehrzeiligem Text
    /// aber nach unten. Sonst greift der Seitenumbruch vor dem echten Platzbedarf.</summary>
    private double BereichHoehe(BereichArt art)
    {
        // Must run before Lage, because measuring text uses the row's highlight font.
        _hervorhebung = art == BereichArt.Positionen ? _daten.AktuelleHervorhebung : null;
        double hoehe = _v.Hoehe(art);
        // Example: a plan height of 6 mm and a multi-line text at Y 1 that grows to 9 mm give an
        // area height of 10 mm.
        foreach (var (e, versatz, hoeheRahmen) in Lage(art))
            if (e.Mehrzeilig || versatz > 0)
                hoehe = Math.Max(hoehe, e.Y + hoeheRahmen + versatz);
        return hoehe;
    }

    /// <summary>Versatz je Element (in mm nach unten): wächst ein mehrzeiliger Text über seine
    /// Planhöhe hinaus, rücken die Elemente unterhalb davon um den Überhang mit.</summary>
    private List<(VorlageElement E, double Versatz, double Hoehe)> Lage(BereichArt art)
    {
        // Only visible elements take part, so hidden elements neither take space nor push others
        // down.
        var elemente = _elemente.Where(e => e.Bereich == art && Sichtbar(e)).ToList();
        // tatsächliche Höhe: mehrzeiliger Text so hoch wie seine Zeilen
        var hoehen = elemente.ToDictionary(e => e, e => e.Mehrzeilig && e.Art == ElementArt.Text
            ? Math.Max(e.Hoehe, Zeilen(Text(e), Schrift(e), e).Count * Zeilenhoehe(e))
            : e.Hoehe);
        var versatz = new Dictionary<VorlageElement, double>();
        // Elements are processed top to bottom. Each one's shift is the largest shift plus
        // overhang among the elements already processed whose planned bottom it lies below.
        // Example: A at Y 0, planned 5 but measured 12, shifts everything from Y 5 down by 7 mm.
        foreach (var e in elemente.OrderBy(e => e.Y))
            versatz[e] = elemente.Where(w => !ReferenceEquals(w, e) && versatz.ContainsKey(w)
                    && e.Y >= w.Y + w.Hoehe - 0.01)      // unterhalb seiner Unterkante
                .Select(w => versatz[w] + hoehen[w] - w.Hoehe).DefaultIfEmpty(0).Max();
        return elemente.Select(e => (E: e, Versatz: versatz[e], Hoehe: hoehen[e])).ToList();
    }

    private void BereichDrucken(BereichArt art)
    {
        // An area the template lacks draws nothing and leaves _y unchanged.
        if (_v.Bereich(art) is null) return;
        var g = _g!;
        // Measured before drawing; _y advances by this height once all elements are drawn.
        double bereichshoehe = BereichHoehe(art);
        foreach (var (e, versatz, _) in Lage(art))
        {
            double x = _v.RandLinks + e.X;
            double y = _y + e.Y + versatz;
            switch (e.Art)
            {
                case ElementArt.Text:
                    TextZeichnen(g, e, x, y, Text(e));
                    break;
                case ElementArt.Linie:
                    var stift = Stift(e);
                    if (stift is not null)
                    {
                        // The larger side decides the direction: a line at least as wide as it is
                        // high is drawn horizontally.
                        if (e.Breite >= e.Hoehe) g.DrawLine(stift, x, y, x + e.Breite, y);
                        else g.DrawLine(stift, x, y, x, y + e.Hoehe);
                    }
                    break;
                case ElementArt.Rahmen:
                    var rahmenStift = Stift(e);
                    XBrush? fuellung = Farbe(e.Fuellung) is { } f ? new XSolidBrush(f) : null;
                    if (rahmenStift is not null || fuellung is not null)
                    {
                        // The rounding, clamped to 0–99, scales half the shorter side; a 40×20
                        // frame with rounding 99 gets a radius of 10 mm, and a radius of 0.2 mm or
                        // less draws square corners.
                        double r = Math.Min(e.Breite, e.Hoehe) / 2 * Math.Clamp(e.Rundung, 0, 99) / 99;
                        if (r > 0.2) g.DrawRoundedRectangle(rahmenStift, fuellung, x, y, e.Breite, e.Hoehe, r * 2, r * 2);
                        else g.DrawRectangle(rahmenStift, fuellung, x, y, e.Breite, e.Hoehe);
                    }
                    break;
                case ElementArt.Bild:
                    BildZeichnen(g, e, x, y);
                    break;
            }
        }
        _y += bereichshoehe;
    }

    private XFont Schrift(VorlageElement e)
    {
        var stil = XFontStyleEx.Regular;
        if (e.Fett) stil |= XFontStyleEx.Bold;
        if (e.Kursiv) stil |= XFontStyleEx.Italic;
        if (e.Unterstrichen) stil |= XFontStyleEx.Underline;
        // Arial is used when no font is set, and the size is at least 1 pt before conversion to
        // mm.
        string name = string.IsNullOrWhiteSpace(e.Schrift) ? "Arial" : e.Schrift;
        double punkte = Math.Max(1, e.Groesse) * PunktInMm;
        // A row highlight may supply its own font instead of the element's.
        return _hervorhebung?.Schrift(name, punkte, stil) ?? new XFont(name, punkte, stil);
    }

    /// <summary>
    /// The line pitch is 1.16 × the font size; for 10 pt this is about 4.09 mm.
    /// </summary>
    private static double Zeilenhoehe(VorlageElement e) => e.Groesse * PunktInMm * 1.16;

    private void TextZeichnen(XGraphics g, VorlageElement e, double x, double y, string text)
    {
        if (text.Length == 0) return;
        var schrift = Schrift(e);
        // Colour precedence: highlight colour, then element colour, then black.
        var pinsel = new XSolidBrush(_hervorhebung?.Textfarbe ?? Farbe(e.Farbe) ?? XColors.Black);
        var zeilen = Zeilen(text, schrift, e);
        double hoehe = Zeilenhoehe(e);
        var format = e.Ausrichtung switch
        {
            Ausrichtung.Rechts => XStringFormats.TopRight,
            Ausrichtung.Zentriert => XStringFormats.TopCenter,
            _ => XStringFormats.TopLeft,
        };
        // Each line gets its own box one line high; a width of at least 0.1 mm keeps the box
        // valid.
        for (int i = 0; i < zeilen.Count; i++)
            g.DrawString(zeilen[i], schrift, pinsel,
                new XRect(x, y + i * hoehe, Math.Max(e.Breite, 0.1), hoehe), format);
    }

    private List<string> Zeilen(string text, XFont schrift, VorlageElement e)
    {
        var g = _g!;
        var ergebnis = new List<string>();
        // All line-break styles are normalised, so every paragraph starts a new line.
        foreach (var abschnitt in text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
        {
            // Single-line text keeps one line per paragraph, optionally cut to the width.
            if (!e.Mehrzeilig) { ergebnis.Add(e.Abschneiden ? Kuerzen(g, abschnitt.TrimEnd(), schrift, e.Breite) : abschnitt); continue; }
            var zeile = "";
            foreach (var wort in abschnitt.Split(' '))
            {
                string vorschlag = zeile.Length == 0 ? wort : zeile + " " + wort;
                // A word wider than the box still stays on its own line, because a break happens
                // only when the line already holds text.
                if (zeile.Length > 0 && g.MeasureString(vorschlag, schrift).Width > e.Breite)
                { ergebnis.Add(zeile); zeile = wort; }
                else zeile = vorschlag;
            }
            ergebnis.Add(zeile);
        }
        return ergebnis;
    }

    /// <summary>Abschneiden ohne „…": im FRX wird nur soviel gezeigt, wie passt.
    /// 0,3 mm Toleranz: ein Text, der nur knapp übersteht, wird nicht abgeschnitten.</summary>
    private static string Kuerzen(XGraphics g, string text, XFont schrift, double breite)
    {
        // A width of 0 or less disables cutting; otherwise characters are dropped from the end
        // until the text fits, which can leave it empty.
        if (breite <= 0 || g.MeasureString(text, schrift).Width <= breite + 0.3) return text;
        int n = text.Length;
        while (n > 0 && g.MeasureString(text[..n], schrift).Width > breite + 0.3) n--;
        return text[..n];
    }

    // --- Stift und Farbe -----------------------------------------------
    private static XPen? Stift(VorlageElement e)
        => e.Strich > 0 ? new XPen(Farbe(e.Farbe) ?? XColors.Black, e.Strich) : null;

    /// <summary>"RRGGBB" → Farbe; ungültig/leer → null.</summary>
    public static XColor? Farbe(string? hex)
    {
        if (string.IsNullOrWhiteSpace(hex)) return null;
        string h = hex.Trim().TrimStart('#');
        // Example: "#FF8000" gives red 255, green 128, blue 0; anything that is not exactly six
        // hex digits gives null.
        return h.Length == 6 && int.TryParse(h, System.Globalization.NumberStyles.HexNumber,
                System.Globalization.CultureInfo.InvariantCulture, out int rgb)
            ? XColor.FromArgb((rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF)
            : null;
    }

    private void BildZeichnen(XGraphics g, VorlageElement e, double x, double y)
    {
        if (string.IsNullOrWhiteSpace(e.Bild)) return;
        if (!_bilder.TryGetValue(e.Bild, out var bild))
        {
            var daten = _bild(e.Bild);
            // Missing images are also cached as null, so they are requested only once; each pass
            // reports them below.
            bild = daten is null ? null : XImage.FromStream(new MemoryStream(BildDaten.FuerPdf(daten)));
            _bilder[e.Bild] = bild;
        }
        // Reported on every pass that draws it; the set keeps a single entry.
        if (bild is null) { _hinweise.Add("Bild „" + e.Bild + "“ nicht vorhanden"); return; }
        // Natural size in mm from pixels and resolution: 600 px at 300 dpi gives 50.8 mm.
        double natB = bild.PixelWidth / bild.HorizontalResolution * 25.4;
        double natH = bild.PixelHeight / bild.VerticalResolution * 25.4;
        // When the resolution gives no usable size, the image is stretched to the frame whatever
        // the mode.
        if (e.BildModus == BildModus.Strecken || natB <= 0 || natH <= 0)
        {
            g.DrawImage(bild, x, y, e.Breite, e.Hoehe);
            return;
        }
        if (e.BildModus == BildModus.Einpassen)
        {
            // Keeps the aspect ratio: 50.8×25.4 mm fitted into 40×40 mm uses factor 0.787 and
            // gives about 40×20 mm.
            double faktor = Math.Min(e.Breite / natB, e.Hoehe / natH);
            g.DrawImage(bild, x, y, natB * faktor, natH * faktor);
            return;
        }
        // Zuschneiden: natürliche Größe, auf den Rahmen begrenzt
        var alt = g.Save();
        g.IntersectClip(new XRect(x, y, e.Breite, e.Hoehe));
        g.DrawImage(bild, x, y, natB, natH);
        g.Restore(alt);
    }
}
