/*
 * Declares the FRX element and band kinds as enums, binding each name to a fixed integer so stored
 * numeric codes convert directly.
 */
namespace NorbeVio.Druck.Frx;

/// <summary>
/// FRX-Elementtypen.
/// </summary>
public enum FrxElementArt
{
    Text = 5,
    Linie = 6,
    Rahmen = 7,
    Feld = 8,
    Bild = 17
}

public enum FrxBandArt
{
    Titel = 0,
    Seitenkopf = 1,
    Spaltenkopf = 2,
    Gruppenkopf = 3,
    Detail = 4,
    Gruppenfuss = 5,
    Spaltenfuss = 6,
    Seitenfuss = 7,
    Zusammenfassung = 8
}
