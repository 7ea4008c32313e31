/*
 * Holds one inventory row built from an article and its product group. All stock figures are
 * copied once at construction and do not change. Only the counted quantity is editable, and
 * setting it also raises a change for Differenz.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using NorbeVio.Domain;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Zeile der Inventurliste; nur die gezählte Menge ist veränderbar.
/// </summary>
public partial class LagerZeile : ObservableObject
{
    public LagerZeile(Artikel a, string warengruppe)
    {
        ArtNr = a.ArtNr;
        Text = a.Text1;
        Warengruppe = warengruppe;
        Lagerort = a.Lagerort;
        Einheit = a.Einheit;
        // A missing stock counts as 0, so Verfuegbar, Knapp, Lagerwert and Differenz always have a
        // number to work with.
        Lagerbestand = a.Lagerbestand ?? 0;
        Mindestbestand = a.Mindestbestand;
        Auftragsbestand = a.Auftragsbestand;
        InventurDatum = a.InventurDatum;
        InventurBestand = a.InventurBestand;
        EkPreis = a.EkPreis;
    }

    public string ArtNr { get; }
    public string Text { get; }
    public string Warengruppe { get; }
    public string Lagerort { get; }
    public string Einheit { get; }
    public decimal Lagerbestand { get; }
    public decimal? Mindestbestand { get; }
    public decimal? Auftragsbestand { get; }
    public decimal Verfuegbar => Lagerbestand - (Auftragsbestand ?? 0);
    public DateTime? InventurDatum { get; }
    public decimal? InventurBestand { get; }
    public decimal? EkPreis { get; }

    /// <summary>
    /// Negative stock is always short. Stock 3 against a minimum of 5 is short, and without a
    /// minimum only negative stock is.
    /// </summary>
    public bool Knapp => Lagerbestand < 0 || (Mindestbestand is { } m && Lagerbestand < m);

    public decimal? Lagerwert =>
        EkPreis is { } p ? Math.Round(Lagerbestand * p, 2) : null;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Differenz))]
    private decimal? _gezaehlt;

    /// <summary>
    /// Counted 8 against stock 10 gives −2, and an uncounted row stays null.
    /// </summary>
    public decimal? Differenz => Gezaehlt is { } g ? g - Lagerbestand : null;
}
