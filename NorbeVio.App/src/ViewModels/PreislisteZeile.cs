using CommunityToolkit.Mvvm.ComponentModel;

namespace NorbeVio.App.ViewModels;

/// <summary>Eine Zeile: Artikel × Preisliste (Leer = kein Eintrag für den Artikel).</summary>
public partial class PreislisteZeile : ObservableObject
{
    private readonly Func<decimal?> _ek;
    private decimal? _aufschlag;
    private bool _ausAufschlag;

    // Bruttopreis; eine direkte Änderung verwirft den gemerkten Aufschlag.
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Aufschlag))]
    private decimal? _preis1;

    public PreislisteZeile(byte liste, Func<decimal?> ek)
    {
        _ek = ek;
        Liste = liste;
    }

    public byte Liste { get; }

    public string Text => $"Preisliste {Liste}";

    /// <summary>
    /// Aufschlag in %: der gemerkte Wert oder, falls keiner gemerkt ist, aus EK und Bruttopreis berechnet.
    /// </summary>
    public decimal? Aufschlag
    {
        // A stored markup wins over the computed one, so the shown value survives EK changes until
        // the price is edited directly.
        get => _aufschlag ?? Berechnet(_ek());
        set
        {
            _aufschlag = value;
            _ausAufschlag = true;
            // The _ausAufschlag flag stops OnPreis1Changed from clearing the markup just stored;
            // finally resets it even if a handler throws. Without a usable EK the old price stays.
            try { Preis1 = value is null ? null : (Preis(value.Value) ?? Preis1); }
            finally { _ausAufschlag = false; }
            OnPropertyChanged(nameof(Aufschlag));
        }
    }

    /// <summary>
    /// Prozentualer Aufschlag des Bruttopreises auf den EK.
    /// </summary>
    /// <param name="e">EK (netto) des Artikels.</param>
    /// <returns>Aufschlag in % oder null, wenn EK oder Preis fehlen bzw. EK &lt;= 0.</returns>
    private decimal? Berechnet(decimal? e)
        => e is > 0 && Preis1 is decimal a ? (a - e.Value) / e.Value * 100 : null;

    private decimal? Preis(decimal aufschlag)
    {
        if (_ek() is not decimal e || e <= 0)
            return null;
        // Example: EK 10.00 with markup 25 gives 10 * 1.25 = 12.50; a half cent rounds away from
        // zero.
        return Math.Round(e * (1 + aufschlag / 100), 2, MidpointRounding.AwayFromZero);
    }

    partial void OnPreis1Changed(decimal? value)
    {
        // Only a direct price edit discards the markup.
        if (!_ausAufschlag)
            _aufschlag = null;
    }

    /// <summary>
    /// Merkt den Aufschlag aus dem alten EK, wenn noch nichts gemerkt ist, damit der Preis
    /// nach dem EK-Wechsel aus diesem Aufschlag neu berechnet werden kann.
    /// </summary>
    /// <param name="altEk">Vorheriger EK des Artikels.</param>
    public void AufschlagMerken(decimal? altEk)
    {
        // An already stored markup is kept, so repeated EK changes keep recalculating from the
        // first stored markup.
        if (_aufschlag is null)
            _aufschlag = Berechnet(altEk);
    }

    /// <summary>
    /// Nach EK-Änderung den Bruttopreis per Aufschlag aus dem neuen EK neu berechnen.
    /// </summary>
    public void EkGeaendert()
    {
        // Without a stored markup or a positive EK the price stays unchanged, but Aufschlag is
        // still refreshed because it depends on the new EK.
        if (_aufschlag is decimal a && Preis(a) is decimal b)
        {
            _ausAufschlag = true;
            try { Preis1 = b; }
            finally { _ausAufschlag = false; }
        }
        OnPropertyChanged(nameof(Aufschlag));
    }

    /// <summary>Gemerkten Aufschlag verwerfen.</summary>
    public void AufschlagVergessen()
    {
        _aufschlag = null;
        OnPropertyChanged(nameof(Aufschlag));
    }
}
