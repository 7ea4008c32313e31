using NorbeVio.Domain;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.Data;

/// <summary>
/// Belegbilder (PDF/Scan, Schaubild) — lose neben dem XML. Sie sind ein
/// Nachweis für die Nachvollziehbarkeit, nicht Teil des zertifizierten XRechnung-XML;
/// die XML-Integrität des Belegs wird dadurch weder berührt noch gesperrt.
/// </summary>
public sealed class BelegAnhangService
{
    private readonly FakturaDbContext db;

    public BelegAnhangService(FakturaDbContext db)
    {
        this.db = db;
    }

    public Task<List<BelegAnhang>> LadenAsync(int belegId, CancellationToken ct = default) =>
        db.BelegAnhaenge.AsNoTracking()
            .Where(a => a.BelegId == belegId)
            .OrderBy(a => a.Hinzugefuegt).ThenBy(a => a.Id)
            .ToListAsync(ct);

    /// <summary>
    /// Anhänge zu mehreren Belegen, doppelte Datei (Pfad) nur einmal — löst ein als für mehrere
    /// Belege (Lieferantenrechnung mit mehreren gebuchten Zeitraten) gewählter Anhang beim Übernehmen
    /// nicht doppelt ab.
    /// </summary>
    public async Task<List<BelegAnhang>> LadenAsync(IReadOnlyCollection<int> belegIds, CancellationToken ct = default) =>
        (await db.BelegAnhaenge.AsNoTracking()
            .Where(a => belegIds.Contains(a.BelegId))
            .OrderBy(a => a.Hinzugefuegt).ThenBy(a => a.Id)
            .ToListAsync(ct))
        .DistinctBy(a => a.Pfad, StringComparer.OrdinalIgnoreCase).ToList();

    /// <summary>Legt übergebene Anhänge dem Beleg zu.</summary>
    public async Task SpeichernAsync(int belegId, IEnumerable<BelegAnhang> neue, CancellationToken ct = default)
    {
        // Materialised once so the same objects are both changed and added.
        var liste = neue.ToList();
        foreach (var a in liste)
        {
            // Resetting the key makes every item a new row, even when it was loaded for another
            // document.
            a.Id = 0;
            a.BelegId = belegId;
        }
        db.BelegAnhaenge.AddRange(liste);
        await db.SaveChangesAsync(ct);
    }

    /// <summary>
    /// Runs directly in the database without the change tracker. An unknown id affects zero rows
    /// without an error.
    /// </summary>
    public Task EntfernenAsync(int id, CancellationToken ct = default) =>
        db.BelegAnhaenge.Where(a => a.Id == id).ExecuteDeleteAsync(ct);

    public Task BemerkungAsync(int id, string? bemerkung, CancellationToken ct = default) =>
        db.BelegAnhaenge.Where(a => a.Id == id)
            .ExecuteUpdateAsync(u => u.SetProperty(a => a.Bemerkung, bemerkung), ct);

    /// <summary>
    /// Kopiert einen Scan in den konfigurierten Ablageordner (Unterordner je Jahr) und liefert
    /// dessen neuen Pfad — die Belege entziehen sich damit einer sonst drohenden
    /// Löschung (Temp- bzw. OneDrive-Ordner). Ist kein Ablageordner gesetzt, bleibt der Pfad
    /// unverändert. Kopiert wird nur eine Datei, die noch anderswo liegt als im Ablageordner.
    /// </summary>
    public static string Ablegen(string datei, string ablageordner, DateTime? heute = null)
    {
        var quelle = Path.GetFullPath(datei);
        if (string.IsNullOrWhiteSpace(ablageordner)) return quelle;
        var ordner = Path.GetFullPath(ablageordner.Trim());
        // The trailing backslash keeps a sibling folder such as "Ablage2" from counting as inside
        // "Ablage". Files anywhere below the archive folder, year subfolders included, are
        // returned uncopied.
        if (quelle.StartsWith(ordner.TrimEnd('\\') + '\\', StringComparison.OrdinalIgnoreCase))
            return quelle;

        // The year comes from the passed date, falling back to today.
        var jahresordner = Path.Combine(ordner, (heute ?? DateTime.Today).Year.ToString());
        Directory.CreateDirectory(jahresordner);
        var name = Path.GetFileNameWithoutExtension(quelle);
        var erweiterung = Path.GetExtension(quelle);
        var ziel = Path.Combine(jahresordner, name + erweiterung);
        // An existing file is never overwritten. If "scan.pdf" exists, "scan (2).pdf" is tried,
        // then "scan (3).pdf", and so on.
        for (var n = 2; File.Exists(ziel); n++)
            ziel = Path.Combine(jahresordner, $"{name} ({n}){erweiterung}");
        File.Copy(quelle, ziel);
        return ziel;
    }
}

/// <summary>
/// Zu verrechnender Abschlag bei der Schlussrechnung: der bereitgestellte Abschlags-Beleg
/// selbst, ob er beim Vorgänger (Verrechnung ein weiteres Mal) verrechnet wurde, und — falls
/// der Vorgänger einen anderen Abschlag verrechnet hatte — dessen Beleg-Nr.
/// </summary>
public sealed record AbschlagAuswahl(Beleg Abschlag, bool ZumVorgaenger, long? AbgezogenIn);
