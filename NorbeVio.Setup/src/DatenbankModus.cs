namespace NorbeVio.Setup
{
    /// <summary>Art der Datenbankbereitstellung im Assistenten.</summary>
    public enum DatenbankModus { ExpressNeu, Vorhanden }
}
