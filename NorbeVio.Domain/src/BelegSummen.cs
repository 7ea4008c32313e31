namespace NorbeVio.Domain;

/// <summary>Ein Eintrag der Steuerübersicht: Steuersatz → Netto → Steuer-Betrag</summary>
public record SteuerSumme(decimal Steuersatz, decimal Netto, decimal Steuer);

/// <summary>
/// Berechnungsergebnis für einen Beleg.
/// Wird vom SummenService erzeugt, nie direkt vom Benutzer eingegeben.
/// </summary>
public record BelegSummen(
    /// <summary>Summe aller Positionen netto (vor Abzug Beleg-Rabatt)</summary>
    decimal PositionenNetto,
    /// <summary>Gewährter Nachlass in Prozent (0–100)</summary>
    decimal Rabatt,
    /// <summary>Nettobetrag nach Abzug Beleg-Rabatt</summary>
    decimal Netto,
    /// <summary>Steuerbetrag gesamt</summary>
    decimal Steuer,
    /// <summary>Bruttobetrag (NV=0, kein Steuerabzug)</summary>
    decimal Brutto,
    /// <summary>Rohertrag: Netto − Σ(Kalkulationseinkaufspreis × Menge)</summary>
    decimal Rohertrag,
    /// <summary>Steuerübersicht nach Steuersatz aufgeschlüsselt</summary>
    IReadOnlyList<SteuerSumme> Steuern);
