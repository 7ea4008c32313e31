namespace NorbeVio.App.Services;

/// <summary>
/// Ein Mailentwurf mit Empfänger, Betreff, Text, einem Anhang und weiteren Anhängen.
/// </summary>
public record MailEntwurf(
    string An,
    string Betreff,
    string Text,
    string Anhang,
    IReadOnlyList<string>? WeitereAnhaenge = null)
{
    /// <summary>Alle Dateien, die der Entwurf anhängt.</summary>
    public IEnumerable<string> AlleAnhaenge => [Anhang, .. WeitereAnhaenge ?? []];
}
