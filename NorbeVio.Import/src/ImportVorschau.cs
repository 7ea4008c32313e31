namespace NorbeVio.Import;

/// <summary>Read-only Prüfergebnis einer DBF-Quelle.</summary>
public record ImportVorschau(
    string Firmenname,
    IReadOnlyList<(string Datei, int? Zeilen)> Tabellen,
    IReadOnlyList<string> Fehlend,
    bool Moeglich,
    bool BenutzerGefunden,
    IReadOnlyList<string> Hinweise,
    IReadOnlyList<JahresOrdner> Ordner,
    int DoppelteBelege = 0,
    int Konflikte = 0,
    string? Fehler = null);
