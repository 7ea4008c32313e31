/*
 * Checks BelegRechner, which numbers the positions, rounds each line total, groups lines by tax
 * rate, applies the document discount per group and writes the sums back onto the Beleg. Berechne
 * both returns the sums and updates the Beleg. Summen works on line totals that are already
 * computed, under a given Steuerfall.
 */
using NorbeVio.Domain;

namespace NorbeVio.Tests.Domain;

public class BelegRechnerTests
{
    /// <summary>
    /// Builds an item line; rabatt is the line discount in percent, and art defaults to Artikel, so
    /// only text lines need it set.
    /// </summary>
    private static BelegPosition Pos(decimal menge, decimal preis, decimal steuersatz, decimal rabatt = 0,
        PositionsArt art = PositionsArt.Artikel) =>
        new() { Menge = menge, Einzelpreis = preis, Steuersatz = steuersatz, RabattProz = rabatt, Zeilenart = art };

    [Fact]
    public void Berechne_MischtSteuersaetze_RabattUndTextzeile()
    {
        // Worked numbers: 3 × 9.99 = 29.97, less 10 % = 26.97; 2 × 50 = 100.00; the 5 % document
        // discount then gives 25.62 and 95.00 per tax group.
        var beleg = new Beleg
        {
            Belegart = Belegart.Rechnung,
            Rabatt1Proz = 5,
            Versandbetrag = 10m,
            Skonto1Proz = 2,
            Positionen =
            [
                Pos(3, 9.99m, 19, rabatt: 10),                 // 26.973 → 26.97
                Pos(1, 5m, 19, art: PositionsArt.Text),        // zählt nicht
                Pos(2, 50m, 7),                                // 100.00
            ],
        };

        var s = BelegRechner.Berechne(beleg);

        Assert.Equal([1, 2, 3], beleg.Positionen.Select(p => p.PosNr));
        Assert.Equal(26.97m, beleg.Positionen[0].Gesamtbetrag);
        Assert.Equal(0m, beleg.Positionen[1].Gesamtbetrag);
        // PositionenNetto is the line sum before the document discount, so 26.97 + 100.00, with
        // nothing added by the text line.
        Assert.Equal(126.97m, s.PositionenNetto);
        Assert.Equal(120.62m, s.Netto);             // 25.62 + 95.00
        Assert.Equal(6.35m, s.Rabatt);              // Rabattbetrag
        Assert.Equal(11.52m, s.Steuer);             // 4.87 + 6.65
        // Brutto is Netto + Steuer = 120.62 + 11.52; the shipping amount of 10 is not added on
        // top.
        Assert.Equal(132.14m, s.Brutto);
        Assert.Equal([19m, 7m], s.Steuern.Select(x => x.Steuersatz));
        Assert.Equal(4.87m, s.Steuern[0].Steuer);
        Assert.Equal(132.14m, beleg.SummeBrutto);
        Assert.Equal(2.44m, beleg.Skontobetrag);    // 2 % von 122.14, ohne Versand
        Assert.Equal(2, beleg.Steuern.Count);
    }

    [Fact]
    public void Summen_BruttoUndSteuerfrei()
    {
        // A gross line of 119 at 19 % is split back into 100 net and 19 tax.
        var brutto = BelegRechner.Summen([new BelegPosition { Gesamtbetrag = 119m, Steuersatz = 19 }], 0, Steuerfall.Brutto);
        Assert.Equal((100m, 19m, 119m), (brutto.Netto, brutto.Steuer, brutto.Brutto));

        // Reverse Charge: eine Gruppe zum Satz 0, keine Steuer
        var rc = BelegRechner.Summen(
            [new BelegPosition { Gesamtbetrag = 100m, Steuersatz = 19 }, new BelegPosition { Gesamtbetrag = 50m, Steuersatz = 7 }],
            0, Steuerfall.ReverseCharge);
        Assert.Equal(0m, Assert.Single(rc.Steuern).Steuersatz);
        Assert.Equal((150m, 0m), (rc.Netto, rc.Steuer));
    }

    [Fact]
    public void Abschlaege_ZiehenNurInDerSchlussrechnungAb()
    {
        // One item of 100 net at 19 % gives 119 gross. The deduction of 50 gross only counts once
        // IstSchlussrechnung is set, and Berechne must run again to pick that up.
        var beleg = new Beleg { Positionen = [Pos(1, 100m, 19)], Abzuege = [new BelegAbschlagAbzug { Brutto = 50m }] };
        BelegRechner.Berechne(beleg);
        Assert.Equal(119m, beleg.Zahlbetrag);

        beleg.IstSchlussrechnung = true;
        BelegRechner.Berechne(beleg);
        Assert.Equal(69m, beleg.Zahlbetrag);
    }
}
