// Stand-in for the Windows fonts (Arial …) that PDFsharp 6 uses on Windows: off Windows PDFsharp
// finds no font at all. This resolver serves Debian's fonts-liberation2 instead – Liberation Sans
// for Arial and every unknown family, Liberation Serif for Times, Liberation Mono for Courier –
// with their bold and italic faces. Only the tests set it; the program on Windows keeps the
// Windows fonts.
using PdfSharp.Fonts;

namespace NorbeVio.Schriften;

public sealed class LiberationSchriften : IFontResolver
{
    /// <summary>Where Debian's package fonts-liberation2 puts the fonts.</summary>
    public const string Ordner = "/usr/share/fonts/truetype/liberation2";

    private static readonly object Sperre = new();

    /// <summary>Sets this resolver once for the process (PDFsharp keeps the first one).</summary>
    public static void Einrichten()
    {
        lock (Sperre)
        {
            if (GlobalFontSettings.FontResolver is not LiberationSchriften)
                GlobalFontSettings.FontResolver = new LiberationSchriften();
        }
    }

    public FontResolverInfo? ResolveTypeface(string familyName, bool isBold, bool isItalic)
    {
        var name = familyName.ToLowerInvariant();
        var familie = name.Contains("courier") || name.Contains("mono") || name.Contains("consolas") ? "Mono"
                    : name.Contains("times") || name.Contains("serif") && !name.Contains("sans") || name.Contains("georgia") ? "Serif"
                    : "Sans";
        var schnitt = (isBold, isItalic) switch
        {
            (true, true) => "BoldItalic",
            (true, false) => "Bold",
            (false, true) => "Italic",
            _ => "Regular",
        };
        return new FontResolverInfo($"Liberation{familie}-{schnitt}");
    }

    public byte[]? GetFont(string faceName)
    {
        var datei = Path.Combine(Ordner, faceName + ".ttf");
        return File.Exists(datei) ? File.ReadAllBytes(datei) : null;
    }
}
