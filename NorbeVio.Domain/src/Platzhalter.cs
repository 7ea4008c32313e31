namespace NorbeVio.Domain;

/// <summary>Platzhalter im Zahlungstext.</summary>
public record Platzhalter(string Name, string Beschreibung)
{
    /// <summary>Die Schreibweise in der Vorlage und im Ausdruck.</summary>
    public string Text => "{" + Name + "}";
}
