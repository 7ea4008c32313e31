/*
 * Lays out an evaluated report on A4 pages measured in millimetres, walking the data source one
 * row at a time. For each row it first handles group changes (footers of the groups that ended,
 * then the new headers). It then breaks the page if the detail band would reach the page footer,
 * updates the report variables and draws the detail band. A vertical cursor `_y`, the graphics of
 * the current page and the data source's row cursor are shared by all steps: bands draw at `_y`
 * and advance it, and footers move the row back temporarily so they show the previous row.
 * Expressions are evaluated against this class as their environment, and evaluation errors are
 * collected as notes instead of being thrown.
 */
using System.Runtime.CompilerServices;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace NorbeVio.Druck.Frx;

/// <summary>
/// Zeichnet einen ausgewerteten Bericht auf eine PDF-Seite.  Bänder werden der Reihe nach untereinander
/// gestapelt, Kopf- und Fußbänder wiederholen sich je Seite, Gruppenwechsel lösen die zugehörigen Bänder aus.
/// Nicht auswertbare Ausdrücke und fehlende Bilder werden als Hinweise gemeldet (vgl. <see cref="Hinweise" />).
/// </summary>
public sealed class FrxDruck : IVfpUmgebung
{
    /// <summary>
    /// Page size is in millimetres because every page's graphics use millimetre units; `PunktInMm`
    /// converts typographic points, e.g. 10 pt × 25.4 / 72 ≈ 3.53 mm.
    /// </summary>
    private const double SeiteBreite = 210, SeiteHoehe = 297, PunktInMm = 25.4 / 72;

    private readonly FrxBericht _bericht;
    private readonly IFrxDaten _daten;
    private readonly PdfDocument _dokument;
    private readonly Func<string, byte[]?>? _bild;
    /// <summary>
    /// Margins in millimetres; `_links` and `_oben` offset every element, `_unten` lifts the page
    /// footer off the bottom edge.
    /// </summary>
    private readonly double _links, _oben, _unten;
    private readonly Briefpapier.Zeichner? _hintergrund;

    static FrxDruck()
    {
        // Forces the static initializer of `BelegPdf` to run before any report is printed.
        RuntimeHelpers.RunClassConstructor(typeof(BelegPdf).TypeHandle);
    }
    /// <summary>
    /// Current values of the report variables, matched case-insensitively; lookups check this
    /// before the page number and before data-source variables.
    /// </summary>
    private readonly Dictionary<string, object?> _variablen = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Number of `Berechnen` calls per variable since its last reset; serves as n for running
    /// averages.
    /// </summary>
    private readonly Dictionary<string, int> _anzahl = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Loaded images by source, including null for missing ones, so each source is fetched and
    /// reported at most once.
    /// </summary>
    private readonly Dictionary<string, XImage?> _bilder = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// A set, so the same message is reported only once however often it occurs.
    /// </summary>
    private readonly HashSet<string> _hinweise = new();
    /// <summary>
    /// Graphics of the current page; null until the first `NeueSeite`, and replaced on every page.
    /// </summary>
    private XGraphics _g = null!;
    private int _seite;
    /// <summary>
    /// Top of the next band, in millimetres from the top edge of the page.
    /// </summary>
    private double _y;
    /// <summary>
    /// Row highlighting, set by `BandHoehe` and only for detail bands; `Schrift` and `Text` use it,
    /// so measuring and drawing pick the same font.
    /// </summary>
    private Hervorhebung? _hervorhebung;

    private FrxDruck(FrxBericht bericht, IFrxDaten daten, PdfDocument dokument, Func<string, byte[]?>? bild,
        double links, double oben, double unten, Briefpapier.Zeichner? hintergrund)
    {
        _bericht = bericht;
        _daten = daten;
        _dokument = dokument;
        _bild = bild;
        _links = links;
        _oben = oben;
        _unten = unten;
        _hintergrund = hintergrund;
    }

    /// <summary>Druckt den Bericht je Ausgabezeile der Datenquelle auf zugefügte Seiten des Dokuments.</summary>
    public static IReadOnlyCollection<string> Drucken(FrxBericht bericht, IFrxDaten daten, PdfDocument dokument, Func<string, byte[]?>? bild,
        double links = 4, double oben = 4, double unten = 4, Briefpapier.Zeichner? hintergrund = null)
    {
        FrxDruck d = new(bericht, daten, dokument, bild, links, oben, unten, hintergrund);
        // The finally disposes the last page's graphics even when printing throws; `_g` is still
        // null if the failure comes before the first page.
        try
        {
            d.Ausfuehren();
        }
        finally
        {
            d._g?.Dispose();
        }
        return d.Hinweise;
    }

    /// <summary>Das Band der angegebenen Bandart, sofern der Bericht eines enthält.</summary>
    private FrxBand? Band(FrxBandArt art)
    {
        return _bericht.Band(art);
    }

    /// <summary>
    /// Top edge of the page footer. For example, a bottom margin of 4 and a footer 20 high give 297
    /// − 4 − 20 = 273 mm; with no footer it is 293 mm.
    /// </summary>
    private double FussOben => SeiteHoehe - _unten - (Band(FrxBandArt.Seitenfuss)?.Hoehe ?? 0);

    /// <summary>Die Meldungen über Ausdrücke, die der Umgebung unbekannt sind.</summary>
    public IReadOnlyCollection<string> Hinweise => _hinweise;

    private void Ausfuehren()
    {
        foreach (FrxVariable v in _bericht.Variablen)
            Zuruecksetzen(v);
        List<FrxBand> gruppenKoepfe = _bericht.Baender.Where(b => b.Art == FrxBandArt.Gruppenkopf).ToList();
        List<FrxBand> gruppenFuesse = _bericht.Baender.Where(b => b.Art == FrxBandArt.Gruppenfuss).ToList();
        // One group per group header. Level i uses the report's i-th group expression when it is
        // non-empty, otherwise the header band's own expression.
        List<string> gruppen = Enumerable.Range(0, gruppenKoepfe.Count).Select(i =>
        {
            string? ausdruck = _bericht.Gruppen.ElementAtOrDefault(i);
            return string.IsNullOrEmpty(ausdruck) ? gruppenKoepfe[i].Ausdruck : ausdruck;
        }).ToList();
        // Values of each group level at the last change, compared against every new row.
        object?[] letzte = new object?[gruppen.Count];
        // Finds the outermost level whose value changed. It prints the footers from the innermost
        // level down to that level, then records new values, resets that level's variables and
        // prints the headers from that level inward. With groups A and B, a change of B alone
        // gives footer B, header B; a change of A gives footer B, footer A, header A, header B. On
        // the first row every header is printed.
        void gruppenWechseln(bool erste, int zeile)
        {
            for (int i = 0; i < gruppen.Count; i++)
            {
                object? wert = Sicher(() => VfpAusdruck.Auswerten(gruppen[i], this), gruppen[i]);
                if (erste || !Equals(wert, letzte[i]))
                {
                    if (!erste)
                    {
                        // Footers are evaluated against the previous row, the last row of the
                        // ended group, before the cursor returns to the current row.
                        if (zeile > 0)
                            _daten.Gehe(zeile - 1);
                        for (int j = gruppen.Count - 1; j >= i; j--)
                            if (j < gruppenFuesse.Count)
                                BandMitPlatz(gruppenFuesse[j]);
                        _daten.Gehe(zeile);
                    }
                    for (int j = i; j < gruppen.Count; j++)
                    {
                        letzte[j] = Sicher(() => VfpAusdruck.Auswerten(gruppen[j], this), gruppen[j]);
                        // Variables with reset code 5 + j restart at the header of group level j.
                        foreach (FrxVariable v in _bericht.Variablen.Where(v => v.Zuruecksetzen == 5 + j))
                            Zuruecksetzen(v);
                        BandMitPlatz(gruppenKoepfe[j]);
                    }
                    return;
                }
            }
        }

        // The cursor is on the first row before the first page, so title and page header can read
        // its fields.
        if (_daten.AnzahlZeilen > 0)
            _daten.Gehe(0);
        NeueSeite(true);
        FrxBand? detail = Band(FrxBandArt.Detail);
        for (int zeile = 0; zeile < _daten.AnzahlZeilen; zeile++)
        {
            _daten.Gehe(zeile);
            gruppenWechseln(zeile == 0, zeile);
            // Passt das Detailband nicht mehr auf die Seite, beginnt eine neue Seite.
            double detailHoehe = detail is null ? 0 : BandHoehe(detail);
            // The page footer is drawn while the previous row is current; the callback restores
            // the current row before page variables reset and the new page's headers print.
            if (_y + detailHoehe > FussOben + 1e-2)
            {
                if (zeile > 0)
                    _daten.Gehe(zeile - 1);
                Seitenwechsel(() => _daten.Gehe(zeile));
                gruppenWechseln(false, zeile);
            }
            // Variables are updated before the detail band is drawn, so the band shows totals that
            // include the current row.
            Berechnen();
            if (detail is not null)
                BandDrucken(detail);
        }
        // After the last row, all group footers close from innermost to outermost, then the
        // summary band and the final page footer follow. With no rows these footers and the
        // summary still print once on the first page.
        for (int i = gruppenFuesse.Count - 1; i >= 0; i--)
            BandMitPlatz(gruppenFuesse[i]);
        FrxBand? zusammenfassung = Band(FrxBandArt.Zusammenfassung);
        if (zusammenfassung is not null)
            BandMitPlatz(zusammenfassung);
        SeiteAbschliessen();
    }

    /// <summary>Druckt ein Band; reicht der Platz auf der Seite nicht, beginnt zuvor eine neue Seite.</summary>
    private void BandMitPlatz(FrxBand band)
    {
        // The 0.01 mm tolerance keeps rounding from forcing a page break when a band fits exactly.
        if (_y + BandHoehe(band) > FussOben + 1e-2)
            Seitenwechsel(null);
        BandDrucken(band);
    }

    private void NeueSeite(bool erste)
    {
        // The previous page's graphics must be released before drawing on the next page.
        _g?.Dispose();
        PdfPage seite = _dokument.AddPage();
        seite.Width = XUnit.FromMillimeter(SeiteBreite);
        seite.Height = XUnit.FromMillimeter(SeiteHoehe);
        _g = XGraphics.FromPdfPage(seite, XGraphicsUnit.Millimeter);
        // The counter is raised before the background and headers are drawn, so both see the
        // 1-based number of this page.
        _seite++;
        _hintergrund?.Zeichnen(_g, _seite);
        _y = _oben;
        // The title is printed only on the first page, above the page header; the column header
        // comes last.
        if (erste && Band(FrxBandArt.Titel) is { } titel)
            BandDrucken(titel);
        if (Band(FrxBandArt.Seitenkopf) is { } kopf)
            BandDrucken(kopf);
        if (Band(FrxBandArt.Spaltenkopf) is { } spaltenKopf)
            BandDrucken(spaltenKopf);
    }

    private void Seitenwechsel(Action? nachSeitenfuss = null)
    {
        SeiteAbschliessen();
        nachSeitenfuss?.Invoke();
        // Page variables (reset code 2) are reset only after the old page's footer is drawn, so
        // that footer still shows the page totals.
        foreach (FrxVariable v in _bericht.Variablen.Where(v => v.Zuruecksetzen == 2))
            Zuruecksetzen(v);
        NeueSeite(false);
    }

    private void SeiteAbschliessen()
    {
        // The column footer follows directly under the last band; the page footer is pinned at
        // `FussOben` regardless of `_y`.
        if (Band(FrxBandArt.Spaltenfuss) is { } spaltenFuss)
            BandDrucken(spaltenFuss);
        if (Band(FrxBandArt.Seitenfuss) is { } fuss)
        {
            _y = FussOben;
            BandDrucken(fuss);
        }
    }

    private void Zuruecksetzen(FrxVariable v)
    {
        _anzahl[v.Name] = 0;
        // Count, sum and average variables start at decimal 0. Others take their evaluated start
        // value, or null when no start value is set.
        _variablen[v.Name] = v.Summenart is 1 or 2 or 3 ? 0m : v.Startwert.Length > 0 ? Sicher(() => VfpAusdruck.Auswerten(v.Startwert, this), v.Startwert) : null;
    }

    private void Berechnen()
    {
        foreach (FrxVariable v in _bericht.Variablen)
        {
            // The expression is evaluated even for counters, so its errors are still reported.
            object? wert = Sicher(() => VfpAusdruck.Auswerten(v.Ausdruck, this), v.Ausdruck);
            object? alt = _variablen.GetValueOrDefault(v.Name);
            int n = _anzahl[v.Name] = _anzahl.GetValueOrDefault(v.Name) + 1;
            // The types build running values: 1 counts rows, 2 sums, 3 keeps a running mean, 4
            // keeps the minimum, 5 the maximum, and others take the latest value. Mean example:
            // old 10, new 16, n = 2 gives 10 + (16 − 10) / 2 = 13. For min and max, the first
            // value after a reset is taken as is, and a comparison that is not true keeps the old
            // value.
            _variablen[v.Name] = v.Summenart switch
            {
                1 => VfpAusdruck.Zahl(alt) + 1m,
                2 => VfpAusdruck.Zahl(alt) + VfpAusdruck.Zahl(wert),
                3 => VfpAusdruck.Zahl(alt) + (VfpAusdruck.Zahl(wert) - VfpAusdruck.Zahl(alt)) / n,
                4 => n == 1 || Equals(VfpAusdruck.Vergleichen("<", wert, alt), true) ? wert : alt,
                5 => n == 1 || Equals(VfpAusdruck.Vergleichen(">", wert, alt), true) ? wert : alt,
                _ => wert,
            };
        }
    }

    object? IVfpUmgebung.Feld(string? alias, string feld, out bool gefunden) => _daten.Feld(alias, feld, out gefunden);
    object? IVfpUmgebung.Variable(string name, out bool gefunden)
    {
        if (_variablen.TryGetValue(name, out object? v))
        {
            gefunden = true;
            return v;
        }
        // Report variables shadow `_pageno`; it comes back as a decimal like the other numbers.
        if (name.Equals("_pageno", StringComparison.OrdinalIgnoreCase))
        {
            gefunden = true;
            return (decimal)_seite;
        }
        return _daten.Variable(name, out gefunden);
    }
    bool IVfpUmgebung.Seek(object? schluessel, string? alias, string? tag) => _daten.Seek(schluessel, alias, tag);

    /// <summary>
    /// Only `VfpFehler` is caught; other exceptions propagate. The fallback is `default`, which is
    /// null for values and false for conditions, so an element whose condition fails is skipped.
    /// </summary>
    private T? Sicher<T>(Func<T> f, string ausdruck)
    {
        try
        {
            return f();
        }
        catch (VfpFehler e)
        {
            _hinweise.Add($"{_bericht.Name}: {e.Message} – Ausdruck „{Kurz(ausdruck)}“");
            return default;
        }
    }

    private static string Kurz(string s)
    {
        s = s.Replace("\r", " ").Replace("\n", " ").Trim();
        // Line breaks become spaces and long expressions are cut to 80 characters plus an
        // ellipsis.
        return s.Length <= 80 ? s : s[..80] + "…";
    }

    /// <summary>Wächst der Inhalt, vergrößert sich das Band.</summary>
    private double BandHoehe(FrxBand band)
    {
        _hervorhebung = band.Art == FrxBandArt.Detail ? _daten.AktuelleHervorhebung : null;
        double hoehe = band.Hoehe;
        // Only stretching fields can grow a band; hidden ones are ignored.
        foreach (FrxElement e in _bericht.ElementeIn(band).Where(e => e.Dehnen && e.Art == FrxElementArt.Feld))
        {
            if (!Sicher(() => VfpAusdruck.Bedingung(e.Bedingung, this), e.Bedingung))
                continue;
            int zeilen = Zeilen(FeldText(e), Schrift(e), e.Breite).Count;
            // Example: a field at Y = 5 wrapping to 3 lines of 10 pt (≈ 4.09 mm each) reaches 5 +
            // 12.28 = 17.28 mm, which replaces a design height of 10 mm.
            hoehe = Math.Max(hoehe, e.Y + Math.Max(e.Hoehe, zeilen * Zeilenhoehe(e)));
        }
        return hoehe;
    }

    private void BandDrucken(FrxBand band)
    {
        XGraphics g = _g;
        // Also sets the highlighting for this band before any font is created.
        double hoehe = BandHoehe(band);
        foreach (FrxElement e in _bericht.ElementeIn(band))
        {
            if (!Sicher(() => VfpAusdruck.Bedingung(e.Bedingung, this), e.Bedingung))
                continue;
            // Element positions are relative to the left margin and the band's top at `_y`.
            double x = _links + e.X, y = _y + e.Y;
            switch (e.Art)
            {
                case FrxElementArt.Text:
                case FrxElementArt.Feld:
                    // Text elements convert their value without a format; fields go through the
                    // element's format.
                    Text(g, e, x, y, e.Art == FrxElementArt.Text ? VfpAusdruck.Text(Sicher(() => VfpAusdruck.Auswerten(e.Ausdruck, this), e.Ausdruck)) : FeldText(e));
                    break;
                case FrxElementArt.Linie:
                    if (Stift(e) is { } linienStift)
                    {
                        // A line wider than it is tall is drawn horizontally along its top edge,
                        // otherwise vertically along its left edge.
                        if (e.Breite >= e.Hoehe)
                            g.DrawLine(linienStift, x, y, x + e.Breite, y);
                        else
                            g.DrawLine(linienStift, x, y, x, y + e.Hoehe);
                    }
                    break;
                case FrxElementArt.Rahmen:
                    {
                        XPen? stift = Stift(e);
                        // Any non-zero fill pattern gives a solid fill in the fill colour.
                        XBrush? fuellung = e.Fuellmuster != 0 ? new XSolidBrush(XColor.FromArgb(e.Fuellfarbe.R, e.Fuellfarbe.G, e.Fuellfarbe.B)) : null;
                        // `Ausrichtung` serves here as curvature from 0 to 99, scaled to half the
                        // shorter side. For example, a 20 × 10 box at 33 gives 5 × 33 / 99 ≈ 1.67
                        // mm.
                        double radius = Math.Min(e.Breite, e.Hoehe) / 2 * Math.Clamp(e.Ausrichtung, 0, 99) / 99;
                        if (stift is null && fuellung is null)
                            break;
                        // Radii up to 0.2 mm give a plain rectangle; the rounded call takes the
                        // corner ellipse's size, hence twice the radius.
                        if (radius > 0.2)
                            g.DrawRoundedRectangle(stift, fuellung, x, y, e.Breite, e.Hoehe, radius * 2, radius * 2);
                        else
                            g.DrawRectangle(stift, fuellung, x, y, e.Breite, e.Hoehe);
                        break;
                    }
                case FrxElementArt.Bild:
                    Bild(g, e, x, y);
                    break;
            }
        }
        _y += hoehe;
    }

    private string FeldText(FrxElement e) =>
        VfpFormat.Transform(Sicher(() => VfpAusdruck.Auswerten(e.Ausdruck, this), e.Ausdruck), e.Format);

    private XFont Schrift(FrxElement e)
    {
        XFontStyleEx stil = 0;
        if ((e.Stil & 1) != 0)
            stil |= XFontStyleEx.Bold;
        if ((e.Stil & 2) != 0)
            stil |= XFontStyleEx.Italic;
        if ((e.Stil & 4) != 0)
            stil |= XFontStyleEx.Underline;
        if ((e.Stil & 128) != 0)
            stil |= XFontStyleEx.Strikeout;
        // Sizes are converted from points to millimetres to match the page units; row
        // highlighting, when set, supplies the font instead.
        return _hervorhebung?.Schrift(e.Schrift, e.Groesse * PunktInMm, stil) ?? new XFont(e.Schrift, e.Groesse * PunktInMm, stil);
    }

    /// <summary>
    /// Line spacing is 1.16 times the font size, e.g. 10 pt ≈ 4.09 mm.
    /// </summary>
    private static double Zeilenhoehe(FrxElement e) => e.Groesse * PunktInMm * 1.16;

    private void Text(XGraphics g, FrxElement e, double x, double y, string text)
    {
        if (text.Length == 0)
            return;
        XFont schrift = Schrift(e);
        // A highlight colour overrides the element's pen colour.
        XSolidBrush pinsel = new(_hervorhebung?.Textfarbe ?? XColor.FromArgb(e.Stiftfarbe.R, e.Stiftfarbe.G, e.Stiftfarbe.B));
        // An alignment taken from the format wins; otherwise fields use their own alignment and
        // text elements align left. 1 means right, 2 centre.
        int ausrichtung = VfpFormat.Ausrichtung(e.Format) ?? (e.Art == FrxElementArt.Feld ? e.Ausrichtung : 0);
        // Text elements break only at hard line breaks; stretching fields word-wrap; other fields
        // stay on one trimmed line cut to the width.
        List<string> zeilen = e.Art == FrxElementArt.Text
            ? [.. text.Replace("\r\n", "\r").Replace('\n', '\r').Split('\r')]
            : e.Dehnen ? Zeilen(text, schrift, e.Breite) : [Kuerzen(g, text.TrimEnd(), schrift, e.Breite)];
        double hoehe = Zeilenhoehe(e);
        for (int i = 0; i < zeilen.Count; i++)
        {
            // Each line gets its own box one line high; a width of at least 0.1 mm keeps the box
            // from being empty.
            XRect rahmen = new(x, y + i * hoehe, Math.Max(e.Breite, .1), hoehe);
            XStringFormat ab = ausrichtung == 1
                ? XStringFormats.TopRight
                : ausrichtung == 2 ? XStringFormats.TopCenter : XStringFormats.TopLeft;
            g.DrawString(zeilen[i], schrift, pinsel, rahmen, ab);
        }
    }

    private static string Kuerzen(XGraphics g, string text, XFont schrift, double breite)
    {
        // A width of 0 or less leaves the text unchanged; 0.3 mm of overhang is tolerated.
        if (breite <= 0 || g.MeasureString(text, schrift).Width <= breite + 0.3)
            return text;
        int ende = text.Length;
        // Removes one character at a time from the end until the text fits, which can leave an
        // empty string.
        while (ende > 0 && g.MeasureString(text[..ende], schrift).Width > breite + 0.3)
            ende--;
        return text[..ende];
    }

    private List<string> Zeilen(string text, XFont schrift, double breite)
    {
        XGraphics g = _g;
        List<string> zeilen = [];
        foreach (string absatz in text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
        {
            string zeile = "";
            foreach (string wort in absatz.Split(' '))
            {
                string versuch = zeile.Length == 0 ? wort : zeile + " " + wort;
                // Greedy wrapping: a word that alone is wider than the width still stays on a line
                // of its own, unbroken.
                if (zeile.Length > 0 && g.MeasureString(versuch, schrift).Width > breite)
                {
                    zeilen.Add(zeile);
                    zeile = wort;
                }
                else
                    zeile = versuch;
            }
            // Empty paragraphs add empty lines, which count toward a stretched band's height.
            zeilen.Add(zeile);
        }
        return zeilen;
    }

    private static XPen? Stift(FrxElement e)
    {
        if (e.Stiftmuster == 0)
            return null;
        // A width of 0 or less draws a 0.1 mm hairline; otherwise points are converted to
        // millimetres.
        double breite = e.Stiftbreite <= 0 ? .1 : e.Stiftbreite * PunktInMm;
        return new XPen(XColor.FromArgb(e.Stiftfarbe.R, e.Stiftfarbe.G, e.Stiftfarbe.B), breite);
    }

    private void Bild(XGraphics g, FrxElement e, double x, double y)
    {
        // The source text is used as given, not evaluated, both as cache key and for the callback.
        string quelle = e.Format.Length > 0 ? e.Format : e.Ausdruck;
        if (!_bilder.TryGetValue(quelle, out XImage? bild))
        {
            byte[]? daten = _bild?.Invoke(quelle);
            // The bytes pass through `BildDaten.FuerPdf` before loading.
            bild = daten is null ? null : XImage.FromStream(new MemoryStream(NorbeVio.Druck.BildDaten.FuerPdf(daten)));
            if (daten is null)
                _hinweise.Add($"{_bericht.Name}: Bild „{quelle}“ nicht vorhanden");
            _bilder[quelle] = bild;
        }
        if (bild is null)
            return;
        // Natural size in millimetres from pixels and resolution, e.g. 600 px at 300 dpi = 50.8
        // mm.
        double breite = bild.PixelWidth / bild.HorizontalResolution * 25.4, hoehe = bild.PixelHeight / bild.VerticalResolution * 25.4;
        // Mode 2, or an image without a usable size, stretches the picture to fill the element
        // box.
        if (e.Ausrichtung == 2 || breite <= 0 || hoehe <= 0)
        {
            g.DrawImage(bild, x, y, e.Breite, e.Hoehe);
            return;
        }
        // Mode 1 scales to fit while keeping proportions at the top left. For example, a 50.8 ×
        // 50.8 mm image in a 40 × 20 box gets f = min(0.79, 0.39) = 0.39, which draws it at about
        // 20 × 20 mm.
        if (e.Ausrichtung == 1)
        {
            double f = Math.Min(e.Breite / breite, e.Hoehe / hoehe);
            g.DrawImage(bild, x, y, breite * f, hoehe * f);
        }
        else
        {
            // Other modes draw at natural size clipped to the box; saving and restoring the state
            // keeps the clip from affecting later drawing.
            XGraphicsState sicher = g.Save();
            g.IntersectClip(new XRect(x, y, e.Breite, e.Hoehe));
            g.DrawImage(bild, x, y, breite, hoehe);
            g.Restore(sicher);
        }
    }
}
