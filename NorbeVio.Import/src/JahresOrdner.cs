namespace NorbeVio.Import;

/// <summary>Ein Jahresordner der DBF-Quelle, wie ihn die Vorschau auflistet.</summary>
public record JahresOrdner(int Jahr, string Pfad);
