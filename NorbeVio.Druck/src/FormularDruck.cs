using NorbeVio.Druck.Frx;
using NorbeVio.Druck.Vorlagen;

namespace NorbeVio.Druck;

/// <summary>
/// Ein Formulardruck zum Beleg: entweder FoxPro-Formulare (FRX) mit ihrer Anzahl oder eine
/// Druckvorlage mit ihren Exemplaren, dazu Nachschlagdaten, Formularbilder und Briefpapier.
/// <see cref="Hinweise"/> sammelt je Drucklauf, was beim Drucken übersprungen wurde.
/// </summary>
public sealed class FormularDruck(
    IReadOnlyList<(FrxBericht Bericht, int Anzahl)> formulare,
    FrxNachschlag nachschlag,
    Func<string, byte[]?> bild)
{
    /// <summary>Die FoxPro-Formulare mit der Anzahl ihrer Exemplare.</summary>
    public IReadOnlyList<(FrxBericht Bericht, int Anzahl)> Formulare { get; } = formulare;
    public FrxNachschlag Nachschlag { get; } = nachschlag;
    /// <summary>Formularbild nach Name; null, wenn es keines gibt.</summary>
    public Func<string, byte[]?> Bild { get; } = bild;

    /// <summary>Druckvorlage statt der FoxPro-Formulare.</summary>
    public Vorlage? Vorlage { get; init; }
    public string? VorlageName { get; init; }
    /// <summary>Die Exemplare der Druckvorlage (Original, Kopie) mit ihrer Anzahl.</summary>
    public IReadOnlyList<(Exemplar Art, int Anzahl)> Exemplare { get; init; } = [];
    /// <summary>Ausgabe als PDF (statt Papier) – die Vorlage legt je Element fest, wo es erscheint.</summary>
    public bool AlsPdf { get; init; }
    public Briefpapier? Briefpapier { get; init; }

    /// <summary>Hinweise des letzten Drucklaufs.</summary>
    public List<string> Hinweise { get; } = [];
}
