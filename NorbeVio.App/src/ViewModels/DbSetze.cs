namespace NorbeVio.App.ViewModels;

/// <summary>Abfragen über viele Belege in Teilen.</summary>
public static class DbSetze
{
    /// <summary>Ids je Abfrage – die IN-Liste bleibt unter der Parametergrenze von SQL Server (2100).</summary>
    public const int Abschnitt = 2000;
}
