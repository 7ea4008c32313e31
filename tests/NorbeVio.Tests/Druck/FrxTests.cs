/*
 * Tests the FoxPro report pipeline end to end. Reports built by FrxDatei are read with
 * FrxBericht.Lesen and printed by FrxDruck.Drucken into a PdfSharp document. That document is
 * saved under DruckDaten.Ordner() and checked through the extracted page text. Further tests cover
 * expression evaluation in VfpAusdruck, number and picture formatting in VfpFormat, hints for
 * unknown fields and functions, and conversion of palette bitmaps with a hint for a missing image.
 */
using NorbeVio.Domain;
using NorbeVio.Druck.Frx;

namespace NorbeVio.Tests.Druck;

public class FrxTests
{
    [Fact]
    public void FrxDruck_druckt_den_gelesenen_Bericht_fuer_einen_Beleg()
    {
        var bericht = FrxDatei.Rechnung();
        // Four type-9 rows give four bands, twelve printable rows give the elements, and the
        // single type-18 row gives the variable summe.
        Assert.Equal(4, bericht.Baender.Count);
        Assert.Equal(12, bericht.Elemente.Count);
        Assert.Equal("summe", Assert.Single(bericht.Variablen).Name);
        // Felder liegen im Band, dessen Anfang am nächsten darüber liegt.
        Assert.Equal(FrxBandArt.Detail, bericht.Elemente.Single(e => e.Ausdruck == "temp_pos.art_text").Band.Art);

        var datei = Path.Combine(DruckDaten.Ordner(), "frx.pdf");
        using (var dok = new PdfSharp.Pdf.PdfDocument())
        {
            // The image loader returns null for any name; this layout has no image objects, so no
            // hints are expected.
            var hinweise = FrxDruck.Drucken(bericht, new BelegFrxDaten(DruckDaten.Rechnung(), FrxDatei.Nachschlag()), dok, _ => null);
            Assert.Empty(hinweise);
            dok.Save(datei);
        }

        // The sample receipt must fit on a single page.
        var text = Assert.Single(DruckDaten.Seitentexte(datei));
        // Amounts appear in German format, as the @Z picture yields. 176,50 is the variable summe
        // and 167,68 is belege.ges_ne_bel, both printed in the summary band.
        foreach (var erwartet in new[] { "Rechnung", "Nr. 1001", "02.03.2026", "MUSTER HAUSTECHNIK GMBH", "Rabatt 5 %",
                     "Kunde AG", "Schrauben verzinkt", "121,50", "Arbeiten laut Absprache", "Seite 1",
                     "176,50", "167,68" })
            Assert.Contains(erwartet, text);
    }

    [Fact]
    public void Gruppenfuss_zeigt_die_letzte_Zeile_seiner_Gruppe()
    {
        // Band codes 3, 4 and 5 with heights of 1800 start at 0, 3883.333 and 7766.666, because
        // each start adds 1800 + 2083.333. The field at 2 × 3883.333 therefore falls into the
        // third band.
        FrxDatei.Objekt[] objekte =
        [
            new(9, 3, "temp_pos.art_text", 0, Hoehe: 1800),
            new(9, 4, "", 0, Hoehe: 1800),
            new(9, 5, "", 0, Hoehe: 1800),
            new(8, 0, "\"Ende \" + temp_pos.art_text", 2 * (1800 + 2083.333), 0, 40000, 1800),
        ];
        var bericht = FrxBericht.Lesen(FrxDatei.Schreiben(objekte), null!, "Gruppen");
        var datei = Path.Combine(DruckDaten.Ordner(), "gruppen.pdf");
        using (var dok = new PdfSharp.Pdf.PdfDocument())
        {
            FrxDruck.Drucken(bericht, new BelegFrxDaten(DruckDaten.Rechnung(), FrxDatei.Nachschlag()), dok, null);
            dok.Save(datei);
        }
        var text = Assert.Single(DruckDaten.Seitentexte(datei));
        // The two positions differ in art_text, so each forms its own group and gets its own
        // footer line.
        Assert.Contains("Ende Schrauben verzinkt", text);
        Assert.Contains("Ende Montage", text);
    }

    [Fact]
    public void VfpAusdruck_wertet_Felder_IIF_Text_und_Datumsfunktionen_aus()
    {
        var daten = new BelegFrxDaten(DruckDaten.Rechnung(), FrxDatei.Nachschlag());

        // EMPTY(belege.bestnr) is true for the sample receipt, so IIF takes the first branch.
        Assert.Equal("ohne Bestellung", VfpAusdruck.Auswerten("IIF(EMPTY(belege.bestnr), 'ohne Bestellung', 'Best. ' + belege.bestnr)", daten));
        // SUBSTR takes the first five characters of "Kunde AG", and [/] is a string literal in
        // brackets. Unqualified bel_nr 1001 is padded to "001001".
        Assert.Equal("Kunde/001001", VfpAusdruck.Auswerten("SUBSTR(belege.name1, 1, 5) + [/] + PADL(ALLTRIM(STR(bel_nr)), 6, '0')", daten));
        // 2026 × 100 + 3 = 202603, returned as a decimal.
        Assert.Equal(202603m, VfpAusdruck.Auswerten("YEAR(belege.bel_datum) * 100 + MONTH(belege.bel_datum)", daten));
        // Adding a number to a date adds days: 02.03.2026 plus belege.netto_tage gives 16.03.2026.
        Assert.Equal("16.03.2026", VfpAusdruck.Auswerten("DTOC(belege.bel_datum + belege.netto_tage)", daten));
        // = vergleicht Text wie FoxPro nur auf den Anfang, == genau.
        Assert.Equal(true, VfpAusdruck.Auswerten("belege.name1 = 'Kunde' .AND. !(belege.name1 == 'Kunde')", daten));
        // SEEK positions the adr_stamm1 lookup on the address, and the following field read comes
        // from that row.
        Assert.Equal("einkauf@kunde.example", VfpAusdruck.Auswerten("IIF(SEEK(belege.adr_nr, 'adr_stamm1'), adr_stamm1.e_mail, '')", daten));
        // Gives 2 only if ^ groups from the right: 2^(3^2) = 512 and 512 / 256 = 2, whereas
        // (2^3)^2 / 256 would be 0.25.
        Assert.Equal(2m, VfpAusdruck.Auswerten("2^3^2 / 256", daten));
        // A negative digit count rounds to hundreds: 1234.5 becomes 1200.
        Assert.Equal(1200m, VfpAusdruck.Auswerten("ROUND(1234.5, -2)", daten));
    }

    [Fact]
    public void VfpFormat_formatiert_Zahlen_wie_STR_und_TRANSFORM()
    {
        // "1234,50" has seven characters, so it gets one leading space to reach width 8, with a
        // comma as decimal separator.
        Assert.Equal(" 1234,50", VfpFormat.Str(1234.5m, 8, 2));
        // 123456 needs six digits and does not fit into width 4, so the width is filled with
        // asterisks.
        Assert.Equal("****", VfpFormat.Str(123456m, 4, 0));
        Assert.Equal("1.234,50", VfpFormat.Transform(1234.5m, "@Z 99,999.99"));
        // @Z turns zero into an empty string.
        Assert.Equal("", VfpFormat.Transform(0m, "@Z 99,999.99"));
        // 1234 has more digits than the three 9 placeholders, so the picture's width is filled
        // with asterisks.
        Assert.Equal("***", VfpFormat.Transform(1234m, "999"));
        // @! upper-cases, X and 9 take one character each, and the hyphen is inserted as a
        // literal.
        Assert.Equal("AB-12", VfpFormat.Transform("ab12", "@! XX-99"));
        Assert.Equal(1, VfpFormat.Ausrichtung("@J"));
    }
}

public class FrxFehlerTests
{
    [Fact]
    public void Unbekannte_Felder_werden_gemeldet_und_der_Druck_laeuft_weiter()
    {
        // All three faulty or valid fields sit in the one detail band. The report name "Kaputt"
        // prefixes the hints.
        var bericht = FrxBericht.Lesen(FrxDatei.Schreiben(
        [
            new(9, 4, "", 0, Hoehe: 1800),
            new(8, 0, "belege.gibt_es_nicht", 0, 0, 30000, 1800),
            new(8, 0, "FUNKTIONX(1)", 0, 40000, 30000, 1800),
            new(8, 0, "temp_pos.art_text", 0, 80000, 30000, 1800),
        ]), null!, "Kaputt");

        using var dok = new PdfSharp.Pdf.PdfDocument();
        var hinweise = FrxDruck.Drucken(bericht, new BelegFrxDaten(DruckDaten.Rechnung(), FrxDatei.Nachschlag()), dok, _ => null);

        // Jede Meldung einmal, obwohl jede Zeile sie auslöst.
        Assert.Equal(["Kaputt: Feld belege.gibt_es_nicht unbekannt – Ausdruck „belege.gibt_es_nicht“",
                      "Kaputt: Funktion FUNKTIONX() wird nicht unterstützt – Ausdruck „FUNKTIONX(1)“"], hinweise.Order());
        // Printing goes on after the errors and still produces one page.
        Assert.Equal(1, dok.PageCount);
    }
}

public class FrxBildTests
{
    /// <summary>Ein 3×2-BMP mit 4 Bit Farbtiefe und der Palette Rot, Grün, Blau (Zeilen von unten).</summary>
    private static byte[] PalettenBmp()
    {
        // 54 header bytes, three palette entries of 4 bytes, and two pixel rows. Each row is 3 × 4
        // bits = 12 bits, padded to 4 bytes.
        var bmp = new byte[54 + 3 * 4 + 2 * 4];
        bmp[0] = (byte)'B'; bmp[1] = (byte)'M';
        BitConverter.GetBytes(bmp.Length).CopyTo(bmp, 2);
        // Pixel data starts after the header and the 12 palette bytes, at offset 66.
        BitConverter.GetBytes(54 + 12).CopyTo(bmp, 10);
        BitConverter.GetBytes(40).CopyTo(bmp, 14);
        BitConverter.GetBytes(3).CopyTo(bmp, 18);
        // A positive height stores rows bottom-up, so the row at offset 66 is the bottom image
        // row.
        BitConverter.GetBytes(2).CopyTo(bmp, 22);
        BitConverter.GetBytes((ushort)1).CopyTo(bmp, 26);
        BitConverter.GetBytes((ushort)4).CopyTo(bmp, 28);
        BitConverter.GetBytes(3).CopyTo(bmp, 46);                     // drei Farben
        byte[] palette = [0, 0, 255, 0, 0, 255, 0, 0, 255, 0, 0, 0];  // BGR0: Rot, Grün, Blau
        palette.CopyTo(bmp, 54);
        // The high nibble comes first: 0x01 gives indices 0 and 1, and 0x20 gives 2 followed by a
        // padding nibble.
        bmp[66] = 0x01; bmp[67] = 0x20;                               // Zeile 1: 0, 1, 2
        bmp[70] = 0x21; bmp[71] = 0x00;                               // Zeile 2: 2, 1, 0
        return bmp;
    }

    [Fact]
    public void Palettenbilder_werden_zu_24_Bit_und_fehlende_Bilder_gemeldet()
    {
        var bmp = NorbeVio.Druck.BildDaten.FuerPdf(PalettenBmp());
        // Offset 28 holds bits per pixel, which after conversion must be 24.
        Assert.Equal(24, BitConverter.ToUInt16(bmp, 28));
        // Zeilen auf 4 Byte aufgefüllt: 3 × 3 Byte → 12 Byte je Zeile.
        Assert.Equal<byte>([0, 0, 255, 0, 255, 0, 255, 0, 0], bmp[54..63]);
        Assert.Equal<byte>([255, 0, 0, 0, 255, 0, 0, 0, 255], bmp[66..75]);

        var bericht = FrxBericht.Lesen(FrxDatei.Schreiben(
        [
            new(9, 1, "", 0, Hoehe: 10000),
            new(17, 0, "", 0, 0, 5000, 5000, Name: "logo", Offset: 2),
            new(17, 0, "", 0, 6000, 5000, 5000, Name: "fehlt", Offset: 2),
        ]), null!, "Bilder");
        var datei = Path.Combine(DruckDaten.Ordner(), "bilder.pdf");
        using (var dok = new PdfSharp.Pdf.PdfDocument())
        {
            var hinweise = FrxDruck.Drucken(bericht, new BelegFrxDaten(DruckDaten.Rechnung(), FrxDatei.Nachschlag()), dok,
                name => name == "logo" ? PalettenBmp() : null);
            Assert.Equal(["Bilder: Bild „fehlt“ nicht vorhanden"], hinweise);
            dok.Save(datei);
        }
        using var pdf = UglyToad.PdfPig.PdfDocument.Open(datei);
        // PdfPig confirms that exactly one image, the logo, was placed on the page.
        Assert.Single(pdf.GetPage(1).GetImages());
    }
}
