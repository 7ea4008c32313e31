/*
 * Exports and imports one mandant's form setup as a zip archive that holds a single JSON entry.
 * LesenAsync loads templates, background images, FoxPro forms and the default ordering into a
 * FormularPaket without change tracking. SpeichernAsync writes that package to a file, and
 * LadenAsync reads it back. EinspielenAsync merges a package into the database: it matches entries
 * by name, counts each outcome and saves everything in one call at the end. It then checks the
 * template contents for background file paths that do not exist on this machine.
 */
using System.IO.Compression;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using NorbeVio.Domain;

namespace NorbeVio.Data;

/// <summary>Der Inhalt einer einzelnen Sicherungsdatei.</summary>
public sealed class FormularPaket
{
    public int       Version  { get; set; } = 1;
    /// <summary>
    /// Set to local time when the object is built; deserialization overwrites it with the stored
    /// value, and EinspielenAsync prints it in the Herkunft text.
    /// </summary>
    public DateTime  Erstellt { get; set; } = DateTime.Now;
    public string?   Mandant  { get; set; }

    public List<Formularvorlage> Vorlagen        { get; set; } = new();
    public List<FormularBild>    Bilder          { get; set; } = new();
    public List<Formular>        FoxProFormulare { get; set; } = new();
    public List<FormularZuordnung> Zuordnungen   { get; set; } = new();
}

/// <summary>
/// For each package template exactly one of VorlagenNeu, VorlagenErsetzt or VorlagenUebersprungen
/// is incremented, so the three add up to the package's template count; Bilder and FoxProFormulare
/// count only added or overwritten entries, and Zuordnungen counts inserted rows.
/// </summary>
public sealed record FormularEinspielErgebnis(
    int VorlagenNeu, int VorlagenErsetzt, int VorlagenUebersprungen,
    int Bilder, int FoxProFormulare, int Zuordnungen,
    IReadOnlyList<string> FehlendeHintergruende);

public static class FormularSicherung
{
    public const string Endung = ".csgformulare";
    /// <summary>
    /// The only entry in the archive; LadenAsync rejects any archive that lacks it.
    /// </summary>
    private const string Eintrag = "formulare.json";

    private static readonly JsonSerializerOptions Json = new() { WriteIndented = false };

    // ---------- Lesen ----------

    public static async Task<FormularPaket> LesenAsync(NorbeVio.Data.FakturaDbContext db, string mandant,
        CancellationToken ct = default)
    {
        // The queries run one after another because a single DbContext must not run queries in
        // parallel.
        var p = new FormularPaket { Mandant = mandant };
        p.Vorlagen        = await db.Formularvorlagen.AsNoTracking().OrderBy(v => v.Belegart).ThenBy(v => v.Name)
                                .ToListAsync(ct);
        p.Bilder          = await db.FormularBilder.AsNoTracking().OrderBy(b => b.Name).ToListAsync(ct);
        p.FoxProFormulare = await db.Formulare.AsNoTracking().OrderBy(f => f.Name).ToListAsync(ct);
        // die Standardreihenfolge je Belegart
        p.Zuordnungen     = await db.FormularZuordnungen.AsNoTracking().Where(z => z.AdrNr == null)
                                .OrderBy(z => z.Belegart).ThenBy(z => z.Reihenfolge).ToListAsync(ct);
        return p;
    }

    public static async Task SpeichernAsync(FormularPaket paket, string datei, CancellationToken ct = default)
    {
        await using var strom = File.Create(datei);
        using var zip = new ZipArchive(strom, ZipArchiveMode.Create);
        var eintrag = zip.CreateEntry(Eintrag, CompressionLevel.Optimal);
        // The usings are disposed in reverse order: the entry stream closes first, then the
        // archive writes its directory, then the file stream closes.
        await using var s = eintrag.Open();
        await JsonSerializer.SerializeAsync(s, paket, Json, ct);
    }

    public static async Task<FormularPaket> LadenAsync(string datei, CancellationToken ct = default)
    {
        await using var strom = File.OpenRead(datei);
        using var zip = new ZipArchive(strom, ZipArchiveMode.Read);
        var eintrag = zip.GetEntry(Eintrag)
                      ?? throw new InvalidDataException("Die Datei ist keine Formular-Sicherung von NorbeVio.");
        await using var s = eintrag.Open();
        // The deserializer returns null only when the JSON is the literal null.
        return await JsonSerializer.DeserializeAsync<FormularPaket>(s, Json, ct)
               ?? throw new InvalidDataException("Die Formular-Sicherung ist leer.");
    }

    // ---------- Einspielen ----------

    /// <summary>
    /// Spielt die Sicherung ein.
    ///
    /// Vorlagen werden je Belegart geprüft: gibt es in diesem Mandanten schon eine Vorlage gleichen Namens,
    /// wird sie bei <paramref name="ersetzen"/> überschrieben, andernfalls übersprungen; fehlt sie, wird sie
    /// angelegt. Bilder und FoxPro-Formulare werden über ihren Namen abgeglichen. Die Zuordnungen der
    /// Standardreihenfolge je Belegart werden durch die der Sicherung ersetzt, sofern noch keine bestehen
    /// oder <paramref name="ersetzen"/> gesetzt ist.
    ///
    /// Die Nummernkreise werden bewusst <em>nicht</em> übertragen.
    /// </summary>
    public static async Task<FormularEinspielErgebnis> EinspielenAsync(FakturaDbContext db, FormularPaket p,
        bool ersetzen, CancellationToken ct = default)
    {
        // With Mandant "Filiale" this gives "eingespielt aus Filiale (…)" with the package date as
        // day.month.year; a blank Mandant falls back to "Formular-Sicherung".
        string herkunft = $"eingespielt aus {(string.IsNullOrWhiteSpace(p.Mandant) ? "Formular-Sicherung" : p.Mandant)} ({p.Erstellt:dd.MM.yyyy})";

        int neu = 0, ersetzt = 0, uebersprungen = 0;

        // ---- Formularvorlagen (je Belegart)
        var vorhandene = await db.Formularvorlagen.ToListAsync(ct);
        foreach (var v in p.Vorlagen)
        {
            // Newly created templates are also added to vorhandene, so a second package template
            // with the same Belegart and name matches the first one instead of creating another
            // row.
            var ziel = vorhandene.FirstOrDefault(x => x.Belegart == v.Belegart
                        && string.Equals(x.Name, v.Name, StringComparison.OrdinalIgnoreCase));

            if (ziel != null && !ersetzen) { uebersprungen++; continue; }

            if (ziel == null)
            {
                ziel = new Formularvorlage { Belegart = v.Belegart, Name = v.Name };
                db.Formularvorlagen.Add(ziel);
                vorhandene.Add(ziel);
                neu++;
            }
            else ersetzt++;

            ziel.Inhalt          = v.Inhalt;
            ziel.AnzahlOriginal  = v.AnzahlOriginal;
            ziel.AnzahlKopie     = v.AnzahlKopie;
            ziel.Herkunft        = herkunft;
            ziel.GeaendertAm     = DateTime.Now;

            // Ist die Vorlage aktiv, werden alle anderen Vorlagen dieser Belegart deaktiviert.
            ziel.Aktiv = v.Aktiv;
            // Skipped templates never reach this point, so they cannot deactivate anything; if
            // several active package templates share a Belegart, the last one processed stays
            // active.
            if (v.Aktiv)
                foreach (var anderer in vorhandene.Where(x => x.Belegart == v.Belegart && x != ziel))
                    anderer.Aktiv = false;
        }

        // ---- Hintergrundbilder
        int bilder = 0;
        var vorhandeneBilder = await db.FormularBilder.ToDictionaryAsync(b => b.Name, StringComparer.OrdinalIgnoreCase, ct);
        foreach (var b in p.Bilder)
        {
            if (vorhandeneBilder.TryGetValue(b.Name, out var ziel))
            {
                // An existing image is left unchanged and is not counted unless ersetzen is set.
                if (!ersetzen) continue;
                ziel.Daten = b.Daten;
            }
            else db.FormularBilder.Add(new FormularBild { Name = b.Name, Daten = b.Daten });
            bilder++;
        }

        // ---- FoxPro-Formulare
        int foxpro = 0;
        var vorhandeneFox = await db.Formulare.ToDictionaryAsync(f => f.Name, StringComparer.OrdinalIgnoreCase, ct);
        foreach (var f in p.FoxProFormulare)
        {
            // A missing name creates a new tracked Formular; an existing one is overwritten only
            // when ersetzen is set; otherwise it is skipped and not counted.
            if (!vorhandeneFox.TryGetValue(f.Name, out var ziel))
            {
                ziel = new Formular { Name = f.Name };
                db.Formulare.Add(ziel);
            }
            else if (!ersetzen) continue;

            ziel.Bezeichnung = f.Bezeichnung;
            ziel.Frx         = f.Frx;
            ziel.Frt         = f.Frt;
            ziel.Herkunft    = herkunft;
            ziel.ImportiertAm = DateTime.Now;
            foxpro++;
        }

        // ---- Standardreihenfolge je Belegart
        int zuordnungen = 0;
        // Only default-ordering rows (AdrNr null) are loaded, so assignments tied to an address
        // are never touched.
        var bestehende = await db.FormularZuordnungen.Where(z => z.AdrNr == null).ToListAsync(ct);
        foreach (var gruppe in p.Zuordnungen.GroupBy(z => z.Belegart))
        {
            var alte = bestehende.Where(z => z.Belegart == gruppe.Key).ToList();
            // Each Belegart is decided as a whole: with three existing rows and ersetzen false,
            // the entire group is skipped; with ersetzen true, all three are removed and the
            // package rows are inserted as new entities that copy only the listed fields.
            if (alte.Count > 0 && !ersetzen) continue;

            db.FormularZuordnungen.RemoveRange(alte);
            foreach (var z in gruppe)
            {
                db.FormularZuordnungen.Add(new FormularZuordnung
                {
                    Belegart = z.Belegart, Reihenfolge = z.Reihenfolge,
                    Formular = z.Formular, Exemplare = z.Exemplare,
                });
                zuordnungen++;
            }
        }

        // Nothing is written before this call, so all template, image, form and ordering changes
        // are committed together.
        await db.SaveChangesAsync(ct);

        // ---- Hintergründe, die nicht auf diesen Rechner passen
        var fehlend = FehlendeHintergruende(p);

        return new FormularEinspielErgebnis(neu, ersetzt, uebersprungen, bilder, foxpro, zuordnungen, fehlend);
    }

    /// <summary>
    /// Ein Vorlagenhintergrund ist als Dateipfad gespeichert. In einer Sicherung steht ein Pfad der Quelle,
    /// auf dem aufnehmenden Rechner gibt es ihn oft nicht. Solche Pfade werden gemeldet, statt dass das
    /// Formular zur Laufzeit ins Leere greift.
    /// </summary>
    private static List<string> FehlendeHintergruende(FormularPaket p)
    {
        var fehlend = new List<string>();
        foreach (var v in p.Vorlagen)
        {
            // An empty Inhalt is treated as an empty object; any other text that is not JSON makes
            // Parse throw after the data has already been saved.
            using var doc = JsonDocument.Parse(string.IsNullOrWhiteSpace(v.Inhalt) ? "{}" : v.Inhalt);
            if (!doc.RootElement.TryGetProperty("Hintergrund", out var hg)) continue;
            // A custom background is marked either by the string "Eigenes" or by the number 1.
            bool eigenes = hg.ValueKind == JsonValueKind.String ? hg.GetString() == "Eigenes"
                                                                : hg.ValueKind == JsonValueKind.Number && hg.GetInt32() == 1;
            if (!eigenes) continue;

            foreach (var feld in new[] { "HintergrundPfad", "HintergrundFolgePfad" })
            {
                // Both the path for the first page and the path for following pages are checked
                // against this machine's file system.
                if (!doc.RootElement.TryGetProperty(feld, out var pfad) || pfad.ValueKind != JsonValueKind.String) continue;
                var datei = pfad.GetString();
                if (!string.IsNullOrEmpty(datei) && !File.Exists(datei))
                    fehlend.Add($"{v.Name}: {datei}");
            }
        }
        // Distinct removes identical "name: path" entries, for example when both path fields hold
        // the same missing file.
        return fehlend.Distinct().ToList();
    }
}
