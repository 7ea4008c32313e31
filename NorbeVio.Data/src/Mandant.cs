namespace NorbeVio.Data;

/// <summary>Ein Mandant mit seiner Verbindungszeichenfolge.</summary>
public record Mandant(string Name, string ConnectionString, int? Nr = null)
{
    /// <summary>Schlüssel des Mandanten: nach Nr., sonst nach Name.</summary>
    public string Schluessel => Nr is int nr ? $"Nr:{nr}" : "Name:" + Name;
}
