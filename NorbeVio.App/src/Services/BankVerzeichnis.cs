namespace NorbeVio.App.Services;

using NorbeVio.App.ViewModels;
using NorbeVio.Data;
using NorbeVio.Domain;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

/// <summary>
/// Das Bankenverzeichnis der angemeldeten Firma, je Firma einmal aus der Datenbank geladen.
/// </summary>
public static class BankVerzeichnis
{
    /// <summary>
    /// Connection string of the company whose directory is cached; null forces a reload.
    /// </summary>
    private static string? _geladenFuer;
    private static IReadOnlyList<Bank> _alle = [];
    private static Dictionary<string, Bank> _nachBlz = [];

    /// <summary>Alle Banken der angemeldeten Firma; das Verzeichnis wird je Firma einmal geladen.</summary>
    public static async Task<IReadOnlyList<Bank>> AlleAsync()
    {
        // Without a MainViewModel as DataContext nothing is loaded and the last cached list,
        // possibly empty, is returned.
        if (Application.Current.MainWindow is FrameworkElement { DataContext: MainViewModel m })
        {
            var verbindung = m.Sitzung.Mandant.ConnectionString;
            // A change of company is detected by its connection string, so switching companies
            // reloads automatically.
            if (_geladenFuer != verbindung)
            {
                await using var db = m.Sitzung.Db();
                var alle = await db.Banken.AsNoTracking().OrderBy(b => b.Nr).ToListAsync();
                var nachBlz = new Dictionary<string, Bank>();
                foreach (var b in alle.Where(b => b.Blz is not null))
                {
                    // Key is country plus BLZ, e.g. "DE" + "12345678"; on duplicates the bank with
                    // the lowest Nr wins because the list is ordered by Nr and TryAdd keeps the
                    // first.
                    nachBlz.TryAdd(b.Land + b.Blz, b);
                }
                (_alle, _nachBlz, _geladenFuer) = (alle, nachBlz, verbindung);
            }
        }
        return _alle;
    }

    /// <summary>Die Bank zu Land und Bankcode der IBAN, sonst null.</summary>
    public static async Task<Bank?> ZurIbanAsync(string iban)
    {
        // An IBAN whose country and bank code cannot be extracted gives null without touching the
        // database.
        if (Iban.Bankcode(iban) is not (var land, var code))
        {
            return null;
        }
        // Ensures the lookup table belongs to the current company before it is queried.
        await AlleAsync();
        return _nachBlz.GetValueOrDefault(land + code);
    }

    /// <summary>Lädt das Verzeichnis beim nächsten Zugriff neu.</summary>
    public static void Zuruecksetzen() => _geladenFuer = null;

    private const StringComparison Ohne = StringComparison.CurrentCultureIgnoreCase;

    /// <summary>
    /// One word matches if it appears in name or place, starts the postcode, BLZ or BIC, or equals
    /// the country code exactly.
    /// </summary>
    private static bool PasstWort(Bank b, string t) =>
        b.Name.Contains(t, Ohne)
        || b.Ort?.Contains(t, Ohne) == true
        || b.Plz?.StartsWith(t) == true
        || b.Blz?.StartsWith(t, StringComparison.OrdinalIgnoreCase) == true
        || b.Bic?.StartsWith(t, StringComparison.OrdinalIgnoreCase) == true
        || b.Land.Equals(t, StringComparison.OrdinalIgnoreCase);

    /// <summary>Passt eine Bank zur Eingabe – jedes Wort muss irgendwo vorkommen.</summary>
    public static bool Passt(Bank b, string text) =>
        text.Split(' ', StringSplitOptions.RemoveEmptyEntries).All(t => PasstWort(b, t));

    /// <summary>Passende Banken, die mit dem ersten Wort beginnenden Namen zuerst.</summary>
    public static List<Bank> Suchen(IReadOnlyList<Bank> alle, string text, int hoechstens = 200)
    {
        var teile = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Empty or blank input returns the first entries in Nr order, unfiltered.
        if (teile.Length == 0)
        {
            return [.. alle.Take(hoechstens)];
        }
        return [.. alle
            .Where(b => Passt(b, text))
            .OrderBy(b => !b.Name.StartsWith(teile[0], StringComparison.CurrentCultureIgnoreCase))
            .ThenBy(b => b.Name)
            .Take(hoechstens)];
    }
}
