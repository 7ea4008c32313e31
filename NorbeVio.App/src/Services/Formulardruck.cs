/*
 * Builds print jobs (FormularDruck) for a document (Beleg) from the forms and templates stored in
 * the database. LadenAsync first tries the active template for the document type through
 * VorlageLadenAsync. Only if there is none does it fall back to the older designer assignments,
 * whose FastReport forms are translated by the lookup from Berichte. AusNamenAsync and
 * VorlageDruckAsync build a single job from names or from a template the caller has already
 * chosen. Every job gets its lookup data and image accessor from UmfeldAsync. Translated forms and
 * templates sit in two static concurrent caches keyed by database, id and timestamp.
 */
using System.Collections.Concurrent;

using NorbeVio.Data;
using NorbeVio.Domain;
using NorbeVio.Druck;
using NorbeVio.Druck.Frx;
using NorbeVio.Druck.Vorlagen;

using Microsoft.EntityFrameworkCore;

namespace NorbeVio.App.Services;

/// <summary>Formulardruck aus den importierten FastReport-Formularen der Datenbank (Tabelle Formular).</summary>
public static class Formulardruck
{
    /// <summary>
    /// Druckt mit einer einzelnen zuvor im Druckdialog gewählten Vorlage.
    /// </summary>
    public static async Task<FormularDruck> VorlageDruckAsync(
        FakturaDbContext db, Beleg b, Firma firma, string zahlungsVorlage,
        Vorlage vorlage, string name,
        IReadOnlyList<(Exemplar Art, int Anzahl)> exemplare, bool alsPdf)
    {
        // The form list is empty here because the template and its copy list drive this job.
        var (nachschlag, bild) = await UmfeldAsync(db, b, firma, zahlungsVorlage);
        return new FormularDruck([], nachschlag, bild)
        {
            Vorlage = vorlage, VorlageName = name,
            Exemplare = exemplare, AlsPdf = alsPdf,
            Briefpapier = vorlage.Briefpapier(FirmenBriefpapier(firma)),
        };
    }

    /// <summary>Briefpapier der Firma samt Folgeblatt.</summary>
    public static Briefpapier FirmenBriefpapier(Firma firma)
        => Briefpapier.Von(firma.BriefpapierPfad, firma.BriefpapierFolgePfad);

    /// <summary>Die Wurzel eines Formularnamens: alles vor dem letzten Unterstrich.</summary>
    public static string Praefix(string formular)
        => formular.Substring(0, Math.Max(0, formular.LastIndexOf('_')));

    /// <summary>LIKE-Muster für alle Varianten einer Wurzel (&lt;Wurzel&gt;_…), Platzhalter maskiert.</summary>
    public static string VariantenMuster(string praefix)
        => praefix.Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]") + "[_]%";

    /// <summary>
    /// Formularsätze zum Beleg: zuerst die aktive Vorlage der Belegart,
    /// sonst die Designerzuordnungen.
    /// </summary>
    public static async Task<BelegFormulare?> LadenAsync(
        FakturaDbContext db, Beleg b, Firma firma, string? zahlungsVorlage)
    {
        // An active template wins; its result is returned even when it offers no forms.
        if (await VorlageLadenAsync(db, b, firma, zahlungsVorlage) is { } vorlage)
            return vorlage;

        // Designerzuordnungen aus dem alten Belegdesigner: Papier-Formular + Anzahl der Exemplare.
        var zuordnungen = await db.FormularZuordnungen.AsNoTracking()
            .Where(z => z.Belegart == b.Belegart &&
                        (z.AdrNr == b.AdrNr || z.AdrNr == null))
            .OrderBy(z => z.Reihenfolge)
            .ToListAsync();
        // Vorrang: kundenspezifisch vor Vorgabe (pro Belegart).
        var kunde = zuordnungen.Where(z => z.AdrNr != null).ToList();
        // If any customer-specific assignment exists, only those are used; the defaults apply only
        // when none exists. The Reihenfolge order is kept.
        var papierNamen = (kunde.Count > 0 ? kunde : zuordnungen.Where(z => z.AdrNr == null).ToList())
            .Select(z => (z.Formular, (int)z.Exemplare)).ToList();
        // With no assignments there is nothing to print, so the empty set is returned instead of
        // null.
        if (papierNamen.Count == 0)
            return BelegFormulare.Keine;

        // Praefix cuts at the last underscore, so "RE_A4" gives root "RE", PDF name "RE_PDF" and
        // pattern "RE[_]%". A name with no underscore gives an empty root, which makes the pattern
        // "[_]%".
        string wurzel = Praefix(papierNamen[0].Formular);
        string pdfName = wurzel + "_PDF";
        // The exact names also catch assigned forms whose root differs from the first one.
        var namen = papierNamen.Select(p => p.Formular).Append(pdfName).ToList();
        // Die Formulare samt aller Varianten der Wurzel in einer Abfrage laden.
        string muster = VariantenMuster(wurzel);
        var formulare = await db.Formulare.AsNoTracking()
            .Where(f => namen.Contains(f.Name) || EF.Functions.Like(f.Name, muster))
            .ToListAsync();
        // The lookup compares names case-insensitively and reads only from the forms just loaded.
        var bericht = Berichte(db, formulare);

        // Names that are not found are dropped silently; the others keep their order and copy
        // counts.
        var papier = papierNamen.Select(p => (Bericht: bericht(p.Formular), p.Item2))
            .Where(p => p.Bericht is not null).Select(p => (p.Bericht!, p.Item2)).ToList();
        if (papier.Count == 0)
            return BelegFormulare.Keine;

        // Without a matching _PDF variant, the first paper form is printed once as the PDF.
        var pdf = bericht(pdfName) ?? papier[0].Item1;

        // The lookup data and images are loaded once and shared by every job built below,
        // including those made later by the name lookup.
        var (nachschlag, bild) = await UmfeldAsync(db, b, firma, zahlungsVorlage);
        // Alle geladenen Formularnamen alphabetisch für die Auswahl.
        var formularNamen = formulare
            .Select(f => f.Name)
            .OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
        var briefpapier = FirmenBriefpapier(firma);
        // The last argument turns any loaded form name into a single-copy job, or returns null for
        // an unknown name.
        return new BelegFormulare(
            new FormularDruck(papier, nachschlag, bild) { Briefpapier = briefpapier },
            new FormularDruck([(pdf, 1)], nachschlag, bild) { Briefpapier = briefpapier },
            formularNamen,
            name => bericht(name) is { } gefunden
                ? new FormularDruck([(gefunden, 1)], nachschlag, bild) { Briefpapier = briefpapier }
                : null);
    }

    /// <summary>Formulare nach Name und Anzahl; null, wenn keines davon gefunden wird.</summary>
    public static async Task<FormularDruck?> AusNamenAsync(
        FakturaDbContext db, Beleg b, Firma firma, string? zahlungsVorlage,
        IReadOnlyList<(string Name, int Anzahl)> namen)
    {
        var liste = namen.Select(n => n.Name).ToList();
        var formulare = await db.Formulare.AsNoTracking()
            .Where(f => liste.Contains(f.Name)).ToListAsync();
        var bericht = Berichte(db, formulare);
        // Unknown names are dropped just as in LadenAsync.
        var papier = namen.Select(n => (Bericht: bericht(n.Name), n.Item2))
            .Where(n => n.Bericht is not null).Select(n => (n.Bericht!, n.Item2)).ToList();
        // The method returns before UmfeldAsync when nothing was found, which saves those queries.
        if (papier.Count == 0)
            return null;
        var (nachschlag, bild) = await UmfeldAsync(db, b, firma, zahlungsVorlage);
        return new FormularDruck(papier, nachschlag, bild) { Briefpapier = FirmenBriefpapier(firma) };
    }

    /// <summary>
    /// Liefert je Formularname den übersetzten Bericht, zwischengespeichert je Datenbank,
    /// Formular und Importstand.
    /// </summary>
    private static Func<string, FrxBericht?> Berichte(FakturaDbContext db, List<Formular> formulare)
    {
        // The database name plus the data source keeps equal form ids from different databases
        // apart in the shared cache.
        string datenbank = db.Database.GetDbConnection().Database + "@" + db.Database.GetDbConnection().DataSource;
        return name =>
        {
            var f = formulare.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            // The import time in round-trip format is part of the key, so a reimported form is
            // translated again under a new key.
            return f is null ? null
                : Cache.GetOrAdd($"{datenbank}|{f.Id}|{f.ImportiertAm:O}",
                    _ => FrxBericht.Lesen(f.Frx, f.Frt, f.Name));
        };
    }

    /// <summary>Nachschlag und Formularbilder zum Beleg.</summary>
    private static async Task<(FrxNachschlag, Func<string, byte[]?>)> UmfeldAsync(
        FakturaDbContext db, Beleg b, Firma firma, string? zahlungsVorlage)
    {
        // The address is loaded only when the document carries an address number; otherwise it
        // stays null.
        var adresse = b.AdrNr is null ? null
            : await db.Adressen.AsNoTracking().FirstOrDefaultAsync(a => a.AdrNr == b.AdrNr);
        var nachschlag = new FrxNachschlag(firma, adresse,
            await db.Waehrungen.AsNoTracking().ToListAsync(),
            await db.Mengeneinheiten.AsNoTracking().ToListAsync(),
            await db.Steuerschluessel.AsNoTracking().ToListAsync(),
            zahlungsVorlage);
        // All form images are loaded at once into a case-insensitive dictionary.
        var bilder = await db.FormularBilder.AsNoTracking()
            .ToDictionaryAsync(x => x.Name, x => x.Daten, StringComparer.OrdinalIgnoreCase);
        // Names are trimmed before the lookup, and a missing image yields null.
        return (nachschlag, name => bilder.GetValueOrDefault(name.Trim()));
    }

    // Ein Bericht pro Datenbank, Formular und Stand.
    private static readonly ConcurrentDictionary<string, FrxBericht> Cache = new();
    /// <summary>
    /// Keyed like Cache, but with the template's change time, so editing a template makes a new
    /// entry.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Vorlage> VorlagenCache = new();

    /// <summary>null, wenn die Belegart keine aktive Vorlage hat – der Aufrufer fällt auf die Designerzuordnungen zurück.</summary>
    private static async Task<BelegFormulare?> VorlageLadenAsync(
        FakturaDbContext db, Beleg b, Firma firma, string? zahlungsVorlage)
    {
        var v = await db.Formularvorlagen.AsNoTracking()
            .FirstOrDefaultAsync(x => x.Belegart == b.Belegart && x.Aktiv);
        // Null is what sends LadenAsync on to the designer assignments.
        if (v is null)
            return null;
        string datenbank = db.Database.GetDbConnection().Database + "@" + db.Database.GetDbConnection().DataSource;
        string key = $"{datenbank}|{v.Id}|{v.GeaendertAm:O}";
        var vorlage = VorlagenCache.GetOrAdd(key, _ => Vorlage.Lesen(v.Inhalt));

        // Kundenvorgabe vor der Anzahl aus der Vorlage.
        var kunde = b.AdrNr is null ? null : await db.FormularKunden.AsNoTracking()
            .FirstOrDefaultAsync(k => k.Belegart == b.Belegart && k.AdrNr == b.AdrNr);
        // A customer row for this document type replaces the template's counts.
        byte original = kunde?.AnzahlOriginal ?? v.AnzahlOriginal;
        byte kopie = kunde?.AnzahlKopie ?? v.AnzahlKopie;

        var (nachschlag, bild) = await UmfeldAsync(db, b, firma, zahlungsVorlage);
        var briefpapier = vorlage.Briefpapier(FirmenBriefpapier(firma));

        FormularDruck Blatt(IReadOnlyList<(Exemplar Art, int Anzahl)> exemplare, bool alsPdf) =>
            new([], nachschlag, bild)
            {
                Vorlage = vorlage, VorlageName = v.Name,
                Exemplare = exemplare, AlsPdf = alsPdf, Briefpapier = briefpapier,
            };

        // Example: original 2 and copy 0 give [(Original, 2)]; if both are 0, the fallback adds a
        // single original.
        var exemplare = new List<(Exemplar, int)>();
        if (original > 0)
            exemplare.Add((Exemplar.Original, original));
        if (kopie > 0)
            exemplare.Add((Exemplar.Kopie, kopie));
        if (exemplare.Count == 0)
            exemplare.Add((Exemplar.Original, 1));

        // A name that does not parse as an Exemplar gives null; otherwise it yields one paper copy
        // of that kind.
        FormularDruck? Art(string name) =>
            Enum.TryParse(name, out Exemplar art)
                ? Blatt([(art, 1)], false) : null;

        // The PDF job is always a single original, and only Original and Kopie are offered as
        // names.
        return new BelegFormulare(
            Blatt(exemplare, false), Blatt([(Exemplar.Original, 1)], true),
            [nameof(Exemplar.Original), nameof(Exemplar.Kopie)], Art);
    }
}
