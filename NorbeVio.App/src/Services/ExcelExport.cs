/*
 * Exports a list of rows as an Excel workbook. Speichern asks for a target file, has Blatt build
 * the sheet, saves it and opens it in the associated program; failures are shown as error dialogs.
 * Blatt writes the title in row 1, a timestamp and row count in row 2, the headers in row 4 and
 * the data from row 5, then adds an AutoFilter and, if requested, a sum row. Wert turns each
 * column's value into a cell value. The last chosen folder is kept in a static field for the next
 * dialog.
 */
using System.Diagnostics;
using System.IO;
using ClosedXML.Excel;
using Microsoft.Win32;

namespace NorbeVio.App.Services;

/// <summary>Eine Spalte für den Excel-Export: Überschrift, Wert je Zeile, Zahlenformat und
/// ob die Spalte eine Summe bekommt.</summary>
/// <typeparam name="T">Was die Zeile ist – die Liste, die gezeigt wird</typeparam>
public sealed record ExcelSpalte<T>(string Titel, Func<T, object?> Wert,
    string? Format = null, bool Summe = false);

public static class ExcelExport
{
    /// <summary>Zahlenformate für Beträge, Mengen und Datumswerte.</summary>
    public const string Betrag = "#,##0.00";
    public const string Menge = "#,##0.###";
    public const string Datum = "dd.MM.yyyy";

    /// <summary>
    /// Static, so it is shared by every export in the process; it stays null until the first
    /// confirmed dialog, and until then the dialog starts in Documents.
    /// </summary>
    private static string? _letzterOrdner;

    public static void Speichern<T>(string dateiVorschlag, string titel,
        IReadOnlyList<T> zeilen, params IReadOnlyList<ExcelSpalte<T>> spalten)
    {
        // An empty list ends here, before any dialog opens.
        if (zeilen.Count == 0)
        {
            Dialoge.Info("Die Liste ist leer – es gibt nichts zu exportieren.");
            return;
        }

        var dialog = new SaveFileDialog
        {
            Title = "Excel-Export",
            Filter = "Excel-Arbeitsmappe (*.xlsx)|*.xlsx",
            FileName = Dateiname(dateiVorschlag),
            InitialDirectory = _letzterOrdner
                ?? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            AddExtension = true,
            DefaultExt = ".xlsx"
        };
        // ShowDialog returns bool?, so both false and null (cancelled) stop the export.
        if (dialog.ShowDialog() != true) return;
        // The folder is remembered even if writing the file fails below.
        _letzterOrdner = Path.GetDirectoryName(dialog.FileName);

        try
        {
            // The workbook is disposed before Process.Start runs, so the file is complete by the
            // time it is opened.
            using (var mappe = new XLWorkbook())
            {
                Blatt(mappe, titel, zeilen, spalten);
                mappe.SaveAs(dialog.FileName);
            }
            // With UseShellExecute the operating system opens the .xlsx file with its associated
            // program.
            Process.Start(new ProcessStartInfo(dialog.FileName) { UseShellExecute = true });
        }
        catch (IOException e)
        {
            // This catch has to come before the general Exception one; a file that is still open
            // in Excel typically ends up here.
            Dialoge.Fehler("Die Datei konnte nicht geschrieben werden – ist sie vielleicht noch in "
                + "Excel geöffnet?\n\n" + e.Message);
        }
        catch (Exception e)
        {
            Dialoge.Fehler("Excel-Export fehlgeschlagen.\n\n" + e.Message);
        }
    }

    /// <summary>Legt ein Blatt mit Titel, Kopfzeile, Daten und gegebenenfalls einer
    /// Summenzeile an.</summary>
    public static IXLWorksheet Blatt<T>(XLWorkbook mappe, string titel, IReadOnlyList<T> zeilen,
        IReadOnlyList<ExcelSpalte<T>> spalten)
    {
        var blatt = mappe.Worksheets.Add(Blattname(titel));
        blatt.Cell(1, 1).Value = titel;
        blatt.Cell(1, 1).Style.Font.Bold = true;
        blatt.Cell(1, 1).Style.Font.FontSize = 14;
        // Row 3 stays empty as a gap before the header in row 4.
        blatt.Cell(2, 1).Value = $"Stand {DateTime.Now:dd.MM.yyyy HH:mm} · {zeilen.Count} Zeilen";
        blatt.Cell(2, 1).Style.Font.FontColor = XLColor.Gray;

        for (var s = 0; s < spalten.Count; s++)
        {
            var kopf = blatt.Cell(4, s + 1);
            kopf.Value = spalten[s].Titel;
            kopf.Style.Font.Bold = true;
            kopf.Style.Fill.BackgroundColor = XLColor.FromHtml("#DDEFEF");
            kopf.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
        }

        for (var z = 0; z < zeilen.Count; z++)
        {
            for (var s = 0; s < spalten.Count; s++)
            {
                // Row z of the list goes to sheet row 5 + z; for example, z = 0 goes to row 5.
                var zelle = blatt.Cell(5 + z, s + 1);
                zelle.Value = Wert(spalten[s].Wert(zeilen[z]));
                if (spalten[s].Format != null)
                    zelle.Style.NumberFormat.Format = spalten[s].Format;
            }
        }

        // Example: 3 rows give data in rows 5–7, so letzteZeile = 7.
        var letzteZeile = 4 + zeilen.Count;
        // AutoFilter über Kopfzeile und alle Datenzeilen
        blatt.Range(4, 1, letzteZeile, spalten.Count).SetAutoFilter();

        if (spalten.Any(s => s.Summe))
        {
            // The sum row sits directly below the filter range, so filtering never hides it.
            var zeile = letzteZeile + 1;
            blatt.Cell(zeile, 1).Value = "Summe";
            for (var s = 0; s < spalten.Count; s++)
            {
                if (!spalten[s].Summe) continue;
                // Example: column 3 gives "C", and with 3 rows the formula becomes
                // SUBTOTAL(109,C5:C7).
                var buchstabe = blatt.Column(s + 1).ColumnLetter();
                // SUBTOTAL(109) summiert nur die sichtbaren Zeilen – beim AutoFilter also
                // nur die gefilterten
                blatt.Cell(zeile, s + 1).FormulaA1 = $"SUBTOTAL(109,{buchstabe}5:{buchstabe}{letzteZeile})";
                // Sum cells without their own format fall back to the amount format.
                blatt.Cell(zeile, s + 1).Style.NumberFormat.Format = spalten[s].Format ?? Betrag;
            }
            var summenzeile = blatt.Range(zeile, 1, zeile, spalten.Count);
            summenzeile.Style.Font.Bold = true;
            summenzeile.Style.Border.TopBorder = XLBorderStyleValues.Thin;
        }

        // Freezing rows 1–4 keeps the title and the header visible while scrolling.
        blatt.SheetView.FreezeRows(4);
        // Widths are measured from the header up to row 504 at most, so only the first 500 data
        // rows count; with 1000 rows, rows 4–504 are measured.
        blatt.Columns(1, spalten.Count).AdjustToContents(4, System.Math.Min(letzteZeile, 504));
        // Zu breit gewordene Spalten (ein langer Text in einer Zelle) auf 60 begrenzen
        foreach (var spalte in blatt.Columns(1, spalten.Count))
        {
            if (spalte.Width > 60) spalte.Width = 60;
        }
        return blatt;
    }

    /// <summary>Wandelt einen Wert in den passenden Zellwert; Wahrheitswerte werden zu
    /// „ja" oder leer, Unbekanntes zu Text.</summary>
    private static XLCellValue Wert(object? wert) => wert switch
    {
        null => Blank.Value,
        string t => t,
        decimal d => d,
        double d => d,
        int i => i,
        long l => l,
        DateTime d => d,
        bool b => b ? "ja" : "",
        _ => wert.ToString() ?? ""
    };

    private static string Dateiname(string vorschlag)
    {
        // Each invalid character is replaced by an underscore, then ".xlsx" is appended.
        foreach (var c in Path.GetInvalidFileNameChars()) vorschlag = vorschlag.Replace(c, '_');
        return vorschlag + ".xlsx";
    }

    private static string Blattname(string titel)
    {
        // Characters that Excel does not allow in sheet names become spaces, and the name is cut
        // to Excel's limit of 31 characters.
        foreach (var c in ":\\/?*[]") titel = titel.Replace(c, ' ');
        return titel.Length <= 31 ? titel : titel[..31];
    }
}
