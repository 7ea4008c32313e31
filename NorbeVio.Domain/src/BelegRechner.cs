namespace NorbeVio.Domain;

/// <summary>
/// Berechnet die Summen eines Belegs: jede Position und jede Steuersatzgruppe
/// wird einzeln gerundet, der Belegrabatt wird auf die Positionssumme angewandt.
/// </summary>
public static class BelegRechner
{
    /// <summary>Geldbeträge werden kaufmännisch auf Cents gerundet (AwayFromZero).</summary>
    public static decimal Runden(decimal betrag) => Math.Round(betrag, 2, MidpointRounding.AwayFromZero);

    /// <summary>Nettobetrag aus einem Bruttobetrag herausrechnen.</summary>
    public static decimal AusBrutto(decimal brutto, decimal steuersatz) =>
        Runden(brutto * 100 / (100 + steuersatz));

    /// <summary>Rundung auf vier Stellen.</summary>
    public static decimal Runden4(decimal betrag) => Math.Round(betrag, 4, MidpointRounding.AwayFromZero);

    /// <summary>Positionsgesamt: Menge × Einzelpreis abzüglich Positionsrabatt.</summary>
    public static decimal PositionsGesamt(decimal menge, decimal einzelpreis, decimal rabattProzent) =>
        Runden(menge * einzelpreis * (1 - rabattProzent / 100));

    /// <summary>
    /// Verkaufsmenge einer Position: Menge × Gewicht, sofern ein Gewicht
    /// hinterlegt ist. Ist Menge 0, gilt das Gewicht allein, nicht 0.
    /// </summary>
    public static decimal Berechnungsmenge(decimal menge, decimal? gewicht) =>
        gewicht is { } g && g != 0 ? (menge != 0 ? menge * g : g) : menge;

    /// <summary>
    /// Berechnet alle berechneten Felder des Belegs (Positionssummen, Netto,
    /// Steuer, Brutto, Skontobetrag, Steuergruppen).
    /// </summary>
    public static BelegSummen Berechne(Beleg beleg)
    {
        // PosNr neu nummerieren, Positionsbeträge berechnen
        var pos = 1;
        // Positions are renumbered from 1 in their current PosNr order, so gaps and duplicates
        // disappear; with equal PosNr the existing sequence decides, because OrderBy is stable.
        foreach (var p in beleg.Positionen.OrderBy(p => p.PosNr))
        {
            p.PosNr = pos++;
            if (p.IstBerechnet)
            {
                // The discount is applied before rounding, so a line is rounded exactly once: 3 ×
                // 9.99 at 10 % gives 26.973, which becomes 26.97.
                p.Gesamtbetrag = PositionsGesamt(p.Berechnungsmenge, p.Einzelpreis, p.RabattProz);
                p.RohertragBetrag = p.Gesamtbetrag - Runden(p.Berechnungsmenge * p.EinzelEk);
            }
            else
            {
                // Lines that are not billed keep no amount and no gross profit, so that Summen,
                // which filters on IstBerechnet, and the stored values match.
                p.Gesamtbetrag = 0;
                p.RohertragBetrag = null;
            }
        }

        // Line totals must be set first, because Summen reads Gesamtbetrag from the same line
        // objects.
        var summen = Summen(beleg.Positionen, beleg.BelegRabattProzent, beleg.Steuerberechnung);

        beleg.SummeNettoPos = summen.PositionenNetto;
        beleg.SummeNetto = summen.Netto;
        beleg.SummeMwSt = summen.Steuer;
        beleg.SummeBrutto = summen.Brutto;
        beleg.Rohertrag = summen.Rohertrag;
        // AbschlaegeBrutto is set before the cash discount is calculated; whether Zahlbetrag
        // depends on it cannot be seen here.
        AbzuegeSummieren(beleg);
        // The same cash discount that BetragMitSkonto subtracts; a null rate gives 0.
        beleg.Skontobetrag = Skonto(beleg);

        // Steuergruppen übernehmen
        beleg.Steuern = summen.Steuern.Select(s => new BelegSteuer
        {
            BelegId = beleg.Id,
            Steuersatz = s.Steuersatz,
            Netto = s.Netto,
            MwSt = s.Steuer,
        }).ToList();

        // The tax groups are rebuilt as new BelegSteuer objects on every call, so any earlier list
        // is replaced completely.
        return summen;
    }

    /// <summary>
    /// Zahlbetrag abzüglich Skonto; das Skonto wird auf den Zahlbetrag ohne
    /// Versand berechnet und auf Cent gerundet.
    /// </summary>
    public static decimal BetragMitSkonto(Beleg beleg) => beleg.Zahlbetrag - Skonto(beleg);

    private static decimal Skonto(Beleg beleg) =>
        Runden((beleg.Zahlbetrag - (beleg.Versandbetrag ?? 0)) * (beleg.Skonto1Proz ?? 0) / 100);

    /// <summary>Summiert die Abschlagsabzüge in die berechneten Kopffelder.</summary>
    public static void AbzuegeSummieren(Beleg beleg)
    {
        // Only final invoices subtract the deductions; for every other document the total is 0,
        // even if Abzuege holds entries.
        beleg.AbschlaegeBrutto = beleg.IstSchlussrechnung
            ? beleg.Abzuege.Sum(a => a.Brutto)
            : 0;
    }

    /// <summary>
    /// Summenkette vom Belegrabatt abwärts: nur Positionen mit IstBerechnet,
    /// Rabatt multiplikativ auf die Positionssumme, Steuer je Steuersatz auf
    /// den Netto-Anteil.
    /// </summary>
    public static BelegSummen Summen(
        IEnumerable<BelegPosition> positionen,
        decimal belegRabattProzent,
        Steuerfall steuerfall)
    {
        // Every total in this chain counts only billed lines; text, separator or subtotal lines
        // that are not billed are left out.
        var pos = positionen.Where(p => p.IstBerechnet).ToList();
        // A 5 % document discount gives a factor of 0.95; it scales each tax group before the
        // group is rounded.
        var faktor = 1 - belegRabattProzent / 100;
        var brutto = steuerfall == Steuerfall.Brutto;

        // Cases without a tax rate collapse into one group with key 0, so they yield no tax; the
        // highest rate comes first.
        var steuern = pos
            .GroupBy(p => Codes.MitSteuersatz(steuerfall) ? p.Steuersatz : 0)
            .OrderByDescending(g => g.Key)
            .Select(g =>
            {
                if (brutto)
                {
                    // Steuerfall Brutto: Netto wird aus dem Brutto herausgerechnet, die Steuer ist die Differenz.
                    var gesamt = Runden(g.Sum(p => p.Gesamtbetrag) * faktor);
                    // Example: a gross amount of 119.00 at 19 % gives a net of 100.00, and the tax
                    // is the remainder of 19.00, so net plus tax always equals the gross.
                    var nettoAnteil = AusBrutto(gesamt, g.Key);
                    return new SteuerSumme(g.Key, nettoAnteil, gesamt - nettoAnteil);
                }
                var netto = Runden(g.Sum(p => p.Gesamtbetrag) * faktor);
                // Tax is rounded per rate group, not per line, so the sum of the line taxes can
                // differ from it by cents.
                return new SteuerSumme(g.Key, netto, Runden(netto * g.Key / 100));
            })
            .ToList();

        // For the gross tax case the line total is also converted to net per rate, but without the
        // document discount, so the difference to netto is the discount amount.
        var nettoPositionen = brutto
            ? pos.GroupBy(p => p.Steuersatz).Sum(g => AusBrutto(g.Sum(p => p.Gesamtbetrag), g.Key))
            : pos.Sum(p => p.Gesamtbetrag);
        var netto = steuern.Sum(s => s.Netto);
        var steuer = steuern.Sum(s => s.Steuer);
        // Purchase cost is rounded per line, in the same way as the gross profit per line in
        // Berechne.
        var wareneinsatz = pos.Sum(p => Runden(p.Berechnungsmenge * p.EinzelEk));

        return new BelegSummen(
            nettoPositionen,
            nettoPositionen - netto,
            netto,
            steuer,
            netto + steuer,
            netto - wareneinsatz,
            steuern);
    }
}

/// <summary>Summen eines Belegs, aus den Positionen berechnet.</summary>
public sealed record BelegSummen(
    decimal PositionenNetto,
    decimal Rabatt,
    decimal Netto,
    decimal Steuer,
    decimal Brutto,
    decimal Rohertrag,
    IReadOnlyList<SteuerSumme> Steuern);

/// <summary>Summe zu einem Steuersatz.</summary>
public sealed record SteuerSumme(decimal Steuersatz, decimal Netto, decimal Steuer);
