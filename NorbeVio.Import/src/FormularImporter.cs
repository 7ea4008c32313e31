namespace NorbeVio.Import;

/// <summary>Übernahme der FoxPro-Formulare (.frx/.frt) des Altsystems.</summary>
public static class FormularImporter
{
    /// <summary>
    /// Anzeigetext zu einem Formularnamen: Wurzel und Variante, z. B. „RE_PDF“ → „RE (PDF)“;
    /// ein Name ohne Unterstrich bleibt, wie er ist.
    /// </summary>
    public static string Bezeichnung(string name)
    {
        var i = name.LastIndexOf('_');
        return i <= 0 || i == name.Length - 1 ? name : $"{name[..i]} ({name[(i + 1)..]})";
    }
}
