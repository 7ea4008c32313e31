/*
 * Holds a user with name, Windows login, role number, contact data and last sign-in; new users
 * start active.
 */
namespace NorbeVio.Domain;

/// <summary>
/// Benutzer-/Zugriffsverwaltung.
/// </summary>
public class Benutzer
{
    public int Nr { get; set; }

    public string Name { get; set; } = "";

    /// <summary>Windows-Anmeldename.</summary>
    public string? WindowsLogin { get; set; }

    public bool Aktiv { get; set; } = true;

    /// <summary>
    /// A bare number; no role object hangs off it.
    /// </summary>
    public int? RolleNr { get; set; }

    public string? Email { get; set; }
    public string? Abteilung { get; set; }
    public DateTime? LetzteAnmeldung { get; set; }
}
