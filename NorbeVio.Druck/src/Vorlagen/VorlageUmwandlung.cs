using System.Text;
using System.Text.RegularExpressions;
using NorbeVio.Druck.Frx;

namespace NorbeVio.Druck.Vorlagen;

/// <summary>
/// Wandelt einen FRX-Entwurf in eine Vorlage um (Original, Kopie und – falls vorhanden – PDF als eigene
/// Berichte zusammengelegt). Der Bericht wird nie verändert.
/// </summary>
public static partial class VorlageUmwandlung
{
    /// <summary>
    /// One typographic point is 25.4/72 mm, so a 2 pt pen becomes 0.71 mm after rounding to two
    /// places.
    /// </summary>
    private const double PunktInMm = 0.35277777777777775;
    /// <summary>
    /// This tolerance in millimetres serves both purposes: band heights may differ by up to 3 mm
    /// without a note, and each of X, Y, width and height may differ by up to 3 mm for two elements
    /// to still count as the same.
    /// </summary>
    private const double Toleranz = 3d;

    /// <summary>Feld-Ausdruck → Vorlagen-Feld, alle Schreibweisen, die FoxPro kennt.</summary>
    private static readonly Dictionary<string, string> FeldNachAusdruck = Erstellen();

    /// <summary>
    /// Wandelt einen FRX-Entwurf in eine Vorlage um. Mit <paramref name="kopie"/> und
    /// <paramref name="pdf"/> werden die Berichte zusammengelegt – gleiche Elemente landen einmal in
    /// der Mitte, abweichende als Original-, Kopie-, Papier- oder PDF-Element.
    /// </summary>
    public static UmwandlungErgebnis Umwandeln(FrxBericht original, FrxBericht? kopie = null, FrxBericht? pdf = null)
    {
        List<string> hinweise = [];
        Vorlage? v = Einzeln(original, hinweise);
        Vorlage? k = kopie is null ? null : Einzeln(kopie, hinweise);
        Vorlage? p = pdf is null ? null : Einzeln(pdf, hinweise);

        // Die Berichte müssen dieselbe Aufteilung in Bereiche haben, sonst stimmt die Zusammenlegung
        // nicht – die Höhe wird bei abweichenden Fassungen aber aus dem Original übernommen
        foreach ((Vorlage? anderer, string? name) in new[] { (k, kopie?.Name), (p, pdf?.Name) })
        {
            if (anderer is null) continue;
            foreach (VorlageBereich b in v.Bereiche)
            {
                if (Math.Abs(anderer.Hoehe(b.Art) - b.Hoehe) > Toleranz)
                    hinweise.Add($"{name}: Bereich {b.Art} ist {anderer.Hoehe(b.Art):0.0} statt {b.Hoehe:0.0} mm hoch – übernommen wird die Höhe aus {original.Name}.");
            }
        }

        // Zeilenweise in Spalten aufteilen
        var gruppen = v.Elemente.Select(e => new VorlageElement?[] { e, null, null }).ToList();
        // Without a copy report the copy column is filled from the original itself, so every
        // original element counts as also being in the copy.
        Zuordnen(gruppen, k?.Elemente ?? v.Elemente, 1, k is null);
        Zuordnen(gruppen, p?.Elemente ?? v.Elemente, 2, p is null);

        Vorlage ergebnis = new()
        {
            Bereiche = v.Bereiche,
            Variablen = v.Variablen
        };
        foreach (VorlageElement?[] g in gruppen)
        {
            bool imOriginal = g[0] is not null;
            bool imKopie = g[1] is not null;
            bool imPdf = g[2] is not null;
            // Every group has at least one non-null column, because groups are only ever created
            // from an existing element.
            VorlageElement e = g[0] ?? g[1] ?? g[2]!;
            // The branch order matters: the full match comes first, then the pairs, and single
            // occurrences last. An element found in copy and PDF but not in the original is added
            // twice, once per column.
            if (imOriginal && imKopie && imPdf) Hinzufuegen(e, ExemplarBedingung.Alle, AusgabeBedingung.Immer);
            else if (imOriginal && imKopie) Hinzufuegen(e, ExemplarBedingung.Alle, AusgabeBedingung.NurPapier);
            else if (imOriginal && imPdf) Hinzufuegen(e, ExemplarBedingung.NurOriginal, AusgabeBedingung.Immer);
            else if (imOriginal) Hinzufuegen(e, ExemplarBedingung.NurOriginal, AusgabeBedingung.NurPapier);
            else if (imKopie && imPdf) { Hinzufuegen(g[1]!, ExemplarBedingung.NurKopie, AusgabeBedingung.Immer); Hinzufuegen(g[2]!, ExemplarBedingung.Alle, AusgabeBedingung.NurPdf); }
            else if (imKopie) Hinzufuegen(e, ExemplarBedingung.NurKopie, AusgabeBedingung.Immer);
            else if (imPdf) Hinzufuegen(e, ExemplarBedingung.Alle, AusgabeBedingung.NurPdf);
        }

        // Verwendete Variablen in Formeln
        string formeln = string.Join("\n", ergebnis.Elemente.SelectMany(e => new[] { e.Formel, e.FormelBedingung }).Where(f => f is not null));
        // A variable is kept only if a remaining formula names it without a preceding letter,
        // digit, underscore or dot (the memory-variable prefix "m." aside), so "x.summe" does not
        // keep "summe" while "m.summe" does. The match ignores case as
        // FoxPro does, and the built-in page values are always dropped.
        ergebnis.Variablen = ergebnis.Variablen
            .Where(va => !Eingebaut(va) && Regex.IsMatch(formeln, @"(?<![\w.])(?:m\.)?" + Regex.Escape(va.Name) + @"(?!\w)", RegexOptions.IgnoreCase))
            .ToList();

        // Only elements still carrying a FoxPro formula or condition are listed; the note shows at
        // most four distinct samples.
        var mitFormel = ergebnis.Elemente.Where(e => e.Formel is not null || e.FormelBedingung is not null).ToList();
        if (mitFormel.Count > 0)
            hinweise.Add($"{mitFormel.Count} Elemente enthalten noch FoxPro-Formeln, z. B.: "
                + string.Join(" | ", mitFormel.Select(e => Kurz(e.Formel ?? e.FormelBedingung)).Distinct().Take(4)));

        return new UmwandlungErgebnis(ergebnis, hinweise);

        void Hinzufuegen(VorlageElement quelle, ExemplarBedingung ex, AusgabeBedingung aus)
        {
            // A copy is stored so that the same source element can be added twice with different
            // conditions without both entries sharing state.
            VorlageElement z = quelle.Kopie();
            z.Exemplar = ex;
            z.Ausgabe = aus;
            ergebnis.Elemente.Add(z);
        }
    }

    /// <summary>
    /// Ordnet jedem Original-Element (Spalte 0) die passenden Gegenstücke in Kopie und PDF zu – Elemente,
    /// deren Lage und Größe höchstens 3 mm abweichen, gehören zusammen.
    /// </summary>
    private static void Zuordnen(List<VorlageElement?[]> gruppen, List<VorlageElement> elemente, int spalte, bool gleichOriginal)
    {
        if (gleichOriginal)
        {
            // The column mirrors column 0, so groups created by an earlier call for the copy stay
            // empty here.
            foreach (VorlageElement?[] g in gruppen) g[spalte] = g[0];
            return;
        }

        // Alle passenden Paare, die nächstliegenden werden zuerst zugeordnet
        List<(double abstand, int artikel, int kandidat)> paare = [];
        for (int i = 0; i < gruppen.Count; i++)
        {
            // The reference is the first filled column to the left, so PDF elements can also match
            // groups that came only from the copy.
            VorlageElement? e = gruppen[i].Take(spalte).FirstOrDefault(x => x is not null);
            if (e is null) continue;
            for (int j = 0; j < elemente.Count; j++)
            {
                if (Gleich(e, elemente[j]) is double abstand)
                    paare.Add((abstand, i, j));
            }
        }

        HashSet<int> belegt = [];
        // Matching is greedy by summed distance: the closest pairs win, and each group and each
        // candidate is taken at most once.
        foreach ((_, int artikel, int kandidat) in paare.OrderBy(p => p.abstand))
        {
            if (gruppen[artikel][spalte] is not null || belegt.Contains(kandidat)) continue;
            gruppen[artikel][spalte] = elemente[kandidat];
            belegt.Add(kandidat);
        }

        // Unmatched elements become new groups at the end, which the later PDF pass then sees as
        // candidates.
        for (int i = 0; i < elemente.Count; i++)
            if (!belegt.Contains(i)) gruppen.Add(spalte == 1 ? [null, elemente[i], null] : [null, null, elemente[i]]);
    }

    /// <summary>Ob zwei Elemente derselbe Baustein sind (Lage bis 3 mm Abstand) – sonst null.</summary>
    private static double? Gleich(VorlageElement a, VorlageElement b)
    {
        // Everything except position and size must match exactly; font size and stroke only need
        // to agree within 0.01.
        if (a.Art != b.Art || a.Bereich != b.Bereich || a.Inhalt != b.Inhalt || a.Formel != b.Formel
            || a.FormelFormat != b.FormelFormat || a.Bild != b.Bild || a.Schrift != b.Schrift
            || Math.Abs(a.Groesse - b.Groesse) > 0.01 || a.Fett != b.Fett || a.Kursiv != b.Kursiv
            || a.Unterstrichen != b.Unterstrichen || a.Ausrichtung != b.Ausrichtung || a.Seite != b.Seite
            || a.NurWenn != b.NurWenn || a.FormelBedingung != b.FormelBedingung || a.Mehrzeilig != b.Mehrzeilig
            || a.Fuellung != b.Fuellung || a.Farbe != b.Farbe || Math.Abs(a.Strich - b.Strich) > 0.01)
            return null;
        double[] differenz = [a.X - b.X, a.Y - b.Y, a.Breite - b.Breite, a.Hoehe - b.Hoehe];
        double[] abstaende = [.. differenz.Select(Math.Abs)];
        // The distance is the sum of absolute differences; dx 1, dy 0.5 and equal size give 1.5. A
        // single difference above 3 mm rejects the pair.
        return abstaende.Any(x => x > Toleranz) ? null : abstaende.Sum();
    }

    /// <summary>Rechenwerte, die die Vorlage jeder Seite selbst mitgibt.</summary>
    private static bool Eingebaut(VorlageVariable v)
        => v.Name.Equals("uebertrag", StringComparison.OrdinalIgnoreCase) && v.Summenart == 2 && Norm(v.Formel) == "temp_pos.ges_betrag" && !v.JeSeite
        || v.Name.Equals("akt_zeile", StringComparison.OrdinalIgnoreCase) && v.Summenart == 1 && !v.JeSeite;

    /// <summary>Wandelt einen einzelnen Bericht um – die Bänder werden je Bereich untereinander gestapelt.</summary>
    private static Vorlage Einzeln(FrxBericht bericht, List<string> hinweise)
    {
        Vorlage vorlage = new();
        Dictionary<BereichArt, double> hoehen = new();
        Dictionary<int, (BereichArt Art, double Versatz)> lage = new();
        foreach (FrxBand band in bericht.Baender)
        {
            BereichArt art;
            switch (band.Art)
            {
                case FrxBandArt.Titel:
                    art = BereichArt.Seitenkopf;
                    // A title band has no area of its own, so its height is reserved on every
                    // page.
                    hinweise.Add(bericht.Name + ": Der Titelbereich wird oben im Seitenkopf gedruckt (nur auf der ersten Seite sichtbar, der Platz bleibt aber auf jeder Seite frei).");
                    break;
                case FrxBandArt.Seitenkopf:
                case FrxBandArt.Spaltenkopf:
                    art = BereichArt.Seitenkopf;
                    break;
                case FrxBandArt.Gruppenkopf:
                    art = BereichArt.Seitenkopf;
                    // Grouping on _pageno or on nothing only reflects the page break, so no note
                    // is added for it.
                    if (Norm(band.Ausdruck) is not ("_pageno" or ""))
                        hinweise.Add(bericht.Name + ": Gruppenkopf „" + band.Ausdruck + "“ wird als Teil des Seitenkopfs gedruckt.");
                    break;
                case FrxBandArt.Detail:
                    art = BereichArt.Positionen;
                    break;
                case FrxBandArt.Gruppenfuss:
                case FrxBandArt.Zusammenfassung:
                    art = BereichArt.Abschluss;
                    break;
                default:
                    art = BereichArt.Seitenfuss;
                    break;
            }
            // Bands of the same area are stacked. A page header of 20 mm followed by a column
            // header of 10 mm gives the second an offset of 20 and the area a height of 30.
            double versatz = hoehen.GetValueOrDefault(art);
            lage[band.Nummer] = (art, versatz);
            hoehen[art] = versatz + band.Hoehe;
        }

        foreach (BereichArt art in Enum.GetValues<BereichArt>())
        {
            if (hoehen.TryGetValue(art, out double hoehe))
                vorlage.Bereiche.Add(new VorlageBereich { Art = art, Hoehe = Math.Round(hoehe, 2) });
        }

        foreach (FrxElement element in bericht.Elemente)
        {
            (BereichArt art, double versatz) = lage[element.Band.Nummer];
            if (Element(element, art, versatz) is { } neu)
                vorlage.Elemente.Add(neu);
        }

        vorlage.Variablen = bericht.Variablen
            .Select(x => new VorlageVariable(x.Name, x.Ausdruck, x.Summenart, x.Startwert, x.Zuruecksetzen == 2))
            .ToList();
        if (bericht.Variablen.Any(x => x.Zuruecksetzen >= 3))
            hinweise.Add(bericht.Name + ": Rechenwerte, die je Spalte oder Gruppe zurückgesetzt werden, laufen jetzt über den ganzen Beleg.");
        return vorlage;
    }

    /// <summary>Ein FRX-Element als Vorlagen-Element – null, wenn es nie gedruckt wird.</summary>
    private static VorlageElement? Element(FrxElement e, BereichArt bereich, double versatzY)
    {
        VorlageElement neu = new()
        {
            Bereich = bereich,
            X = R(e.X),
            Y = R(e.Y + versatzY),
            Breite = R(e.Breite),
            Hoehe = R(e.Hoehe),
            Schrift = e.Schrift,
            Groesse = e.Groesse,
            Fett = (e.Stil & 1) != 0,
            Kursiv = (e.Stil & 2) != 0,
            Unterstrichen = (e.Stil & 4) != 0,
            Farbe = Hex(e.Stiftfarbe)
        };
        // A condition that reduces to .F. means the element is never printed and is dropped.
        if (!Bedingung(e.Bedingung, neu)) return null;

        switch (e.Art)
        {
            case FrxElementArt.Text:
                neu.Art = ElementArt.Text;
                if (Literal(e.Ausdruck) is { } wort) neu.Inhalt = Maskieren(wort);
                else neu.Formel = e.Ausdruck.Trim();
                // Labels without an alignment in their format fall back to the enum's zero value.
                neu.Ausrichtung = (Ausrichtung)VfpFormat.Ausrichtung(e.Format).GetValueOrDefault();
                break;
            case FrxElementArt.Feld:
                neu.Art = ElementArt.Text;
                neu.Abschneiden = true;
                neu.Mehrzeilig = e.Dehnen;
                // For fields an alignment from the picture takes precedence over the element's own
                // alignment.
                neu.Ausrichtung = (Ausrichtung)(VfpFormat.Ausrichtung(e.Format) ?? e.Ausrichtung);
                if (Uebersetzen(e.Ausdruck, e.Format) is { } inhalt) neu.Inhalt = inhalt;
                else
                {
                    neu.Formel = e.Ausdruck.Trim();
                    neu.FormelFormat = e.Format.Length > 0 ? e.Format : null;
                }
                break;
            case FrxElementArt.Linie:
            case FrxElementArt.Rahmen:
                neu.Art = e.Art == FrxElementArt.Linie ? ElementArt.Linie : ElementArt.Rahmen;
                // Pen pattern 0 means no stroke. A width of 0 or less becomes a 0.1 mm hairline;
                // otherwise points are converted to mm.
                neu.Strich = e.Stiftmuster == 0 ? 0d : e.Stiftbreite <= 0 ? 0.1 : R(e.Stiftbreite * PunktInMm);
                if (e.Art == FrxElementArt.Rahmen)
                {
                    // For rectangles the alignment value holds the corner rounding, limited to
                    // 0–99.
                    neu.Rundung = Math.Clamp(e.Ausrichtung, 0, 99);
                    if (e.Fuellmuster != 0) neu.Fuellung = Hex(e.Fuellfarbe);
                }
                break;
            case FrxElementArt.Bild:
                neu.Art = ElementArt.Bild;
                // A picture name in the format takes precedence over the expression.
                neu.Bild = (e.Format.Length > 0 ? e.Format : e.Ausdruck).Trim();
                neu.BildModus = e.Ausrichtung == 2 ? BildModus.Strecken : BildModus.Einpassen;
                break;
        }
        return neu;
    }

    /// <summary>Millimeter auf zwei Nachkommastellen gerundet.</summary>
    private static double R(double mm) => Math.Round(mm, 2);

    /// <summary>FoxPro-Farbe als Vorlagen-Farbe.</summary>
    private static string Hex((byte R, byte G, byte B) f) => $"#{f.R:X2}{f.G:X2}{f.B:X2}";

    /// <summary>Geschweifte Klammern in wörtlichem Text werden doppelt gesetzt.</summary>
    private static string Maskieren(string text) => text.Replace("{", "{{").Replace("}", "}}");

    private static string Kurz(string? s)
    {
        s = Regex.Replace(s!, @"\s+", " ").Trim();
        // Samples are cut to 60 characters plus an ellipsis.
        return s.Length <= 60 ? s : s[..60] + "…";
    }

    /// <summary>Ausdruck in derselben Schreibweise wie der Tabellenteil – <c>ADR_STAMM1.x</c>, <c>beleg_pos</c>.</summary>
    private static string Norm(string ausdruck)
    {
        // The expression is lower-cased and all whitespace removed, so "Belege . Datum" and
        // "belege.datum" compare equal.
        string s = Regex.Replace(ausdruck.ToLowerInvariant(), @"\s+", "");
        // A numbered alias loses its digit: "adr_stamm1.name" becomes "adr_stamm.name".
        s = Regex.Replace(s, @"\b(adr_stamm|belege|waehrung|menge_preis|steuer_schl)\d\.", "$1.");
        s = s.Replace("beleg_pos.", "temp_pos.");
        // The memory-variable prefix "m." is only removed where it does not follow a name or dot.
        // Single quotes become double quotes so both literal styles normalize alike.
        return Regex.Replace(s, @"(?<![\w.])m\.", "").Replace('\'', '"');
    }

    private static Dictionary<string, string> Erstellen()
    {
        Dictionary<string, string> map = new();
        // With TryAdd the first field wins when two fields normalize to the same expression; the
        // entries set below overwrite instead.
        foreach (VorlageFeld feld in VorlageFelder.Alle.Where(f => f.Schluessel != "Exemplar"))
            map.TryAdd(Norm(feld.Ausdruck), feld.Schluessel);

        // Weitere Ausdrücke, die auf vorhandene Vorlagen-Felder zeigen
        map[Norm("IIF(SEEK(belege.adr_nr,\"Adr_stamm\",\"Adr_nr\"),adr_stamm.ust_idnr,\"\")")] = "Kunde.UstIdNr";
        map[Norm("belege.i_bel_nr")] = "Beleg.Nummer";
        map[Norm("belege.ges_br_bel")] = "Summe.Brutto";
        map[Norm("belege.e_g_br_eu")] = "Summe.Brutto";
        map[Norm("belege.sum_mw_pos")] = "Summe.Steuer";
        return map;
    }

    /// <summary>Sucht das Vorlagen-Feld zu einem FoxPro-Ausdruck wie <c>belege.st_name</c>.</summary>
    public static string? Feld(string ausdruck) => FeldNachAusdruck.GetValueOrDefault(Norm(ausdruck));

    /// <summary>
    /// Übersetzt einen FoxPro-Ausdruck in eine Vorlagen-Textzeile.
    /// Literale bleiben Literale und werden maskiert, reine Datenfelder werden inhaltlich übernommen,
    /// <c>TRANSFORM</c>/<c>STR</c>/<c>DTOC</c> wandern in die Format-Angabe, <c>ALLTRIM</c> fällt weg.
    /// Lässt sich der Ausdruck so nicht abbilden, ist das Ergebnis null.
    /// </summary>
    public static string? Uebersetzen(string ausdruck, string? picture = null)
    {
        List<string> teile = Teile(ausdruck.Trim(), "+");
        string? format = Format(picture, out bool ok);
        if (!ok) return null;
        // A picture cannot apply to a concatenation as a whole, so a multi-part line with a
        // picture is not translated.
        if (teile.Count > 1 && format is not null) return null;

        StringBuilder sb = new();
        foreach (string teil in teile)
        {
            if (Literal(teil) is { } wort)
            {
                sb.Append(Maskieren(wort));
                continue;
            }
            // Between number or date fields "+" adds instead of joining, so such a sum stays a
            // FoxPro formula.
            if (teile.Count > 1 && Feld(teil) is { } feld && VorlageFelder.Finden(feld)?.Format is not null) return null;
            string? platzhalter = Platzhalter(teil, teile.Count == 1 ? format : null);
            if (platzhalter is null) return null;
            sb.Append(platzhalter);
        }
        return sb.ToString();
    }

    private static string? Platzhalter(string teil, string? format)
    {
        string t = teil.Trim();
        // Wrappers are removed from the outside in until none match, but a format is taken only
        // once. ALLTRIM(STR(x,10,2)) therefore becomes {Field:0.00}.
        while (true)
        {
            if (Aufruf(t, "alltrim", "trim", "rtrim", "ltrim") is { Count: 1 } trimmt)
                t = trimmt[0];
            else if (Aufruf(t, "transform") is { Count: 2 } gepaart
                     && Literal(gepaart[1]) is { } vorgabe && format is null)
            {
                format = Format(vorgabe, out bool ok);
                if (!ok) return null;
                t = gepaart[0];
            }
            else if (Aufruf(t, "str") is { Count: >= 1 and <= 3 } str && format is null)
            {
                // Only the third STR argument gives decimals; STR(x,10,2) becomes "0.00", while
                // STR(x) and STR(x,10) become "0".
                int stellen = str.Count == 3 && int.TryParse(str[2].Trim(), out int s) ? s : 0;
                format = stellen > 0 ? "0." + new string('0', stellen) : "0";
                t = str[0];
            }
            else if (Aufruf(t, "dtoc") is { Count: 1 } dtoc)
            {
                string? feld = dtoc[0];
                // When a format is already set, the DTOC call is left in place and the field
                // lookup below receives the whole call.
                if (format is null) { format = "dd.MM.yyyy"; t = feld; continue; }
                break;
            }
            else break;
        }

        string? basis = Feld(t);
        if (basis is null) return null;
        return format is null ? "{" + basis + "}" : $"{{{basis}:{format}}}";
    }

    /// <summary>Name und Argumente eines einfachen Befehlsaufrufs – sonst null.</summary>
    private static List<string>? Aufruf(string t, params string[] namen)
    {
        int klammer = t.IndexOf('(');
        // The parenthesis must follow a name, so an expression starting with "(" is not a call.
        if (klammer <= 0 || !t.EndsWith(')')) return null;
        string name = t[..klammer].Trim();
        if (!namen.Any(n => n.Equals(name, StringComparison.OrdinalIgnoreCase))) return null;
        string inhalt = t[(klammer + 1)..^1];
        // A non-zero depth rejects cases like "a(x)+b(y)", where the first "(" and the last ")" do
        // not belong together.
        return Tiefe(inhalt) != 0 ? null : Teile(inhalt, ",").Select(x => x.Trim()).ToList();
    }

    /// <summary>Verschachtelungstiefe der Klammern außerhalb von Literalen.</summary>
    private static int Tiefe(string s)
    {
        int z = 0;
        char? anfuehrung = null;
        foreach (char c in s)
        {
            // Only quotes open a literal here; square brackets count as ordinary characters.
            if (anfuehrung is not null) { if (c == anfuehrung) anfuehrung = null; continue; }
            if (c is '"' or '\'') anfuehrung = c;
            else if (c == '(') z++;
            else if (c == ')' && --z < 0) return -1;
        }
        return z;
    }

    /// <summary>Der Inhalt eines FoxPro-Literals – sonst null.</summary>
    public static string? Literal(string ausdruck)
    {
        string t = ausdruck.Trim();
        if (t.Length < 2) return null;
        // FoxPro also accepts square brackets as string delimiters.
        char hülle = t[0] switch { '"' => '"', '\'' => '\'', '[' => ']', _ => '\0' };
        if (hülle == '\0' || t[^1] != hülle) return null;
        string innen = t[1..^1];
        // A delimiter inside means several literals, as in "a"+"b", which is not a single literal.
        return innen.Contains(hülle) ? null : innen;
    }

    /// <summary>
    /// Zerlegt einen Ausdruck an der Trennzeichenfolge – Anführungszeichenstrings und
    /// Klammergruppen werden nicht zerteilt.
    /// </summary>
    public static List<string> Teile(string s, string trenner)
    {
        List<string> ergebnis = [];
        int ebene = 0, anfang = 0;
        char? anfuehrung = null;
        for (int i = 0; i < s.Length; i++)
        {
            char ch = s[i];
            if (anfuehrung is not null)
            {
                if (ch == anfuehrung) anfuehrung = null;
            }
            // [Text] gilt in FoxPro als Anführungszeichen – aber nur, wo kein Name davorsteht,
            // sonst wird `Paket[1]` zur nie endenden Klammer
            else if (ch is '"' or '\'' || (ch == '[' && (i == 0 || (!char.IsLetterOrDigit(s[i - 1]) && s[i - 1] != '_'))))
                anfuehrung = ch == '[' ? ']' : ch;
            else if (ch == '(') ebene++;
            else if (ch == ')') ebene--;
            else if (ebene == 0 && string.Compare(s, i, trenner, 0, trenner.Length, StringComparison.OrdinalIgnoreCase) == 0)
            {
                ergebnis.Add(s[anfang..i]);
                // The separator is compared ignoring case, so ".AND." splits like ".and."; the
                // skip jumps past its remaining characters.
                i += trenner.Length - 1;
                anfang = i + 1;
            }
        }
        // At least one part is always returned; an empty input gives one empty part.
        ergebnis.Add(s[anfang..]);
        return ergebnis;
    }

    /// <summary>
    /// Wandelt eine FoxPro-Picture-Angabe (<c>@Z 999,999.99</c>, <c>99.99.9999</c>) in ein
    /// .NET-Zahlenformat. <paramref name="ok"/> ist <c>false</c>, wenn sich die Angabe nicht abbilden lässt.
    /// </summary>
    public static string? Format(string? picture, out bool ok)
    {
        ok = true;
        if (string.IsNullOrWhiteSpace(picture)) return null;
        string s = picture.Trim();
        string flags = "";
        string maske = s;
        if (s.StartsWith('@'))
        {
            int leer = s.IndexOf(' ');
            flags = (leer < 0 ? s[1..] : s[1..leer]).ToUpperInvariant();
            maske = leer < 0 ? "" : s[(leer + 1)..].Trim();
            // "@999" carries no letter flags and is treated as a mask.
            if (flags.All(char.IsDigit)) { maske = flags; flags = ""; }
        }

        // Andere Formatangaben als B, I, J, R, T und Z lassen sich nicht abbilden
        if (flags.Any(c => c is not ('B' or 'I' or 'J' or 'R' or 'T' or 'Z'))) { ok = false; return null; }

        bool nullLeer = flags.Contains('Z');
        string? format = null;
        if (maske.Length > 0)
        {
            // Only #, 9, comma and point are allowed; any letter mask is rejected.
            if (maske.Any(c => c is not ('#' or ',' or '.' or '9'))) { ok = false; return null; }
            // A mask with several points (date style) is not a number format and cannot be mapped.
            if (maske.Count(c => c == '.') > 1) { ok = false; return null; }
            int punkt = maske.IndexOf('.');
            // Decimal places are the # and 9 after the point: "999,999.99" becomes "#,##0.00".
            int stellen = punkt < 0 ? 0 : maske[(punkt + 1)..].Count(c => c is '#' or '9');
            format = (maske.Contains(',') ? "#,##0" : "0") + (stellen > 0 ? "." + new string('0', stellen) : "");
        }

        if (!nullLeer) return format;
        format ??= "0.00##";
        // With the Z flag a third section for zero is added with empty text; without a mask
        // "0.00##" is used.
        return format + ";-" + format + ";''";
    }

    /// <summary>Ordnet die Reportbedingung der Seite zu, sonst einer FoxPro-Formel.</summary>
    public static bool Bedingung(string? bedingung, VorlageElement e)
    {
        if (string.IsNullOrWhiteSpace(bedingung)) return true;
        // Any .OR. at the top level keeps the whole condition as a formula, because parts cannot
        // be assigned separately.
        if (Teile(bedingung, ".or.").Count > 1) { e.FormelBedingung = bedingung.Trim(); return true; }

        List<string> rest = [];
        foreach (string teil in Teile(bedingung, ".and.").Select(t => t.Trim()).Where(t => t.Length > 0))
        {
            string norm = Norm(teil);

            // Seitenbedingungen des echten Belegs – die Vorlage kennt sie je Seite
            SeitenBedingung? seite = norm switch
            {
                "akt_zeile=anz_druckzeilen" or "anz_druckzeilen=akt_zeile" or "akt_zeile==anz_druckzeilen" => SeitenBedingung.NurLetzteSeite,
                "akt_zeile<anz_druckzeilen" or "akt_zeile#anz_druckzeilen" or "akt_zeile<>anz_druckzeilen" or "akt_zeile!=anz_druckzeilen" => SeitenBedingung.NichtLetzteSeite,
                "_pageno>1" or "_pageno#1" or "_pageno<>1" or "_pageno!=1" or "_pageno>=2" => SeitenBedingung.NichtErsteSeite,
                "_pageno=1" or "_pageno<2" or "_pageno==1" => SeitenBedingung.NurErsteSeite,
                _ => null
            };
            // One .F. part makes the whole conjunction false.
            if (norm == ".f.") return false;
            if (norm == ".t.") continue;
            // Only the first page condition is assigned to the page; further ones and a second
            // field test remain in the formula.
            if (seite is not null && e.Seite == SeitenBedingung.Alle) e.Seite = seite.Value;
            else if (e.NurWenn is null && NichtLeer(teil) is { } feld) e.NurWenn = feld;
            else rest.Add(teil);
        }
        if (rest.Count > 0) e.FormelBedingung = string.Join(" .and. ", rest);
        return true;
    }

    /// <summary>
    /// <c>!EMPTY(x)</c>, <c>NOT EMPTY(x)</c>, <c>x &lt;&gt; 0</c> – der Vorlage genügt die Zahl selbst,
    /// die Wahrheit ist für Zahlen dasselbe wie „nicht leer".
    /// </summary>
    private static string? NichtLeer(string teil)
    {
        Match m = NichtNullMuster().Match(teil.Trim());
        if (m.Success) return Feld(m.Groups[1].Value);
        m = NichtLeerMuster().Match(teil.Trim());
        return m.Success ? Feld(m.Groups[1].Value) : null;
    }

    /// <summary>
    /// Matches "x &lt;&gt; 0" and "x # 0.00"; the lazy group leaves the spaces before the operator
    /// outside the field.
    /// </summary>
    [GeneratedRegex(@"^(.+?)\s*(?:!=|<>|#)\s*0(?:\.0+)?$", RegexOptions.IgnoreCase)]
    private static partial Regex NichtNullMuster();

    [GeneratedRegex(@"^(?:!|not\s+|\.not\.\s*)empty\s*\((.+)\)$", RegexOptions.IgnoreCase)]
    private static partial Regex NichtLeerMuster();
}
