using NorbeVio.Druck;
using NorbeVio.Druck.Frx;
using NorbeVio.Druck.Vorlagen;

namespace NorbeVio.App.Services;

/// <summary>
/// Welche Formulare für einen Beleg gedruckt oder als PDF gespeichert werden, und die
/// verfügbaren Formulare.
/// </summary>
public record BelegFormulare(
    FormularDruck? Papier,
    FormularDruck? Pdf,
    IReadOnlyList<string> Verfuegbar,
    Func<string, FormularDruck> Einzeln)
{
    /// <summary>Nichts zugeordnet.</summary>
    public static readonly BelegFormulare Keine = new(null, null, [], _ => null!);

    /// <summary>Die Papierformulare mit ihrer Anzahl als Text; null, wenn keines zugeordnet
    /// ist.</summary>
    public string? PapierText => Papier is not { } f
        ? null
        : f.Vorlage != null
            ? f.VorlageName + ": " + string.Join(", ", f.Exemplare.Select(e => $"{e.Item1} ×{e.Item2}"))
            : string.Join(", ", f.Formulare.Select(x => $"{x.Item1.Name} ×{x.Item2}"));
}
