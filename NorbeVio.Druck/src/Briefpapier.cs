using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;

namespace NorbeVio.Druck;

/// <summary>
/// Briefpapier als Hintergrund der gedruckten Rechnung (erste Seite) und der Folgeseiten.
///
/// Gedreht gespeicherte PDF-Seiten werden entdreht geladen, weil PDFsharp das Papier als
/// XPdfForm ohne die Seitendrehung des Originals übernimmt; die Drehung wendet
/// <see cref="Zeichner"/> beim Zeichnen an.
/// </summary>
public sealed record Briefpapier(string ErsteSeite, string? Folgeseiten = null)
{
    /// <summary>Briefpapier, sofern die Datei der ersten Seite existiert; sonst <c>null</c>.</summary>
    public static Briefpapier? Von(string? ersteSeite, string? folgeseiten = null) =>
        !string.IsNullOrWhiteSpace(ersteSeite) && File.Exists(ersteSeite)
            ? new Briefpapier(ersteSeite, !string.IsNullOrWhiteSpace(folgeseiten) && File.Exists(folgeseiten) ? folgeseiten : null)
            : null;

    public Zeichner Oeffnen() => new(this);

    /// <summary>
    /// Papier und Drehung je Seite, einmalig beim Öffnen geladen. Die erste Seite kommt aus dem
    /// <see cref="ErsteSeite"/>-PDF; Folgeseiten aus der ersten Seite des <see cref="Folgeseiten"/>-PDF,
    /// sonst aus der zweiten Seite des <see cref="ErsteSeite"/>-PDF, bei einem einseitigen PDF aus dessen erster Seite.
    /// </summary>
    public sealed class Zeichner
    {
        /// <summary>
        /// Page size in the caller's drawing units, A4 in millimetres, so the XGraphics unit must
        /// match.
        /// </summary>
        private const double Breite = 210d, Hoehe = 297d;
        private readonly (XPdfForm Form, int Drehung) _erste, _folge;

        internal Zeichner(Briefpapier b)
        {
            _erste = Seite(b.ErsteSeite, 1);
            _folge = b.Folgeseiten is { } f
                ? Seite(f, 1)
                : _erste.Form.PageCount >= 2 ? Seite(b.ErsteSeite, 2) : _erste;
        }

        private static (XPdfForm, int) Seite(string datei, int nr)
        {
            try
            {
                PdfSharp.Pdf.PdfDocument dok = PdfReader.Open(datei);
                // Normalises the stored rotation to 0 to 359, so -90 becomes 270.
                int drehung = nr <= dok.PageCount ? ((dok.Pages[nr - 1].Rotate % 360) + 360) % 360 : 0;
                if (drehung == 0)
                {
                    var form = XPdfForm.FromFile(datei);
                    form.PageNumber = nr;
                    return (form, 0);
                }
                // Every page is reset, not just page nr, because the whole document is reloaded as
                // the form.
                foreach (PdfSharp.Pdf.PdfPage p in dok.Pages)
                {
                    p.Rotate = 0;
                }
                var puffer = new MemoryStream();
                // Reloads from memory so the file on disk keeps its original rotation.
                dok.Save(puffer, false);
                puffer.Position = 0;
                var entdreht = XPdfForm.FromStream(puffer);
                entdreht.PageNumber = nr;
                return (entdreht, drehung);
            }
            catch (Exception fehler) when (fehler is not OutOfMemoryException)
            {
                throw new InvalidOperationException($"Das Briefpapier „{datei}“ kann nicht gelesen werden: {fehler.Message}", fehler);
            }
        }

        /// <summary>Zeichnet das Papier der ersten bzw. einer Folgeseite auf die ganze Seitenfläche.</summary>
        public void Zeichnen(XGraphics g, int seite)
        {
            var (form, drehung) = seite > 1 ? _folge : _erste;
            if (drehung == 0)
            {
                g.DrawImage(form, 0, 0, Breite, Hoehe);
                return;
            }
            XGraphicsState s = g.Save();
            // Each translation moves the rotated form back into the visible page; any rotation
            // other than 90 or 180 is treated as 270.
            switch (drehung)
            {
                case 90:
                    g.TranslateTransform(Breite, 0);
                    break;
                case 180:
                    g.TranslateTransform(Breite, Hoehe);
                    break;
                default:
                    g.TranslateTransform(0, Hoehe);
                    break;
            }
            g.RotateTransform(drehung);
            // For 90 and 270 degrees the unrotated form is drawn with width and height swapped, so
            // after rotation it covers the page.
            if (drehung == 180)
            {
                g.DrawImage(form, 0, 0, Breite, Hoehe);
            }
            else
            {
                g.DrawImage(form, 0, 0, Hoehe, Breite);
            }
            g.Restore(s);
        }
    }
}
