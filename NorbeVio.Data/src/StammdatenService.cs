/*
 * Synchronizes master data through one shared EF Core context: an address's delivery addresses and
 * contacts, a set article's components, the company sheet with its banks and number ranges, and
 * generic lookup tables. Each save loads the stored rows, matches incoming items by key, adds
 * unmatched items, copies values onto matched rows and deletes stored rows missing from the input.
 * Multi-step saves run an explicit transaction inside an execution strategy, so bulk
 * ExecuteUpdate/ExecuteDelete calls and SaveChanges commit together. Most methods then clear the
 * change tracker so later reads hit the database.
 */
using NorbeVio.Domain;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.Data;


public class StammdatenService
{
    private FakturaDbContext _db;

    public StammdatenService(FakturaDbContext db)
    {
        _db = db;
    }

    /// <summary>
    /// Gleicht die Lieferadressen einer Adresse ab. Verweise aus Belegen (LieferadresseId) und
    /// aus der Adresse (StdLieferAdrNr) auf entfernte Lieferadressen werden auf NULL gesetzt,
    /// danach wird die Standard-Lieferadresse in der Adresse vermerkt.
    /// Liefert die neue RowVer der Adresse.
    /// </summary>
    public async Task<byte[]> LieferadressenSpeichernAsync(int adrNr, IList<Lieferadresse> liste,
                                                           CancellationToken ct = default)
    {
        // Normalizing first settles AltNr values and the single default flag before any row is
        // written and before the default's Id is read.
        NummernUndStandardBereinigen(liste);
        var vorhanden = await _db.Lieferadressen.Where(a => a.AdrNr == adrNr).ToListAsync(ct);
        // Items with Id 0 are new and never count as kept, so every stored row whose Id is absent
        // from the list is scheduled for removal.
        var behalten = liste.Where(l => l.Id != 0).Select(l => l.Id).ToHashSet();
        var entfernt = vorhanden.Where(v => !behalten.Contains(v.Id)).ToList();

        // A retry by the execution strategy reruns the whole delegate, transaction included; the
        // bulk updates inside run directly in the database and bypass the change tracker.
        await _db.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
        {
            await using var tx = await _db.Database.BeginTransactionAsync(ct);

            if (entfernt.Count > 0)
            {
                var ids = entfernt.Select(e => e.Id).ToList();
                // References from documents and from the address's default are nulled before the
                // delete, so no foreign key still points at a removed delivery address.
                await _db.Belege.Where(b => b.LieferadresseId != null && ids.Contains(b.LieferadresseId!.Value))
                                .ExecuteUpdateAsync(s => s.SetProperty(b => b.LieferadresseId, (int?)null), ct);
                await _db.Adressen.Where(a => a.AdrNr == adrNr && a.StdLieferAdrNr != null
                                              && ids.Contains(a.StdLieferAdrNr!.Value))
                                  .ExecuteUpdateAsync(s => s.SetProperty(a => a.StdLieferAdrNr, (int?)null), ct);
                _db.Lieferadressen.RemoveRange(entfernt);
                await _db.SaveChangesAsync(ct);
            }

            foreach (var l in liste)
            {
                l.AdrNr = adrNr;
                // Matching requires a nonzero Id, so new items are always added and receive their
                // keys from the database on SaveChanges.
                var v = vorhanden.FirstOrDefault(x => x.Id == l.Id && l.Id != 0);
                if (v is null)
                {
                    _db.Lieferadressen.Add(l);
                }
                else
                {
                    _db.Entry(v).CurrentValues.SetValues(l);
                    // Setting the original RowVer to the caller's value makes the update compare
                    // against the version the caller loaded, if RowVer is configured as a
                    // concurrency token, so a row changed meanwhile raises a conflict.
                    _db.Entry(v).Property<byte[]?>(x => x.RowVer).OriginalValue = l.RowVer;
                }
            }
            await _db.SaveChangesAsync(ct);

            // Read after SaveChanges so a newly added default already carries its generated Id;
            // with no default, null is written.
            int? standard = liste.FirstOrDefault(l => l.IstStandard)?.Id;
            await _db.Adressen.Where(a => a.AdrNr == adrNr)
                              .ExecuteUpdateAsync(s => s.SetProperty(a => a.StdLieferAdrNr, standard), ct);

            await tx.CommitAsync(ct);
        });

        _db.ChangeTracker.Clear();
        // The returned RowVer comes straight from the database and therefore reflects the
        // default-address update just committed.
        return await _db.Adressen.Where(a => a.AdrNr == adrNr).Select(a => a.RowVer).SingleAsync(ct);
    }

    /// <summary>Vergibt jeder Lieferadresse eine eindeutige AltNr und lässt höchstens eine als Standard gelten.</summary>
    public static void NummernUndStandardBereinigen(IList<Lieferadresse> liste)
    {
        var vergeben = new HashSet<int>();
        // Example: AltNr 2, 2, null, 5 – the second 2 is reset, then the nulls receive the lowest
        // free numbers 1 and 3, giving 2, 1, 3, 5.
        foreach (var l in liste.Where(l => l.AltNr > 0))
            if (!vergeben.Add(l.AltNr!.Value)) l.AltNr = null;     // Duplikat → wird neu vergeben
        foreach (var l in liste.Where(l => l.AltNr is null or <= 0))
        {
            l.AltNr = Enumerable.Range(1, int.MaxValue - 1).First(n => !vergeben.Contains(n));
            vergeben.Add(l.AltNr.Value);
        }
        // Only the first flagged item remains default; with none flagged, none is default.
        var standard = liste.FirstOrDefault(l => l.IstStandard);
        foreach (var l in liste) l.IstStandard = l == standard;
    }

    /// <summary>Gleicht die Ansprechpartner eines Geschäftspartners ab.</summary>
    public async Task AnsprechpartnerSpeichernAsync(int adrNr, IList<Ansprechpartner> liste, CancellationToken ct = default)
    {
        // Same matching as for delivery addresses, but without a transaction or reference cleanup:
        // deletes, updates and inserts go out in one SaveChanges.
        var vorhanden = await _db.Ansprechpartner.Where(a => a.AdrNr == adrNr).ToListAsync(ct);
        var behalten = liste.Where(a => a.Id != 0).Select(a => a.Id).ToHashSet();
        _db.Ansprechpartner.RemoveRange(vorhanden.Where(v => !behalten.Contains(v.Id)));
        foreach (var a in liste)
        {
            a.AdrNr = adrNr;
            var v = vorhanden.FirstOrDefault(x => x.Id == a.Id && a.Id != 0);
            if (v is null)
            {
                _db.Ansprechpartner.Add(a);
            }
            else
            {
                _db.Entry(v).CurrentValues.SetValues(a);
                _db.Entry(v).Property<byte[]?>(x => x.RowVer).OriginalValue = a.RowVer;
            }
        }
        await _db.SaveChangesAsync(ct);
        _db.ChangeTracker.Clear();
    }

    /// <summary>Ersetzt die Positionen eines Set-Artikels.</summary>
    public async Task SetPositionenSpeichernAsync(string setArtNr, IList<ArtikelSet> liste,
                                                  CancellationToken ct = default)
    {
        // The check ignores case, so a component naming the set in different casing is also
        // rejected before anything is written.
        if (liste.Any(p => string.Equals(p.ArtNr, setArtNr, StringComparison.OrdinalIgnoreCase)))
            throw new InvalidOperationException("Ein Set kann sich nicht selbst als Bestandteil enthalten.");

        await _db.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
        {
            await using var tx = await _db.Database.BeginTransactionAsync(ct);
            // All positions are replaced: stored ones are deleted in bulk and the list is
            // reinserted, numbered from 1 in list order.
            await _db.ArtikelSets.Where(p => p.SetArtNr == setArtNr).ExecuteDeleteAsync(ct);
            int posNr = 1;
            foreach (var p in liste)
            {
                // Entries without an article number become text lines with ArtNr null and quantity
                // 0.
                bool ohneArtikel = string.IsNullOrEmpty(p.ArtNr);
                _db.ArtikelSets.Add(new ArtikelSet
                {
                    SetArtNr = setArtNr, PosNr = posNr++, ArtNr = ohneArtikel ? null : p.ArtNr, Bezeichnung = p.Bezeichnung,
                    Spalte = "X", Menge = ohneArtikel ? 0m : p.Menge
                });
            }
            await _db.SaveChangesAsync(ct);
            _db.ChangeTracker.Clear();
            await tx.CommitAsync(ct);
        });
    }

    /// <summary>Speichert das Firmenstammblatt: Firma, die Banken (FirmaBank) sowie die Belegnummernkreise.</summary>
    public async Task FirmaSpeichernAsync(Firma firma, IList<FirmaBank> banken,
                                          IList<Nummernkreis> nummernkreise, CancellationToken ct = default)
    {
        // The company sheet is a single row with Id 1; an empty RowVer with no stored row means
        // insert, otherwise Update marks every property modified.
        firma.Id = 1;
        await _db.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
        {
            _db.ChangeTracker.Clear();
            await using var tx = await _db.Database.BeginTransactionAsync(ct);

            // Firmenstammblatt (Id 1) neu anlegen oder aktualisieren
            if (firma.RowVer.Length == 0 && !await _db.Firma.AnyAsync(f => f.Id == 1, ct))
                _db.Firma.Add(firma);
            else
                _db.Firma.Update(firma);

            // Banks are rebuilt: entries with neither name nor IBAN are dropped, Reihenfolge
            // counts up from 1 and spaces are stripped from the IBAN.
            await _db.FirmaBanken.ExecuteDeleteAsync(ct);
            byte reihenfolge = 1;
            foreach (var b in banken.Where(b => !string.IsNullOrWhiteSpace(b.Bankname) || !string.IsNullOrWhiteSpace(b.IBAN)))
                _db.FirmaBanken.Add(new FirmaBank
                {
                    Reihenfolge = reihenfolge++, Bankname = b.Bankname, IBAN = b.IBAN.Replace(" ", ""), BIC = b.BIC
                });

            // Belegnummernkreise setzen — je Belegart vorhandene setzen oder neu anlegen
            var vorhanden = await _db.Nummernkreise.ToListAsync(ct);
            // Ranges are matched by Belegart; stored ranges missing from the input stay unchanged.
            foreach (var n in nummernkreise)
            {
                var v = vorhanden.FirstOrDefault(v => v.Belegart == n.Belegart);
                if (v is not null) v.NaechsteNr = n.NaechsteNr;
                else _db.Nummernkreise.Add(new Nummernkreis { Belegart = n.Belegart, NaechsteNr = n.NaechsteNr });
            }

            await _db.SaveChangesAsync(ct);
            await tx.CommitAsync(ct);
        });
        _db.ChangeTracker.Clear();
    }
    /// <summary>
    /// Synchronizes a whole table with the list by a key property found through reflection; nothing
    /// runs in an explicit transaction.
    /// </summary>
    public async Task TabelleAbgleichenAsync<T>(IList<T> liste, string bezeichnung, CancellationToken ct = default)
        where T : class
    {
        // The key is the property named bezeichnung + "Nr", falling back to bezeichnung itself and
        // then to "Nr" (a display title such as "Zahlungskonditionen" names no property).
        var schluessel = typeof(T).GetProperty(bezeichnung + "Nr") ?? typeof(T).GetProperty(bezeichnung)
            ?? typeof(T).GetProperty("Nr")!;
        var vorhanden = await _db.Set<T>().ToListAsync(ct);
        // Entries of the list are added or updated by key; stored rows missing from it are deleted.
        foreach (var x in liste)
        {
            // Equals on the boxed key values compares by value, so an int key 3 matches 3 even
            // though each GetValue call boxes separately.
            var v = vorhanden.FirstOrDefault(v => Equals(schluessel.GetValue(v), schluessel.GetValue(x)));
            if (v is null) _db.Set<T>().Add(x);
            else _db.Entry(v).CurrentValues.SetValues(x);
        }
        var behalten = liste.Select(x => schluessel.GetValue(x)).ToHashSet();

        // ToList copies the selection before Remove changes tracking; rows whose key prints as "0"
        // are never deleted.
        foreach (var v in vorhanden.Where(v => !behalten.Contains(schluessel.GetValue(v))).ToList())
        {
            var schl = schluessel.GetValue(v);
            if (schl!.ToString() == "0") continue;
            _db.Set<T>().Remove(v);
        }

        // One SaveChanges writes inserts, updates and deletes together; unlike the other methods,
        // the tracker is not cleared afterwards.
        await _db.SaveChangesAsync(ct);
    }

}
