/*
 * Loads the stock-managed articles into rows for a filterable, sorted view, keeps a totals line
 * current and lets the user enter counted quantities and post them as an inventory. LadenAsync
 * rebuilds _alle from the database and replaces Ansicht, so the filter and the per-row change
 * handlers are attached again on every load. Changing the search text or the shortage toggle
 * refreshes the view and the totals, and entering a count on a row recomputes the totals. The
 * export and "stock as counted" work only on the rows the filter shows, while posting and clearing
 * work on all rows.
 */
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
/// Lagerbestand innerhalb des Programms: der aktuelle Lagerbestand, der Knapp-/Mindestbestand,
/// der Auftragsbestand, Warenwert (EK) und eine Inventur. Sortiert nach Lagerort und Artikel-Nr.,
/// mit Excel-Export.
/// </summary>
public partial class LagerViewModel : SeiteViewModel
{
    /// <summary>
    /// Supplies Sitzung, from which every operation creates its own short-lived database context.
    /// </summary>
    private readonly MainViewModel _main;
    /// <summary>
    /// All loaded rows, independent of the filter; each load replaces the list as a whole.
    /// </summary>
    private List<LagerZeile> _alle = [];

    public LagerViewModel(MainViewModel main)
    {
        _main = main;
        Titel = "Lager & Inventur";
        // Gives Ansicht a view over the still empty list so it is not null before the first load;
        // the filter is attached only in LadenAsync.
        Ansicht = CollectionViewSource.GetDefaultView(_alle);
    }

    public ICollectionView Ansicht { get; private set; }

    [ObservableProperty] private string _suchtext = "";
    [ObservableProperty] private bool _nurKnapp;
    [ObservableProperty] private DateTime _inventurDatum = DateTime.Today;
    [ObservableProperty] private string _summenText = "";

    public override async Task LadenAsync()
    {
        await using var db = _main.Sitzung.Db();

        // Units are read once and matched to the articles in memory below.
        var einheiten = await db.Mengeneinheiten.AsNoTracking().ToListAsync();
        var gruppen = await db.Warengruppen.AsNoTracking().ToDictionaryAsync(w => w.Nr, w => w.Bezeichnung);
        // Set-Artikel werden über ihre Komponenten geführt - eigene Zeile entfällt.
        var artikel = await db.Artikel.AsNoTracking()
            .Where(a => a.Bestandsfuehrung && !a.IstTextbaustein && !a.Gesperrt
                        && !db.ArtikelSets.Any(s => s.SetArtNr == a.ArtNr))
            .ToListAsync();
        foreach (var a in artikel)
            a.Mengeneinheit = einheiten.FirstOrDefault(e => e.Nr == a.MengeneinheitNr);

        _alle = artikel
            .Where(a => !Artikel.IstTextnummer(a.ArtNr))
            .OrderBy(a => a.Lagerort ?? "\uFFFF", StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(a => a.ArtNr, StringComparer.CurrentCultureIgnoreCase)
            .Select(a => new LagerZeile(a, a.WarengruppeNr is { } wg ? gruppen.GetValueOrDefault(wg, wg) : null))
            .ToList();
        // Only changes to Gezaehlt recompute the totals, so typing a count updates the "gezählt"
        // figure at once.
        foreach (var z in _alle)
            z.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(LagerZeile.Gezaehlt)) SummenSetzen(); };
        // A new view is required because _alle is now a different list, and OnPropertyChanged lets
        // the binding pick it up.
        Ansicht = CollectionViewSource.GetDefaultView(_alle);
        Ansicht.Filter = Filter;
        OnPropertyChanged(nameof(Ansicht));
        SummenSetzen();
    }

    partial void OnSuchtextChanged(string value) => Aktualisieren();
    partial void OnNurKnappChanged(bool value) => Aktualisieren();

    /// <summary>
    /// A row passes when it meets the shortage requirement and every space-separated term occurs in
    /// ArtNr, Text, Lagerort or Warengruppe. For example, "A12 regal" needs both terms to match. An
    /// empty search passes every row, because All over no terms is true.
    /// </summary>
    private bool Filter(object o)
    {
        var z = (LagerZeile)o;
        if (NurKnapp && !z.Knapp) return false;
        return Suchtext.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .All(t => z.ArtNr.Contains(t, StringComparison.CurrentCultureIgnoreCase)
                      || z.Text.Contains(t, StringComparison.CurrentCultureIgnoreCase)
                      || (z.Lagerort?.Contains(t, StringComparison.CurrentCultureIgnoreCase) ?? false)
                      || (z.Warengruppe?.Contains(t, StringComparison.CurrentCultureIgnoreCase) ?? false));
    }

    private void Aktualisieren()
    {
        Ansicht.Refresh();
        SummenSetzen();
    }

    /// <summary>
    /// Article count, stock value and shortage count cover only the visible rows, with a missing
    /// Lagerwert counted as 0. The counted figure covers all rows, so counts hidden by the filter
    /// are still reported.
    /// </summary>
    private void SummenSetzen()
    {
        var sichtbar = Ansicht.Cast<LagerZeile>().ToList();
        var gezaehlt = _alle.Count(z => z.Gezaehlt.HasValue);
        SummenText = $"{sichtbar.Count} Artikel · Lagerwert (EK) {sichtbar.Sum(z => z.Lagerwert ?? 0m):#,##0.00} EUR · "
            + $"{sichtbar.Count(z => z.Knapp)} unter Mindestbestand"
            + (gezaehlt > 0 ? $" · {gezaehlt} gezählt" : "");
    }

    /// <summary>
    /// Asks for confirmation only when at least one count is entered.
    /// </summary>
    public override bool DarfVerlassen()
        => !_alle.Any(z => z.Gezaehlt.HasValue)
           || Dialoge.VerwerfenFrage("Die eingetragenen Zählmengen sind noch nicht als Inventur gebucht. Trotzdem verlassen?");

    [RelayCommand]
    private async Task InventurBuchenAsync()
    {
        // Commits an edit that is still open before the counts are read.
        Dialoge.EingabeUebernehmen();                    // noch offene Eingabe übernehmen
        var zaehlung = _alle.Where(z => z.Gezaehlt.HasValue).ToList();
        if (zaehlung.Count == 0)
        {
            Dialoge.Info("Bitte zuerst in der Spalte „Gezählt“ die gezählten Mengen eintragen.");
            return;
        }

        // A single negative count stops the whole posting, so nothing is posted.
        if (zaehlung.FirstOrDefault(z => z.Gezaehlt!.Value < 0) is { } falsch)
        {
            Dialoge.Info($"{falsch.ArtNr}: Die gezählte Menge darf nicht negativ sein.");
            return;
        }

        // Used only in the confirmation text.
        var abweichungen = zaehlung.Count(z => z.Differenz != 0m);
        if (!Dialoge.Frage(
                $"Inventur vom {InventurDatum:dd.MM.yyyy} buchen?\n\n"
                + $"{zaehlung.Count} Artikel gezählt, davon {abweichungen} mit Abweichung. "
                + "Der Lagerbestand wird auf die gezählte Menge gesetzt.", "Inventur buchen"))
            return;

        try
        {
            Laedt = true;
            await using var db = _main.Sitzung.Db();
            await new Lagerbuchung(db).InventurBuchenAsync(
                zaehlung.Select(z => (z.ArtNr, z.Gezaehlt!.Value)).ToList(), InventurDatum);
            // Counts are cleared right after a successful posting, so they are no longer pending
            // even if the reload below fails.
            foreach (var z in zaehlung) z.Gezaehlt = null;   // Zählung verbraucht
            await LadenAsync();
            Dialoge.Info($"Die Inventur ist gebucht ({zaehlung.Count} Artikel).");
        }
        catch (Exception ex)
        {
            // If the posting itself fails, the entered counts are kept for another attempt.
            Dialoge.Fehler("Inventur fehlgeschlagen.\n\n" + Dialoge.Meldung(ex));
        }
        finally { Laedt = false; }
    }

    /// <summary>
    /// Fills only visible rows that are still empty and leaves existing counts untouched. A stock
    /// of -3 becomes a count of 0.
    /// </summary>
    [RelayCommand]
    private void BestandAlsGezaehlt()
    {
        // nur im Filter sichtbare, noch leere Zeilen - negativer Bestand zählt als 0
        foreach (var z in Ansicht.Cast<LagerZeile>().Where(z => !z.Gezaehlt.HasValue))
            z.Gezaehlt = Math.Max(z.Lagerbestand, 0m);
    }

    [RelayCommand]
    private void ZaehlungLeeren()
    {
        // Asks only when there is something to clear.
        if (_alle.Any(z => z.Gezaehlt.HasValue) && !Dialoge.Frage("Alle eingetragenen Zählmengen leeren?"))
            return;
        foreach (var z in _alle) z.Gezaehlt = null;
    }

    [RelayCommand]
    private async Task AuftragsbestandNeuAsync()
    {
        try
        {
            Laedt = true;
            await using var db = _main.Sitzung.Db();
            await new Lagerbuchung(db).AuftragsbestandAsync();
            // LadenAsync creates new row objects, so the counts are saved by ArtNr first. Articles
            // that no longer appear after the reload lose their count.
            var gezaehlt = _alle.Where(z => z.Gezaehlt.HasValue).ToDictionary(z => z.ArtNr, z => z.Gezaehlt);
            await LadenAsync();                          // Zählmengen über den Neuaufbau retten
            // Setting Gezaehlt raises the row handlers, which recompute the totals.
            foreach (var z in _alle) if (gezaehlt.TryGetValue(z.ArtNr, out var menge)) z.Gezaehlt = menge;
        }
        catch (Exception ex)
        {
            Dialoge.Fehler("Auftragsbestand konnte nicht berechnet werden.\n\n" + Dialoge.Meldung(ex));
        }
        finally { Laedt = false; }
    }

    [RelayCommand]
    private void Exportieren()
    {
        try
        {
            // The description of the active filter goes into the export next to the data.
            var filter = $"Lagerbestand" + (string.IsNullOrWhiteSpace(Suchtext) ? "" : $", Suche „{Suchtext}“")
                       + (NurKnapp ? ", unter Mindestbestand" : "");
            // Exports only the visible rows, in their sorted order, and Lagerwert is the only
            // column marked for a sum.
            ExcelExport.Speichern("Lagerbestand", filter, Ansicht.Cast<LagerZeile>().ToList(),
            [
                new("Lagerort", z => z.Lagerort),
                new("Art.-Nr.", z => z.ArtNr),
                new("Bezeichnung", z => z.Text),
                new("Warengruppe", z => z.Warengruppe),
                new("Einheit", z => z.Einheit),
                new("Lagerbestand", z => z.Lagerbestand, "#,##0.###"),
                new("Mindestbestand", z => z.Mindestbestand, "#,##0.###"),
                new("Auftragsbestand", z => z.Auftragsbestand, "#,##0.###"),
                new("Verfügbar", z => z.Verfuegbar, "#,##0.###"),
                new("EK", z => z.EkPreis, "#,##0.00"),
                new("Lagerwert", z => z.Lagerwert, "#,##0.00", Summe: true),
                new("Inventur am", z => z.InventurDatum, "dd.MM.yyyy"),
                new("Gezählt", z => z.Gezaehlt, "#,##0.###"),
            ]);
        }
        catch (Exception ex)
        {
            // A failed export leaves the view and any entered counts unchanged.
            Dialoge.Fehler("Excel-Export fehlgeschlagen.\n\n" + ex.Message);
        }
    }
}
