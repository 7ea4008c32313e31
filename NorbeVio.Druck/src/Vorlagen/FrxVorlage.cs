/*
 * Defines the template enums for areas, element kinds, alignment, image modes, copies, backgrounds
 * and the page, copy and output conditions, most of them with fixed integer values.
 */
namespace NorbeVio.Druck.Vorlagen;

public enum BereichArt
{
    Seitenkopf = 0,
    Positionen = 1,
    Abschluss = 2,
    Seitenfuss = 3
}

public enum ElementArt
{
    Text = 0,
    Linie = 1,
    Rahmen = 2,
    Bild = 3
}

/// <summary>
/// Textausrichtung in VFP-Zahlencodes (ALIGNMENT).
/// </summary>
public enum Ausrichtung
{
    /// <summary>
    /// These values are the same codes that VfpFormat.Ausrichtung returns.
    /// </summary>
    Links = 0,
    Rechts = 1,
    Zentriert = 2
}

public enum BildModus
{
    Abschneiden = 0,
    Einpassen = 1,
    Strecken = 2
}

/// <summary>
/// Exemplar eines Ausdrucks.
/// </summary>
public enum Exemplar
{
    /// <summary>
    /// With no explicit values, Original is 0 and Kopie is 1.
    /// </summary>
    Original,
    Kopie
}

public enum HintergrundArt
{
    Firmenstamm = 0,
    Eigenes = 1,
    Keiner = 2
}

public enum SeitenBedingung
{
    Alle = 0,
    NurErsteSeite = 1,
    NichtErsteSeite = 2,
    NurLetzteSeite = 3,
    NichtLetzteSeite = 4
}

public enum ExemplarBedingung
{
    Alle = 0,
    NurOriginal = 1,
    NurKopie = 2
}

public enum AusgabeBedingung
{
    Immer = 0,
    NurPapier = 1,
    NurPdf = 2
}
