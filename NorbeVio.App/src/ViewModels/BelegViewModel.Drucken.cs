/*
 * Adds the print command to the document view model. Pending changes are saved first, then company
 * and form data are loaded and the print dialog is shown. The chosen settings are remembered and
 * the PDF is generated, then re-rendered into a temporary copy when a form background or printing
 * without letterhead is needed. After printing, the temporary copy is deleted, the print is logged
 * and the document is marked as printed. Failures are reported through dialogs.
 */
using System.IO;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.App.Services;
using NorbeVio.App.Views;
using NorbeVio.Domain;
using NorbeVio.Druck;

namespace NorbeVio.App.ViewModels;

public partial class BelegViewModel : SeiteViewModel
{
    /// <summary>Speichert ungesicherte Änderungen, fragt nach dem Drucker und druckt den Beleg als PDF.</summary>
    [RelayCommand]
    private async Task DruckenAsync()
    {
        // Locked documents are not saved. If saving leaves the change flag set, printing stops so
        // that no stale state is printed.
        if (Geaendert && !Gesperrt)
        {
            await SpeichernAsync();
            if (Geaendert) return;
        }

        try
        {
            var belegart = Beleg.Belegart;
            var titel = $"{Texte.Belegtitel(Beleg)} {Beleg.BelegNr} drucken";
            var (firma, _, _, formulare) = await DruckdatenLadenAsync();
            // Letterhead availability comes from the configured form paper if there is one,
            // otherwise from the company's letterhead.
            var brief = formulare.Papier != null
                ? formulare.Papier.Briefpapier != null
                : Formulardruck.FirmenBriefpapier(firma) != null;
            // Settings are keyed by the document type name. When a form is chosen, the copy count
            // stored back stays the earlier remembered value, or 1, so the form's count does not
            // replace it.
            var einstellung = Drucker.Gemerkt(belegart.ToString());

            var dialog = new DruckDialog(titel, einstellung, brief, formulare.PapierText, formulare.Verfuegbar)
                { Owner = System.Windows.Application.Current.MainWindow };
            if (dialog.ShowDialog() != true || dialog.Ergebnis is not { } auswahl)
                return;

            // Druckeinstellung und Briefpapierwahl merken
            Drucker.Merken(belegart.ToString(), auswahl with
                { Exemplare = dialog.Formular != null ? einstellung?.Exemplare ?? 1 : auswahl.Exemplare });
            if (brief)
                Drucker.BriefpapierMerken(auswahl.Drucker, auswahl.MitBriefpapier);

            // PDF erzeugen
            if (await PdfErzeugenAsync() is not { } pdf || pdf.Item1 is not { } pfad || pdf.Item3 is not { } daten)
                return;
            // Without a re-render, the generated PDF itself is printed.
            var zuDrucken = pfad;

            // Mit Formular das PDF mit dessen Hintergrund neu erzeugen
            var seite = dialog.Formular != null ? _formulare?.Einzeln(dialog.Formular) : _formulare?.Papier;
            if (seite != null)
            {
                // The copy lands in the temp folder under a prefixed name, e.g. "R-1001.pdf"
                // becomes "NorbeVio-Druck-R-1001.pdf", and the original file stays untouched.
                zuDrucken = Path.Combine(Path.GetTempPath(), "NorbeVio-Druck-" + Path.GetFileName(pfad));
                BelegPdf.Speichern(daten with { Formulare = seite, MitBriefpapier = auswahl.MitBriefpapier }, zuDrucken);
            }
            // Ohne Briefpapier das PDF ohne Hintergrund neu erzeugen
            else if (!auswahl.MitBriefpapier && brief)
            {
                zuDrucken = Path.Combine(Path.GetTempPath(), "NorbeVio-Druck-" + Path.GetFileName(pfad));
                BelegPdf.Speichern(daten with { MitBriefpapier = false }, zuDrucken);
            }

            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // The print job is named after the original file without its extension.
                await Drucker.DruckenAsync(zuDrucken, auswahl.Drucker, auswahl.Exemplare,
                    Path.GetFileNameWithoutExtension(pfad));
            }
            finally
            {
                Mouse.OverrideCursor = null;
                // Only temporary copies are deleted. A failed delete is ignored so it cannot hide
                // the print outcome.
                if (zuDrucken != pfad)
                    try { File.Delete(zuDrucken); } catch (IOException) { }
            }
            Protokoll.Schreibe($"Gedruckt auf {auswahl.Drucker} ({auswahl.Exemplare}x, "
                + $"{(seite == null ? "" : "Formular " + (dialog.Formular ?? "Standard") + ", ")}"
                + $"Briefpapier {(brief && auswahl.MitBriefpapier ? "ja" : "nein")}): {pfad}");

            // Reached only after printing and logging completed without an exception.
            await AlsGedrucktKennzeichnenAsync("gedruckt");
        }
        catch (IOException ex)
        {
            // This also covers failures while writing the temporary copy.
            Dialoge.Fehler("Das PDF konnte nicht gespeichert werden – ist es vielleicht noch geöffnet?\n\n" + ex.Message, "Fehler");
        }
        catch (InvalidOperationException ex)
        {
            Dialoge.Info(ex.Message, "NorbeVio");
        }
        catch (Exception ex)
        {
            Dialoge.Fehler("Drucken fehlgeschlagen.\n\n" + Dialoge.Meldung(ex), "Fehler");
        }
    }
}
