using NorbeVio.Druck.Frx;
using NorbeVio.Druck.Vorlagen;

namespace NorbeVio.Tests.Druck;

public class VorlagenTests
{
    [Fact]
    public void FRX_wird_zur_Vorlage_die_als_JSON_gespeichert_und_gedruckt_wird()
    {
        var ergebnis = VorlageUmwandlung.Umwandeln(FrxDatei.Rechnung());
        var vorlage = ergebnis.Vorlage;

        Assert.Equal([BereichArt.Seitenkopf, BereichArt.Positionen, BereichArt.Abschluss, BereichArt.Seitenfuss],
            vorlage.Bereiche.Select(b => b.Art));
        var inhalte = vorlage.Elemente.Select(e => e.Inhalt).ToList();
        Assert.Contains("Rechnung", inhalte);
        Assert.Contains("Nr. {Beleg.Nummer:0}", inhalte);
        Assert.Contains("{Beleg.Datum:dd.MM.yyyy}", inhalte);
        Assert.Contains("{Anschrift.Name1}", inhalte);
        Assert.Contains("{Position.Gesamt:#,##0.00;-#,##0.00;''}", inhalte);
        // Was sich nicht übersetzen lässt, bleibt FoxPro-Formel – samt dem Rechenwert, den sie nennt.
        Assert.Contains(vorlage.Elemente, e => e.Formel == "m.summe" && e.FormelFormat == "999,999.99");
        Assert.Equal("summe", Assert.Single(vorlage.Variablen).Name);
        Assert.Contains(ergebnis.Hinweise, h => h.Contains("FoxPro-Formeln"));

        var json = vorlage.Speichern();
        var gelesen = Vorlage.Lesen(json);
        Assert.Equal(json, gelesen.Speichern());
        Assert.Equal(vorlage.Elemente.Count, gelesen.Elemente.Count);

        var datei = Path.Combine(DruckDaten.Ordner(), "vorlage.pdf");
        using (var dok = new PdfSharp.Pdf.PdfDocument())
        {
            var hinweise = VorlageDruck.Drucken(gelesen, new BelegFrxDaten(DruckDaten.Rechnung(), FrxDatei.Nachschlag()),
                dok, _ => null, Exemplar.Original, alsPdf: true);
            Assert.Empty(hinweise);
            dok.Save(datei);
        }
        var text = Assert.Single(DruckDaten.Seitentexte(datei));
        foreach (var erwartet in new[] { "Rechnung", "Nr. 1001", "02.03.2026", "MUSTER HAUSTECHNIK GMBH", "Rabatt 5 %",
                     "Kunde AG", "Schrauben verzinkt", "121,50", "Seite 1", "176,50", "167,68" })
            Assert.Contains(erwartet, text);
    }
}
