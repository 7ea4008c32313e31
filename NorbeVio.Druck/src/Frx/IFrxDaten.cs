using NorbeVio.Domain;

namespace NorbeVio.Druck.Frx;

/// <summary>
/// Die Datenquelle eines Berichts — die schmale Schnittstelle, die der Umsetzer braucht: den
/// Datensatzzeiger setzen und den interpretierten Ausdruck errechnen.
/// </summary>
public interface IFrxDaten : IVfpUmgebung
{
    int AnzahlZeilen { get; }
    void Gehe(int zeile);

    /// <summary>
    /// By default there is no highlight, so implementers only override this when they provide one.
    /// </summary>
    public Hervorhebung AktuelleHervorhebung => null;
}
