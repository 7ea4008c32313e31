namespace NorbeVio.App.Services;

/// <summary>Je Drucker die Anzahl der Exemplare und ob auf Briefpapier gedruckt wird.</summary>
public record DruckEinstellung(string Drucker, int Exemplare, bool MitBriefpapier);
