using System.IO;
using System.Printing;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using Windows.Data.Pdf;
using Windows.Storage;
using Windows.Storage.Streams;
using Size = System.Windows.Size;
using Image = System.Windows.Controls.Image;

namespace NorbeVio.App.Services;

/// <summary>
/// Drucken und Briefpapier. Die PDF-Seiten rendert Windows.Data.Pdf als Bilder;
/// der Druck selbst geht über XPS.
/// </summary>
public static class Drucker
{
    /// <summary>Auflösung, mit der die Seiten für den Druck gerendert werden.</summary>
    private const int Dpi = 300;

    /// <summary>
    /// Lists local and connected queues by full name, with the default printer first and the rest
    /// sorted case-insensitively by the current culture.
    /// </summary>
    public static IReadOnlyList<string> Alle()
    {
        string? standard = Standard();
        using LocalPrintServer server = new();
        return
        [
            .. server
                .GetPrintQueues([EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections])
                .Select(q => q.FullName)
                .OrderBy(n => n != standard)
                .ThenBy(n => n, StringComparer.CurrentCultureIgnoreCase),
        ];
    }

    /// <summary>
    /// Returns the full name of the default queue, or null when it cannot be determined. Callers
    /// must handle null.
    /// </summary>
    public static string? Standard()
    {
        try
        {
            return LocalPrintServer.GetDefaultPrintQueue().FullName;
        }
        catch (PrintQueueException)
        {
            // kein Standarddrucker gesetzt, oder der gesetzte ist gerade nicht erreichbar
            return null;
        }
    }

    /// <summary>
    /// Rendert die einzelnen Seiten einmal und schickt sie über <see cref="BildSeiten"/>
    /// als Bilder an den Drucker.
    /// </summary>
    public static async Task DruckenAsync(
        string pdf,
        string drucker,
        int exemplare,
        string auftrag
    )
    {
        // Pages are rendered before the queue is looked up, so a PDF that cannot be rendered fails
        // before anything reaches the spooler.
        List<(byte[] Png, Size Groesse)> bilder = await SeitenRendernAsync(pdf);

        using LocalPrintServer server = new();
        // The name must match FullName exactly, as returned by Alle. A printer removed since the
        // list was shown ends in an exception.
        PrintQueue warteschlange =
            server
                .GetPrintQueues([EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections])
                .FirstOrDefault(q => q.FullName == drucker)
            ?? throw new InvalidOperationException($"Der Drucker „{drucker}“ ist nicht (mehr) vorhanden.");

        // The user's ticket is preferred over the driver default so the printer's own choices
        // carry over. Only copies, collation and paper size are overridden.
        PrintTicket ticket = warteschlange.UserPrintTicket?.Clone() ?? warteschlange.DefaultPrintTicket.Clone();
        // Zero or negative copy counts are raised to one.
        ticket.CopyCount = Math.Max(1, exemplare);
        ticket.Collation = Collation.Collated;
        // A4 is always forced, whatever the PDF page size is. Each page image keeps its own size
        // in BildSeiten.
        ticket.PageMediaSize = new PageMediaSize(PageMediaSizeName.ISOA4);
        // Name des Druckauftrags im Spooler
        warteschlange.CurrentJobSettings.Description = auftrag;

        PrintQueue.CreateXpsDocumentWriter(warteschlange).Write(new BildSeiten(bilder), ticket);
    }

    /// <summary>
    /// Rendert alle Seiten einer PDF-Datei mit <see cref="Dpi"/> als PNG-Bilder,
    /// zusammen mit der Seitengröße.
    /// </summary>
    public static async Task<List<(byte[] Png, Size Groesse)>> SeitenRendernAsync(string pdf)
    {
        StorageFile datei = await StorageFile.GetFileFromPathAsync(Path.GetFullPath(pdf));
        PdfDocument dokument = await PdfDocument.LoadFromFileAsync(datei);
        List<(byte[] Png, Size Groesse)> bilder = [];
        double? korrektur = null;
        for (uint nr = 0; nr < dokument.PageCount; nr++)
        using (PdfPage seite = dokument.GetPage(nr))
        {
            // Windows.Data.Pdf reports page size in DIPs, at 96 per inch.
            Size groesse = new(seite.Size.Width, seite.Size.Height);
            // Example: an A4 page is about 793.7 DIPs wide, which is 793.7 / 96 * 300 ≈ 2480
            // pixels.
            double sollBreite = groesse.Width / 96 * Dpi;
            // From the second page on, the factor measured on the first page is applied directly,
            // without measuring again.
            byte[] png = await RendernAsync(seite, groesse, (uint)Math.Round(sollBreite * (korrektur ?? 1)));
            // an der ersten Seite messen, ob die gelieferte Breite der gewünschten entspricht;
            // weicht sie um mehr als 5 % ab, mit dem Verhältnis neu rendern
            if (korrektur is null)
            {
                // A result of 0 means the PNG was too short to read. The factor then stays at 1
                // and no correction is made.
                int istBreite = PngBreite(png);
                // Example: if 2480 pixels are wanted and 1240 arrive, the factor is 2.0 and the
                // next render asks for 4960.
                korrektur = istBreite > 0 ? sollBreite / istBreite : 1;
                // Deviations up to 5 % are accepted, so a normal render costs only one pass.
                if (Math.Abs(korrektur.Value - 1) > 0.05)
                    png = await RendernAsync(seite, groesse, (uint)Math.Round(sollBreite * korrektur.Value));
            }
            bilder.Add((png, groesse));
        }
        return bilder;
    }

    /// <summary>
    /// Rendert <b>eine</b> Seite als Bild (PNG) in vorgegebener Breite — die Vorschau.
    /// <c>breite</c> ist die Zielbreite in Pixeln; die Höhe folgt dem Seitenformat.
    /// </summary>
    public static async Task<BitmapSource?> SeiteAlsBildAsync(
        string pdf,
        uint seite,
        uint breite)
    {
        // Preview errors are logged and return null instead of being thrown, so the view stays
        // usable.
        try
        {
            StorageFile datei = await StorageFile.GetFileFromPathAsync(Path.GetFullPath(pdf));
            PdfDocument dokument = await PdfDocument.LoadFromFileAsync(datei);
            if (dokument.PageCount == 0)
                return null;
            using PdfPage vorschauseite = dokument.GetPage(Math.Min(seite, dokument.PageCount - 1));
            byte[] png = await RendernAsync(
                vorschauseite,
                new Size(vorschauseite.Size.Width, vorschauseite.Size.Height),
                breite);
            BitmapImage bitmap = new();
            bitmap.BeginInit();
            // OnLoad decodes the image at once, so the stream is no longer needed afterwards.
            // Freeze lets the bitmap be used from the UI thread.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = new MemoryStream(png);
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }
        catch (OutOfMemoryException)
        {
            // Out of memory is not swallowed as an ordinary display error.
            throw;
        }
        catch (Exception ex)
        {
            Protokoll.Schreibe("PDF-Seite nicht darstellbar (" + pdf + "): " + ex.Message);
            return null;
        }
    }

    private static async Task<byte[]> RendernAsync(PdfPage seite, Size groesse, uint breite)
    {
        using InMemoryRandomAccessStream speicher = new();
        await seite.RenderToStreamAsync(
            speicher,
            new PdfPageRenderOptions
            {
                DestinationWidth = breite,
                // die Höhe folgt dem Seitenverhältnis
                DestinationHeight = (uint)Math.Round(breite * groesse.Height / groesse.Width),
                BitmapEncoderId = Windows.Graphics.Imaging.BitmapEncoder.PngEncoderId,
            });
        using MemoryStream ms = new();
        speicher.Seek(0);
        await speicher.AsStreamForRead().CopyToAsync(ms);
        return ms.ToArray();
    }

    /// <summary>
    /// Reads the big-endian width from the PNG IHDR header at bytes 16 to 19. Returns 0 for data
    /// too short to hold it.
    /// </summary>
    private static int PngBreite(byte[] png)
        => png.Length > 24 ?
            (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19] :
            0;

    #region Briefpapier

    /// <summary>Der Schlüssel, unter dem das Ja/Nein <b>je Drucker</b> gemerkt wird.</summary>
    private static string BriefpapierSchluessel(string drucker)
        => $"Briefpapier|{drucker}";

    /// <summary>Ob der Briefkopf auf <b>diesem</b> Drucker mitdrucken soll — oder
    /// <c>null</c>, solange er noch nie danach gefragt wurde.</summary>
    public static bool? BriefpapierFuer(string drucker)
    {
        string? wert = LokaleEinstellungen.Lesen(BriefpapierSchluessel(drucker));
        // Only "1" means yes. Any other stored value counts as no.
        return wert is null ? null : wert == "1";
    }

    /// <summary>Merkt sich das Ja/Nein zum Mitdrucken für diesen Drucker.</summary>
    public static void BriefpapierMerken(string drucker, bool mitdrucken)
        => LokaleEinstellungen.Schreiben(BriefpapierSchluessel(drucker), mitdrucken ? "1" : "0");

    #endregion

    #region Druckeinstellung je Belegart

    private static string EinstellungsDatei =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                     "NorbeVio", "druck.json");

    /// <summary>Die zuletzt gewählte Druckeinstellung zu einer Belegart.
    /// Kaputte Datei → wie nie gemerkt.</summary>
    public static DruckEinstellung? Gemerkt(string belegart)
    {
        try
        {
            // A missing file means nothing has been stored yet, so there is no error.
            if (!File.Exists(EinstellungsDatei))
                return null;
            Dictionary<string, DruckEinstellung>? alle =
                System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, DruckEinstellung>>(
                    File.ReadAllText(EinstellungsDatei));
            // The lookup is case-sensitive, because it uses the dictionary's default comparer.
            return alle?.GetValueOrDefault(belegart);
        }
        catch (Exception ex) when (ex is IOException or System.Text.Json.JsonException)
        {
            return null;
        }
    }

    public static void Merken(string belegart, DruckEinstellung e)
    {
        try
        {
            Dictionary<string, DruckEinstellung> alle;
            // The whole file is read, changed and rewritten, so entries for other document types
            // are kept.
            if (File.Exists(EinstellungsDatei))
                alle = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, DruckEinstellung>>(
                           File.ReadAllText(EinstellungsDatei)) ?? [];
            else
                alle = [];
            alle[belegart] = e;
            // The folder under AppData may not exist on first use.
            Directory.CreateDirectory(Path.GetDirectoryName(EinstellungsDatei)!);
            File.WriteAllText(EinstellungsDatei,
                System.Text.Json.JsonSerializer.Serialize(alle,
                    new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
        }
        catch (Exception ex) when (ex is IOException or System.Text.Json.JsonException
                                  or UnauthorizedAccessException)
        {
            // nur ein Komfort-Merker — ein Fehler wird protokolliert, aber nicht gemeldet
            Protokoll.Schreibe("Druckeinstellung nicht gespeichert: " + ex.Message);
        }
    }

    #endregion

    /// <summary>
    /// Gibt die schon gerenderten PNG-Seiten an den Drucker weiter.
    /// </summary>
    public sealed class BildSeiten : DocumentPaginator
    {
        private readonly List<(byte[] Png, Size Groesse)> seiten;

        public override DocumentPage GetPage(int nr)
        {
            (byte[] png, Size groesse) = seiten[nr];
            BitmapImage bild = new();
            bild.BeginInit();
            // OnLoad plus Freeze make the page image independent of the stream and usable by the
            // XPS writer.
            bild.CacheOption = BitmapCacheOption.OnLoad;
            bild.StreamSource = new MemoryStream(png);
            bild.EndInit();
            bild.Freeze();

            // das Bild füllt die Seite in ihrer Größe exakt
            Image element = new()
            {
                Source = bild,
                Stretch = System.Windows.Media.Stretch.Fill,
                Width = groesse.Width,
                Height = groesse.Height,
            };
            // Measure and Arrange are needed because the element sits in no visual tree. Without
            // them it would be printed with no layout.
            element.Measure(groesse);
            element.Arrange(new(groesse));
            return new(element, groesse, new(groesse), new(groesse));
        }

        /// <summary>
        /// All pages are rendered beforehand, so the count is known from the start.
        /// </summary>
        public override bool IsPageCountValid => true;

        public override int PageCount => seiten.Count;

        public override Size PageSize { get; set; }

        public override IDocumentPaginatorSource? Source => null;

        public BildSeiten(List<(byte[] Png, Size Groesse)> seiten) => this.seiten = seiten;
    }
}
