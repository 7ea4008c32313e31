/*
 * Immutable positional records hold a report layout: bands, elements that each carry a reference
 * to their band, and variables. Because they are records, they compare by value, so an element's
 * Band equals any band with identical fields, even a different instance.
 */
using System.IO.Compression;
using System.Text.Json;

namespace NorbeVio.Druck.Frx
{
    #region --- Datenmodelle ---

    /// <summary>
    /// Repräsentiert einen Band im FRX-Report (PageHeader, Data, PageFooter etc.)
    /// </summary>
    public record FrxBand(
        FrxBandArt Art,
        double Hoehe,
        string Ausdruck,
        int Nummer);

    /// <summary>
    /// Repräsentiert ein Element (Textfeld, Linie etc.) im FRX-Report
    /// </summary>
    public record FrxElement(
        FrxElementArt Art,
        FrxBand Band,
        double X,
        double Y,
        double Breite,
        double Hoehe,
        string Ausdruck,
        string Bedingung,
        string Schrift,
        double Groesse,
        int Stil,
        int Ausrichtung,
        string Format,
        bool Dehnen,
        int Stiftbreite,
        int Stiftmuster,
        int Fuellmuster,
        (byte R, byte G, byte B) Stiftfarbe,
        (byte R, byte G, byte B) Fuellfarbe,
        char Feldtyp);

    /// <summary>
    /// Summenart and Zuruecksetzen are plain integers, and nothing here restricts their range; like
    /// the other records, all five values are fixed once the record is constructed.
    /// </summary>
    public record FrxVariable(
        string Name,
        string Ausdruck,
        string Startwert,
        int Summenart,
        int Zuruecksetzen);

    #endregion
}
