/*
 * Reads a FRX report layout, which is a DBF table with an optional memo file, and builds bands,
 * elements, variables and group expressions from its records. Lesen first copies every record into
 * a private Satz row. It then stacks the bands top to bottom, with a fixed gap after each one.
 * Each element goes to a band based on its vertical position, and its sizes are converted from FRX
 * units to millimetres. The finished report is read-only and can be searched by band kind or by
 * band.
 */
namespace NorbeVio.Druck.Frx;

/// <summary>Der Aufbau eines FRX-Berichts — zunächst nur die Eigenschaften, die der Umsetzer braucht.</summary>
public sealed class FrxBericht
{
    public string Name { get; }

    /// <summary>Die Bänder der Reihenfolge nach.</summary>
    public IReadOnlyList<FrxBand> Baender { get; }

    public IReadOnlyList<FrxElement> Elemente { get; }
    public IReadOnlyList<FrxVariable> Variablen { get; }

    /// <summary>Die Gruppenausdrücke der Reihenfolge nach.</summary>
    public IReadOnlyList<string> Gruppen { get; }

    private FrxBericht(string name, List<FrxBand> baender, List<FrxElement> elemente,
                       List<FrxVariable> variablen, List<string> gruppen)
    {
        Name = name; Baender = baender; Elemente = elemente; Variablen = variablen; Gruppen = gruppen;
    }

    /// <summary>
    /// Returns the first band of the given kind in layout order, or the default value when the
    /// report has no such band.
    /// </summary>
    public FrxBand Band(FrxBandArt art) => Baender.FirstOrDefault(b => b.Art == art);

    /// <summary>
    /// Compares each element's band with the given band using FrxBand's equality, so it only
    /// matches bands taken from this report.
    /// </summary>
    public IEnumerable<FrxElement> ElementeIn(FrxBand band) => Elemente.Where(e => e.Band == band);

    public const double Mm = 0.0025399999999999997;   // FRX-Einheiten sind 1/10000 Zoll

    private const double Bandtrenner = 2083.333;   // 20 Pixel bei 96 dpi

    /// <summary>Lädt den Bericht — die FRX und ihre Memodatei liegen nebeneinander.</summary>
    public static FrxBericht Lesen(string frxPfad)
    {
        // If MemoPfad finds no memo file, null is passed for the memo bytes.
        var memoPfad = NorbeVio.Dbf.DbfTabelle.MemoPfad(frxPfad);
        return Lesen(
            File.ReadAllBytes(frxPfad),
            memoPfad == null ? null : File.ReadAllBytes(memoPfad),
            Path.GetFileNameWithoutExtension(frxPfad));
    }

    public static FrxBericht Lesen(byte[] frx, byte[] frt, string name)
    {
        // ToList runs before the table is disposed, so every record is read while the table is
        // still open.
        using var dbf = new NorbeVio.Dbf.DbfTabelle(frx, frt, name, null);
        var saetze = dbf.Saetze().Select(s => new Satz(
            s.Ganzzahl("OBJTYPE"), s.Ganzzahl("OBJCODE"), s.Text("NAME"), s.Text("EXPR"), s.Text("SUPEXPR"),
            (double)s.Zahl("VPOS"), (double)s.Zahl("HPOS"), (double)s.Zahl("WIDTH"), (double)s.Zahl("HEIGHT"),
            s.Text("FONTFACE").Trim(), (double)s.Zahl("FONTSIZE"), s.Ganzzahl("FONTSTYLE"), s.Ganzzahl("OFFSET"),
            s.Text("PICTURE"), s.Logisch("STRETCH"), s.Ganzzahl("PENSIZE"), s.Ganzzahl("PENPAT"),
            s.Ganzzahl("FILLPAT"), Farbe(s.Ganzzahl("PENRED"), s.Ganzzahl("PENGREEN"), s.Ganzzahl("PENBLUE"), 0),
            Farbe(s.Ganzzahl("FILLRED"), s.Ganzzahl("FILLGREEN"), s.Ganzzahl("FILLBLUE"), 255),
            s.Text("FILLCHAR"), s.Ganzzahl("TOTALTYPE"), s.Ganzzahl("RESETTOTAL"), s.Text("TAG"))).ToList();

        // Die Bänder liegen untereinander, jeweils durch einen Trennstreifen getrennt
        var baender = new List<FrxBand>();
        // Holds each band's start in raw FRX units, with the same index as the band in baender.
        var bandTop = new List<double>();
        var y = 0d;
        foreach (var band in saetze.Where(s => s.Typ == 9))
        {
            bandTop.Add(y);
            baender.Add(new FrxBand((FrxBandArt)band.Code, band.Hoehe * Mm, band.Ausdruck.Trim(), baender.Count));
            y += band.Hoehe + Bandtrenner;
        }

        var elemente = new List<FrxElement>();
        // Only records whose type is a defined FrxElementArt value become elements; bands,
        // variables and groups are read separately.
        foreach (var s in saetze.Where(s => Enum.IsDefined(typeof(FrxElementArt), s.Typ)))
        {
            // Dem Band zugeordnet wird das Element, dessen Bandanfang am nächsten darüber liegt
            var index = bandTop.FindLastIndex(o => o <= s.V + Bandtrenner / 2);
            // Skipped when the report has no bands or the element sits above the first band's
            // tolerance.
            if (index < 0) continue;

            var art = (FrxElementArt)s.Typ;
            elemente.Add(new FrxElement(
                art, baender[index],
                X: s.H * Mm,
                Y: Math.Max(0, s.V - bandTop[index]) * Mm,
                Breite: s.B * Mm, Hoehe: s.Hoehe * Mm,
                Ausdruck: art == FrxElementArt.Bild ? s.Name.Trim() : s.Ausdruck,
                Bedingung: s.Bedingung.Trim(),
                Schrift: s.Schrift.Length > 0 ? s.Schrift : "Arial",
                Groesse: s.Groesse > 0 ? s.Groesse : 10,
                Stil: s.Stil, Ausrichtung: s.Offset, Format: Unquote(s.Format.Trim()),
                Dehnen: s.Dehnen, Stiftbreite: s.Stiftbreite, Stiftmuster: s.Stiftmuster,
                Fuellmuster: s.Fuellmuster, Stiftfarbe: s.Stiftfarbe, Fuellfarbe: s.Fuellfarbe,
                Feldtyp: s.Fuellzeichen.Length > 0 ? s.Fuellzeichen[0] : ' '));
        }

        var variablen = saetze.Where(s => s.Typ == 18)
            .Select(s => new FrxVariable(s.Name.Trim(), s.Ausdruck.Trim(), s.Tag.Trim(), s.Summenart, s.Zuruecksetzen))
            .ToList();

        var gruppen = saetze.Where(s => s.Typ == 10).Select(s => s.Ausdruck.Trim()).ToList();
        return new FrxBericht(name, baender, elemente, variablen, gruppen);
    }

    /// <summary>
    /// Removes one pair of matching outer quotes, so "'999.99'" becomes 999.99. Strings with mixed
    /// or missing quotes are returned unchanged.
    /// </summary>
    private static string Unquote(string s) =>
        s.Length >= 2 && ((s[0] == '"' && s[^1] == '"') || (s[0] == '\'' && s[^1] == '\'')) ? s[1..^1] : s;

    /// <summary>
    /// If any component is negative, all three take the default. The pen defaults to 0,0,0 and the
    /// fill to 255,255,255.
    /// </summary>
    private static (byte R, byte G, byte B) Farbe(int r, int g, int b, byte standard) =>
        r >= 0 && g >= 0 && b >= 0 ? ((byte)r, (byte)g, (byte)b) : (standard, standard, standard);

    private sealed record Satz(int Typ, int Code, string Name, string Ausdruck, string Bedingung,
        double V, double H, double B, double Hoehe,
        string Schrift, double Groesse, int Stil, int Offset, string Format, bool Dehnen,
        int Stiftbreite, int Stiftmuster, int Fuellmuster, (byte R, byte G, byte B) Stiftfarbe,
        (byte R, byte G, byte B) Fuellfarbe, string Fuellzeichen,
        int Summenart, int Zuruecksetzen, string Tag);
}
