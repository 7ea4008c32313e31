namespace NorbeVio.App.ViewModels;

/// <summary>Zeile im Lagerbewegungs-Tagebuch.</summary>
/// <param name="Datum">Zeitpunkt der Buchung.</param>
/// <param name="Art">Bewegungsart.</param>
/// <param name="Text">Buchungstext.</param>
/// <param name="Menge">Bewegte Menge.</param>
/// <param name="Bestand">Bestand nach der Buchung.</param>
/// <param name="Benutzer">Anwender, der die Buchung durchgeführt hat.</param>
public sealed record LagerbewegungZeile(
    DateTime Datum,
    string Art,
    string Text,
    decimal Menge,
    decimal Bestand,
    string Benutzer);
