/*
 * Loads a Beleg for editing and fills everything the editor shows, using one database context for
 * the whole pass. When only an id is known, it fetches the record and its predecessor first.
 * Lookup lists and Firma settings are read once, then the position rows, totals and attachments
 * are rebuilt from Beleg. The loading flag is cleared in finally even when loading throws;
 * IstGeladen, Geladen and the e-invoice check run only after a load that did not throw.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.Data;
using NorbeVio.Domain;
using NorbeVio.Druck;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.App.ViewModels;

public partial class BelegViewModel : SeiteViewModel
{
    public override async Task LadenAsync()
    {
        _ladeVorgang = true;
        try
        {
            await using var db = _main.Sitzung.Db();
            // A fetch happens only when an id exists and the current Beleg has Id 0, so a reload
            // keeps a Beleg that is already loaded.
            if (_id > 0 && Beleg.Id == 0)
            {
                var service = new BelegService(db);
                var geladen = await service.LadenAsync(_id);
                if (geladen == null) throw new InvalidOperationException("Beleg nicht gefunden.");
                // Detaches everything LadenAsync tracked, so Beleg holds untracked entities before
                // the same context runs VorgaengerAsync.
                db.ChangeTracker.Clear();
                _vorgaenger = await service.VorgaengerAsync(geladen.Id);
                Beleg = geladen;
            }

            // Lookup lists load once and are reused on later calls while Kunden holds any address.
            if (Kunden.Count == 0)
            {
                // Purchase documents leave out customers and sales documents leave out suppliers,
                // and blocked addresses drop out, but the Beleg's own AdrNr always stays. Sorting
                // is done in memory, culture-aware and case-insensitive.
                Kunden = (await db.Adressen.AsNoTracking()
                    .Where(a => (IstEinkauf ? a.AdressTyp != Adresstyp.Kunde : a.AdressTyp != Adresstyp.Lieferant) && !a.Gesperrt || a.AdrNr == Beleg.AdrNr)
                    .Include(a => a.Zahlungskondition)
                    .Include(a => a.Lieferadressen)
                    .AsSplitQuery()
                    .ToListAsync())
                    .OrderBy(a => a.Name1, StringComparer.CurrentCultureIgnoreCase).ToList();

                var einheiten = await db.Mengeneinheiten.AsNoTracking().OrderBy(e => e.Nr).ToListAsync();
                Einheiten = einheiten.Select(e => e.Anzeige).Distinct().ToList();
                // The query is sorted by Nr, so display texts that match after trimming and
                // ignoring case keep the lowest number: "Stk" (Nr 1) and "stk " (Nr 4) both map to
                // 1.
                _einheitNr = einheiten.GroupBy(e => e.Anzeige.Trim(), StringComparer.CurrentCultureIgnoreCase)
                                      .ToDictionary(g => g.Key, g => g.First().Nr, StringComparer.CurrentCultureIgnoreCase);
                _artikel = (await db.Artikel.AsNoTracking().Where(a => !a.Gesperrt)
                    .Include(a => a.Preise).Include(a => a.SetPositionen)
                    .Include(a => a.Mengeneinheit).Include(a => a.SteuerschluesselWA)
                    .AsSplitQuery()
                    .ToListAsync())
                    .OrderBy(a => a.ArtNr, StringComparer.CurrentCultureIgnoreCase).ToList();
                Zahlungskonditionen = await db.Zahlungskonditionen.AsNoTracking().OrderBy(z => z.Nr).ToListAsync();
                Versandarten = await db.Versandarten.AsNoTracking().OrderBy(v => v.Nr).ToListAsync();
                MaklerListe = await db.Makler.AsNoTracking().OrderBy(m => m.Nr).ToListAsync();
                Lieferbedingungen = await db.Lieferbedingungen.AsNoTracking().OrderBy(l => l.Nr).Select(l => l.Bezeichnung).ToListAsync();
                var firma = await db.Firma.AsNoTracking().Select(f => new { f.PositionenMitBuchdatum, f.PositionenMitGewicht, f.SatzPauschal24, f.EkInArtikellisten, f.BelegAnhaenge, f.AnhangPfad }).FirstOrDefaultAsync();
                // These defaults apply when no Firma row exists.
                _satzPauschal24 = firma?.SatzPauschal24 ?? 5.5m;
                BuchdatumFuerAlle = firma?.PositionenMitBuchdatum ?? false;
                GewichtFuerAlle = firma?.PositionenMitGewicht ?? false;
                EkInArtikelsuche = firma?.EkInArtikellisten ?? true;
                OnPropertyChanged(nameof(EkInArtikelsuche));
                AnhaengeAktiv = firma?.BelegAnhaenge ?? false;
                _anhangPfad   = firma?.AnhangPfad;
                OnPropertyChanged(nameof(AnhaengeAktiv));

                OnPropertyChanged(nameof(Kunden));
                OnPropertyChanged(nameof(Einheiten));
                OnPropertyChanged(nameof(Zahlungskonditionen));
                OnPropertyChanged(nameof(Versandarten));
                OnPropertyChanged(nameof(MaklerListe));
                OnPropertyChanged(nameof(Lieferbedingungen));
            }
            // Kunde is null when the Beleg's address is not in Kunden.
            Kunde = Kunden.FirstOrDefault(k => k.AdrNr == Beleg.AdrNr);
            AktualisiereLieferadressen();

            Positionen.Clear();
            foreach (var pos in Beleg.Positionen.OrderBy(p => p.PosNr))
                Positionen.Add(new PositionViewModel(pos, PositionGeaendert) { Pruefen = false });
            LeerzeileSicherstellen();
            Neuberechnen();
            // An overpaid Beleg has a negative Offen, which is clamped so the payment is prefilled
            // with 0.
            ZahlungBetrag = Math.Max(0, Offen);
            await AnhaengeLadenAsync(db);
            AktualisiereTitel();
        }
        finally
        {
            _ladeVorgang = false;
        }
        IstGeladen = true;
        Geladen?.Invoke();
        await ERechnungPruefenAsync();
    }
}
