/*
 * Adds two things to the document view model: editing of the position list (delete, move up, move
 * down) and output of the document as a PDF, an e-mail, a ZUGFeRD file or an XRechnung file. Most
 * output commands go through PdfErzeugenAsync. It saves pending changes, loads company and
 * e-invoice data through DruckdatenLadenAsync, writes the PDF and, for XRechnung recipients, also
 * the XML. The commands then open, mail, copy or reveal the resulting file. After mailing, an
 * invoice can be marked as printed, which locks it and reloads it from the database.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.App.Services;
using NorbeVio.App.Views;
using NorbeVio.Data;
using NorbeVio.Domain;
using NorbeVio.Druck;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.App.ViewModels;

/// <summary>Beleg-Erfassung mit Positionen.</summary>
public partial class BelegViewModel : SeiteViewModel
{
    /// <summary>
    /// Removes the selected position and selects its neighbour. Example: deleting index 2 of three
    /// positions leaves two, Math.Min(2, 1) gives 1, so the new last position is selected.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HatPosition))]
    private void PositionLoeschen()
    {
        // Locked documents or an empty selection leave the list unchanged.
        if (Gesperrt || GewaehltePosition is not { } p) return;
        var index = Positionen.IndexOf(p);
        Positionen.Remove(p);
        GewaehltePosition = Positionen.Count == 0 ? null : Positionen[Math.Min(index, Positionen.Count - 1)];
        // Notifies the view model that the positions changed.
        PositionGeaendert();
    }

    [RelayCommand(CanExecute = nameof(HatPosition))]
    private void NachOben() => Verschieben(-1);

    [RelayCommand(CanExecute = nameof(HatPosition))]
    private void NachUnten() => Verschieben(1);

    /// <summary>
    /// Moves the selected position one step. A richtung of -1 means up and +1 means down; moving
    /// past either end does nothing.
    /// </summary>
    private void Verschieben(int richtung)
    {
        if (Gesperrt || GewaehltePosition is not { } p) return;
        var index = Positionen.IndexOf(p);
        var ziel = index + richtung;
        // Example: the first position (index 0) moved up gives ziel -1, so the method returns
        // without changing anything.
        if (ziel < 0 || ziel >= Positionen.Count) return;
        Positionen.Move(index, ziel);
        // Sets the moved position as selected again after the Move.
        GewaehltePosition = p;
        PositionGeaendert();
    }

    /// <summary>
    /// True only when there are unsaved changes and the document is not locked.
    /// </summary>
    private bool KannSpeichern() => Geaendert && !Gesperrt;

    /// <summary>Zeigt eine Vorschau: das PDF erzeugen und im Standardprogramm öffnen.</summary>
    [RelayCommand]
    private async Task VorschauAsync()
    {
        try
        {
            // A null result means saving was cancelled, so nothing is opened.
            if (await PdfErzeugenAsync() is not ({ } datei, _, _, _)) return;
            // UseShellExecute lets the operating system open the PDF with its associated program.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(datei) { UseShellExecute = true });
            Protokoll.Schreibe("Vorschau: " + datei);
        }
        catch (IOException ex)
        {
            // An IOException typically comes from writing over a PDF that is still open elsewhere,
            // hence the dedicated message.
            Dialoge.Fehler("Das PDF konnte nicht gespeichert werden – ist es vielleicht noch geöffnet?\n\n" + ex.Message, "Fehler");
        }
        catch (Exception ex)
        {
            Dialoge.Fehler("Vorschau fehlgeschlagen.\n\n" + Dialoge.Meldung(ex), "Fehler");
        }
    }

    /// <summary>Erzeugt das PDF und öffnet einen Mailentwurf mit Betreff, Text und den Rechnungsempfängern.</summary>
    [RelayCommand]
    private async Task MailenAsync()
    {
        try
        {
            // Needs the PDF path and the company; xrechnung is null unless the recipient gets an
            // XRechnung.
            if (await PdfErzeugenAsync() is not ({ } datei, { } firma, _, var xrechnung)) return;

            // den Kunden und einen evtl. Ansprechpartner für den Empfänger/Briefanrede holen
            Ansprechpartner? ansprechpartner = null;
            Adresse? adresse;
            await using (var db = _main.Sitzung.Db())
            {
                // Invoices go to the billing address when one is set; all other documents use the
                // main address.
                var adrNr = IstRechnung ? Beleg.RechnungAdrNr ?? Beleg.AdrNr : Beleg.AdrNr;
                adresse = await db.Adressen.AsNoTracking().FirstOrDefaultAsync(a => a.AdrNr == adrNr);
                if (Beleg.AnsprechpartnerNr is { } apNr)
                    ansprechpartner = await db.Ansprechpartner.AsNoTracking().FirstOrDefaultAsync(a => a.Id == apNr);
            }

            var titel = Texte.Belegtitel(Beleg);
            // An empty recipient is passed on when the template finds none, so the draft still
            // opens.
            var an = MailVorlage.Empfaenger(Beleg.Belegart, adresse, ansprechpartner) ?? "";
            // Fills the company's subject template; the literal text is the built-in template
            // passed alongside it.
            var betreff = MailVorlage.Fuellen(firma.MailBetreff,
                "{Belegart} Nr. {Nr} vom {Datum}", Beleg, firma, titel, ansprechpartner?.Briefanrede);
            var text = MailVorlage.Fuellen(firma.MailText,
                "{Anrede}\n\nanbei erhalten Sie {unsere Belegart} Nr. {Nr} vom {Datum} als PDF.\n\nMit freundlichen Grüßen\n{Firma}",
                Beleg, firma, titel, ansprechpartner?.Briefanrede);

            // Anlagen: die erzeugte XRechnung + die AGB (auf Wunsch) + die Anhang-Zuordnungen
            var anhaenge = new List<string>();
            // OfType<string> drops the null entries, so no XRechnung and no AGB file simply mean
            // fewer attachments.
            anhaenge.AddRange(new[] { xrechnung, Beleg.AgbVersand == AgbVersand.MailAnhang ? AgbDatei(firma) : null }
                .OfType<string>());
            anhaenge.AddRange(AnhaengeFuerMail());
            // The generated PDF is passed as its own argument, separate from the extra
            // attachments.
            var mail = new MailEntwurf(an, betreff, text, datei, anhaenge.AsReadOnly());
            // With Outlook the draft opens outside the program and the document is offered for
            // marking right away. The built-in dialog offers marking only when it returns true.
            if (firma.MailVersand == MailVersandArt.Outlook)
            {
                MailVersand.OutlookOeffnen(mail);
                Protokoll.Schreibe("Outlook-Mail geöffnet für " + mail.An + ": " + datei);
                await AlsGedrucktKennzeichnenAsync("versendet");
            }
            else if (new MailDialog(firma, mail) { Owner = System.Windows.Application.Current.MainWindow }.ShowDialog() == true)
                await AlsGedrucktKennzeichnenAsync("versendet");
        }
        catch (IOException ex)
        {
            Dialoge.Fehler("Das PDF konnte nicht gespeichert werden – ist es vielleicht noch geöffnet?\n\n" + ex.Message, "Fehler");
        }
        catch (InvalidOperationException ex)
        {
            // An InvalidOperationException is shown as information rather than as an error.
            Dialoge.Info(ex.Message, "NorbeVio");
        }
        catch (Exception ex)
        {
            Dialoge.Fehler("E-Mail konnte nicht erstellt werden.\n\n" + Dialoge.Meldung(ex), "Fehler");
        }
    }

    /// <summary>Sichert vorher ggf. das Dokument, lädt die Druckdaten und erzeugt das PDF – Vorschau, Mailen und E-Rechnung nutzen es gemeinsam. Liefert Dateipfad, Firma, Druckdaten und XRechnung-Datei, sonst null.</summary>
    private async Task<(string Datei, Firma Firma, BelegDruckDaten Daten, string? XRechnung)?> PdfErzeugenAsync()
    {
        // Unsaved changes are saved first so the PDF matches the stored document. If Geaendert is
        // still set afterwards, the save was cancelled and the caller gets null.
        if (Geaendert && !Gesperrt)
        {
            await SpeichernAsync();
            if (Geaendert) return null;  // Speichern abgebrochen
        }

        var (firma, vorlage, eRechnung, formulare) = await DruckdatenLadenAsync();
        // Keeps the loaded forms in the field for use outside this method.
        _formulare = formulare;
        // A missing letterhead file only produces a warning; the PDF is still created without it.
        if (!string.IsNullOrWhiteSpace(firma.BriefpapierPfad) && Formulardruck.FirmenBriefpapier(firma) is null)
            Dialoge.Info("Das Briefpapier aus dem Firmenstamm wurde nicht gefunden:\n" + firma.BriefpapierPfad +
                "\n\nDer Beleg wird ohne Briefpapier erzeugt.", "NorbeVio");
        // das PDF liegt im PDF-Ordner aus dem Firmenstamm – existiert der nicht, in den Dokumenten
        var ordner = !string.IsNullOrWhiteSpace(firma.PdfPfad) && Directory.Exists(firma.PdfPfad)
            ? firma.PdfPfad
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                "NorbeVio", "PDF");
        // The file name comes from the document, so a second output of the same document
        // overwrites the earlier PDF.
        var datei = Path.Combine(ordner, BelegPdf.Dateiname(Beleg));
        var demo = _main.Lizenz.IstDemo;
        BelegDruckDaten daten;
        // The database context lives only while the down-payment context is queried and is
        // disposed before the PDF is written.
        await using (var db = _main.Sitzung.Db())  // nur kurz für die Nachfrage nach den Abschlagsrechnungen
        {
            var abschlag = await new BelegService(db).AbschlagKontextAsync(Beleg);
            // The AGB are placed on the document only when the document asks for them to be
            // included; for e-mail attachments, MailenAsync adds them separately.
            daten = new BelegDruckDaten(Beleg, firma, vorlage, true, formular: formulare.Pdf, demo, abschlag,
                kunde: Kunde, agbDatei: Beleg.AgbVersand == AgbVersand.AnBeleg ? AgbDatei(firma) : null);
        }
        // Clearing eRechnung in the demo removes the embedded e-invoice and also prevents the
        // XRechnung file further down.
        if (demo) eRechnung = null;  // in der Demo keine E-Rechnung
        BelegPdf.Speichern(daten, datei, eRechnung);
        // Hinweise des Formulars ins Protokoll
        if (formulare.Pdf is { Hinweise: var hinweise and not null } && hinweise.Count > 0)
            Protokoll.Schreibe($"Formular {Beleg.Belegart} {Beleg.BelegNr}: " + string.Join(" | ", hinweise));

        // Writes the XML only when e-invoice data exists and the buyer is an XRechnung recipient.
        var xrechnung = eRechnung is not null && ERechnung.IstXRechnung(eRechnung) ? XRechnungSpeichern(eRechnung, firma, datei) : null;
        return (datei, firma, daten, xrechnung);
    }

    /// <summary>Die PDF-Datei der AGB aus dem Firmenstamm, wenn sie für diese Belegart gilt und vorhanden ist.</summary>
    private static string? AgbDatei(Firma firma, Beleg beleg)
    {
        // Delivery notes and purchase credit notes never carry AGB.
        if (string.IsNullOrWhiteSpace(firma.AgbPfad) || beleg.Belegart is Belegart.Lieferschein or Belegart.GutschriftEinkauf)
            return null;
        if (File.Exists(firma.AgbPfad)) return firma.AgbPfad;
        Dialoge.Info("Die AGB aus dem Firmenstamm wurden nicht gefunden:\n" + firma.AgbPfad + "\n\nDer Beleg geht ohne AGB.", "AGB");
        return null;
    }
    private string? AgbDatei(Firma firma) => AgbDatei(firma, Beleg);

    /// <summary>Firma, Zahlungskonditionstext, E-Rechnungs-Daten (nur bei Rechnungen) und die Formulare des Belegs.</summary>
    private async Task<(Firma Firma, string Vorlage, ERechnungDaten? ERechnung, BelegFormulare Formulare)> DruckdatenLadenAsync()
    {
        await using var db = _main.Sitzung.Db();
        // If there is no company row, an empty Firma is used so output can still go ahead.
        var firma = await db.Firma.AsNoTracking().FirstOrDefaultAsync() ?? new Firma();
        var vorlage = await db.Zahlungskonditionen.Where(z => z.Nr == Beleg.ZahlungskonditionNr).Select(z => z.Text).FirstOrDefaultAsync();
        var formulare = await Formulardruck.LadenAsync(db, Beleg, firma, vorlage);
        // Documents that are not invoices get no e-invoice data, and the additional queries below
        // are skipped.
        if (!ERechnung.IstRechnung(Beleg.Belegart))
            return (firma, vorlage, null, formulare);
        var banken = await db.FirmaBanken.AsNoTracking().OrderBy(b => b.Reihenfolge).ToListAsync();
        // The buyer is the billing address when one is set, otherwise the main address, matching
        // MailenAsync.
        var adrNr = Beleg.RechnungAdrNr ?? Beleg.AdrNr;
        var kaeufer = await db.Adressen.AsNoTracking().FirstOrDefaultAsync(a => a.AdrNr == adrNr);
        // Maps each unit number to its UNECE code for the e-invoice lines.
        var einheiten = await db.Mengeneinheiten.AsNoTracking().ToDictionaryAsync(m => m.Nr, m => m.UneceCode);
        return (firma, vorlage, new ERechnungDaten(Beleg, firma, banken, kaeufer, einheiten, vorlage, _vorgaenger), formulare);
    }

    /// <summary>Erzeugt die XRechnung-XML und speichert sie im ZUGFeRD-Ordner bzw. neben dem PDF; liefert den Dateipfad.</summary>
    private static string XRechnungSpeichern(ERechnungDaten e, Firma firma, string pdf)
    {
        // The XML goes to the ZUGFeRD folder when it is set and exists, otherwise next to the PDF.
        var ordner = !string.IsNullOrWhiteSpace(firma.ZugferdPfad) && Directory.Exists(firma.ZugferdPfad)
            ? firma.ZugferdPfad
            : Path.GetDirectoryName(pdf)!;
        // Example: a PDF named "Rechnung 1001.pdf" gives "Rechnung 1001.xrechnung.xml".
        var datei = Path.Combine(ordner, Path.GetFileNameWithoutExtension(pdf) + ".xrechnung.xml");
        // WriteAllBytes replaces an existing file with the same name.
        File.WriteAllBytes(datei, ERechnung.Xml(e, xrechnung: true));
        Protokoll.Schreibe("XRechnung: " + datei);
        return datei;
    }

    /// <summary>Prüft den geöffneten Rechnungsbeleg als E-Rechnung und setzt Art und Hinweise (ohne PDF/Datei).</summary>
    private async Task ERechnungPruefenAsync()
    {
        // New, unsaved documents and non-invoices are not checked, and their displayed results are
        // cleared.
        if (!ERechnung.IstRechnung(Beleg.Belegart) || IstNeu)
        {
            ERechnungHinweise = ""; ERechnungArt = "";
            return;
        }
        try
        {
            // Uses only the e-invoice data; no PDF or XML file is written here.
            var (_, _, daten, _) = await DruckdatenLadenAsync();
            if (daten is null) return;
            ERechnungArt = ERechnung.IstXRechnung(daten)
                ? $"XRechnung (Leitweg-ID {daten.Kaeufer!.LeitwegId}) + ZUGFeRD im PDF"
                : "ZUGFeRD EN 16931 – im PDF eingebettet";
            ERechnungHinweise = string.Join("\n", ERechnung.Pruefen(daten).Select(h => "• " + h));
        }
        catch (Exception ex)
        {
            // Errors are only logged, so a failed check never interrupts the user with a dialog.
            Protokoll.Schreibe("E-Rechnung prüfen: " + ex.Message);
        }
    }

    /// <summary>ZUGFeRD-Rechnung: erzeugt das PDF, legt es ggf. in den ZUGFeRD-Ordner und zeigt es im Explorer.</summary>
    [RelayCommand]
    private async Task ZugferdErzeugenAsync()
    {
        // The demo shows a notice and stops before any file is written.
        if (DemoOhneERechnung()) return;
        try
        {
            if (await PdfErzeugenAsync() is not ({ } pdf, { } firma, _, _)) return;
            // in den ZUGFeRD-Ordner kopieren, wenn er eingetragen ist und vom PDF-Ordner abweicht
            var ziel = pdf;
            // Compares full paths case-insensitively with the trailing backslash trimmed. Example:
            // a ZUGFeRD folder "C:\PDF\" and a PDF in "C:\PDF" count as the same folder, so no
            // copy is made.
            if (!string.IsNullOrWhiteSpace(firma.ZugferdPfad) && Directory.Exists(firma.ZugferdPfad)
                && !string.Equals(Path.GetFullPath(firma.ZugferdPfad).TrimEnd('\\'), Path.GetDirectoryName(Path.GetFullPath(pdf)), StringComparison.OrdinalIgnoreCase))
            {
                ziel = Path.Combine(firma.ZugferdPfad, Path.GetFileName(pdf));
                // An earlier copy in the ZUGFeRD folder is overwritten.
                File.Copy(pdf, ziel, overwrite: true);
            }
            Protokoll.Schreibe("ZUGFeRD-Rechnung: " + ziel);
            // The /select argument opens Explorer with the file highlighted.
            System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{ziel}\"");
        }
        catch (IOException ex)
        {
            Dialoge.Fehler("Das PDF konnte nicht gespeichert werden – ist es vielleicht noch geöffnet?\n\n" + ex.Message, "Fehler");
        }
        catch (Exception ex)
        {
            Dialoge.Fehler("ZUGFeRD-Rechnung konnte nicht erzeugt werden.\n\n" + Dialoge.Meldung(ex), "Fehler");
        }
    }

    /// <summary>Prüft E-Rechnung und Beleg-PDF mit dem Validator (bei Bedarf wird das Zusatzpaket installiert) und zeigt das Ergebnis.</summary>
    [RelayCommand]
    private async Task ERechnungValidierenAsync()
    {
        if (DemoOhneERechnung()) return;
        // Uses an installed validator, or otherwise asks to install the add-on package; null means
        // there is none, so the check stops.
        var validator = ERechnungValidator.OrdnerSuchen() ?? ERechnungZusatzpaket.NachfragenUndInstallieren();
        if (validator is null) return;
        // Same save rule as PdfErzeugenAsync: a cancelled save stops the check.
        if (Geaendert && !Gesperrt)
        {
            await SpeichernAsync();
            if (Geaendert) return;
        }
        try
        {
            Mouse.OverrideCursor = Cursors.Wait;
            var (firma, vorlage, eRechnung, formulare) = await DruckdatenLadenAsync();
            // Non-invoices have no e-invoice data; the finally block still resets the cursor.
            if (eRechnung is null) return;
            BelegDruckDaten daten;
            await using (var db = _main.Sitzung.Db())
            {
                var abschlag = await new BelegService(db).AbschlagKontextAsync(Beleg);
                // Builds the check PDF without the demo flag and without AGB; only the e-invoice
                // content matters here.
                daten = new BelegDruckDaten(Beleg, firma, vorlage, true, formular: formulare.Pdf, false, abschlag, Kunde, null);
            }
            // A per-run folder in the temp directory, named with the document number and a
            // timestamp to the second, keeps separate checks from overwriting each other.
            var arbeit = Path.Combine(Path.GetTempPath(), "NorbeVio", "E-Rechnung-Pruefung",
                $"{Beleg.BelegNr}-{DateTime.Now:yyyyMMdd-HHmmss}");
            Directory.CreateDirectory(arbeit);
            var pdf = Path.Combine(arbeit, BelegPdf.Dateiname(Beleg));
            BelegPdf.Speichern(daten, pdf, eRechnung);
            var xrechnung = ERechnung.IstXRechnung(eRechnung);
            var xml = ERechnung.Xml(eRechnung, xrechnung);
            // Runs the validator off the UI thread so the window stays responsive.
            var ergebnis = await Task.Run(() => ERechnungValidator.PruefenAsync(validator, xml, pdf, arbeit));
            Protokoll.Schreibe($"E-Rechnung geprüft {Texte.Belegtitel(Beleg)} {Beleg.BelegNr}: {(ergebnis.Gueltig ? "gültig" : "FEHLER")} ({ergebnis.Meldungen.Count} Meldungen)");
            // Resets the wait cursor before the modal result dialog opens.
            Mouse.OverrideCursor = null;
            new ERechnungPruefungDialog($"{Texte.Belegtitel(Beleg)} {Beleg.BelegNr}", xrechnung, ergebnis,
                ERechnungValidator.PaketInfo(validator)) { Owner = System.Windows.Application.Current.MainWindow }.ShowDialog();
        }
        catch (Exception ex)
        {
            Mouse.OverrideCursor = null;
            Dialoge.Fehler("Die E-Rechnung konnte nicht geprüft werden.\n\n" + Dialoge.Meldung(ex), "Fehler");
        }
        finally { Mouse.OverrideCursor = null; }
    }

    /// <summary>In der Demoversion gibt es keine E-Rechnung: zeigt einen Hinweis und liefert true.</summary>
    private bool DemoOhneERechnung()
    {
        // Full licences return false right away; only the demo shows the notice.
        if (!_main.Lizenz.IstDemo) return false;
        Dialoge.Info("In der Demoversion werden keine E-Rechnungen (ZUGFeRD/XRechnung) erzeugt.\n\nBitte unter Einstellungen → Lizenz die Lizenz eintragen.", "Demoversion");
        return true;
    }

    /// <summary>
    /// Writes the XRechnung XML even for buyers who are not XRechnung recipients, then shows the
    /// file in Explorer.
    /// </summary>
    [RelayCommand]
    private async Task XRechnungErzeugenAsync()
    {
        if (DemoOhneERechnung()) return;
        try
        {
            // das PDF erzeugen; bei XRechnung-Empfängern liefert das bereits die XML-Datei
            if (await PdfErzeugenAsync() is not ({ } pdf, { } firma, _, var xrechnung))
                return;
            // If PdfErzeugenAsync wrote no XML, the e-invoice data is loaded again and the XML is
            // written anyway. Non-invoices have no data, so the result stays null.
            xrechnung ??= (await DruckdatenLadenAsync()).ERechnung is { } e ? XRechnungSpeichern(e, firma, pdf) : null;
            if (xrechnung is null) return;
            System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{xrechnung}\"");
        }
        catch (Exception ex)
        {
            Dialoge.Fehler("XRechnung konnte nicht erzeugt werden.\n\n" + Dialoge.Meldung(ex), "Fehler");
        }
    }

    /// <summary>Markiert die Rechnung nach Rückfrage als gedruckt/versendet (danach gesperrt) und lädt sie neu.</summary>
    private async Task AlsGedrucktKennzeichnenAsync(string wie)
    {
        // Only invoices that are not yet marked are affected.
        if (!IstRechnung || Beleg.Gedruckt) return;
        // Marking can't be undone, so the user must confirm first.
        if (!Dialoge.VerwerfenFrage($"{Texte.Belegtitel(Beleg)} {Beleg.BelegNr} als {wie} kennzeichnen?\n\n"
               + "Danach kann sie nicht mehr geändert werden (Korrektur nur per Gutschrift oder Kopie)."))
            return;
        await using var db = _main.Sitzung.Db();
        // ExecuteUpdateAsync writes directly to the database without updating the Beleg held in
        // memory.
        await db.Belege.Where(b => b.Id == Beleg.Id).ExecuteUpdateAsync(s => s.SetProperty(b => b.Gedruckt, true));
        // Keeps the id, clears the document and reloads it, so the view shows the marked, locked
        // state from the database.
        _id = Beleg.Id;
        Beleg = new();
        await LadenAsync();
    }
}
