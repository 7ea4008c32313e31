using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using NorbeVio.App.ViewModels;
using NorbeVio.Data;
using NorbeVio.Domain;
using NorbeVio.Druck;
using NorbeVio.Druck.Vorlagen;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.App.Services;

// Die Vorschau eines Belegformulars. Rendert einen bereits vorhandenen Beleg aus der Datenbank, also
// die Vorlage zur Art und einen Beleg
// dieser Art. Sie schreibt nichts zurück: der Beleg ist nicht gesperrt, der Status wird nicht
// gesetzt, es entsteht kein Eintrag im Archiv und keine Änderung im Änderungsverlauf.
public static class FormularVorschau
{
    // Gibt eine Meldung zurück, oder null, wenn es keinen Beleg zur Art gibt oder die Vorschau scheitert.
    public static async Task<string?> ZeigenAsync(Sitzung sitzung, bool demo, Belegart art,
        int? adrNr, string name,
        Func<FakturaDbContext, Beleg, Firma, string, Task<FormularDruck?>> erzeugen)
    {
        try
        {
            Mouse.OverrideCursor = Cursors.Wait;
            await using var db = sitzung.Db();
            // Read without tracking, because the preview never writes back.
            var belege = db.Belege.AsNoTracking().Where(b => b.Belegart == art);
            // Bevorzugt einen Beleg der gewählten Adresse, wenn es einen gibt.
            var id = await belege.Where(b => adrNr == null || b.AdrNr == adrNr)
                         .OrderByDescending(b => b.Belegdatum).ThenByDescending(b => b.BelegNr).Select(b => (int?)b.Id)
                         .FirstOrDefaultAsync()
                     ?? await belege.OrderByDescending(b => b.Belegdatum).ThenByDescending(b => b.BelegNr).Select(b => (int?)b.Id)
                         .FirstOrDefaultAsync();
            // This is reached only when there is no document of this type at all, since the second
            // query already ignores the address.
            if (id == null)
            {
                Dialoge.Info("Für die Vorschau gibt es noch keinen Beleg der Art „"
                    + Texte.Belegart(art) + "“.", "NorbeVio");
                return null;
            }
            var beleg = await new BelegService(db).LadenAsync(id.Value);
            // Without a company record an empty one is used, so the placeholders stay blank and no
            // exception is thrown.
            var firma = await db.Firma.AsNoTracking().FirstOrDefaultAsync() ?? new Firma();
            // The payment-terms text is null when no matching record exists.
            var zahlungsVorlage = await db.Zahlungskonditionen.Where(z => z.Nr == beleg.ZahlungskonditionNr)
                .Select(z => z.Text).FirstOrDefaultAsync();
            // A null result means the template cannot be read. The user sees a dialog and null is
            // returned.
            var druck = await erzeugen(db, beleg, firma, zahlungsVorlage);
            if (druck == null) { Dialoge.Info("Das Formular kann nicht gelesen werden.", "NorbeVio"); return null; }

            // Kein Ausdruck, nur die Datei im Vorschau-Ordner unter Temp. Geöffnet wird sie mit dem
            // für PDF eingerichteten Programm.
            var ordner = Path.Combine(Path.GetTempPath(), "NorbeVio");
            // The folder is created if missing; an existing folder is not an error.
            Directory.CreateDirectory(ordner);
            // The time in seconds keeps repeated previews from overwriting a file the PDF viewer
            // may still have open. Two previews in the same second share a name.
            var datei = Path.Combine(ordner, $"Formularvorschau {Dateiname(name)} {DateTime.Now:HHmmss}.pdf");
            // Ohne Abschlagsrechnungen zum Beleg kein Kontext: der Saldo und die Spalten „Früher"
            // blieben leer.
            var kontext = await new BelegService(db).AbschlagKontextAsync(beleg);
            BelegPdf.Speichern(new BelegDruckDaten(beleg, firma, zahlungsVorlage, true, druck, demo, kontext), datei);
            if (druck.Hinweise.Count > 0)
                Protokoll.Schreibe("Formularvorschau " + name + ": " + string.Join(" | ", druck.Hinweise));
            // UseShellExecute is required to open a document through its associated program
            // instead of starting it as an executable.
            Process.Start(new ProcessStartInfo(datei) { UseShellExecute = true });
            var meldung = $"Vorschau mit {Texte.Belegart(art)} {beleg.BelegNr} vom {beleg.Belegdatum:dd.MM.yyyy}.";
            // The message shows at most the first hint; the full list is in the log.
            return druck.Hinweise.Count > 0
                ? meldung + $" {druck.Hinweise.Count} Hinweise im Protokoll (z. B. {druck.Hinweise[0]})."
                : meldung;
        }
        catch (Exception ex) { Dialoge.Fehler("Vorschau fehlgeschlagen.\n\n" + Dialoge.Meldung(ex), "Fehler"); return null; }
        finally { Mouse.OverrideCursor = null; }
    }

    // Ohne die für Dateinamen unzulässigen Zeichen.
    private static string Dateiname(string s) =>
        new(s.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
}
