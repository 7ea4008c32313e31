/*
 * Builds Excel exports of the article list and the net price list from exactly the rows the tab
 * currently shows, in screen order and with the same filter. Each export command passes a lambda
 * to ArtikelExport, which sets Laedt while it runs, hands over the visible articles and turns any
 * exception into an error dialog. Columns are ExcelSpalte entries: a header, a value selector and,
 * for numbers and dates, a format string. The list title carries the active search text, and group
 * numbers are resolved against the Warengruppen list loaded by LadenAsync.
 */
using NorbeVio.App.Services;
using NorbeVio.Domain;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.App.ViewModels;

/// <summary>Excel-Exporte der Artikelliste und der Preisliste – mit Filter und Sortierung wie am Bildschirm.</summary>
public partial class ArtikelViewModel
{
    /// <summary>Listentitel, bei aktiver Suche mit dem Suchtext.</summary>
    private string ExportTitel(string liste) => liste + (string.IsNullOrWhiteSpace(Suchtext) ? "" : ", Suche „" + Suchtext + "“");

    /// <summary>Warengruppenbezeichnung zur Nummer, ohne Treffer die Nummer selbst.</summary>
    private string Warengruppe(Artikel a)
    {
        var nr = a.WarengruppeNr;
        // A missing number gives an empty cell, and a number with no matching group is shown as it
        // stands; for example, "07" with no group "07" in the list exports as "07".
        return nr is null ? "" : Warengruppen.FirstOrDefault(w => w.Nr == nr)?.Bezeichnung ?? nr;
    }

    /// <summary>Gemeinsamer Rahmen der Exporte: die sichtbaren Artikel in Bildschirmreihenfolge, Fehler als Meldung.</summary>
    private async Task ArtikelExport(Func<List<Artikel>, Task> export)
    {
        try
        {
            // Laedt is set before the export starts and reset in finally, so the busy state ends
            // even when the export throws.
            Laedt = true;
            await export(SichtbareArtikel());
        }
        catch (Exception ex) { Dialoge.Fehler("Excel-Export fehlgeschlagen.\n\n" + ex.Message, "Fehler"); }
        finally { Laedt = false; }
    }

    /// <summary>
    /// Enumerating the collection view applies its Filter and its current sort order, which keeps
    /// the export identical to the grid.
    /// </summary>
    private List<Artikel> SichtbareArtikel() => Ansicht.Cast<Artikel>().ToList();

    /// <summary>Artikelliste nach Excel exportieren.</summary>
    [RelayCommand]
    private async Task ExportArtikellisteAsync()
        => await ArtikelExport(liste =>
        {
            // Text modules leave MwSt and VK empty, Lagerbestand is filled only with
            // Bestandsfuehrung, and Geändert falls back to ErstelltAm when the article has never
            // been changed.
            ExcelExport.Speichern("Artikel", ExportTitel("Artikel & Textbausteine"), liste,
                new ExcelSpalte<Artikel>("Art.-Nr.", a => a.ArtNr),
                new ExcelSpalte<Artikel>("Kurzname", a => a.Kurzname),
                new ExcelSpalte<Artikel>("Bezeichnung", a => a.Text1),
                new ExcelSpalte<Artikel>("Bezeichnung 2", a => a.Text2),
                new ExcelSpalte<Artikel>("Warengruppe", Warengruppe),
                new ExcelSpalte<Artikel>("Einheit", a => a.Einheit),
                new ExcelSpalte<Artikel>("MwSt %", a => a.IstTextbaustein ? null : a.Steuersatz, "#,##0.00"),
                new ExcelSpalte<Artikel>("EK", a => a.EkPreis, "#,##0.00"),
                new ExcelSpalte<Artikel>("VK (Liste 1)", a => a.IstTextbaustein ? null : a.VkPreis, "#,##0.00"),
                new ExcelSpalte<Artikel>("EAN", a => a.EanCode),
                new ExcelSpalte<Artikel>("Gewicht", a => a.Gewicht, "#,##0.###"),
                new ExcelSpalte<Artikel>("Lagerbestand", a => a.Bestandsfuehrung ? a.Lagerbestand : null, "#,##0.###"),
                new ExcelSpalte<Artikel>("Mindestbestand", a => a.Mindestbestand, "#,##0.###"),
                new ExcelSpalte<Artikel>("Lagerort", a => a.Lagerort),
                new ExcelSpalte<Artikel>("Rabattfähig", a => a.Rabattfaehig),
                new ExcelSpalte<Artikel>("Skontofähig", a => a.Skontofaehig),
                new ExcelSpalte<Artikel>("Textbaustein", a => a.IstTextbaustein),
                new ExcelSpalte<Artikel>("Set", a => a.IstSet),
                new ExcelSpalte<Artikel>("Gesperrt", a => a.Gesperrt),
                new ExcelSpalte<Artikel>("Geändert", a => a.GeaendertAm ?? a.ErstelltAm, "dd.MM.yyyy"));
            return Task.CompletedTask;
        });

    /// <summary>Preisliste nach Excel exportieren; Preislisten ganz ohne Preis fehlen in den Spalten.</summary>
    [RelayCommand]
    private async Task ExportPreislisteAsync()
        => await ArtikelExport(liste =>
        {
            // Text modules are removed before the price columns are decided, so they cannot make a
            // price list column appear.
            liste = liste.Where(a => !a.IstTextbaustein).ToList();
            var spalten = new List<ExcelSpalte<Artikel>>
            {
                new("Art.-Nr.", a => a.ArtNr),
                new("Bezeichnung", a => a.Text1),
                new("Warengruppe", Warengruppe),
                new("Einheit", a => a.Einheit),
                new("MwSt %", a => a.Steuersatz, "#,##0.00"),
                new("EK", a => a.EkPreis, "#,##0.00"),
            };
            // Returns the group-1 price of list l, and a stored price of 0 counts the same as no
            // entry, so both give an empty cell.
            decimal? preis(Artikel a, byte l) => a.Preise
                .FirstOrDefault(p => p.Preisgruppe == 1 && p.Preisliste == l) is { Preis: not 0 } p ? p.Preis : null;
            for (byte l = 1; l <= AnzahlPreislisten; l++)
            {
                // The for variable is shared by all iterations, so without this copy every column
                // lambda would read its final value of 11 when the sheet is written.
                var anzuzeigen = l;
                // A column appears only if at least one remaining article has a nonzero price in
                // that list; with prices only in lists 1 and 3 the sheet gets "VK 1" and "VK 3"
                // after EK.
                if (liste.Any(a => preis(a, anzuzeigen) is not null))
                    spalten.Add(new ExcelSpalte<Artikel>("VK " + l, a => preis(a, anzuzeigen), "#,##0.00"));
            }
            ExcelExport.Speichern("Preisliste", ExportTitel("Preisliste (netto)"), liste, spalten);
            return Task.CompletedTask;
        });
}
