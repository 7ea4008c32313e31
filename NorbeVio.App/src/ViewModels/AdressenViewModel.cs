/*
 * Keeps every address in _alle and shows it through the default collection view, filtered by
 * blocked flag, type and search words. Selecting an address (Kunde) clears and reloads its contact
 * persons, delivery addresses and documents, then stores the JSON of address plus both lists in
 * _geladen. Changing the selection or leaving the page compares the current JSON with that
 * snapshot and asks before discarding edits. Saving writes the address through its own context and
 * passes both lists to StammdatenService. An address with an empty RowVer exists only in the list
 * until it is saved.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using NorbeVio.App.Services;
using NorbeVio.Data;
using NorbeVio.Domain;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Tab Kunden &amp; Lieferanten: gefilterte Adressliste, Bearbeitung der gewählten Adresse mit
/// Ansprechpartnern, Lieferadressen und ihren Belegen.
/// </summary>
public partial class AdressenViewModel : SeiteViewModel
{
    private readonly MainViewModel _main;
    /// <summary>
    /// Set while a refused selection change is being undone; it makes OnKundeChanging skip the
    /// question and OnKundeChanged skip the detail reload, so restoring the old address keeps its
    /// edited lists.
    /// </summary>
    private bool _auswahlZuruecksetzen;
    /// <summary>
    /// Source of Ansicht. It is a plain List, so every insert, remove or replace here needs
    /// Ansicht.Refresh() before the grid shows it.
    /// </summary>
    private List<Adresse> _alle = [];
    /// <summary>
    /// Empty means there is no baseline yet (nothing selected, details still loading, or just
    /// reset); then OnKundeChanging and DarfVerlassen treat the address as unchanged.
    /// </summary>
    private string _geladen = "";

    /// <summary>0 alle, 1 nur Kunden, 2 nur Lieferanten.</summary>
    [ObservableProperty] private int _typFilter;
    [ObservableProperty] private bool _gesperrteAnzeigen;
    [ObservableProperty] private string _suchtext = "";

    /// <summary>Die bearbeitete Adresse (auch vom Kundenfeld gewählt).</summary>
    [NotifyCanExecuteChangedFor(nameof(SpeichernCommand), nameof(LoeschenCommand), nameof(AnsprechpartnerNeuCommand),
        nameof(LieferadresseNeuCommand))]
    [NotifyPropertyChangedFor(nameof(Titelzeile))]
    [ObservableProperty] private Adresse? _kunde;

    [NotifyCanExecuteChangedFor(nameof(AnsprechpartnerLoeschenCommand))]
    [ObservableProperty] private Ansprechpartner? _gewaehlterAnsprechpartner;

    [NotifyCanExecuteChangedFor(nameof(LieferadresseLoeschenCommand))]
    [ObservableProperty] private Lieferadresse? _gewaehlteLieferadresse;

    /// <summary>
    /// The constructor gives it a view over the still empty list. LadenAsync replaces it together
    /// with _alle and is the only place that sets Filter.
    /// </summary>
    public ICollectionView Ansicht { get; private set; } = null!;

    public ObservableCollection<Ansprechpartner> AnsprechpartnerListe { get; } = [];
    public ObservableCollection<Lieferadresse> Lieferadressen { get; } = [];
    public ObservableCollection<BelegZeile> Belege { get; } = [];

    public IReadOnlyList<Land> Laenderliste => Laender.Europa;
    /// <summary>
    /// Plain properties filled by LadenAsync, which raises PropertyChanged for each one by hand.
    /// </summary>
    public IReadOnlyList<Zahlungskondition> Zahlungskonditionen { get; private set; } = [];
    public IReadOnlyList<Versandart> Versandarten { get; private set; } = [];
    public IReadOnlyList<Makler> MaklerListe { get; private set; } = [];
    public IReadOnlyList<Adressgruppe> Adressgruppen { get; private set; } = [];
    public IReadOnlyList<Waehrung> Waehrungen { get; private set; } = [];
    public IReadOnlyList<string> Lieferbedingungen { get; private set; } = [];

    public IReadOnlyList<Auswahl<Adresstyp>> Adresstypen { get; } = Texte.Liste<Adresstyp>(Texte.Adresstyp);
    public IReadOnlyList<Auswahl<LandArt>> LandArten { get; } = Texte.Liste<LandArt>(Texte.LandArt);
    public IReadOnlyList<Auswahl<Steuerfall>> Steuerfaelle { get; } = Texte.Liste<Steuerfall>(Texte.Steuerfall);
    public IReadOnlyList<Auswahl<AgbVersand>> AgbVersandArten { get; } = Texte.Liste<AgbVersand>(Texte.AgbVersand);
    public IReadOnlyList<Auswahl<Zahlungsart>> Zahlungsarten { get; } = Texte.Liste<Zahlungsart>(Texte.Zahlungsart);

    /// <summary>
    /// For example, a saved address with AdrNr 17 reads "&lt;type text&gt; 17 – &lt;Name1&gt;", an
    /// unsaved one "Neue Adresse", and no selection gives an empty line.
    /// </summary>
    public string Titelzeile => Kunde is { } a
        ? (IstNeu(a) ? "Neue Adresse" : $"{Texte.Adresstyp(a.AdressTyp)} {a.AdrNr} – {a.Name1}") : "";

    public AdressenViewModel(MainViewModel main)
    {
        _main = main;
        Titel = "Kunden & Lieferanten";
        Ansicht = CollectionViewSource.GetDefaultView(_alle);
    }

    /// <summary>RowVer leer = noch nie gespeichert (frisch angelegt).</summary>
    private static bool IstNeu(Adresse a) => a.RowVer.Length == 0;

    /// <summary>
    /// Each filter input re-runs Filter over all entries.
    /// </summary>
    partial void OnSuchtextChanged(string value) => Ansicht.Refresh();
    partial void OnTypFilterChanged(int value) => Ansicht.Refresh();
    partial void OnGesperrteAnzeigenChanged(bool value) => Ansicht.Refresh();

    public override async Task LadenAsync()
    {
        await using var db = _main.Sitzung.Db();
        Zahlungskonditionen = await db.Zahlungskonditionen.AsNoTracking().OrderBy(z => z.Nr).ToListAsync();
        Versandarten = await db.Versandarten.AsNoTracking().OrderBy(v => v.Nr).ToListAsync();
        MaklerListe = await db.Makler.AsNoTracking().OrderBy(m => m.Nr).ToListAsync();
        Adressgruppen = await db.Adressgruppen.AsNoTracking().OrderBy(g => g.Nr).ToListAsync();
        Waehrungen = await db.Waehrungen.AsNoTracking().OrderBy(w => w.Nr).ToListAsync();
        Lieferbedingungen = await db.Lieferbedingungen.AsNoTracking().OrderBy(l => l.Nr).Select(l => l.Bezeichnung).ToListAsync();
        OnPropertyChanged(nameof(Zahlungskonditionen));
        OnPropertyChanged(nameof(Versandarten));
        OnPropertyChanged(nameof(MaklerListe));
        OnPropertyChanged(nameof(Adressgruppen));
        OnPropertyChanged(nameof(Waehrungen));
        OnPropertyChanged(nameof(Lieferbedingungen));

        // Sorted in memory with the current culture, ignoring case, rather than by the database
        // collation.
        _alle = (await db.Adressen.AsNoTracking().ToListAsync())
            .OrderBy(a => a.Name1, StringComparer.CurrentCultureIgnoreCase).ToList();
        // The number is taken before the list is replaced. The selection then moves to the fresh
        // instance with the same AdrNr, or to null if it is gone, and that triggers a new detail
        // load.
        var gewaehlt = Kunde?.AdrNr;
        Ansicht = CollectionViewSource.GetDefaultView(_alle);
        Ansicht.Filter = Filter;
        OnPropertyChanged(nameof(Ansicht));
        // Cleared first so the reselection below does not ask about unsaved changes.
        _geladen = "";
        Kunde = _alle.FirstOrDefault(a => a.AdrNr == gewaehlt);
    }

    /// <summary>
    /// Example: the search "ber 80" keeps an address whose Name1 contains "ber" in any case and
    /// whose Plz starts with "80". Each word may match a different field. Name, Kurzname and Ort
    /// match anywhere, while Plz and AdrNr match only as a prefix.
    /// </summary>
    private bool Filter(object o)
    {
        var a = (Adresse)o;
        if (!GesperrteAnzeigen && a.Gesperrt) return false;
        // TypFilter 0, or any value other than 1 and 2, does not restrict by type.
        if (TypFilter == 1 && !a.IstKunde) return false;
        if (TypFilter == 2 && !a.IstLieferant) return false;
        // Jedes Wort des Suchtextes muss in einem Feld vorkommen.
        return string.IsNullOrWhiteSpace(Suchtext) || Suchtext.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .All(t => a.Name1.Contains(t, StringComparison.CurrentCultureIgnoreCase)
                   || (a.Name2?.Contains(t, StringComparison.CurrentCultureIgnoreCase) ?? false)
                   || a.Kurzname.Contains(t, StringComparison.CurrentCultureIgnoreCase)
                   || (a.Ort?.Contains(t, StringComparison.CurrentCultureIgnoreCase) ?? false)
                   || (a.Plz?.StartsWith(t) ?? false)
                   || a.AdrNr.ToString().StartsWith(t));
    }

    /// <summary>
    /// IgnoreCycles writes a reference that points back into an object already being written as
    /// null instead of throwing.
    /// </summary>
    private static readonly System.Text.Json.JsonSerializerOptions StandOptionen =
        new() { ReferenceHandler = System.Text.Json.Serialization.ReferenceHandler.IgnoreCycles };

    /// <summary>Inhalt der gewählten Adresse als JSON – der Vergleich mit dem geladenen Stand zeigt
    /// ungespeicherte Änderungen.</summary>
    private string Stand() => Kunde is { } a
        ? System.Text.Json.JsonSerializer.Serialize(new object[] { a, AnsprechpartnerListe, Lieferadressen }, StandOptionen)
        : "";

    /// <summary>
    /// Runs before the new value is stored. It returns without asking when a revert is in progress,
    /// when nothing was selected before, when the old address is no longer in _alle, or when there
    /// is no baseline.
    /// </summary>
    partial void OnKundeChanging(Adresse? oldValue, Adresse? newValue)
    {
        if (_auswahlZuruecksetzen || oldValue is null || !_alle.Contains(oldValue) || _geladen.Length == 0) return;
        Dialoge.EingabeUebernehmen();
        if (Stand() == _geladen) return;
        if (!Dialoge.VerwerfenFrage("Die Änderungen an „" + oldValue.Name1 + "“ sind nicht gespeichert. Verwerfen?"))
        {
            // The new value is stored anyway once this handler returns, so the old one is restored
            // afterwards through the dispatcher. The flag stays set until then, which keeps both
            // change handlers quiet.
            _auswahlZuruecksetzen = true;
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Kunde = oldValue;
                _auswahlZuruecksetzen = false;
            }));
            return;
        }
        // Runs in the background, without awaiting. OnKundeChanged loads the details of the new
        // address independently.
        _ = VerwerfenAsync(oldValue);
    }

    partial void OnKundeChanged(Adresse? value)
    {
        if (_auswahlZuruecksetzen) return;
        // Not awaited, so rapid selection changes can overlap. DetailsLadenAsync therefore checks
        // whether its address is still selected.
        _ = DetailsLadenAsync(value);
    }

    /// <summary>Ansprechpartner, Lieferadressen und Belege der gewählten Adresse, jedes Mal neu gelesen.</summary>
    private async Task DetailsLadenAsync(Adresse? a)
    {
        // The lists and baseline are cleared before any await, so no comparison runs against the
        // previous address's data while loading.
        AnsprechpartnerListe.Clear();
        Lieferadressen.Clear();
        Belege.Clear();
        _geladen = "";
        if (a is null) return;
        // An unsaved address has nothing in the database; only its baseline is taken.
        if (!IstNeu(a))
        {
            try
            {
                await using var db = _main.Sitzung.Db();
                var ansprechpartner = await db.Ansprechpartner.AsNoTracking().Where(x => x.AdrNr == a.AdrNr).OrderBy(x => x.Name).ToListAsync();
                var lieferadressen = await db.Lieferadressen.AsNoTracking().Where(x => x.AdrNr == a.AdrNr).OrderBy(x => x.AltNr).ToListAsync();
                var belege = await BelegZeile.LadenAsync(db, db.Belege.AsNoTracking().Where(b => b.AdrNr == a.AdrNr)
                    .OrderByDescending(b => b.Belegdatum).ThenByDescending(b => b.BelegNr));
                // Während des Ladens kann eine andere Adresse gewählt worden sein.
                if (!ReferenceEquals(Kunde, a)) return;
                foreach (var x in ansprechpartner) AnsprechpartnerListe.Add(x);
                foreach (var x in lieferadressen)
                {
                    // The default delivery address is marked by matching its Id against the
                    // address's StdLieferAdrNr.
                    x.IstStandard = x.Id == a.StdLieferAdrNr;
                    Lieferadressen.Add(x);
                }
                foreach (var x in belege) Belege.Add(x);
            }
            catch (Exception ex)
            {
                // After a failure the lists may be partly filled; the baseline below is still
                // taken from them.
                Dialoge.Fehler("Die Daten der Adresse konnten nicht geladen werden.\n\n" + Dialoge.Meldung(ex), "Fehler");
            }
        }
        // The baseline is set only if this address is still selected, so a slow earlier load
        // cannot overwrite the baseline of a later selection.
        if (ReferenceEquals(Kunde, a)) _geladen = Stand();
    }

    /// <summary>
    /// Throws away the edits to an address that is being left: an unsaved one drops out of the
    /// list, and a saved one is replaced in the same slot by a fresh copy from the database.
    /// </summary>
    private async Task VerwerfenAsync(Adresse a)
    {
        // OnKundeChanging has already checked that the address is in _alle, so the index is valid.
        var index = _alle.IndexOf(a);
        if (IstNeu(a))
        {
            _alle.Remove(a);
            Ansicht.Refresh();
            return;
        }
        await using var db = _main.Sitzung.Db();
        var gelesen = await db.Adressen.AsNoTracking().FirstOrDefaultAsync(x => x.AdrNr == a.AdrNr);
        if (gelesen is null) _alle.Remove(a);   // von einem anderen Arbeitsplatz gelöscht
        else _alle[index] = gelesen;
        Ansicht.Refresh();
    }

    public override bool DarfVerlassen()
    {
        Dialoge.EingabeUebernehmen();
        // True without asking when nothing is selected, no baseline exists, or the JSON is
        // unchanged; otherwise the user decides.
        return Kunde is null || _geladen.Length == 0 || Stand() == _geladen
               || Dialoge.VerwerfenFrage("Die Änderungen an der Adresse sind nicht gespeichert. Trotzdem verlassen?");
    }

    /// <summary>Konditionen der gewählten Zahlungskondition in die Adresse übernehmen.</summary>
    public void KonditionUebernehmen()
    {
        // Does nothing when no address is selected or when no condition has the address's
        // ZahlungskonditionNr. Otherwise it copies net days and both discount tiers.
        if (Kunde is not { } a || Zahlungskonditionen.FirstOrDefault(z => z.Nr == a.ZahlungskonditionNr) is not { } k) return;
        a.NettoTage = k.NettoTage;
        a.Skonto1Proz = k.Skonto1Proz;
        a.Skonto1Tage = k.Skonto1Tage;
        a.Skonto2Proz = k.Skonto2Proz;
        a.Skonto2Tage = k.Skonto2Tage;
    }

    /// <summary>Landart (Inland, EU, Drittland) und Landesname aus dem gewählten Land.</summary>
    public void LandartAnpassen()
    {
        // Does nothing when Laender.Finde knows no country for LandIso.
        if (Kunde is not { } a || Laender.Finde(a.LandIso) is not { } land) return;
        a.LandArt = land.LandArt;
        a.Land = land.Name;
    }

    private bool HatAuswahl() => Kunde is not null;

    [RelayCommand]
    private async Task NeuAsync()
    {
        // If the user keeps unsaved edits, no address is created.
        if (Kunde is not null && !DarfVerlassen()) return;
        int nr;
        // The largest number in the database plus one, or 1 for an empty table.
        await using (var db = _main.Sitzung.Db())
            nr = (await db.Adressen.MaxAsync(a => (int?)a.AdrNr) ?? 0) + 1;
        // Auch Adressen, die nur in der Liste stehen (noch nicht gespeichert), zählen mit.
        nr = Math.Max(nr, _alle.Select(a => a.AdrNr).DefaultIfEmpty(0).Max() + 1);
        // With the supplier filter (2) it starts as a supplier, otherwise as a customer.
        var a = new Adresse { AdrNr = nr, Name1 = "Neue Adresse", AdressTyp = TypFilter == 2 ? Adresstyp.Lieferant : Adresstyp.Kunde };
        // The search is cleared so the new entry is not filtered out.
        Suchtext = "";
        // DarfVerlassen has already asked, so the baseline is cleared to avoid a second question
        // when Kunde changes.
        _geladen = "";
        // Placed first in _alle; the view has no sort of its own, so it appears at the top.
        _alle.Insert(0, a);
        Ansicht.Refresh();
        Kunde = a;
    }

    [RelayCommand(CanExecute = nameof(HatAuswahl))]
    private async Task SpeichernAsync()
    {
        var a = Kunde;
        if (a is null) return;
        Dialoge.EingabeUebernehmen();
        if (string.IsNullOrWhiteSpace(a.Name1)) { Dialoge.Info("Bitte einen Namen eingeben.", "NorbeVio"); return; }
        if (a.AdrNr <= 0) { Dialoge.Info("Bitte eine Adressnummer ab 1 eingeben.", "NorbeVio"); return; }
        try
        {
            var neu = IstNeu(a);
            await using var db = _main.Sitzung.Db();
            // The duplicate check applies only to new addresses; a saved one keeps its number.
            if (neu && await db.Adressen.AnyAsync(x => x.AdrNr == a.AdrNr))
            { Dialoge.Info($"Die Adressnummer {a.AdrNr} ist bereits vergeben.", "NorbeVio"); return; }
            // Example: a 25-character Name1 with an empty Kurzname gets its first 20 characters as
            // Kurzname.
            if (string.IsNullOrWhiteSpace(a.Kurzname)) a.Kurzname = a.Name1.Length > 20 ? a.Name1[..20] : a.Name1;
            // Nur die Adresse selbst – Ansprechpartner und Lieferadressen gleicht der StammdatenService ab.
            db.Entry(a).State = neu ? EntityState.Added : EntityState.Modified;
            await db.SaveChangesAsync();
            // Clearing the tracker leaves the service with a context that tracks nothing from the
            // address save.
            db.ChangeTracker.Clear();
            var dienst = new StammdatenService(db);
            await dienst.AnsprechpartnerSpeichernAsync(a.AdrNr, AnsprechpartnerListe);
            // The value returned by the delivery address save becomes the address's RowVer; once
            // it is not empty, IstNeu is false.
            a.RowVer = await dienst.LieferadressenSpeichernAsync(a.AdrNr, Lieferadressen);
            // Mirrors the flagged default delivery address, or null if none is flagged.
            a.StdLieferAdrNr = Lieferadressen.FirstOrDefault(l => l.IstStandard)?.Id;
            Ansicht.Refresh();
            OnPropertyChanged(nameof(Titelzeile));
            // Der Dienst speichert über eigene Kopien; erst neu gelesen tragen die Zeilen ihre neue RowVer.
            await DetailsLadenAsync(a);
        }
        catch (DbUpdateConcurrencyException)
        {
            Dialoge.Info("Die Adresse wurde inzwischen an einem anderen Arbeitsplatz geändert.\nBitte „Aktualisieren“ und die Änderung erneut eingeben.", "NorbeVio");
        }
        catch (Exception ex)
        {
            Dialoge.Fehler("Speichern fehlgeschlagen.\n\n" + Dialoge.Meldung(ex), "Fehler");
        }
    }

    [RelayCommand(CanExecute = nameof(HatAuswahl))]
    private async Task LoeschenAsync()
    {
        var a = Kunde;
        if (a is null) return;
        // An unsaved address only leaves the list; nothing is deleted in the database.
        if (!IstNeu(a))
        {
            await using var db = _main.Sitzung.Db();
            // Adressen mit Belegen bleiben, damit die Belege vollständig sind.
            if (await db.Belege.AnyAsync(b => b.AdrNr == a.AdrNr))
            {
                Dialoge.Info("Zu dieser Adresse gibt es Belege. Sie kann nicht gelöscht, aber gesperrt werden.", "NorbeVio");
                return;
            }
            if (!Dialoge.Frage($"Adresse „{a.AdrNr} – {a.Name1}“ mit ihren Ansprechpartnern und Lieferadressen wirklich löschen?", "Bitte bestätigen")) return;
            // Ansprechpartner und Lieferadressen gehen per Cascade mit.
            await db.Adressen.Where(x => x.AdrNr == a.AdrNr).ExecuteDeleteAsync();
        }
        // The baseline is cleared before Kunde becomes null, so no unsaved-changes question
        // follows the deletion.
        _geladen = "";
        _alle.Remove(a);
        Ansicht.Refresh();
        Kunde = null;
    }

    [RelayCommand(CanExecute = nameof(HatAuswahl))]
    private void AnsprechpartnerNeu()
    {
        if (Kunde is not { } a) return;
        // Exists only in the list until the address is saved.
        var p = new Ansprechpartner { AdrNr = a.AdrNr };
        AnsprechpartnerListe.Add(p);
        GewaehlterAnsprechpartner = p;
    }

    private bool HatAnsprechpartner() => GewaehlterAnsprechpartner is not null;

    [RelayCommand(CanExecute = nameof(HatAnsprechpartner))]
    private void AnsprechpartnerLoeschen()
    {
        if (GewaehlterAnsprechpartner is { } p) AnsprechpartnerListe.Remove(p);
        // After removal the first remaining contact, or none, is selected.
        GewaehlterAnsprechpartner = AnsprechpartnerListe.FirstOrDefault();
    }

    [RelayCommand(CanExecute = nameof(HatAuswahl))]
    private void LieferadresseNeu()
    {
        if (Kunde is not { } a) return;
        // The first delivery address of an address is flagged as the default.
        var l = new Lieferadresse { AdrNr = a.AdrNr, LandIso = a.LandIso, IstStandard = Lieferadressen.Count == 0 };
        Lieferadressen.Add(l);
        // Vergibt die nächste freie Nummer.
        StammdatenService.NummernUndStandardBereinigen(Lieferadressen);
        GewaehlteLieferadresse = l;
    }

    private bool HatLieferadresse() => GewaehlteLieferadresse is not null;

    [RelayCommand(CanExecute = nameof(HatLieferadresse))]
    private void LieferadresseLoeschen()
    {
        // Removed only from the list; the database changes when the address is saved.
        if (GewaehlteLieferadresse is { } l) Lieferadressen.Remove(l);
        GewaehlteLieferadresse = Lieferadressen.FirstOrDefault();
    }

    /// <summary>Öffnet einen Beleg der Adresse.</summary>
    [RelayCommand]
    private Task OeffneBelegAsync(BelegZeile? zeile)
        => zeile is null ? Task.CompletedTask : _main.OeffneAsync(new BelegViewModel(_main, zeile.Id));

    /// <summary>Adressliste nach Excel exportieren – mit Filter und Sortierung wie am Bildschirm.</summary>
    [RelayCommand]
    private void ExportAdressen()
    {
        try
        {
            // Exports the view's items, so only the filtered entries, in the order shown. The
            // title names the search text if there is one.
            ExcelExport.Speichern("Adressen", "Kunden & Lieferanten" + (string.IsNullOrWhiteSpace(Suchtext) ? "" : ", Suche „" + Suchtext + "“"),
                Ansicht.Cast<Adresse>().ToList(),
                new ExcelSpalte<Adresse>("Nr.", a => a.AdrNr),
                new ExcelSpalte<Adresse>("Typ", a => Texte.Adresstyp(a.AdressTyp)),
                new ExcelSpalte<Adresse>("Kurzname", a => a.Kurzname),
                new ExcelSpalte<Adresse>("Name", a => a.Name1),
                new ExcelSpalte<Adresse>("Name 2", a => a.Name2),
                new ExcelSpalte<Adresse>("Straße", a => a.Strasse),
                new ExcelSpalte<Adresse>("Land", a => a.LandIso),
                new ExcelSpalte<Adresse>("PLZ", a => a.Plz),
                new ExcelSpalte<Adresse>("Ort", a => a.Ort),
                new ExcelSpalte<Adresse>("Telefon", a => a.Telefon),
                new ExcelSpalte<Adresse>("E-Mail", a => a.Email),
                new ExcelSpalte<Adresse>("USt-IdNr.", a => a.UstIdNr),
                new ExcelSpalte<Adresse>("Gesperrt", a => a.Gesperrt));
        }
        catch (Exception ex) { Dialoge.Fehler("Excel-Export fehlgeschlagen.\n\n" + ex.Message, "Fehler"); }
    }
}
