/*
 * Lets the user pick the e-invoice checking add-on as a zip file and passes it to
 * ERechnungValidator.Installieren, returning the target folder or null on cancel or failure.
 * NachfragenUndInstallieren asks for consent first and only then calls Installieren.
 */
using System.Windows.Input;
using NorbeVio.Druck;
using Microsoft.Win32;

namespace NorbeVio.App.Services;

/// <summary>
/// Installation des Zusatzpakets „E-Rechnung prüfen“.
/// </summary>
public static class ERechnungZusatzpaket
{
    /// <summary>
    /// Used both as the file name preselected in the dialog and in the question text.
    /// </summary>
    public const string Dateiname = "RENDABEX-Faktura2-ERechnung-Pruefung.zip";

    /// <summary>Datei wählen und installieren → der Zielordner, oder <c>null</c> bei Abbruch.</summary>
    public static string? Installieren()
    {
        OpenFileDialog dialog = new()
        {
            Title = "Zusatzpaket „E-Rechnung prüfen“ auswählen",
            Filter = "Zusatzpaket (*.zip)|*.zip",
            FileName = Dateiname,
        };
        // ShowDialog returns bool?, so a closed dialog (null) counts as a cancel, just like false.
        if (dialog.ShowDialog() != true)
            return null;
        try
        {
            // The wait cursor stays until finally resets it, whether the install succeeds or
            // throws.
            Mouse.OverrideCursor = Cursors.Wait;
            string ziel = ERechnungValidator.Installieren(dialog.FileName);
            Protokoll.Schreibe($"Zusatzpaket E-Rechnung prüfen installiert: {dialog.FileName} → {ziel}");
            return ziel;
        }
        catch (Exception ex)
        {
            // Reset before the error dialog so it does not appear under the wait cursor; the reset
            // in finally then does nothing more.
            Mouse.OverrideCursor = null;
            Dialoge.Fehler(
                $"Das Zusatzpaket konnte nicht installiert werden.\n\n{Dialoge.Meldung(ex)}",
                "Fehler");
            return null;
        }
        finally
        {
            Mouse.OverrideCursor = null;
        }
    }

    /// <summary>
    /// Fragt, ob jetzt installiert werden soll, und installiert danach.
    /// </summary>
    public static string? NachfragenUndInstallieren()
    {
        if (!Dialoge.Frage(
                "Für die Prüfung wird das Zusatzpaket „E-Rechnung prüfen“ benötigt (Java, KoSIT-Validator, " +
                $"Mustang). Es ist auf diesem Rechner noch nicht installiert.\n\nJetzt installieren? " +
                $"Wählen Sie dazu im nächsten Schritt die Datei {Dateiname} (erhalten Sie von RENDABEX). " +
                "Administratorrechte sind nicht nötig.",
                "E-Rechnung prüfen"))
        {
            // Declining returns null, the same as cancelling the file dialog, so callers cannot
            // tell the two apart.
            return null;
        }
        return Installieren();
    }
}
