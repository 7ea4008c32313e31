/*
 * Builds small FoxPro report files in memory for the printing tests. Schreiben turns a list of
 * Objekt rows into DBF bytes. It writes the header through Dbf.DbfTests.KopfSchreiben, then one
 * fixed-width record per object laid out by Felder, then an end marker. Rechnung runs a sample
 * invoice layout through Schreiben and FrxBericht.Lesen. Nachschlag supplies the lookup data that
 * the print tests pass in with a receipt. Felder fixes both the header columns and the record
 * layout, so the dictionary in Schreiben needs a value for every column name in it.
 */
using System.Buffers.Binary;
using System.Globalization;
using System.Text;
using NorbeVio.Domain;
using NorbeVio.Druck.Frx;

namespace NorbeVio.Tests.Druck;

/// <summary>
/// Schreibt einen kleinen FoxPro-Bericht (.frx) als DBF-Tabelle mit eigenem, schlankem Aufbau:
/// nur Zeichen-, Zahl- und Logikfelder, keine Memodatei.
/// </summary>
internal static class FrxDatei
{
    /// <summary>
    /// One report row. Typ and Code go to OBJTYPE and OBJCODE, and V, H, B and Hoehe go to position
    /// and size; omitted values default to empty text, zero, or font size 10.
    /// </summary>
    internal sealed record Objekt(int Typ, int Code, string Ausdruck, double V, double H = 0, double B = 0,
        double Hoehe = 0, string Name = "", string Picture = "", int Offset = 0, int Stil = 0,
        int Stiftmuster = 0, int Summenart = 0, int Zuruecksetzen = 0, double Schriftgroesse = 10);

    /// <summary>
    /// Column name, DBF type letter, width and decimals. The same array goes to the header writer
    /// and drives the record loop, so a record is one flag byte plus the sum of these widths.
    /// </summary>
    private static readonly (string Name, char Typ, int Laenge, int Dezimalen)[] Felder =
    [
        ("OBJTYPE", 'N', 3, 0), ("OBJCODE", 'N', 3, 0), ("NAME", 'C', 20, 0), ("EXPR", 'C', 120, 0),
        ("SUPEXPR", 'C', 60, 0), ("VPOS", 'N', 12, 3), ("HPOS", 'N', 12, 3), ("WIDTH", 'N', 12, 3),
        ("HEIGHT", 'N', 12, 3), ("FONTFACE", 'C', 20, 0), ("FONTSIZE", 'N', 3, 0), ("FONTSTYLE", 'N', 3, 0),
        ("OFFSET", 'N', 3, 0), ("PICTURE", 'C', 30, 0), ("STRETCH", 'L', 1, 0), ("PENSIZE", 'N', 5, 0),
        ("PENPAT", 'N', 5, 0), ("FILLPAT", 'N', 5, 0), ("PENRED", 'N', 5, 0), ("PENGREEN", 'N', 5, 0),
        ("PENBLUE", 'N', 5, 0), ("FILLRED", 'N', 5, 0), ("FILLGREEN", 'N', 5, 0), ("FILLBLUE", 'N', 5, 0),
        ("FILLCHAR", 'C', 1, 0), ("TOTALTYPE", 'N', 2, 0), ("RESETTOTAL", 'N', 2, 0), ("TAG", 'C', 30, 0),
    ];

    public static byte[] Schreiben(IReadOnlyList<Objekt> objekte)
    {
        var ms = new MemoryStream();
        // Passes objekte.Count as the record count, so the header announces exactly as many
        // records as the loop below writes.
        Dbf.DbfTests.KopfSchreiben(ms, 0x03, Felder, objekte.Count);
        foreach (var o in objekte)
        {
            // Holds every column of Felder by name; a column missing here would make werte[name]
            // throw KeyNotFoundException. Columns the tests never vary get fixed values, for
            // example Arial, pen size 1 and fill colour 255/255/255.
            var werte = new Dictionary<string, object>
            {
                ["OBJTYPE"] = o.Typ, ["OBJCODE"] = o.Code, ["NAME"] = o.Name, ["EXPR"] = o.Ausdruck,
                ["SUPEXPR"] = "", ["VPOS"] = o.V, ["HPOS"] = o.H, ["WIDTH"] = o.B, ["HEIGHT"] = o.Hoehe,
                ["FONTFACE"] = "Arial", ["FONTSIZE"] = o.Schriftgroesse, ["FONTSTYLE"] = o.Stil, ["OFFSET"] = o.Offset,
                ["PICTURE"] = o.Picture, ["STRETCH"] = false, ["PENSIZE"] = 1, ["PENPAT"] = o.Stiftmuster,
                ["FILLPAT"] = 0, ["PENRED"] = 0, ["PENGREEN"] = 0, ["PENBLUE"] = 0,
                ["FILLRED"] = 255, ["FILLGREEN"] = 255, ["FILLBLUE"] = 255, ["FILLCHAR"] = "C",
                ["TOTALTYPE"] = o.Summenart, ["RESETTOTAL"] = o.Zuruecksetzen, ["TAG"] = "",
            };
            // Starts each record with a space, the DBF flag for a row that is not deleted.
            ms.WriteByte((byte)' ');
            foreach (var (name, typ, laenge, dezimalen) in Felder)
            {
                // Booleans become T or F and strings are padded on the right. Numbers are
                // formatted with the column's decimals in invariant culture and padded on the
                // left, so VPOS 22083.333 with 12 places and 3 decimals becomes "   22083.333".
                string text = werte[name] switch
                {
                    bool b => b ? "T" : "F",
                    string s => s.PadRight(laenge),
                    var z => Convert.ToDecimal(z).ToString("F" + dezimalen, CultureInfo.InvariantCulture).PadLeft(laenge),
                };
                // The slice cuts longer text to the column width; for example, a 130-character
                // EXPR keeps its first 120. Latin1 writes one byte per character, so every column
                // takes exactly laenge bytes.
                ms.Write(Encoding.Latin1.GetBytes(text[..laenge]));
            }
        }
        // 0x1A is the DBF end-of-file marker after the last record.
        ms.WriteByte(0x1A);
        return ms.ToArray();
    }

    /// <summary>
    /// Ein Rechnungsformular: Seitenkopf mit Titel, Nummer, Datum, Firma, Rabatt und Anschrift,
    /// Positionen mit Text und Betrag, Seitenfuß mit Seitenzahl, Abschluss mit Rechenwert und Netto.
    /// </summary>
    public static FrxBericht Rechnung()
    {
        // Each band starts at the previous start plus that band's height plus 2083.333. For
        // example, 0 + 20000 + 2083.333 = 22083.333 and 22083.333 + 1800 + 2083.333 ≈ 25966.667,
        // so every field below lands inside the band its V value names.
        const double kopf = 0, detail = 22083.333, fuss = 25966.667, abschluss = 30550;
        // The four rows of type 9 are the bands (codes 1, 4, 7, 8). The last row, of type 18, is
        // the report variable summe totalling temp_pos.ges_betrag. The other twelve rows are the
        // printable elements the test counts.
        Objekt[] objekte =
        [
            new(9, 1, "", 0, Hoehe: 20000),
            new(9, 4, "", 0, Hoehe: 1800),
            new(9, 7, "", 0, Hoehe: 2500),
            new(9, 8, "", 0, Hoehe: 2500),
            new(5, 0, "\"Rechnung\"", kopf + 500, 0, 30000, 2200, Stil: 1, Schriftgroesse: 14),
            new(8, 0, "\"Nr. \" + ALLTRIM(STR(belege.bel_nr))", kopf + 3000, 0, 30000, 1800),
            new(8, 0, "DTOC(belege.bel_datum)", kopf + 5000, 0, 30000, 1800),
            new(8, 0, "UPPER(firmenstamm.f_name)", kopf + 7000, 0, 30000, 1800),
            new(8, 0, "IIF(belege.rabatt_p > 0, \"Rabatt \" + ALLTRIM(STR(belege.rabatt_p)) + \" %\", \"\")", kopf + 9000, 0, 30000, 1800),
            new(8, 0, "belege.name1", kopf + 11000, 0, 30000, 1800),
            new(6, 0, "", kopf + 19000, 0, 70000, 0, Stiftmuster: 8),
            new(8, 0, "temp_pos.art_text", detail, 0, 40000, 1800),
            new(8, 0, "temp_pos.ges_betrag", detail, 50000, 15000, 1800, Picture: "\"@Z 99,999.99\"", Offset: 1),
            new(8, 0, "\"Seite \" + ALLTRIM(STR(_pageno))", fuss, 0, 20000, 1800),
            new(8, 0, "m.summe", abschluss, 0, 15000, 1800, Picture: "\"999,999.99\""),
            new(8, 0, "belege.ges_ne_bel", abschluss, 20000, 15000, 1800, Picture: "\"999,999.99\""),
            new(18, 0, "temp_pos.ges_betrag", 0, Name: "summe", Summenart: 2, Zuruecksetzen: 1),
        ];
        // The third argument names the report; as FrxFehlerTests shows, it is the prefix of every
        // hint.
        return FrxBericht.Lesen(Schreiben(objekte), null!, "RE_Papier");
    }

    /// <summary>
    /// Firma and Kunde come from DruckDaten, and the three lists are empty; the payment text
    /// contains the placeholder {NettoDatum}.
    /// </summary>
    public static FrxNachschlag Nachschlag() =>
        new(DruckDaten.Firma(), DruckDaten.Kunde(), [], [], [], "Zahlbar bis {NettoDatum} ohne Abzug.");
}
