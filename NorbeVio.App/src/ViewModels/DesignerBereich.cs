using System.Windows;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.Import;
using NorbeVio.Druck.Vorlagen;

namespace NorbeVio.App.ViewModels;

/// <summary>Ein Bereich (Band) der Vorlage; die Leiste zeigt die Unterkante, die man ziehen kann.</summary>
public class DesignerBereich : ObservableObject
{
    /// <summary>Die Höhe in mm</summary>
    private double _hoehe;
    /// <summary>
    /// Owning designer; height changes report to it and every screen position is derived from its
    /// scale and band layout.
    /// </summary>
    private FormularDesignerViewModel _d;

    public DesignerBereich(BereichArt art, double hoehe, FormularDesignerViewModel d)
    {
        _hoehe = hoehe; _d = d;
        Art = art;
    }

    public BereichArt Art { get; }

    public double Hoehe
    {
        get { return _hoehe; }
        // Values are clamped to 0–280 mm and rounded to 0.1 mm before comparing, so 12.34 becomes
        // 12.3 and a drag that only moves within the same tenth causes no notification.
        set
        {
            // auf 1/10 mm runden
            var h = Math.Round(Math.Clamp(value, 0, 280), 1);
            if (h == _hoehe) return;
            _hoehe = h;
            _d.BereicheGeaendert();
        }
    }

    /// <summary>Bezeichnung des Bereichs</summary>
    public string Name => Art switch
    {
        BereichArt.Seitenkopf => "Seitenkopf",
        BereichArt.Positionen => "Positionen",
        BereichArt.Abschluss => "Abschluss",
        _ => "Seitenfuß",
    };

    /// <summary>Wann der Bereich gedruckt wird</summary>
    public string Beschreibung => Art switch
    {
        BereichArt.Seitenkopf => "oben auf jeder Seite",
        BereichArt.Positionen => "je Druckzeile",
        BereichArt.Abschluss => "nach der letzten Position",
        _ => "unten auf jeder Seite",
    };

    public string Text => $"▲ {Name} – {Hoehe:0.0} mm ({Beschreibung})";

    /// <summary>Oberkante des Bereichs im Blatt in Bildschirmpunkten</summary>
    public double Oben => _d.BereichOben(Art);

    /// <summary>Die Höhe des Bereichs in Bildschirmpunkten</summary>
    public double PixelHoehe => Hoehe * _d.Massstab;

    /// <summary>Die Unterkante des Bereichs (dort hängt der Höhen-Griff)</summary>
    public double LeisteOben => Oben + PixelHoehe;

    /// <summary>Die ganze Blattbreite</summary>
    public double Breite => _d.BlattBreite;

    /// <summary>
    /// Grid tile of 5 mm edge; at scale 4 that is a 20 × 20 point tile.
    /// </summary>
    public Rect Raster => new(0, 0, 5 * _d.Massstab, 5 * _d.Massstab);
    /// <summary>Versatz des Blatts um den linken Rand, in Bildschirmpunkten</summary>
    public double HintergrundLinks => -_d.RandLinks * _d.Massstab;

    /// <summary>Versatz des Blatts um die Lage des Bereichs auf der Seite, in Bildschirmpunkten</summary>
    public double HintergrundOben => -_d.SeitenOben(Art) * _d.Massstab;
    /// <summary>
    /// Page size is fixed at 210 × 297 mm, scaled to screen points.
    /// </summary>
    public double SeiteBreite => 210 * _d.Massstab;
    public double SeiteHoehe => 297 * _d.Massstab;

    /// <summary>
    /// An empty property name tells WPF that all properties changed, so the derived positions
    /// refresh after a layout change elsewhere.
    /// </summary>
    public void Anzeigen() => OnPropertyChanged(string.Empty);
}
