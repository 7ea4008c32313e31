/*
 * Font and colour overrides of a highlighted document position; only positions flagged as
 * highlighted produce one, and the printer applies it to detail bands.
 */
using PdfSharp.Drawing;

namespace NorbeVio.Druck.Frx;

public sealed record Hervorhebung(bool Fett, bool Kursiv, bool Unterstrichen, string Schriftart, string Farbe)
{
    public static Hervorhebung? Von(NorbeVio.Domain.BelegPosition? p) =>
        p is { IstHervorgehoben: true } ? new Hervorhebung(p.SchriftFett, p.SchriftKursiv, p.SchriftUnterstrichen, p.Schriftart, p.Schriftfarbe) : null;

    public XFont Schrift(string formularSchrift, double groesse, XFontStyleEx stil)
    {
        if (Fett)
            stil |= XFontStyleEx.Bold;
        if (Kursiv)
            stil |= XFontStyleEx.Italic;
        if (Unterstrichen)
            stil |= XFontStyleEx.Underline;
        // A font name that cannot be created is ignored, and the form's font is used with the same
        // added styles; the flags only add styles and never remove the form's.
        if (!string.IsNullOrWhiteSpace(Schriftart))
        {
            try
            {
                return new XFont(Schriftart.Trim(), groesse, stil);
            }
            catch (Exception)
            {
            }
        }
        return new XFont(formularSchrift, groesse, stil);
    }

    public XColor? Textfarbe => NorbeVio.Druck.Vorlagen.VorlageDruck.Farbe(Farbe);
}
