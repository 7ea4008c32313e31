using CommunityToolkit.Mvvm.ComponentModel;
using NorbeVio.Data;
using NorbeVio.Domain;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Eine Komponentenzeile in einem Set: Artikelnummer + Bezeichnung + Menge.
/// </summary>
public partial class SetZeileViewModel : ObservableObject
{
    private readonly Func<string, Artikel?> _sucheArtikel;

    public SetZeileViewModel(Func<string, Artikel?> sucheArtikel)
    {
        _sucheArtikel = sucheArtikel;
        // A new component row defaults to a quantity of one.
        Menge = 1;
    }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IstText), nameof(Unbekannt), nameof(Anzeige))]
    private Artikel? _komponente;

    /// <summary>
    /// Reiner Bezeichnungstext ohne Artikelnummer. Die Anzeige eines gebundenen
    /// Artikels zeigt stattdessen dessen Text1.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Anzeige))]
    private string? _text;

    [ObservableProperty]
    private decimal _menge;

    private string? _nummer;

    /// <summary>Artikelnummer, wie sie im Raster eingegeben wird</summary>
    public string? Nummer
    {
        get => _nummer;
        set
        {
            // The number is trimmed before comparing, so a whitespace-only entry counts as empty
            // and triggers no lookup.
            if (!SetProperty(ref _nummer, value?.Trim()))
                return;
            Komponente = string.IsNullOrEmpty(_nummer) ? null : _sucheArtikel(_nummer);
            // When the lookup yields null both before and after, Komponente raises nothing, yet
            // Unbekannt, IstText and Anzeige still change with the number.
            OnPropertyChanged(nameof(Unbekannt));
            OnPropertyChanged(nameof(IstText));
            OnPropertyChanged(nameof(Anzeige));
        }
    }

    /// <summary>Reiner Bezeichnungstext ohne gültige Artikelnummer</summary>
    public bool IstText => Komponente == null && string.IsNullOrEmpty(Nummer);

    /// <summary>Nummer vorhanden, Artikel aber nicht gefunden</summary>
    public bool Unbekannt => Komponente == null && !string.IsNullOrEmpty(Nummer);

    public string Anzeige
    {
        get => Komponente?.Text1 ?? (Unbekannt ? "⚠ Artikel nicht gefunden" : Text);
        // While an article is bound, its Text1 is shown and typed text is ignored.
        set { if (Komponente == null) Text = value; }
    }

    public static SetZeileViewModel Aus(ArtikelSet p, Func<string, Artikel?> suche)
    {
        var zeile = new SetZeileViewModel(suche)
        {
            Text = p.Bezeichnung,
            Menge = p.Menge,
        };

        if (!string.IsNullOrEmpty(p.ArtNr))
        {
            // The backing field is set directly to skip the setter's lookup, so the article is
            // looked up only once.
            zeile._nummer = p.ArtNr;
            zeile.Komponente = suche(p.ArtNr);   // gleicher Lookup wie das Nummernfeld
        }
        return zeile;
    }

    /// <summary>
    /// Only a found article keeps its number and quantity. A row without one is saved with its
    /// text, no number and a quantity of 0, even when a number had been typed.
    /// </summary>
    public ArtikelSet NachModell() => new()
    {
        ArtNr = Komponente?.ArtNr,
        Bezeichnung = Komponente == null ? Text : null,
        Menge = Komponente == null ? 0 : Menge,
    };
}
