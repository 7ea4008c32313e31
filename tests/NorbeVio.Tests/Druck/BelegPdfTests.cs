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
