namespace NorbeVio.Druck.Vorlagen;

/// <summary>
/// Ergebnis einer Umwandlung: die Register-Vorlage (XML) und ggf. <paramref name="Hinweise"/>
/// zu übersprungenen Blöcken, nicht unterstützten Anweisungen, ungewerteten
/// <c>IIf</c>-Ausdrücken oder in freien Text verlegten Bezügen.
/// </summary>
public sealed record UmwandlungErgebnis(Vorlage Vorlage, IReadOnlyList<string> Hinweise);
