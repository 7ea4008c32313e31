/*
 * Supplies the field, variable and lookup values that FRX print templates request for one document
 * (Beleg). The constructor flattens the header text, the positions and their long texts into a
 * fixed list of print lines and computes the tax sums per rate once. Gehe selects the current
 * line, and position fields read from that line. Seek stores a looked-up address, currency, unit
 * or tax key in a field that later Feld calls for the same alias read. Gehe clears the unit and
 * tax key, so a lookup made on one line does not carry over to the next.
 */
using System.Globalization;
using NorbeVio.Domain;

namespace NorbeVio.Druck.Frx;

/// <summary>
/// Liefert den FRX-Vorlagen die Daten eines Belegs: Felder, Variablen und Nachschlagen.
/// </summary>
public sealed class BelegFrxDaten : IFrxDaten, IVfpUmgebung
{
    private readonly Beleg _b;
    private readonly FrxNachschlag _n;
    /// <summary>
    /// Tax sums per rate, indexed by the last digit of fields such as mwst_1 or st_schl_3, where
    /// digit 1 selects index 0.
    /// </summary>
    private readonly IReadOnlyList<SteuerSumme> _steuern;
    /// <summary>
    /// Built once in the constructor; AnzahlZeilen and Gehe refer to indexes in this list.
    /// </summary>
    private readonly List<Zeile> _zeilen = [];
    /// <summary>
    /// Index of the current print line; at or past the end of the list, Aktuell is null and
    /// position fields return their defaults.
    /// </summary>
    private int _aktuell;
    /// <summary>
    /// Starts as the customer from the lookup data; a Seek on adr_stamm replaces it and may set it
    /// to null.
    /// </summary>
    private Adresse _adresse;
    private Waehrung _waehrung;
    /// <summary>
    /// Unit and tax key found by Seek; both are reset by Gehe.
    /// </summary>
    private Mengeneinheit _einheit;
    private Steuerschluessel _schluessel;
    /// <summary>
    /// Null when no installment context was passed, and the installment fields then yield 0 or
    /// empty text.
    /// </summary>
    private readonly AbschlagKontext _abschlag;

    /// <summary>
    /// Eine Druckzeile. Zeilen des Langtexts tragen ihre Position als Herkunft und übernehmen
    /// deren Hervorhebung.
    /// </summary>
    private sealed record Zeile(BelegPosition? Position, string Text, bool IstText,
        BelegPosition? Herkunft = null)
    {
        /// <summary>
        /// Long-text lines have a null Position, so they take the emphasis of their Herkunft
        /// position; other lines use their own Position.
        /// </summary>
        public Hervorhebung Hervorhebung { get; } = Frx.Hervorhebung.Von(Herkunft ?? Position);
    }

    public BelegFrxDaten(Beleg beleg, FrxNachschlag nachschlag, AbschlagKontext? abschlag = null)
    {
        _b = beleg;
        _n = nachschlag;
        _abschlag = abschlag;
        _adresse = nachschlag.Kunde;

        // Prefers the document's own currency, then the lookup entry with the document's currency
        // number, then the Euro entry; it can still be null, and WaehrungFeld then reports EUR and
        // Euro.
        _waehrung = beleg.Waehrung
            ?? nachschlag.Waehrungen.FirstOrDefault(w => w.Nr == beleg.WaehrungNr)
            ?? nachschlag.Waehrungen.FirstOrDefault(w => w.IstEuro);

        // Steuersummen je Satz für ne_br_sum, st_schl_ und mwst_ mit den Endziffern 1 bis 7.
        _steuern = BelegRechner.Summen(beleg.Positionen,
            beleg.BelegRabattProzent, beleg.Steuerberechnung).Steuern;

        // Der Kopftext steht vor den Positionen, gefolgt von einer Leerzeile.
        if (!string.IsNullOrWhiteSpace(beleg.Kopftext))
        {
            // Trimming first keeps leading and trailing blank lines of the header text out of the
            // print lines.
            foreach (string zeile in Absaetze(beleg.Kopftext.Trim()))
            {
                _zeilen.Add(new Zeile(null, zeile, true));
            }
            // Empty separator line between the header text and the first position.
            _zeilen.Add(new Zeile(null, "", true));
        }

        // Positionen, jeweils gefolgt von den Zeilen ihres Langtexts.
        foreach (var p in beleg.Positionen.OrderBy(p => p.PosNr))
        {
            switch (p.Zeilenart)
            {
                case PositionsArt.Text:
                    // Each paragraph of a text position becomes a text line that still carries the
                    // position, so pos_nr and art_nr remain available.
                    foreach (string z in Absaetze(p.ArtText))
                    {
                        _zeilen.Add(new Zeile(p, z, true));
                    }
                    break;
                case PositionsArt.Zwischensumme:
                    // A subtotal prints as a rule of 80 dashes; continue, unlike break, skips the
                    // long-text block below, so a subtotal's long text is never printed.
                    _zeilen.Add(new Zeile(p, new string('-', 80), true));
                    continue;
                default:
                    // Item positions give one non-text line, the only kind from which numeric
                    // position fields are read; a null article text prints as empty.
                    _zeilen.Add(new Zeile(p, p.ArtText ?? "", false));
                    break;
            }

            if (!string.IsNullOrWhiteSpace(p.Langtext))
            {
                foreach (string z in Absaetze(p.Langtext))
                {
                    // Long-text lines carry the position only as Herkunft, so menge, einzel_pr and
                    // the other numeric fields return 0 on them.
                    _zeilen.Add(new Zeile(null, z, true, p));
                }
            }
        }
    }

    /// <summary>
    /// Converts CRLF and lone CR to LF, splits on LF and trims trailing whitespace; "A\r\nB \rC"
    /// yields "A", "B", "C", and null yields a single empty string.
    /// </summary>
    private static IEnumerable<string> Absaetze(string text) =>
        (text ?? "").Replace("\r\n", "\n").Replace('\r', '\n').Split('\n').Select(t => t.TrimEnd());

    public int AnzahlZeilen => _zeilen.Count;

    public void Gehe(int zeile)
    {
        // There is no bounds check; an index equal to or beyond AnzahlZeilen makes Aktuell null.
        _aktuell = zeile;
        _einheit = null;
        _schluessel = null;
    }

    private Zeile? Aktuell => _aktuell < _zeilen.Count ? _zeilen[_aktuell] : null;
    public Hervorhebung? AktuelleHervorhebung => Aktuell?.Hervorhebung;

    /// <summary>
    /// The name is matched case-insensitively; for an unknown name, gefunden is false and the
    /// result is null.
    /// </summary>
    public object? Variable(string name, out bool gefunden)
    {
        gefunden = true;
        switch (name.ToLowerInvariant())
        {
            case "sk_text":
                // The payment text is filled from the payment template in the lookup data together
                // with the document.
                return ZahlungsText.Fuellen(_n.ZahlungsVorlage, _b);
            case "anz_druckzeilen":
                return (decimal)_zeilen.Count;
            // Die Gesamtseitenzahl ist hier nicht bekannt.
            case "_pagetotal":
                return 0m;
        }
        gefunden = false;
        return null;
    }

    public bool Seek(object? schluessel, string alias, string? tag)
    {
        // The key is turned into a number, so for example a numeric string and a decimal with the
        // same value find the same record.
        int nr = (int)VfpAusdruck.Zahl(schluessel);
        // The alias is normalised first, so adr_stamm1 is handled like adr_stamm; an unknown alias
        // returns false and changes no state.
        switch (Alias(alias))
        {
            case "adr_stamm":
                {
                    // Only the customer from the lookup data can be found; any other number sets
                    // the address to null, and address fields then return empty text and 0.
                    _adresse = _n.Kunde?.AdrNr == nr ? _n.Kunde : null;
                    // Der Term liest danach _adresse.
                    return _adresse != null;
                }
            case "waehrung":
                // Replaces the currency chosen in the constructor; when nothing is found, later
                // currency fields report EUR and Euro.
                _waehrung = _n.Waehrungen.FirstOrDefault(w => w.Nr == nr);
                return _waehrung != null;
            case "menge_preis":
                // A miss leaves the unit null, and Einheit then falls back to the current
                // position's unit number.
                _einheit = _n.Mengeneinheiten.FirstOrDefault(m => m.Nr == nr);
                return _einheit != null;
            case "steuer_schl":
                _schluessel = _n.Steuerschluessel.FirstOrDefault(s => s.Nr == nr);
                return _schluessel != null;
        }
        return false;
    }

    // FRX-Verweise können an einen bekannten Alias eine Ziffer hängen ("adr_stamm1");
    // sie fällt weg.
    private static string Alias(string alias)
    {
        // Only one trailing digit is dropped, and only when the rest is one of the five listed
        // names: "Waehrung2" becomes "waehrung", while "beleg_pos1" stays as it is and matches no
        // alias in Feld.
        string basis = alias.ToLowerInvariant();
        if (basis.Length > 1 && char.IsDigit(basis[^1]))
        {
            string objekt = basis[..^1];
            if (objekt is "adr_stamm" or "belege" or "waehrung" or "menge_preis" or "steuer_schl")
            {
                return objekt;
            }
        }
        return basis;
    }

    public object? Feld(string alias, string feld, out bool gefunden)
    {
        gefunden = true;
        string f = feld.ToLowerInvariant();
        // Unknown aliases give gefunden false; the empty alias is tried as a header field first.
        object? wert = Alias(alias) switch
        {
            "belege" or "" => Kopf(f, out gefunden),
            "beleg_pos" or "temp_pos" => Position(f, out gefunden),
            "firmenstamm" => Firma(f, out gefunden),
            "adr_stamm" => Adresse(f, out gefunden),
            "waehrung" => WaehrungFeld(f, out gefunden),
            "menge_preis" => Einheit(f, out gefunden),
            "steuer_schl" => Schluessel(f, out gefunden),
            _ => Unbekannt(out gefunden),
        };
        // Ein unqualifiziertes Feld, das der Kopf nicht kennt, liefert die Position.
        if (!gefunden && alias.Length == 0)
        {
            wert = Position(f, out gefunden);
        }
        return wert;
    }

    /// <summary>
    /// The shared default branch of every lookup: it signals not found and returns null.
    /// </summary>
    private static object? Unbekannt(out bool gefunden) { gefunden = false; return null; }

    /// <summary>
    /// Missing numbers become 0, and int values are widened, so templates receive decimals for
    /// numeric fields.
    /// </summary>
    private static decimal Z(int? n) => n ?? 0m;
    private static decimal Z(decimal? n) => n ?? 0m;

    private static string S(string? s) => s ?? "";

    /// <summary>Die Abzüge früherer Abschlagsrechnungen; nur Schlussrechnungen haben welche.</summary>
    private IReadOnlyList<BelegAbschlagAbzug> Abschlaege => _b.IstSchlussrechnung ? _b.Abzuege : [];

    /// <summary>
    /// Formats with German separators and two decimals: 1234.5 becomes "1.234,50".
    /// </summary>
    private static string Betrag(decimal d) => d.ToString("#,##0.00",
        CultureInfo.GetCultureInfo("de-DE"));

    /// <summary>Bezeichnung der Belegart des bezogenen Auftrags; Auftrag, Angebot und
    /// Lieferschein eigens, sonst der Titel des Belegs.</summary>
    public static string AuftragsArt(Belegart art) => art switch
    {
        Belegart.Auftrag => "Auftrag",
        Belegart.Angebot => "Angebot",
        Belegart.Lieferschein => "Lieferschein",
        _ => BelegPdf.Titel(art),
    };

    /// <summary>
    /// Recomputed on every call; kumuliert_texte and kumuliert_betraege rely on both calls
    /// returning lines in the same order.
    /// </summary>
    private List<(string Text, string Betrag)> Kumuliert() => Kumulierung(_b, _abschlag);

    /// <summary>kumul_texte/kumul_beitraege: bezogener Auftrag nebst Leistungsstand, frühere Teilrechnungen je eine
    /// Zeile, dann der Betrag dieser Abschlagsrechnung. Ohne bezogenen Auftrag leer.</summary>
    public static List<(string Text, string Betrag)> Kumulierung(Beleg b, AbschlagKontext? k)
    {
        var auftrag = k?.Auftrag;
        // Without a related order there are no lines, so both joined kumuliert fields become empty
        // strings.
        if (auftrag is null)
        {
            return [];
        }
        var deu = CultureInfo.GetCultureInfo("de-DE");
        // The first line shows the order's type, number, date and net sum; the second shows the
        // cumulative work done, adding a percentage only when LeistungProzent returns a value, for
        // example 42.5 printed as " (42,5 %)".
        var zeilen = new List<(string, string)>
        {
            ($"Auftragssumme netto ({AuftragsArt(auftrag.Belegart)} Nr. "
                + $"{auftrag.BelegNr} vom {auftrag.Belegdatum:dd.MM.yyyy})", Betrag(auftrag.SummeNetto)),
            ("Leistungsstand insgesamt" + (k!.LeistungProzent(b) is { } a
                ? " (" + a.ToString("0.0", deu) + " %)" : ""), Betrag(k.LeistungNetto(b))),
        };
        // Each earlier partial invoice becomes one negative line, for example a net amount of 1000
        // printed as "-1.000,00".
        zeilen.AddRange(k.Bisherige.Select(a => ("abzgl. " + a.Bezeichnung, "-" + Betrag(a.Netto))));
        zeilen.Add(("Betrag dieser Abschlagsrechnung netto", Betrag(b.SummeNetto)));
        return zeilen;
    }

    private object? Kopf(string f, out bool gefunden)
    {
        gefunden = true;
        var b = _b;

        if (f.Length > 0 && char.IsDigit(f[^1]))
        {
            // The digit '1' maps to index 0 and '7' to index 6; '0' gives -1, and any index beyond
            // the available rates gives null, so these fields return 0. Other fields ending in a
            // digit, such as skonto_p1 or zahlbetr_1, fall through to the switch below.
            int nr = f[^1] - '1';
            var s = nr >= 0 && nr < _steuern.Count ? _steuern[nr] : null;
            if (f.StartsWith("ne_br_sum"))
            {
                // Under reverse charge the gross-net field adds the tax to the net amount, for
                // example net 100 and tax 19 give 119; otherwise it returns only the net amount.
                return s is null ? 0m
                    : (b.Steuerberechnung == Steuerfall.ReverseCharge
                        ? s.Netto + s.Steuer : s.Netto);
            }
            if (f.StartsWith("st_schl_"))
            {
                return s?.Steuersatz ?? 0m;
            }
            if (f.StartsWith("mwst_"))
            {
                return s?.Steuer ?? 0m;
            }
        }

        switch (f)
        {
            // Document numbers are returned as decimals, like the other numeric fields.
            case "bel_nr": return (decimal)b.BelegNr;
            case "bestnr": return S(b.BestellNrKunde);
            case "adr_nr": return Z(b.AdrNr);
            case "anrede": return S(b.Anrede);
            case "i_bel_nr": return (decimal)b.BelegNr;
            case "belegart": return BelegartCode(b.Belegart);
            case "kurzname": return S(b.Kurzname);
            case "ortsname": return S(b.Ort);
            case "name1": return S(b.Name1);
            case "name2": return S(b.Name2);
            // Falls back to Name2 when the document has no branch.
            case "branche": return S(b.Branche ?? b.Name2);
            case "strasse": return S(b.Strasse);
            case "lkz_plz": return S(b.Plz);
            case "notiz": return S(b.Notiz);
            case "titel": return BelegPdf.Titel(b);
            case "lief_str": return S(b.LiefStrasse);
            case "lief_plz": return S(b.LiefPlz);
            case "lief_ort": return S(b.LiefOrt);
            case "lief_bed": return S(b.Lieferbedingung);
            case "rabatt_p": return Z(b.Rabatt1Proz);
            case "e_roh_eu": return b.Rohertrag;
            // This is 0 unless the document is a final invoice, because Abschlaege is empty
            // otherwise.
            case "abschlag": return Abschlaege.Sum(a => a.Brutto);
            case "bel_datum": return b.Belegdatum;
            case "bestdatum": return b.Bestelldatum;
            case "bel_nr_li": return S(b.Kundenreferenz);
            case "kd_auftr_nr": return S(b.KundenAuftragsNr);
            case "bez_ls_nr": return b.Bezug.Lieferscheine.FirstOrDefault() is { } ls
                ? ls.BelegNr.ToString() : "";
            case "bez_au_nr": return b.Bezug.Auftrag is { } au ? au.BelegNr.ToString() : "";
            case "bez_an_nr": return b.Bezug.Angebot is { } an ? an.BelegNr.ToString() : "";
            case "st_berech": return Codes.Code(b.Steuerberechnung).ToString();
            case "skonto_p1": return Z(b.Skonto1Proz);
            case "skonto_t1": return Z(b.Skonto1Tage);
            case "skonto_p2": return Z(b.Skonto2Proz);
            case "skonto_t2": return Z(b.Skonto2Tage);
            case "rabatt_p2": return Z(b.Rabatt2Proz);
            case "zahl_kond": return Z(b.ZahlungskonditionNr);
            case "rabatt_p3": return Z(b.Rabatt3Proz);
            case "w_einheit": return Z(b.WaehrungNr);
            case "fuss_text": return S(b.Fusstext?.Trim());
            case "lief_datum": return b.Leistungsdatum;
            case "lief_name1": return S(b.LiefName1);
            case "lief_name2": return S(b.LiefName2);
            case "lief_name3": return S(b.LiefZusatz);
            // A missing price list is reported as price list 1.
            case "preisli1_6": return (decimal)(b.Preisliste ?? 1);
            case "erledigt_d": return b.ErledigtAm;
            case "projekt_nr": return S(b.ProjektNr);
            case "netto_tage": return Z(b.NettoTage);
            case "sum_ne_pos": return b.SummeNettoPos;
            case "sum_mw_pos": return b.SummeMwSt;
            case "sum_br_pos": return b.SummeBrutto;
            case "e_pos_breu": return b.SummeBrutto;
            case "e_g_br_eu": return b.SummeBrutto;
            case "ges_ne_bel": return b.SummeNetto;
            case "ges_mw_bel": return b.SummeMwSt;
            case "ges_br_bel": return b.SummeBrutto;
            case "e_sk_eu": return Z(b.Skontobetrag);
            case "kaution": return 0m;
            case "abzug_mwst": return Abschlaege.Sum(a => a.MwSt);
            case "skfaehb_eu": return Z(b.SkontofaehigBetrag);
            case "auftrag_nr": return _abschlag?.Auftrag?.BelegNr ?? 0m;
            case "offen_betr": return b.Offen;
            // A factor of 0 or null is reported as 1.
            case "eurofaktor": return Z(b.Waehrungsfaktor) == 0m ? 1m : Z(b.Waehrungsfaktor);
            case "vertret_nr": return Z(b.MaklerNr);
            case "verart1_99": return Z(b.VersandartNr);
            case "b_gedruckt": return b.Gedruckt;
            case "abzug_netto": return Abschlaege.Sum(a => a.Netto);
            // Gross sum minus the gross amounts already invoiced, for example 11900 minus 5950
            // gives 5950.
            case "rest_betrag": return b.SummeBrutto - Abschlaege.Sum(a => a.Brutto);
            case "zahlbetr_1" or "zahlbetr_2" or "zahlbetr_3": return 0m;
            // One line per deduction, joined with LF; without deductions the result is an empty
            // string.
            case "abzug_texte": return string.Join("\n", Abschlaege.Select(a =>
                $"abzgl. {a.Bezeichnung}: netto {Betrag(a.Netto)} + USt. {Betrag(a.MwSt)} = {Betrag(a.Brutto)}"));
            case "auftrag_art": return _abschlag?.Auftrag is { } auftrag ? AuftragsArt(auftrag.Belegart) : "";
            case "bez_ls_datum": return b.Bezug.Lieferscheine.FirstOrDefault()?.Belegdatum;
            case "bez_ls_liste": return string.Join(", ", b.Bezug.Lieferscheine.Select(l => $"Nr. {l.BelegNr} vom {l.Belegdatum:dd.MM.yyyy}"));
            case "bez_au_datum": return b.Bezug.Auftrag?.Belegdatum;
            case "bez_an_datum": return b.Bezug.Angebot?.Belegdatum;
            // Leistungsstand der Abschlagsrechnung; bei freien Belegen 0.
            case "leistung_proz": return _abschlag?.LeistungProzent(b) ?? 0m;
            case "bisher_netto": return _abschlag?.BisherNetto ?? 0m;
            case "abzug_texte_ne": return string.Join("\n", Abschlaege.Select(a => $"abzgl. {a.Bezeichnung}: netto {Betrag(a.Netto)}"));
            case "abzug_texte_br": return string.Join("\n", Abschlaege.Select(a => $"abzgl. {a.Bezeichnung}: brutto {Betrag(a.Brutto)}"));
            case "abzug_betraege": return string.Join("\n", Abschlaege.Select(a => $"-{Betrag(a.Brutto)}"));
            case "abzug_betr_ne": return string.Join("\n", Abschlaege.Select(a => $"-{Betrag(a.Netto)}"));
            case "leistung_netto": return _abschlag?.LeistungNetto(b) ?? 0m;
            case "auftrag_datum": return _abschlag?.Auftrag?.Belegdatum;
            case "auftrag_netto": return _abschlag?.Auftrag?.SummeNetto ?? 0m;
            case "kumuliert_texte": return string.Join("\n", Kumuliert().Select(z => z.Text));
            case "kumuliert_betraege": return string.Join("\n", Kumuliert().Select(z => z.Betrag));
            // The notice text is returned only for installment invoices; every other document type
            // gets an empty string.
            case "abschlag_hinweis": return b.Belegart == Belegart.Abschlagsrechnung
                ? "Dies ist eine Abschlagsrechnung (§ 632a BGB bzw. § 16 VOB/B). Die endgültige Abrechnung erfolgt mit der Schlussrechnung."
                : "";
        }
        return Unbekannt(out gefunden);
    }

    /// <summary>
    /// Maps each document type to a one-letter code; types not listed here give "i".
    /// </summary>
    private static string BelegartCode(Belegart a) => a switch
    {
        Belegart.Angebot => "a",
        Belegart.Auftrag => "f",
        Belegart.Lieferschein => "l",
        Belegart.Rechnung => "r",
        Belegart.Abschlagsrechnung => "c",
        Belegart.Gutschrift => "g",
        _ => "i",
    };

    private object? Position(string f, out bool gefunden)
    {
        gefunden = true;
        Zeile? z = Aktuell;
        // p is set only for item lines, so numeric fields are 0 on header, text, subtotal and
        // long-text lines, while z still supplies the text and the position number.
        BelegPosition? p = z is null || z.IstText ? null : z.Position;
        switch (f)
        {
            case "art_text": return z?.Text ?? "";
            // The article number is given for item lines and text-position lines; subtotal, header
            // and long-text lines give an empty string.
            case "art_nr": return S(z is { IstText: false } || z is { Position.Zeilenart: PositionsArt.Text }
                ? z!.Position?.ArtNr : null);
            // "T" marks every text line, including header and long-text lines.
            case "st_spalte": return z?.IstText == true ? "T" : "";
            case "menge": return Z(p?.Berechnungsmenge);
            case "menge_eingabe": return Z(p?.Menge);
            case "gewicht": return Z(p?.Gewicht);
            case "buch_dat": return p?.BuchDatum;
            case "ur_menge": return Z(p?.UrMenge);
            case "einzel_pr": return Z(p?.Einzelpreis);
            case "einzel_pr2": return Z(p?.Einzelpreis2);
            case "ges_betrag": return Z(p?.Gesamtbetrag);
            case "rabatt_p": return Z(p?.RabattProz);
            case "txt_p_einh": return S(p?.Berechnungseinheit);
            case "einh_eingabe": return S(p?.EinheitText);
            case "gew_einh": return S(p?.GewEinheitText);
            case "mpeinh1_99": return Z(p?.MengeneinheitNr);
            case "st_satz_p": return Z(p?.Steuersatz);
            // This reads z.Position, so text positions and subtotals keep their number, and header
            // and long-text lines give 0.
            case "pos_nr": return (decimal)(z?.Position?.PosNr ?? 0);
            case "pos_nr1": return S(z?.Position?.PosNrText);
            case "art_gruppe": return S(p?.Artikelgruppe);
            case "text_int": return S(p?.TextIntern);
            case "pr_list1_6": return (decimal)(p?.Preisliste ?? 0);
            case "ean_code": return S(p?.EanCode);
            case "erledigt": return p?.Erledigt ?? false;
            case "abschlag": return 0m;
            case "feld_a" or "feld_b" or "feld_c" or "feld_d": return "";
            case "mtz": return 0m;
            default: return Unbekannt(out gefunden);
        }
    }

    /// <summary>
    /// Reads the company record from the lookup data; plz_ort is trimmed, so a missing postcode or
    /// town leaves no stray space.
    /// </summary>
    private object? Firma(string f, out bool gefunden)
    {
        gefunden = true;
        var fa = _n.Firma;
        return f switch
        {
            "f_name" => fa.Name,
            "branche" => S(fa.Branche), "strasse" => S(fa.Strasse),
            "plz_ort" => (fa.Plz + " " + fa.Ort).Trim(),
            "tel" => S(fa.Telefon), "fax" => S(fa.Fax),
            "e_mail" => S(fa.Email), "internet" => S(fa.Internet),
            "usti_nr" => S(fa.UstIdNr), "steuer_nr" => S(fa.SteuerNr),
            "iln_nr" => S(fa.ILN),
            _ => Unbekannt(out gefunden),
        };
    }

    private object? Adresse(string f, out bool gefunden)
    {
        gefunden = true;
        // Reads the address that the constructor or the last Seek on adr_stamm selected.
        var a = _adresse;
        return f switch
        {
            "adr_nr" => (decimal)(a?.AdrNr ?? 0),
            "kurzname" => S(a?.Kurzname),
            "anrede" => S(a?.Anrede),
            "name1" => S(a?.Name1),
            "name2" => S(a?.Name2),
            "branche" => S(a?.Branche),
            "strasse" => S(a?.Strasse),
            "lkz_plz" => S(a?.Plz),
            "ortsname" => S(a?.Ort),
            "telefon" or "tel" => S(a?.Telefon),
            "telefax" or "fax" => S(a?.Telefax),
            "e_mail" or "email" => S(a?.Email),
            "ust_idnr" => S(a?.UstIdNr),
            "iln_nr" => S(a?.ILN),
            _ => Unbekannt(out gefunden),
        };
    }

    private object? WaehrungFeld(string f, out bool gefunden)
    {
        gefunden = true;
        // When no currency is set, the number is 0 and the short name and description fall back to
        // EUR and Euro.
        var w = _waehrung;
        return f switch
        {
            "nr" => (decimal)(w?.Nr ?? 0),
            "kurz" => w?.Kurz ?? "EUR",
            "bezeich1" or "bezeich" => w?.Bezeichnung ?? "Euro",
            _ => Unbekannt(out gefunden),
        };
    }

    private object? Einheit(string f, out bool gefunden)
    {
        gefunden = true;
        // Uses the unit from Seek; otherwise it uses the unit whose number matches the current
        // line's position. If neither applies, kurzname falls back to the unit text entered on the
        // position.
        var e = _einheit ?? _n.Mengeneinheiten.FirstOrDefault(m => m.Nr == Aktuell?.Position?.MengeneinheitNr);
        return f switch
        {
            "mp_nr" => (decimal)(e?.Nr ?? 0),
            "kurzname" => S(e?.Kurzname ?? Aktuell?.Position?.EinheitText),
            "bezeich" => e?.Bezeichnung ?? "",
            _ => Unbekannt(out gefunden),
        };
    }

    private object? Schluessel(string f, out bool gefunden)
    {
        gefunden = true;
        // Set only by a Seek on steuer_schl since the last Gehe; without one, the fields give 0
        // and empty text.
        var s = _schluessel;
        return f switch
        {
            "schl_nr" => (decimal)(s?.Nr ?? 0),
            "steuersatz" => s?.Steuersatz ?? 0m,
            "bezeich" => s?.Bezeichnung ?? "",
            _ => Unbekannt(out gefunden),
        };
    }
}
