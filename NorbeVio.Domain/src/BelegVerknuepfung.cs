namespace NorbeVio.Domain;

/// <summary>Verknüpfung zwischen zwei Belegen (Vorbeleg → Nachbeleg)</summary>
public class BelegVerknuepfung
{
    /// <summary>
    /// Id of the earlier document in the chain; NachBelegId holds the later one.
    /// </summary>
    public int VonBelegId { get; set; }
    public int NachBelegId { get; set; }
}
