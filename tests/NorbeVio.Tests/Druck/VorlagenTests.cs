/*
 * Tests the print-template path from end to end. An FRX form is turned into a Vorlage by
 * VorlageUmwandlung, saved as JSON and read back, then printed into a PDF by VorlageDruck, and the
 * page texts read back from the saved file are checked for expected values. A small hand-built
 * form checks page numbers, the carry-over total on all but the last page, and the down-payment
 * blocks for final invoices. FormularDruck, run through BelegPdf, checks that a template prints
 * once per copy count and that FRX forms print as often as their count.
 */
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
        // The only variable the conversion creates is named summe, without the m. prefix that the
        // formula uses.
        Assert.Equal("summe", Assert.Single(vorlage.Variablen).Name);
        Assert.Contains(ergebnis.Hinweise, h => h.Contains("FoxPro-Formeln"));
        // Zwei Zahlenfelder mit „+“ ergeben ihre Summe, nicht beide Texte nebeneinander.
        Assert.Null(VorlageUmwandlung.Uebersetzen("belege.ges_ne_bel + belege.ges_mw_bel"));

        // The top margin is set to zero so the round trip shows that a zero margin survives
        // reading and is not replaced.
        vorlage.RandOben = 0;
        var json = vorlage.Speichern();
        var gelesen = Vorlage.Lesen(json);
        // Saving the template that was read back must give identical JSON, so reading loses and
        // reorders nothing.
        Assert.Equal(json, gelesen.Speichern());
        Assert.Equal(0, gelesen.RandOben);
        Assert.Equal(vorlage.Elemente.Count, gelesen.Elemente.Count);

        var datei = Path.Combine(DruckDaten.Ordner(), "vorlage.pdf");
        using (var dok = new PdfSharp.Pdf.PdfDocument())
        {
            var hinweise = VorlageDruck.Drucken(gelesen, new BelegFrxDaten(DruckDaten.Rechnung(), FrxDatei.Nachschlag()),
                dok, _ => null, Exemplar.Original, alsPdf: true);
            Assert.Empty(hinweise);
            dok.Save(datei);
        }
        // Assert.Single requires the whole converted invoice to fit on one PDF page.
        var text = Assert.Single(DruckDaten.Seitentexte(datei));
        foreach (var erwartet in new[] { "Rechnung", "Nr. 1001", "02.03.2026", "MUSTER HAUSTECHNIK GMBH", "Rabatt 5 %",
                     "Kunde AG", "Schrauben verzinkt", "121,50", "Seite 1", "176,50", "167,68" })
            Assert.Contains(erwartet, text);
    }
}

public class VorlageDruckRegelnTests
{
    /// <summary>
    /// Every test element is 150 wide and 5 high, and it prints on all pages unless a page
    /// condition is passed.
    /// </summary>
    private static VorlageElement Text(BereichArt bereich, double y, string inhalt, SeitenBedingung seite = SeitenBedingung.Alle) =>
        new() { Bereich = bereich, Y = y, Breite = 150, Hoehe = 5, Inhalt = inhalt, Seite = seite };

    /// <summary>
    /// Each position prints as one 5-high row. The second footer line carries the running total and
    /// is limited to pages other than the last.
    /// </summary>
    private static Vorlage Formular() => new()
    {
        Bereiche =
        [
            new() { Art = BereichArt.Seitenkopf, Hoehe = 20 },
            new() { Art = BereichArt.Positionen, Hoehe = 5 },
            new() { Art = BereichArt.Abschluss, Hoehe = 10 },
            new() { Art = BereichArt.Seitenfuss, Hoehe = 10 },
        ],
        Elemente =
        [
            Text(BereichArt.Seitenkopf, 0, "{Beleg.Titel} {Beleg.Nummer}"),
            Text(BereichArt.Positionen, 0, "{Position.Text} {Position.Gesamt}"),
            Text(BereichArt.Abschluss, 0, "{Beleg.Zahlungsbedingung}"),
            Text(BereichArt.Seitenfuss, 0, "Seite {Seite.Nummer} von {Seite.Anzahl}"),
            Text(BereichArt.Seitenfuss, 5, "Übertrag {Summe.Uebertrag}", SeitenBedingung.NichtLetzteSeite),
        ],
    };

    /// <summary>
    /// Each caller passes its own name, so each test gets its own output folder. A print that
    /// returns any hint fails the test, and the result is one text per PDF page.
    /// </summary>
    private static List<string> Drucken(Vorlage v, NorbeVio.Domain.Beleg beleg, string name)
    {
        var datei = Path.Combine(DruckDaten.Ordner(name), "vorlage.pdf");
        using (var dok = new PdfSharp.Pdf.PdfDocument())
        {
            Assert.Empty(VorlageDruck.Drucken(v, new BelegFrxDaten(beleg, FrxDatei.Nachschlag()), dok, _ => null, Exemplar.Original, false));
            dok.Save(datei);
        }
        return DruckDaten.Seitentexte(datei);
    }

    [Fact]
    public void Seitenzahl_Gesamtzahl_und_Uebertrag_ueber_mehrere_Seiten()
    {
        var beleg = DruckDaten.Rechnung();
        // Seventy positions, each with quantity 1 at 10.00, do not fit on one page, so the print
        // must run onto a second page.
        beleg.Positionen = [.. Enumerable.Range(1, 70).Select(i => new NorbeVio.Domain.BelegPosition
            { PosNr = i, ArtText = $"Teil {i:00}", Menge = 1, Einzelpreis = 10m, Steuersatz = 19 })];
        NorbeVio.Domain.BelegRechner.Berechne(beleg);

        var seiten = Drucken(Formular(), beleg, nameof(Seitenzahl_Gesamtzahl_und_Uebertrag_ueber_mehrere_Seiten));

        Assert.Equal(2, seiten.Count);
        Assert.Contains("Seite 1 von 2", seiten[0]);
        Assert.Contains("Seite 2 von 2", seiten[1]);
        // The carry-over is checked against the positions that actually landed on page 1. For
        // example, 50 positions there must give Übertrag 500,00.
        int aufSeite1 = Enumerable.Range(1, 70).Count(i => seiten[0].Contains($"Teil {i:00}"));
        Assert.Contains($"Übertrag {aufSeite1 * 10},00", seiten[0]);
        Assert.DoesNotContain("Übertrag", seiten[1]);
        // The closing area follows the last position, so the payment term must appear on page 2.
        Assert.Contains("Zahlbar bis 16.03.2026 ohne Abzug.", seiten[1]);
    }

    [Fact]
    public void Abschlagsbausteine_erscheinen_nur_auf_Schlussrechnungen_mit_Abschlaegen()
    {
        var v = Formular();
        // The first call adds the down-payment blocks to the template. The second call returns
        // false, so it does not add them again.
        Assert.True(VorlageBausteine.AbschlaegeEinfuegen(v));
        Assert.False(VorlageBausteine.AbschlaegeEinfuegen(v));

        // On a normal invoice the added blocks stay hidden: the payment term prints and no
        // remaining amount appears.
        var ohne = string.Concat(Drucken(v, DruckDaten.Rechnung(), "ohne"));
        Assert.Contains("Zahlbar bis", ohne);
        Assert.DoesNotContain("Restbetrag", ohne);

        var schluss = DruckDaten.Rechnung();
        schluss.IstSchlussrechnung = true;
        schluss.Abzuege = [new() { AbschlagNr = 1, BelegNr = 11, Belegdatum = new DateTime(2026, 1, 1), Netto = 50m, MwSt = 9.50m, Brutto = 59.50m }];
        NorbeVio.Domain.BelegRechner.Berechne(schluss);
        var mit = string.Concat(Drucken(v, schluss, "mit"));
        Assert.Contains("-59,50", mit);
        Assert.Contains("136,62", mit);                       // 196,12 − 59,50
        Assert.Contains("1. Abschlagsrechnung Nr. 11 vom 01.01.2026", mit);
        // Der alte Zahlungsvermerk weicht dem neuen: er steht nur einmal da.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(mit, "Zahlbar bis"));
    }
}

public class FormularDruckTests
{
    [Fact]
    public void BelegPdf_druckt_die_Druckvorlage_je_Exemplar_und_die_FRX_Formulare_je_Anzahl()
    {
        var ordner = DruckDaten.Ordner();
        var vorlage = VorlageUmwandlung.Umwandeln(FrxDatei.Rechnung()).Vorlage;
        // {Exemplar} prints the name of the copy on each page. The NurPapier element must not
        // appear when printing to PDF.
        vorlage.Elemente.Add(new VorlageElement { Bereich = BereichArt.Seitenkopf, Y = 40, Breite = 50, Hoehe = 5, Inhalt = "{Exemplar}" });
        vorlage.Elemente.Add(new VorlageElement { Bereich = BereichArt.Seitenkopf, Y = 45, Breite = 50, Hoehe = 5, Inhalt = "NUR PAPIER", Ausgabe = AusgabeBedingung.NurPapier });
        // With no FRX forms, the template prints once for each copy in Exemplare. One Original and
        // two Kopie give three pages.
        var druck = new NorbeVio.Druck.FormularDruck([], FrxDatei.Nachschlag(), _ => null)
        {
            Vorlage = vorlage, VorlageName = "Rechnung",
            Exemplare = [(Exemplar.Original, 1), (Exemplar.Kopie, 2)], AlsPdf = true,
        };
        var beleg = DruckDaten.Rechnung();
        var datei = Path.Combine(ordner, "vorlage.pdf");

        NorbeVio.Druck.BelegPdf.Speichern(new NorbeVio.Druck.BelegDruckDaten(beleg, DruckDaten.Firma(), "", true, druck), datei);

        var seiten = DruckDaten.Seitentexte(datei);
        Assert.Equal(3, seiten.Count);
        Assert.Contains("Original", seiten[0]);
        Assert.All(seiten.Skip(1), s => Assert.Contains("Kopie", s));
        Assert.All(seiten, s => Assert.DoesNotContain("NUR PAPIER", s));
        Assert.Empty(druck.Hinweise);

        // An FRX form given with count 2 prints twice, so the company name appears on exactly two
        // pages.
        var frx = new NorbeVio.Druck.FormularDruck([(FrxDatei.Rechnung(), 2)], FrxDatei.Nachschlag(), _ => null);
        NorbeVio.Druck.BelegPdf.Speichern(new NorbeVio.Druck.BelegDruckDaten(beleg, DruckDaten.Firma(), "", true, frx), datei);
        Assert.Equal(2, DruckDaten.Seitentexte(datei).Count(s => s.Contains("MUSTER HAUSTECHNIK GMBH")));
    }
}
