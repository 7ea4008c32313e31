namespace NorbeVio.Domain;

/// <summary>Ein Eintrag in der Belegkette: Vor- oder Folgebeleg</summary>
public sealed record BelegBezugEintrag(
    int Id,
    Belegart Belegart,
    int BelegNr,
    DateTime Belegdatum,
    bool IstVorbeleg,
    int Ebene
);

/// <summary>
/// Zusammenfassung der Vorgänger- und Nachfolgerbelege eines Belegs.
/// Wird vom Repository einmalig via rekursivem CTE geladen.
/// </summary>
public sealed record BelegBezug(
    IReadOnlyList<BelegBezugEintrag> Vorbelege,
    IReadOnlyList<BelegBezugEintrag> Folgebelege
)
{
    /// <summary>
    /// A shared instance with two empty lists, so Lieferscheine is empty and Auftrag and Angebot
    /// are null rather than throwing.
    /// </summary>
    public static BelegBezug Leer { get; } = new(
        Array.Empty<BelegBezugEintrag>(),
        Array.Empty<BelegBezugEintrag>());

    /// <summary>Alle Vorgänger-Lieferscheine, sortiert nach Belegdatum.</summary>
    public IReadOnlyList<BelegBezugEintrag> Lieferscheine =>
        Vorbelege.Where(e => e.Belegart == Belegart.Lieferschein)
                 .OrderBy(e => e.Belegdatum)
                 .ThenBy(e => e.BelegNr)
                 .ToList();

    /// <summary>Auftrag in der Vorgängerkette (nächstliegend).</summary>
    public BelegBezugEintrag? Auftrag =>
        Vorbelege.Where(e => e.Belegart == Belegart.Auftrag)
                 .OrderBy(e => e.Ebene)
                 .FirstOrDefault();

    /// <summary>Angebot in der Vorgängerkette (nächstliegend).</summary>
    public BelegBezugEintrag? Angebot =>
        Vorbelege.Where(e => e.Belegart == Belegart.Angebot)
                 .OrderBy(e => e.Ebene)
                 .FirstOrDefault();
}
