/*
 * Fills the overview page's bindable figures from the database: company name, signed net revenue
 * for this year and the same span of last year, invoice and quote counts, open items, and the
 * twelve most recently touched documents. LadenAsync opens one database context per call and sets
 * every property from it; OeffneBelegAsync passes a chosen row to the main view model for opening.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.Data;
using NorbeVio.Domain;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Die Übersicht: Jahreszahlen + die letzten angelegten Belege.
/// </summary>
public partial class StartViewModel : SeiteViewModel
{
    private readonly MainViewModel _main;

    [ObservableProperty]
    private string _firmenname;

    [ObservableProperty]
    private decimal _umsatzJahr;

    [ObservableProperty]
    private decimal _umsatzVorjahr;

    [ObservableProperty]
    private int _rechnungenJahr;

    [ObservableProperty]
    private int _offeneRechnungen;

    [ObservableProperty]
    private decimal _offenerBetrag;

    [ObservableProperty]
    private int _angeboteJahr;

    [ObservableProperty]
    private IReadOnlyList<BelegZeile> _letzteBelege;

    public StartViewModel(MainViewModel main)
    {
        _main = main;
        _firmenname = "";
        _letzteBelege = [];
    }

    /// <summary>
    /// Vorzeichen eines Belegs: eine Gutschrift mindert den Umsatz.
    /// </summary>
    internal static decimal Vorzeichen(Belegart art)
        => art == Belegart.Gutschrift ? -1 : 1;

    public int Jahr => DateTime.Today.Year;

    public override async Task LadenAsync()
    {
        Titel = "Übersicht";

        await using var db = _main.Sitzung.Db();
        Firmenname = await db.Firma.Select(f => f.Name).FirstOrDefaultAsync() ?? "";

        var jahresbeginn = new DateTime(Jahr, 1, 1);
        var vorjahr = jahresbeginn.AddYears(-1);
        // Last year is counted only up to today's date one year ago, so on 15 March both figures
        // cover 1 January to 15 March.
        var vorjahrBisHeute = DateTime.Today.AddYears(-1);

        // This query is not run here; it is the shared base for the two filtered queries below.
        var rechnungen = db.Belege
            .Where(b => b.Belegart == Belegart.Rechnung || b.Belegart == Belegart.Gutschrift);
        var jahresdaten = await rechnungen
            .Where(b => b.Belegdatum >= jahresbeginn)
            .Select(b => new { b.Belegart, Netto = b.SummeNetto })
            .ToListAsync();
        // The sum is computed in memory with signs, so an invoice of 1000 and a credit note of 200
        // give 800, while RechnungenJahr counts only the invoice.
        UmsatzJahr = jahresdaten.Sum(b => Vorzeichen(b.Belegart) * b.Netto);
        RechnungenJahr = jahresdaten.Count(b => b.Belegart == Belegart.Rechnung);

        var vorjahresdaten = await rechnungen
            .Where(b => b.Belegdatum >= vorjahr && b.Belegdatum <= vorjahrBisHeute)
            .Select(b => new { b.Belegart, Netto = b.SummeNetto })
            .ToListAsync();
        UmsatzVorjahr = vorjahresdaten.Sum(b => Vorzeichen(b.Belegart) * b.Netto);

        AngeboteJahr = await db.Belege.CountAsync(b => b.Belegart == Belegart.Angebot
                                                 && b.Belegdatum >= jahresbeginn);

        var offen = await OffenePostenViewModel.OffeneRechnungenAsync(db);
        OffeneRechnungen = offen.Count;
        OffenerBetrag = offen.Sum(o => o.Offen);

        // Sorts by the last change and falls back to the creation time for documents that were
        // never changed.
        LetzteBelege = await BelegZeile.LadenAsync(db, db.Belege
            .OrderByDescending(b => b.GeaendertAm ?? b.ErstelltAm).Take(12));
    }

    /// <summary>
    /// A null row does nothing and returns a completed task.
    /// </summary>
    [RelayCommand]
    private Task OeffneBelegAsync(BelegZeile? zeile)
        => zeile != null ? _main.OeffneAsync(new BelegViewModel(_main, zeile.Id))
                         : Task.CompletedTask;
}
