using NorbeVio.Domain;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.Data;

/// <summary>
/// Lager-Buchungen: der Lagerbestand wird in der Datenbank verändert
/// (<c>ISNULL(Lagerbestand,0) + x</c> in einem einzigen Befehl) und die Bewegung daneben aufgeschrieben.
/// Drei Quellen: die Fortschreibung der Belege, die Korrekturbuchung und die Inventur.
/// </summary>
public sealed class Lagerbuchung
{
    private readonly FakturaDbContext db;

    public Lagerbuchung(FakturaDbContext db)
    {
        this.db = db;
    }

    /// <summary>
    /// Seit wann die Firma die Bestände führt – <c>null</c>, wenn die Lagerverwaltung ausgeschaltet ist;
    /// ohne Datum gilt sie seit jeher.
    /// </summary>
    public async Task<DateTime?> AktivAbAsync(CancellationToken ct = default)
    {
        var firma = await db.Firma.AsNoTracking().Select(f => new { f.Lagerverwaltung, f.LagerverwaltungAb })
                                  .FirstOrDefaultAsync(ct);
        // Stock keeping switched on but without a start date is treated as active since
        // DateTime.MinValue, so every dated document counts.
        return firma is { Lagerverwaltung: true } ? firma.LagerverwaltungAb ?? DateTime.MinValue : null;
    }

    #region Belege

    /// <summary>
    /// Vorzeichen eines Belegs für das Lager: Lieferschein und Rechnung nehmen vom Bestand, eine Gutschrift
    /// bringt zurück, außer sie ist eine Rechnungskorrektur; alle anderen Belege verändern den Bestand nicht.
    /// </summary>
    public static int Richtung(Belegart art, bool rechnungskorrektur) => art switch
    {
        Belegart.Lieferschein or Belegart.Rechnung => -1,
        Belegart.Gutschrift                        => !rechnungskorrektur ? 1 : 0,
        _                                          => 0
    };

    public static string BelegText(Beleg b) => (b.Belegart switch
    {
        Belegart.Lieferschein => "Lieferschein",
        Belegart.Rechnung     => "Rechnung",
        Belegart.Gutschrift   => b.IstRechnungskorrektur ? "Rechnungskorrektur" : "Gutschrift",
        Belegart.Auftrag      => "Auftrag",
        _                     => b.Belegart.ToString()
    }) + " " + b.BelegNr;

    /// <summary>
    /// Den Bestand auf das setzen, was der Beleg bewegt. Gebucht wird die <b>Differenz</b> aus dem, was
    /// der Beleg jetzt verlangt, und dem, was schon in den Bewegungen steht. Stornierte Belege, Belege von
    /// vor dem Beginn der Bestandsführung und Belege, deren Ware schon anderswo gebucht ist, verlangen nichts.
    /// Zurück kommen die Hinweise zu Artikeln, deren Bestand negativ oder unter dem Mindestbestand ist.
    /// </summary>
    public async Task<List<string>> BelegBuchenAsync(Beleg beleg, IEnumerable<string> bisher, CancellationToken ct = default)
    {
        var ab = await AktivAbAsync(ct);
        if (ab == null) return [];

        var bisherige   = await db.Lagerbewegungen.Where(l => l.BelegId == beleg.Id && l.Art == LagerbewegungArt.Beleg)
                                                  .GroupBy(l => l.ArtNr).Select(g => new { ArtNr = g.Key, Menge = g.Sum(l => l.Menge) })
                                                  .ToDictionaryAsync(x => x.ArtNr, x => x.Menge, StringComparer.OrdinalIgnoreCase, ct);
        var richtung    = Richtung(beleg.Belegart, beleg.IstRechnungskorrektur);
        // A cancelled document, or one created before stock keeping began or without a creation
        // date, demands nothing; the loop below then reverses whatever it booked earlier.
        if (beleg.StornoBelegId != null || beleg.ErstelltAm == null || beleg.ErstelltAm < ab) richtung = 0;
        // Only checked while nothing is booked yet, so a document that already booked stock keeps
        // its own bookings and is not switched to zero halfway.
        if (richtung != 0 && bisherige.Count == 0 && await AnderswoGebuchtAsync(beleg, ct)) richtung = 0;

        var positionen  = beleg.Positionen.Where(p => p.IstBerechnet && !string.IsNullOrWhiteSpace(p.ArtNr))
                                          .Select(p => (p.ArtNr!.Trim(), p.Menge)).ToList();
        var soll        = richtung == 0 ? new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase)
                                         : await MengenAsync(positionen, ct);
        var hinweis     = new List<string>();
        // The union also visits articles that have left the document, so their earlier bookings
        // are reversed to zero.
        foreach (var artNr in soll.Keys.Union(bisherige.Keys, StringComparer.OrdinalIgnoreCase).ToList())
        {
            // Change = what the document asks now minus what is already booked for it. Example: an
            // invoice for 5 with -5 already booked gives -1*5-(-5) = 0; editing it to 7 books -2;
            // cancelling it books +5, which clears the earlier bookings.
            var aend = richtung * soll.GetValueOrDefault(artNr) - bisherige.GetValueOrDefault(artNr);
            if (aend == 0) continue;
            await BuchenAsync(artNr, aend, LagerbewegungArt.Beleg, beleg.Id, BelegText(beleg), ct);
            // Only decreases can push stock negative or below the minimum, so only these articles
            // are checked for warnings.
            if (aend < 0) hinweis.Add(artNr);
        }

        // die Reservierung aller berührten Artikel nachziehen – auch die der Vorgänger-Belege
        var vorgaenger = db.BelegVerknuepfungen.Where(v => v.NachBelegId == beleg.Id).Select(v => v.VonBelegId);
        // Articles from the predecessor documents count too, because converting an order can
        // release its reservation.
        var vorgaengerArtikel = await db.BelegPositionen
            .Where(p => vorgaenger.Contains(p.BelegId) && p.ArtNr != null)
            .Select(p => p.ArtNr!)
            .Distinct()
            .ToListAsync(ct);
        // Each name is paired with 1 only so that MengenAsync resolves sets and keeps stock-kept
        // articles with their master spelling; the quantities are not used, only the keys.
        var beruehrt   = await MengenAsync(positionen.Select(p => p.Item1).Concat(bisher).Concat(vorgaengerArtikel)
                                                     .Select(a => (a, 1m)), ct);
        await AuftragsbestandAsync(beruehrt.Keys.ToList(), ct);
        return await HinweiseAsync(hinweis, ct);
    }

    /// <summary>
    /// Liegt die Bestandsbuchung der Ware schon bei einem anderen Beleg desselben Vorgangs? Ein Lieferschein,
    /// wenn ein Geschwister-Beleg eine gebuchte Rechnung ist; eine Rechnung, wenn ihr Vorgänger oder ein nicht
    /// stornierter Geschwister-Beleg ein Lieferschein ist.
    /// </summary>
    private async Task<bool> AnderswoGebuchtAsync(Beleg beleg, CancellationToken ct)
    {
        var vorgaenger  = db.BelegVerknuepfungen.Where(v => v.NachBelegId == beleg.Id).Select(v => v.VonBelegId);
        // Siblings are the other successors of the same predecessors.
        var geschwister = db.BelegVerknuepfungen.Where(v => vorgaenger.Contains(v.VonBelegId) && v.NachBelegId != beleg.Id)
                                                .Select(v => v.NachBelegId);
        return beleg.Belegart switch
        {
            Belegart.Lieferschein => await db.Lagerbewegungen.AnyAsync(l => l.BelegId != null && geschwister.Contains(l.BelegId.Value) &&
                                                                            db.Belege.Any(b => b.Id == l.BelegId && b.Belegart == Belegart.Rechnung), ct),
            Belegart.Rechnung     => await db.Belege.AnyAsync(b => vorgaenger.Contains(b.Id) && b.Belegart == Belegart.Lieferschein, ct) ||
                                     await db.Belege.AnyAsync(b => geschwister.Contains(b.Id) && b.Belegart == Belegart.Lieferschein &&
                                                                   b.StornoBelegId == null, ct),
            _                     => false
        };
    }

    /// <summary>
    /// Die Mengen je Artikel: Sets werden in ihre Bestandteile aufgelöst, gezählt werden nur Artikel mit
    /// Bestandsführung, keine Textbausteine; die Artikelnummer wird so geschrieben, wie sie im Stamm steht.
    /// </summary>
    public async Task<Dictionary<string, decimal>> MengenAsync(IEnumerable<(string ArtNr, decimal Menge)> zeilen,
                                                               CancellationToken ct = default)
    {
        var liste    = zeilen.Where(z => !string.IsNullOrWhiteSpace(z.ArtNr)).ToList();
        var nummern  = liste.Select(z => z.ArtNr).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        // Only the first level is resolved; a part that is itself a set is not split again.
        var sets     = (await db.ArtikelSets.AsNoTracking().Where(s => nummern.Contains(s.SetArtNr) && s.ArtNr != null)
                                            .Select(s => new { s.SetArtNr, s.ArtNr, s.Menge }).ToListAsync(ct))
                       .ToLookup(s => s.SetArtNr, StringComparer.OrdinalIgnoreCase);
        // Part quantity = line quantity × quantity per set, e.g. 3 sets holding 2 screws each give
        // 6 screws.
        var aufgeloest = liste.SelectMany(z => sets.Contains(z.ArtNr)
                                                   ? sets[z.ArtNr].Select(s => (ArtNr: s.ArtNr!, Menge: z.Menge * s.Menge))
                                                   : new[] { z })
                              .ToList();
        var alle     = aufgeloest.Select(z => z.ArtNr).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        // Articles without stock keeping, text blocks and text numbers fall out here, so they are
        // never booked.
        var gefuehrt = (await db.Artikel.AsNoTracking().Where(a => alle.Contains(a.ArtNr) && a.Bestandsfuehrung && !a.IstTextbaustein)
                                        .Select(a => a.ArtNr).ToListAsync(ct))
                       .Where(a => !Artikel.IstTextnummer(a))
                       .ToDictionary(a => a, a => a, StringComparer.OrdinalIgnoreCase);
        var mengen   = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
        foreach (var (artNr, menge) in aufgeloest)
        {
            // The master spelling becomes the key, so "ab1" and "AB1" add up under one entry.
            if (gefuehrt.TryGetValue(artNr, out var stamm))
                mengen[stamm] = mengen.GetValueOrDefault(stamm) + menge;
        }
        return mengen;
    }

    private async Task<decimal> BuchenAsync(string artNr, decimal menge, LagerbewegungArt art, int? belegId, string? text,
                                            CancellationToken ct)
    {
        // Increment and read happen in one UPDATE with OUTPUT, so two concurrent bookings cannot
        // overwrite each other; a null stock counts as 0. If no article matches, FirstOrDefault
        // yields 0 as the recorded stock.
        var bestand = (await db.Database.SqlQuery<decimal>(
                           $"UPDATE Artikel SET Lagerbestand = ISNULL(Lagerbestand, 0) + {menge} OUTPUT inserted.Lagerbestand AS Value WHERE ArtNr = {artNr}")
                       .ToListAsync(ct)).FirstOrDefault();
        db.Lagerbewegungen.Add(new Lagerbewegung
        {
            ArtNr      = artNr,
            Datum      = DateTime.Now,
            Art        = art,
            Menge      = menge,
            Bestand    = bestand,
            BelegId    = belegId,
            Text       = Kuerzen(text),
            BenutzerNr = db.BenutzerNr
        });
        // Every booking is saved straight away, so outside KorrekturBuchenAsync each article's
        // change is committed on its own and the movement lands right after the stock update.
        await db.SaveChangesAsync(ct);
        return bestand;
    }

    /// <summary>
    /// Movement texts are cut to 100 characters.
    /// </summary>
    private static string? Kuerzen(string? text) => text == null || text.Length <= 100 ? text : text.Substring(0, 100);

    private async Task<List<string>> HinweiseAsync(List<string> artNrn, CancellationToken ct)
    {
        if (artNrn.Count == 0) return [];
        var mini = await db.Artikel.AsNoTracking().Where(a => artNrn.Contains(a.ArtNr) &&
                                                              (a.Lagerbestand < 0 || a.Mindestbestand != null && a.Lagerbestand < a.Mindestbestand))
                                   .OrderBy(a => a.ArtNr).Select(a => new { a.ArtNr, a.Text1, a.Lagerbestand, a.Mindestbestand }).ToListAsync(ct);
        return mini.Select(a => $"{a.ArtNr} {a.Text1}: Bestand {a.Lagerbestand:#,##0.###}" +
                                (a.Lagerbestand < 0 ? " (negativ)" : $" (Mindestbestand {a.Mindestbestand:#,##0.###})")).ToList();
    }

    #endregion Belege

    #region Korrektur und Inventur

    /// <summary>
    /// Eine Korrekturbuchung: Bestand und Bewegung werden <b>atomar</b> in einer Transaktion geschrieben.
    /// Zurück kommt der neue Bestand.
    /// </summary>
    public Task<decimal> KorrekturBuchenAsync(string artNr, decimal menge, string? text, CancellationToken ct = default) =>
        db.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
        {
            // Clears tracked entities so a retry by the execution strategy starts without entries
            // left from a failed attempt.
            db.ChangeTracker.Clear();
            // The retrying execution strategy only allows user transactions inside ExecuteAsync;
            // stock update and movement commit or roll back together.
            await using var tx = await db.Database.BeginTransactionAsync(ct);
            var bestand = await BuchenAsync(artNr, menge, LagerbewegungArt.Korrektur, null, text, ct);
            await tx.CommitAsync(ct);
            return bestand;
        });

    /// <summary>
    /// Eine Inventur: die Zählung stellt den Bestand fest, die Abweichung zum bisherigen Bestand kommt in die
    /// Bewegungen und der Artikel merkt sich Inventurbestand und -datum.
    /// </summary>
    public Task InventurBuchenAsync(IReadOnlyList<(string ArtNr, decimal Menge)> zaehlung, DateTime datum,
                                    CancellationToken ct = default) =>
        db.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
        {
            db.ChangeTracker.Clear();
            await using var tx = await db.Database.BeginTransactionAsync(ct);
            // OUTPUT liefert den Bestand vor der Zählung
            var tag = datum.Date;
            foreach (var (artNr, gezählt) in zaehlung)
            {
                // Difference = counted minus stock before the count, e.g. counted 8 with 10 on
                // hand gives a movement of -2. An unknown article number yields 0 as the previous
                // stock.
                var diff = gezählt - (await db.Database.SqlQuery<decimal>(@$"UPDATE Artikel SET Lagerbestand = {gezählt},
                               InventurBestand = {gezählt}, InventurDatum = {tag} OUTPUT ISNULL(deleted.Lagerbestand,0) AS Value
                         WHERE ArtNr = {artNr}").ToListAsync(ct)).FirstOrDefault();
                db.Lagerbewegungen.Add(new Lagerbewegung
                {
                    ArtNr     = artNr,
                    Datum     = DateTime.Now,
                    Art       = LagerbewegungArt.Inventur,
                    Menge     = diff,
                    Bestand   = gezählt,
                    Text      = $"Inventur vom {tag:dd.MM.yyyy}",
                    BenutzerNr = db.BenutzerNr
                });
            }
            // All movements are saved once after the loop, so the whole stock-take is committed or
            // rolled back as one transaction.
            await db.SaveChangesAsync(ct);
            await tx.CommitAsync(ct);
            // Drops the saved movements from the tracker so later work in this context starts
            // empty.
            db.ChangeTracker.Clear();
        });

    #endregion Korrektur und Inventur

    /// <summary>
    /// Die Reservierung neu berechnen: offene, nicht erledigte und nicht stornierte Aufträge seit Beginn der
    /// Bestandsführung, aus denen noch kein Lieferschein und keine Rechnung entstanden ist, wiegen mit ihren
    /// Mengen (Sets aufgelöst); ohne Menge steht <c>null</c> in der Spalte. Der Bestand selbst bleibt unberührt.
    /// <paramref name="nur"/>: auf diese Artikel beschränkt; eine leere Liste hat nichts zu tun.
    /// </summary>
    public async Task AuftragsbestandAsync(IReadOnlyCollection<string>? nur = null, CancellationToken ct = default)
    {
        var ab = await AktivAbAsync(ct);
        // An empty list means nothing to do, while null means all articles.
        if (ab == null || nur is { Count: 0 }) return;
        var abDatum    = ab.Value;
        // Orders count only while they are open, not cancelled, not settled and not yet followed
        // by a delivery note or invoice.
        var offen      = db.Belege.Where(b => b.Belegart == Belegart.Auftrag && !b.Erledigt && b.StornoBelegId == null &&
                                              b.ErstelltAm >= abDatum &&
                                              !db.BelegVerknuepfungen.Any(v => v.VonBelegId == b.Id &&
                                                  db.Belege.Any(n => n.Id == v.NachBelegId &&
                                                                     (n.Belegart == Belegart.Lieferschein || n.Belegart == Belegart.Rechnung))))
                                  .Select(b => b.Id);
        // Only article lines are counted.
        var positionen = await db.BelegPositionen.Where(p => offen.Contains(p.BelegId) && p.Zeilenart == PositionsArt.Artikel && p.ArtNr != null)
                                 .GroupBy(p => p.ArtNr)
                                 .Select(g => new { ArtNr = g.Key, Menge = g.Sum(p => p.Menge) })
                                 .ToListAsync(ct);
        var gebucht    = await MengenAsync(positionen.Select(p => (p.ArtNr!.Trim(), p.Menge)), ct);

        var artikel = db.Artikel.AsNoTracking();
        if (nur != null) artikel = artikel.Where(a => nur.Contains(a.ArtNr));
        var alt = await artikel.Select(a => new { a.ArtNr, a.Auftragsbestand }).ToListAsync(ct);
        foreach (var eins in alt)
        {
            var menge = gebucht.GetValueOrDefault(eins.ArtNr);
            // Zero is written as null, so articles without a reservation get null instead of 0.
            decimal? soll = menge != 0 ? menge : null;
            // Only changed values are written, which keeps full recalculations from touching every
            // row.
            if (eins.Auftragsbestand != soll)
                await db.Artikel.Where(x => x.ArtNr == eins.ArtNr)
                        .ExecuteUpdateAsync(s => s.SetProperty(x => x.Auftragsbestand, soll), ct);
        }
    }
}
