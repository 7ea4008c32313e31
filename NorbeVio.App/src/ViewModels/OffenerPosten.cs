using NorbeVio.Domain;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Eine fällige Post auf der Wiedervorlage — eine Rechnung mit ihrem Zahlungsziel.
/// </summary>
/// <param name="Beleg">Die Rechnung mit ihren Zahlungen</param>
/// <param name="NettoTage">Das Netto-Zahlungsziel in Tagen</param>
public record OffenerPosten(BelegZeile Beleg, int NettoTage)
{
    /// <summary>
    /// Das Datum, an dem die Post fällig wird — Rechnungsdatum plus Zahlungsziel
    /// </summary>
    public DateTime Faellig => Beleg.Datum.AddDays(NettoTage);

    /// <summary>
    /// Wie viele Tage die Post seit der Fälligkeit überzogen ist — 0, solange sie noch
    /// läuft oder erst heute fällig wird
    /// </summary>
    public int TageUeberfaellig => Math.Max(0, (DateTime.Today - Faellig).Days);

    /// <summary>
    /// Der noch offene Betrag, nach den Teilzahlungen
    /// </summary>
    public decimal Offen => Beleg.Offen;
}
