namespace NorbeVio.Druck.Frx;

/// <summary>
/// Stellt Felder, Variablen und Record-Navigation für die
/// VFP-Ausdrucksauswertung bereit. Arbeitsbereiche werden nach Namen
/// adressiert.
/// </summary>
public interface IVfpUmgebung
{
    /// <summary>
    /// Liest ein Feld. Unbekannte Aliase oder Felder liefern
    /// <see langword="null"/>.
    /// </summary>
    object? Feld(string? alias, string feld, out bool gefunden);

    /// <summary>
    /// Liest eine unqualifizierte Variable.
    /// </summary>
    object? Variable(string name, out bool gefunden);

    /// <summary>
    /// SEEK: sucht einen Datensatz nach Schlüssel und Tag.
    /// </summary>
    bool Seek(object? schluessel, string? alias, string? tag);
}
