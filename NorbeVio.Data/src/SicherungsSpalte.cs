namespace NorbeVio.Data;

/// <summary>Eine Spalte mit Namen und vollem SQL-Typ.</summary>
public sealed record SicherungsSpalte(string Name, string Typ);
