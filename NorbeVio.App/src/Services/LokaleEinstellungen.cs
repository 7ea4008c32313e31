/*
 * Keeps per-device settings as a flat string-to-string map in a JSON file under the user's
 * application data folder. Every call reads the whole file again through Alle, and writes replace
 * the whole file, so nothing is cached between calls. Read failures yield an empty map, while
 * write failures are logged rather than thrown.
 */
using System.Text.Json;

namespace NorbeVio.App.Services;

/// <summary>
/// Einstellungen, die je Gerät unterschiedlich sind, in einer JSON-Datei im
/// Anwendungsdatenordner des Benutzers.
/// </summary>
public static class LokaleEinstellungen
{
    private static string Datei => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NorbeVio", "einstellungen.json");

    /// <summary>
    /// A missing file, an I/O or access error, invalid JSON, non-string values or a JSON null all
    /// give an empty map.
    /// </summary>
    private static Dictionary<string, string> Alle()
    {
        try
        {
            return File.Exists(Datei)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Datei)) ?? []
                : [];
        }
        catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
        {
            return [];
        }
    }

    public static string? Lesen(string schluessel) =>
        Alle().GetValueOrDefault(schluessel);

    /// <summary>Eine Einstellung löschen.</summary>
    public static void Entfernen(string schluessel)
    {
        var alle = Alle();
        // If the key is absent the file is left untouched.
        if (!alle.Remove(schluessel))
            return;
        try
        {
            File.WriteAllText(Datei, JsonSerializer.Serialize(alle, new JsonSerializerOptions { WriteIndented = true }));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Protokoll.Schreibe($"Einstellung {schluessel} nicht gelöscht: {ex.Message}");
        }
    }

    public static void Schreiben(string schluessel, string wert)
    {
        try
        {
            // An unreadable file gives an empty map here, so the file is rewritten holding only
            // this key.
            var alle = Alle();
            alle[schluessel] = wert;
            // Creates the NorbeVio folder on the first write and does nothing if it already
            // exists.
            Directory.CreateDirectory(Path.GetDirectoryName(Datei)!);
            File.WriteAllText(Datei, JsonSerializer.Serialize(alle, new JsonSerializerOptions { WriteIndented = true }));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Protokoll.Schreibe($"Einstellung {schluessel} nicht gespeichert: {ex.Message}");
        }
    }
}
