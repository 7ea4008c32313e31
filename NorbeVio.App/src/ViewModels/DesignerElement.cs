/*
 * Wraps one VorlageElement for the form designer. Each editable property reads straight from the
 * model and writes through Setzen, which first normalises the value, then skips unchanged values,
 * and otherwise refreshes every binding and calls the designer's Geaendert. The display properties
 * turn millimetres into screen points using the designer's Massstab and BereichOben, so they have
 * to be re-read through Anzeigen whenever the scale or the band layout changes. A text made of a
 * single placeholder exposes its format through Feldformat, which rewrites Inhalt. Colours are hex
 * strings that VorlageDruck.Farbe parses into frozen brushes.
 */
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using NorbeVio.Import;
using NorbeVio.Druck.Vorlagen;

namespace NorbeVio.App.ViewModels;

public partial class DesignerElement : ObservableObject
{
    /// <summary>
    /// Supplies the scale, the band positions, the view filter and image loading, and is told about
    /// every change made through Setzen.
    /// </summary>
    private readonly FormularDesignerViewModel _d;

    /// <summary>Ein Punkt in mm</summary>
    const double PunktInMm = 25.4 / 72;
    /// <summary>
    /// All properties read and write this model directly, so the wrapper keeps no copy of the
    /// values.
    /// </summary>
    public VorlageElement M { get; }

    /// <summary>
    /// These two flags only drive the selection display; they bypass Setzen, so toggling them never
    /// calls Geaendert.
    /// </summary>
    [ObservableProperty] private bool _ausgewaehlt;
    [ObservableProperty] private bool _zeigeGriffe;
    public DesignerElement(VorlageElement m, FormularDesignerViewModel d) { M = m; _d = d; }

    private void Setzen<T>(T alt, T neu, Action<T> setzen, [System.Runtime.CompilerServices.CallerMemberName] string? name = null)
    {
        // The comparison uses the already normalised value. For example, setting X to 10.004
        // rounds it to 10.0, and if M.X is already 10 nothing is written or raised.
        if (EqualityComparer<T>.Default.Equals(alt, neu)) return;
        setzen(neu);
        // Refreshes everything because derived values such as Oben, Tipp and Kennzeichen depend on
        // several inputs at once.
        Anzeigen();
        _d.Geaendert();
    }

    /// <summary>
    /// An empty property name tells WPF bindings that every property may have changed.
    /// </summary>
    public void Anzeigen() => OnPropertyChanged(string.Empty);

    /// <summary>
    /// Rounds to 1/100 mm.
    /// </summary>
    private static double R(double mm) => Math.Round(mm, 2);

    // --- die Eigenschaften des Elements ---

    public ElementArt Art => M.Art;
    /// <summary>
    /// Y stays the same when the band changes, so the element moves on screen by the difference
    /// between the old and new BereichOben.
    /// </summary>
    public BereichArt Bereich { get => M.Bereich; set => Setzen(M.Bereich, value, v => M.Bereich = v); }
    public double X { get => M.X; set => Setzen(M.X, R(value), v => M.X = v); }
    public double Y { get => M.Y; set => Setzen(M.Y, R(value), v => M.Y = v); }
    /// <summary>
    /// Negative input becomes 0, for example -3 becomes 0.
    /// </summary>
    public double Breite { get => M.Breite; set => Setzen(M.Breite, R(Math.Max(0, value)), v => M.Breite = v); }
    public double Hoehe { get => M.Hoehe; set => Setzen(M.Hoehe, R(Math.Max(0, value)), v => M.Hoehe = v); }
    /// <summary>
    /// Null is stored as an empty string, so EinzelFeld can always call Trim on Inhalt.
    /// </summary>
    public string Inhalt { get => M.Inhalt; set => Setzen(M.Inhalt, value ?? "", v => M.Inhalt = v); }
    /// <summary>Die FoxPro-Formel, falls der Text eine errechnete Ausgabe ist</summary>
    public string? Formel { get => M.Formel; set => Setzen(M.Formel, string.IsNullOrWhiteSpace(value) ? null : value, v => M.Formel = v); }
    public string? FormelFormat { get => M.FormelFormat; set => Setzen(M.FormelFormat, string.IsNullOrWhiteSpace(value) ? null : value, v => M.FormelFormat = v); }
    /// <summary>
    /// A blank font name falls back to Arial.
    /// </summary>
    public string Schrift { get => M.Schrift; set => Setzen(M.Schrift, string.IsNullOrWhiteSpace(value) ? "Arial" : value, v => M.Schrift = v); }
    /// <summary>
    /// Rounds to 0.1 pt first and then clamps to 4–96. For example, 120.04 becomes 96 and 2 becomes
    /// 4.
    /// </summary>
    public double Groesse { get => M.Groesse; set => Setzen(M.Groesse, Math.Clamp(Math.Round(value, 1), 4, 96), v => M.Groesse = v); }
    public bool Fett { get => M.Fett; set => Setzen(M.Fett, value, v => M.Fett = v); }
    public bool Kursiv { get => M.Kursiv; set => Setzen(M.Kursiv, value, v => M.Kursiv = v); }
    public bool Unterstrichen { get => M.Unterstrichen; set => Setzen(M.Unterstrichen, value, v => M.Unterstrichen = v); }
    public Ausrichtung Ausrichtung { get => M.Ausrichtung; set => Setzen(M.Ausrichtung, value, v => M.Ausrichtung = v); }
    public bool Mehrzeilig { get => M.Mehrzeilig; set => Setzen(M.Mehrzeilig, value, v => M.Mehrzeilig = v); }
    public bool Abschneiden { get => M.Abschneiden; set => Setzen(M.Abschneiden, value, v => M.Abschneiden = v); }

    /// <summary>
    /// Clamps to 0–5 mm. A value of 0 means no stroke: StrichPinsel is then null and StrichDicke is
    /// 0.
    /// </summary>
    public double Strich { get => M.Strich; set => Setzen(M.Strich, Math.Clamp(Math.Round(value, 2), 0, 5), v => M.Strich = v); }
    /// <summary>
    /// A blank colour becomes black; other values are trimmed before they are compared.
    /// </summary>
    public string Farbe { get => M.Farbe; set => Setzen(M.Farbe, string.IsNullOrWhiteSpace(value) ? "#000000" : value.Trim(), v => M.Farbe = v); }
    public string? Fuellung { get => M.Fuellung; set => Setzen(M.Fuellung, string.IsNullOrWhiteSpace(value) ? null : value.Trim(), v => M.Fuellung = v); }
    /// <summary>
    /// Clamps to 0–99. Ecken reads this as a fraction of the largest possible corner radius.
    /// </summary>
    public int Rundung { get => M.Rundung; set => Setzen(M.Rundung, Math.Clamp(value, 0, 99), v => M.Rundung = v); }
    public string? Bild { get => M.Bild; set => Setzen(M.Bild, value, v => M.Bild = v); }
    public BildModus BildModus { get => M.BildModus; set => Setzen(M.BildModus, value, v => M.BildModus = v); }
    public ExemplarBedingung Exemplar { get => M.Exemplar; set => Setzen(M.Exemplar, value, v => M.Exemplar = v); }
    public AusgabeBedingung Ausgabe { get => M.Ausgabe; set => Setzen(M.Ausgabe, value, v => M.Ausgabe = v); }
    public SeitenBedingung Seite { get => M.Seite; set => Setzen(M.Seite, value, v => M.Seite = v); }
    public string? NurWenn { get => M.NurWenn; set => Setzen(M.NurWenn, string.IsNullOrWhiteSpace(value) ? null : value, v => M.NurWenn = v); }
    public string? FormelBedingung { get => M.FormelBedingung; set => Setzen(M.FormelBedingung, string.IsNullOrWhiteSpace(value) ? null : value, v => M.FormelBedingung = v); }

    /// <summary>Das Format, mit dem ein einzelnes Feld ausgegeben wird, null wenn der Text kein einzelnes Feld ist</summary>
    public string? Feldformat
    {
        // A single field without a format gives "" rather than null, so HatFeldformat is true for
        // it. Null means the text is not a single field.
        get => EinzelFeld(out _, out var f) ? (f ?? "") : null;
        set
        {
            // If the text is not a single field, the setter does nothing.
            if (!EinzelFeld(out var feld, out _)) return;
            // For example, with Inhalt "{Nr}", the value "000" gives "{Nr:000}" and a blank value
            // gives "{Nr}". The assignment goes through Inhalt, so Setzen raises the change.
            Inhalt = string.IsNullOrWhiteSpace(value) ? "{" + feld + "}" : $"{{{feld}:{value.Trim()}}}";
        }
    }

    public bool HatFeldformat => Feldformat != null;

    /// <summary>Besteht der Text aus einem einzigen Feld (mit oder ohne Format)?</summary>
    private bool EinzelFeld(out string feld, out string? format)
    {
        // The out values are set first, so a false result always leaves them as "" and null.
        feld = ""; format = null;
        var inhalt = M.Inhalt.Trim();
        // The text needs at least 3 characters, with braces only at its ends. For example, "{}"
        // fails on length and "{a}{b}" fails because a second '{' follows the first.
        if (inhalt.Length < 3 || inhalt[0] != '{' || inhalt[^1] != '}' || inhalt.IndexOf('{', 1) >= 0 || inhalt.IndexOf('}') != inhalt.Length - 1) return false;
        var schluessel = inhalt[1..^1];
        var p = schluessel.IndexOf(':');
        // Splits at the first colon, so the format may contain colons. For example, "{Zeit:HH:mm}"
        // gives the field "Zeit" and the format "HH:mm".
        feld = p < 0 ? schluessel : schluessel[..p];
        format = p < 0 ? null : schluessel[(p + 1)..];
        // The name counts only if VorlageFelder.Finden knows it or it is "Exemplar"; otherwise
        // Feldformat stays null.
        return VorlageFelder.Finden(feld) != null || feld == "Exemplar";
    }

    // --- wie es im Entwurf aussieht ---

    private double Massstab => _d.Massstab;
    public double Links => X * Massstab;
    /// <summary>
    /// Y is measured from the top of the element's band, so the band's top in points is added.
    /// </summary>
    public double Oben => _d.BereichOben(Bereich) + Y * Massstab;
    /// <summary>
    /// At least 4 screen points, so an element with width or height 0 still covers an area on
    /// screen.
    /// </summary>
    public double PixelBreite => Math.Max(Breite * Massstab, 4);
    public double PixelHoehe => Math.Max(Hoehe * Massstab, 4);
    public bool InAnsicht => _d.InAnsicht(M);
    /// <summary>
    /// Elements outside the current view are drawn at 13 % opacity.
    /// </summary>
    public double Deckkraft => InAnsicht ? 1 : 0.13;
    public bool IstText => Art == ElementArt.Text;
    public bool IstLinie => Art == ElementArt.Linie;
    public bool IstRahmen => Art == ElementArt.Rahmen;
    public bool IstBild => Art == ElementArt.Bild;
    public bool IstFormel => !string.IsNullOrWhiteSpace(Formel);

    /// <summary>Die Linie verläuft waagrecht – dann sitzt die Stärke unter Breite, sonst unter Höhe</summary>
    public bool LinieWaagrecht => Breite >= Hoehe;

    /// <summary>Die Art als Text für die Anzeige</summary>
    public string ArtText => Art switch
    {
        ElementArt.Text => IstFormel ? "Text (FoxPro-Formel)" : "Text",
        ElementArt.Linie => "Linie",
        ElementArt.Rahmen => "Rahmen",
        _ => "Bild",
    };

    /// <summary>Was im Feld steht: der Text, oder die Formel gekennzeichnet</summary>
    public string Anzeigetext => IstFormel ? "ƒ " + Formel!.Replace("\r", " ").Replace("\n", " ") : M.Inhalt;

    public FontFamily Schriftart => new FontFamily(Schrift);
    /// <summary>Die Schriftgröße in Bildschirmpunkten, maßstäblich</summary>
    public double Schriftgroesse => Math.Max(1, Groesse) * PunktInMm * Massstab;
    /// <summary>Der Zeilenabstand (~1,16 fach, wie der Druck)</summary>
    public double Zeilenhoehe => Math.Max(1, Groesse) * PunktInMm * 1.16 * Massstab;
    public FontWeight Gewicht => Fett ? FontWeights.Bold : FontWeights.Normal;
    /// <summary>
    /// Formula texts are always shown in italics.
    /// </summary>
    public FontStyle Stil => Kursiv || IstFormel ? FontStyles.Italic : FontStyles.Normal;
    public System.Windows.TextDecorationCollection? Dekoration => Unterstrichen ? System.Windows.TextDecorations.Underline : null;
    public System.Windows.TextAlignment TextAusrichtung => Ausrichtung switch
    {
        Ausrichtung.Zentriert => TextAlignment.Center,
        Ausrichtung.Rechts => TextAlignment.Right,
        _ => TextAlignment.Left,
    };
    public System.Windows.TextWrapping Umbruch => Mehrzeilig ? TextWrapping.Wrap : TextWrapping.NoWrap;

    /// <summary>Die Schriftfarbe (Formel anders eingefärbt)</summary>
    public Brush TextPinsel => IstFormel ? Brushes.DarkOrange : (Pinsel(Farbe) ?? Brushes.Black);

    /// <summary>Die Farbe des Rahmens/der Linie, ohne Stärke kein Rahmen</summary>
    public Brush? StrichPinsel => Strich > 0 ? (Pinsel(Farbe) ?? Brushes.Black) : null;

    /// <summary>Die Füllfarbe, ohne Füllfarbe nichts</summary>
    public Brush? FuellPinsel => Pinsel(Fuellung);

    /// <summary>Die Stärke des Rahmens im Entwurf – mindestens ein Punkt</summary>
    public double StrichDicke => Strich > 0 ? Math.Max(1, Strich * Massstab) : 0;
    public Thickness Rand => new Thickness(StrichDicke);
    /// <summary>
    /// The radius is half the shorter side × Rundung/99, scaled. For example, a 20 × 10 mm element
    /// with Rundung 99 and Massstab 3 gives 10/2 × 1 × 3 = 15 points; Rundung 0 gives square
    /// corners.
    /// </summary>
    public CornerRadius Ecken => new CornerRadius(Math.Min(Breite, Hoehe) / 2 * Rundung / 99.0 * Massstab);

    public ImageSource? BildQuelle => _d.BildQuelle(Bild);
    /// <summary>
    /// Any mode other than Einpassen or Strecken draws the image at its own size.
    /// </summary>
    public Stretch BildDehnung => BildModus switch
    {
        BildModus.Einpassen => Stretch.Uniform,
        BildModus.Strecken => Stretch.Fill,
        _ => Stretch.None,
    };

    /// <summary>Die Bedingungen, unter denen das Element gedruckt wird, als Text</summary>
    public string Kennzeichen => string.Join(" ", new[]
    {
        Exemplar == ExemplarBedingung.NurOriginal ? "Original" : Exemplar == ExemplarBedingung.NurKopie ? "Kopie" : null,
        Ausgabe == AusgabeBedingung.NurPapier ? "Papier" : Ausgabe == AusgabeBedingung.NurPdf ? "PDF" : null,
        Seite == SeitenBedingung.NurErsteSeite ? "1. Seite" : Seite == SeitenBedingung.NichtErsteSeite ? "ab 2. Seite" : Seite == SeitenBedingung.NurLetzteSeite ? "letzte Seite" : Seite == SeitenBedingung.NichtLetzteSeite ? "nicht letzte" : null,
        NurWenn == null ? null : "wenn " + NurWenn,
        FormelBedingung == null ? null : "ƒ wenn",
    }.Where(t => t != null));

    /// <summary>
    /// Kennzeichen joins only the non-null parts, so it is empty exactly when no condition is set.
    /// </summary>
    public bool HatKennzeichen => Kennzeichen.Length > 0;

    /// <summary>Der Hinweis am Element: was es ist und unter welchen Bedingungen es gilt</summary>
    public string Tipp => ArtText + ": " + (IstText ? Anzeigetext : Art == ElementArt.Bild ? Bild : "")
        + (HatKennzeichen ? "\nnur: " + Kennzeichen : "")
        + (FormelBedingung == null ? "" : "\nFoxPro-Bedingung: " + FormelBedingung)
        + $"\n{X:0.0} / {Y:0.0} mm, {Breite:0.0} × {Hoehe:0.0} mm";

    private static Brush? Pinsel(string? hex)
    {
        // Returns null when VorlageDruck.Farbe cannot give a colour; the callers then use black or
        // no brush.
        var f = VorlageDruck.Farbe(hex); if (f == null) return null;
        var p = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(f.Value.R, f.Value.G, f.Value.B));
        // A frozen brush cannot be modified and can be used from any thread.
        p.Freeze();
        return p;
    }
}
