/*
 * Prints Belege to PDF with BelegPdf.Speichern and reads the pages back as text to check what
 * landed on them. The tests cover the letterhead underlay and the demo mark, and page breaks with
 * a carried-forward sum. They also check that offers get the terms PDF appended but no e-invoice,
 * and that a missing terms file raises an error.
 */
using NorbeVio.Domain;
using NorbeVio.Druck;
using PdfSharp.Drawing;

namespace NorbeVio.Tests.Druck;

public class BelegPdfTests
{
    [Fact]
    public void Rechnung_wird_mit_Summen_Briefpapier_und_Demo_Zeichen_gedruckt()
    {
        var ordner = DruckDaten.Ordner();
        var firma = DruckDaten.Firma();
        // A one-page PDF with known text serves as letterhead, so finding its text on the printed
        // page shows the underlay was drawn.
        firma.BriefpapierPfad = Path.Combine(ordner, "briefpapier.pdf");
        using (var bogen = new PdfSharp.Pdf.PdfDocument())
        {
            var seite = bogen.AddPage();
            using (var g = XGraphics.FromPdfPage(seite))
                g.DrawString("BRIEFKOPF MUSTER", new XFont("Arial", 12), XBrushes.Black, 40, 40);
            bogen.Save(firma.BriefpapierPfad);
        }
        var beleg = DruckDaten.Rechnung();
        var datei = Path.Combine(ordner, BelegPdf.Dateiname(beleg));

        // The demo flag is what puts the DEMOVERSION mark on the page.
        BelegPdf.Speichern(new BelegDruckDaten(beleg, firma, "Zahlbar ohne Abzug.", true, demo: true,
            kunde: DruckDaten.Kunde()), datei);

        var seiten = DruckDaten.Seitentexte(datei);
        var text = Assert.Single(seiten);
        Assert.Contains("Rechnung", text);
        Assert.Contains("1001", text);
        Assert.Contains("Fachbuch Heizung", text);
        // 19 %: (25,00 + 121,50) × 0,95 = 139,18, Steuer 26,44; 7 %: 28,50, Steuer 2,00.
        Assert.Contains("167,68", text);
        Assert.Contains("26,44", text);
        Assert.Contains("196,12", text);
        Assert.Contains("BRIEFKOPF", text);
        Assert.Contains("DEMOVERSION", text);
    }
}

public class BelegPdfRegelnTests
{
    [Fact]
    public void Lange_Belege_brechen_um_und_tragen_die_Summe_auf_die_Folgeseite()
    {
        var beleg = DruckDaten.Rechnung();
        // Forty-five lines of 10,00 each do not fit on one page. Berechne must run again after the
        // positions are replaced, so the line totals and sums match them.
        beleg.Positionen = [.. Enumerable.Range(1, 45).Select(i => new BelegPosition
            { PosNr = i, ArtText = $"Teil {i:00}", Menge = 1, Einzelpreis = 10m, Steuersatz = 19 })];
        BelegRechner.Berechne(beleg);
        var datei = Path.Combine(DruckDaten.Ordner(), "lang.pdf");

        BelegPdf.Speichern(new BelegDruckDaten(beleg, DruckDaten.Firma(), "", false), datei);

        var seiten = DruckDaten.Seitentexte(datei);
        Assert.True(seiten.Count >= 2);
        // Was auf Seite 1 steht, kommt als Übertrag oben auf Seite 2.
        int aufSeite1 = Enumerable.Range(1, 45).Count(i => seiten[0].Contains($"Teil {i:00}"));
        // Spaces are removed so the check does not depend on spacing between label and amount; the
        // carry equals the number of lines on page 1 times 10,00.
        Assert.Contains($"Übertrag:{aufSeite1 * 10},00", seiten[1].Replace(" ", ""));
        Assert.Contains("Seite: 2", seiten[1]);
        // The totals block with Nettobetrag prints only on the last page.
        Assert.DoesNotContain("Nettobetrag", seiten[0]);
        Assert.Contains("Nettobetrag", seiten[^1]);
    }

    [Fact]
    public void Angebot_bleibt_ohne_E_Rechnung_und_AGB_werden_angehaengt()
    {
        var ordner = DruckDaten.Ordner();
        var agb = Path.Combine(ordner, "agb.pdf");
        // A blank two-page PDF serves as the terms file; together with the one-page offer it gives
        // the expected three pages.
        using (var dok = new PdfSharp.Pdf.PdfDocument())
        {
            dok.AddPage();
            dok.AddPage();
            dok.Save(agb);
        }
        var beleg = DruckDaten.Rechnung();
        beleg.Belegart = Belegart.Angebot;
        var firma = DruckDaten.Firma();
        var datei = Path.Combine(ordner, "angebot.pdf");

        // E-invoice data is passed even though this is an Angebot; TryGetEmbeddedFiles returning
        // false confirms it was not embedded.
        BelegPdf.Speichern(new BelegDruckDaten(beleg, firma, "", false, agbDatei: agb), datei,
            DruckDaten.ERechnung(beleg, firma, DruckDaten.Kunde()));

        using var pdf = UglyToad.PdfPig.PdfDocument.Open(datei);
        Assert.Equal(3, pdf.NumberOfPages);
        Assert.False(pdf.Advanced.TryGetEmbeddedFiles(out _));
        Assert.Contains("Angebotssumme", pdf.GetPage(1).Text);

        // A terms path that does not exist must raise InvalidOperationException.
        var fehlt = Assert.Throws<InvalidOperationException>(() => BelegPdf.Speichern(
            new BelegDruckDaten(beleg, firma, "", false, agbDatei: Path.Combine(ordner, "fehlt.pdf")), datei));
        Assert.StartsWith("Die AGB „", fehlt.Message);
    }
}
