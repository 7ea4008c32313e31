/*
 * Handles saving, converting and copying one document (Beleg), plus its payments, partial-invoice
 * deductions (Abzuege) and clipboard transfer of positions, all working on the shared Beleg entity
 * and the Positionen collection. Saving checks address and positions, recalculates, applies a
 * per-type demo limit, passes the entity and predecessor ids to BelegService, then raises change
 * notifications so derived values redraw. Converting and copying build a new Beleg through
 * BelegService and open it in a fresh BelegViewModel without saving it. Deductions are edited on
 * the in-memory Beleg, while payments are written to the database at once. Each database step
 * opens its own context from the session and disposes it afterwards.
 */
using System.Globalization;
using System.Text.Json;
using System.Text;
using System.Windows;
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.App.Services;
using NorbeVio.Data;
using NorbeVio.Domain;
using NorbeVio.Druck;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// ViewModel für einen einzelnen Beleg.
/// </summary>
public partial class BelegViewModel : SeiteViewModel
{
    // ---------------------------------------------------------------------------------- Speichern

    [RelayCommand(CanExecute = nameof(KannSpeichern))]
    private async Task SpeichernAsync()
    {
        // A save needs either a linked customer number or at least a first name line; otherwise
        // nothing is written.
        if (Beleg.AdrNr is null && string.IsNullOrWhiteSpace(Beleg.Name1))
        {
            Dialoge.Info("Bitte einen Kunden auswählen oder eine Anschrift eingeben.", "NorbeVio");
            return;
        }

        // ArtikelNummerPruefen returns a message for a bad number and null for an acceptable one,
        // so the first flagged, calculated, non-empty row with a message stops the save.
        if (Positionen.FirstOrDefault(p => p.Pruefen && p.IstBerechnet && !IstLeer(p) && ArtikelNummerPruefen(p.ArtikelNummer) is not null)
            is { } ohneArtikel)
        {
            GewaehltePosition = ohneArtikel;
            // The row is selected first so the user sees it; the message counts from 1, so the row
            // at index 2 is reported as "Position 3".
            Dialoge.Info($"Position {Positionen.IndexOf(ohneArtikel) + 1}: {ArtikelNummerPruefen(ohneArtikel.ArtikelNummer)}", "NorbeVio");
            return;
        }

        try
        {
            Neuberechnen();                          // Summen auch ohne vorheriges Berechnen aktuell
            GewichtseinheitenZuordnen();
            // A fresh context per save; await using disposes it when the method leaves, also on
            // the early return or an exception.
            await using var db = _main.Sitzung.Db();

            // Demoversion: je Mandant nur eine begrenzte Zahl an Belegen (nur beim ersten Speichern zählen)
            if (IstNeu && _main.Lizenz.IstDemo &&
                await db.Belege.CountAsync(b => b.Belegart == Beleg.Belegart) >= 20)
            {
                // Returning here leaves Geaendert untouched, so the unsaved input stays in the
                // editor; existing documents are never blocked because IstNeu is checked first.
                Dialoge.Info(
                    $"In der Demoversion sind je Mandant höchstens {20} " +
                        $"{Texte.BelegartMehrzahl(Beleg.Belegart)} möglich.\n\n" +
                        "Bitte unter Einstellungen → Lizenz die Lizenz eintragen.",
                    "Demoversion");
                return;
            }

            var dienst = new BelegService(db);
            // The main and further predecessors are merged; OfType<Beleg> drops a null
            // _vorgaenger, so a document without origin passes an empty id list.
            IReadOnlyCollection<int> quellIds = new[] { _vorgaenger }.Concat(_weitereVorgaenger).OfType<Beleg>().Select(v => v.Id).ToList();
            await dienst.SpeichernAsync(Beleg, quellIds);
            // Reset only after the service call succeeded; if it throws, the catch blocks run and
            // the editor stays marked as changed.
            Geaendert = false;
            // Attachments are processed only after the document itself has been stored.
            await AnhaengeNachSpeichernAsync();
            OnPropertyChanged(nameof(Beleg));        // Abgeleitetes (BelegNr, FaelligText, …) neu anzeigen
            OnPropertyChanged(nameof(BezugZeilen));
            OnPropertyChanged(nameof(HatBezug));
            OnPropertyChanged(nameof(Vorgaenger));
            OnPropertyChanged(nameof(IstNeu));
            OnPropertyChanged(nameof(KannUmwandeln));
            OnPropertyChanged(nameof(Weitergaben));
            AktualisiereTitel();
            // At most 15 stock warnings are listed; with 18 the dialog shows 15 lines and then "…
            // und 3 weitere".
            if (dienst.LagerHinweise.Count > 0)
                Dialoge.Info("Lagerbestand unter dem Mindestbestand:\n\n" + string.Join("\n", dienst.LagerHinweise.Take(15))
                    + (dienst.LagerHinweise.Count > 15 ? $"\n… und {dienst.LagerHinweise.Count - 15} weitere" : ""), "Lager");
        }
        catch (DbUpdateConcurrencyException)
        {
            // A concurrency conflict gets its own message; it is caught before the general
            // handler, which would otherwise take it.
            Dialoge.Info("Der Beleg wurde inzwischen an einem anderen Arbeitsplatz geändert.\nBitte schließen, neu öffnen und die Änderung erneut eingeben.", "NorbeVio");
        }
        catch (Exception ex)
        {
            Dialoge.Fehler($"Speichern fehlgeschlagen.\n\n{Dialoge.Meldung(ex)}", "Fehler");
        }
    }

    // ---------------------------------------------------------------------------------- Umwandeln

    [RelayCommand]
    private async Task UmwandelnAsync(Belegart ziel)
    {
        // Conversion works from the stored state; a locked document may be converted even with
        // changes, since it cannot be saved anyway.
        if (Geaendert && !Gesperrt)
        {
            Dialoge.Info("Bitte den Beleg zuerst speichern.", "NorbeVio");
            return;
        }

        Beleg neu;
        // Abschlagsrechnungen zu diesem Beleg einlesen: sie werden in die (Schluss-)Rechnung unten abgezogen
        await using (var db = _main.Sitzung.Db())
        {
            // Partial invoices are loaded for every target type but used only for a new partial
            // invoice or a final invoice.
            var abschlaege = await new BelegService(db).AbschlaegeZuAsync(Beleg.Id);
            var titel = $"{Texte.Belegart(Beleg.Belegart)} {Beleg.BelegNr}";

            if (ziel == Belegart.Abschlagsrechnung)
            {
                // fortlaufende Abschlag-Nummer
                int naechsteNr = abschlaege.Select(a => a.AbschlagNr ?? 0).DefaultIfEmpty(0).Max() + 1;
                // The next number is the highest existing AbschlagNr plus one, missing numbers
                // counting as 0: none gives 1, numbers 1 and 2 give 3. The dialog gets the live
                // net sum if available, else the stored one, and the net already billed.
                var dialog = new Views.AbschlagDialog(naechsteNr, titel, Summen?.Netto ?? Beleg.SummeNetto, abschlaege.Sum(a => a.SummeNetto)) { Owner = Application.Current.MainWindow };
                // Cancelling the dialog aborts without creating or opening anything.
                if (dialog.ShowDialog() != true) return;
                // Either the positions are copied with the new number set, or a lump-sum partial
                // invoice is built from the entered percentage or amount.
                if (dialog.ErgebnisNachPositionen)
                {
                    neu = BelegService.Umwandeln(Beleg, ziel);
                    neu.AbschlagNr = naechsteNr;
                }
                else
                    neu = BelegService.AbschlagPauschal(Beleg, dialog.ErgebnisProzent, dialog.ErgebnisBetrag, naechsteNr);
            }
            else if (ziel == Belegart.Gutschrift && Beleg.Belegart == Belegart.Rechnung)
            {
                // A credit note made from an invoice is marked as a correction, and the reference
                // line is put before any existing head text, separated by CRLF.
                neu = BelegService.Umwandeln(Beleg, ziel);
                neu.IstRechnungskorrektur = true;
                string bez = $"Rechnungskorrektur zu Rechnung Nr. {Beleg.BelegNr} vom {Beleg.Belegdatum:dd.MM.yyyy}";
                neu.Kopftext = string.IsNullOrWhiteSpace(neu.Kopftext) ? bez : bez + "\r\n" + neu.Kopftext;
            }
            else
            {
                neu = BelegService.Umwandeln(Beleg, ziel);
                // Only when converting to an invoice with existing partial invoices is the user
                // asked; answering yes turns it into a final invoice with deductions built from
                // the loaded partial invoices.
                if (ziel == Belegart.Rechnung && abschlaege.Count > 0 &&
                    Dialoge.Frage(
                        $"Zu {titel} gibt es {abschlaege.Count} Abschlagsrechnung(en) über zusammen {abschlaege.Sum(a => a.SummeBrutto):#,##0.00} EUR brutto.\n\n" +
                            "Als Schlussrechnung anlegen? Die Abschlagsrechnungen werden dann unten abgezogen.", "Schlussrechnung"))
                {
                    neu.IstSchlussrechnung = true;
                    neu.Abzuege = BelegService.Abzuege(abschlaege);
                }
            }
        }
        // der neue Beleg bekommt dieselbe Anschrift und Währung
        neu.Adresse = Beleg.Adresse;
        neu.Waehrung = Beleg.Waehrung;
        // The current Beleg is passed as third constructor argument and the new editor is opened
        // through the main view model; nothing is saved here.
        await _main.OeffneAsync(new BelegViewModel(_main, neu, Beleg, null));
    }

    // -------------------------------------------------------------------------------- Abschläge

    /// <summary>Die abgezogenen Abschlagsrechnungen (nur Schlussrechnung); eine neue Liste, damit die Tabelle nach dem Entfernen neu zeichnet.</summary>
    public IReadOnlyList<BelegAbschlagAbzug> Abzuege => [.. Beleg.Abzuege];
    public bool IstSchlussrechnung => Beleg.IstSchlussrechnung;

    /// <summary>Restbetrag: Summe brutto minus abgezogene Abschläge.</summary>
    public decimal Restbetrag => (Summen?.Brutto ?? Beleg.SummeBrutto) - Beleg.AbschlaegeBrutto;

    /// <summary>
    /// Removing needs a selected deduction and an unlocked document.
    /// </summary>
    private bool KannAbzugEntfernen() => GewaehlterAbzug is not null && !Gesperrt;

    [RelayCommand(CanExecute = nameof(KannAbzugEntfernen))]
    private void AbzugEntfernen()
    {
        // Re-checks the selection, since the command can run without its CanExecute being
        // consulted.
        if (GewaehlterAbzug is not { } a) return;
        Beleg.Abzuege.Remove(a);
        AbzuegeGeaendert();
    }

    /// <summary>Auswahlliste der Abschlagsrechnungen des Kunden öffnen.</summary>
    [RelayCommand]
    private async Task AbschlaegeEinlesenAsync()
    {
        // Only unlocked invoices take deductions; anything else returns silently.
        if (Gesperrt || Beleg.Belegart != Belegart.Rechnung) return;
        // Candidates are looked up by customer number or predecessor, so one of them is required.
        if (Beleg.AdrNr is null && _vorgaenger is null)
        {
            Dialoge.Info("Bitte zuerst den Kunden wählen – angeboten werden die Abschlagsrechnungen dieses Kunden.", "NorbeVio");
            return;
        }

        // The context is disposed before the dialog opens, so it is not held while the user
        // chooses.
        List<AbschlagAuswahl> auswahl;
        await using (var db = _main.Sitzung.Db())
            auswahl = await new BelegService(db).AbschlaegeFuerSchlussrechnungAsync(Beleg.AdrNr, _vorgaenger?.Id, Beleg.Id);
        if (auswahl.Count == 0)
        {
            Dialoge.Info($"Für {(string.IsNullOrWhiteSpace(Beleg.Name1) ? "diesen Kunden" : $"„{Beleg.Name1}“")} gibt es keine (nicht stornierten) Abschlagsrechnungen.", "NorbeVio");
            return;
        }
        // Ids already deducted are passed for preselection; for an unsaved document the empty
        // number leaves a double space, which Replace collapses.
        var dialog = new Views.AbschlaegeDialog($"Abschläge für {Texte.Belegtitel(Beleg)} {(Beleg.BelegNr > 0 ? Beleg.BelegNr.ToString() : "")} – {Beleg.Name1}".Replace("  ", " "),
            auswahl, Beleg.Abzuege.Select(a => a.AbschlagBelegId).ToHashSet()) { Owner = Application.Current.MainWindow };
        if (dialog.ShowDialog() != true) return;
        // The whole deduction list is replaced by the dialog result, and the final-invoice flag
        // follows whether anything was chosen.
        Beleg.Abzuege = BelegService.Abzuege(dialog.Ergebnis);
        Beleg.IstSchlussrechnung = Beleg.Abzuege.Count > 0;
        AbzuegeGeaendert();
    }

    private void AbzuegeGeaendert()
    {
        // Clearing the flag here keeps an empty deduction list from leaving the document marked as
        // final invoice, also after single removals.
        if (Beleg.Abzuege.Count == 0) Beleg.IstSchlussrechnung = false;
        KopfGeaendert();
        OnPropertyChanged(nameof(Abzuege));
        OnPropertyChanged(nameof(IstSchlussrechnung));
        OnPropertyChanged(nameof(Restbetrag));
        OnPropertyChanged(nameof(Zahlungen));
        AktualisiereTitel();
    }

    // ---------------------------------------------------------------------------------- Tools

    /// <summary>Beleg kopieren: neuer, ungespeicherter Beleg gleicher Belegart.</summary>
    [RelayCommand]
    private async Task KopierenAsync()
    {
        // Copying reuses the conversion with the same type, so the copy is built like any
        // converted document.
        var kopie = BelegService.Umwandeln(Beleg, Beleg.Belegart);
        kopie.Adresse = Beleg.Adresse;
        kopie.Waehrung = Beleg.Waehrung;
        // Unlike conversion, no Beleg is passed as third argument; the original Id goes only into
        // AnhangQuellen.
        var vm = new BelegViewModel(_main, kopie, null, null);
        vm.AnhangQuellen = [Beleg.Id];
        await _main.OeffneAsync(vm);
    }

    // ------------------------------------------------------------------------------- Zahlungen

    [RelayCommand]
    private async Task ZahlungErfassenAsync()
    {
        // A payment references Beleg.Id, so the document must exist in the database first.
        if (IstNeu) { Dialoge.Info("Bitte den Beleg zuerst speichern.", "NorbeVio"); return; }
        // Zero amount and zero discount together book nothing; any other combination is stored.
        if (ZahlungBetrag == 0 && ZahlungSkonto == 0) return;

        try
        {
            var z = new BelegZahlung { BelegId = Beleg.Id, Datum = ZahlungDatum, Betrag = ZahlungBetrag, Skonto = ZahlungSkonto, Zahlart = ZahlungArt };
            await using var db = _main.Sitzung.Db();
            db.BelegZahlungen.Add(z);
            await db.SaveChangesAsync();
            // The payment joins the in-memory list only after SaveChangesAsync succeeded, so a
            // failure leaves the displayed list unchanged.
            Beleg.Zahlungen.Add(z);
            NachZahlungsaenderung();
        }
        catch (Exception ex)
        {
            Dialoge.Fehler($"Zahlung konnte nicht gespeichert werden.\n\n{Dialoge.Meldung(ex)}", "Fehler");
        }
    }

    [RelayCommand]
    private async Task ZahlungLoeschenAsync(BelegZahlung? z)
    {
        if (z is null || !Dialoge.Frage($"Zahlung über {z.Betrag:C} vom {z.Datum:d} löschen?", "Bitte bestätigen")) return;
        await using var db = _main.Sitzung.Db();
        // ExecuteDeleteAsync deletes in the database directly without loading the row; the
        // in-memory list is updated afterwards.
        await db.BelegZahlungen.Where(x => x.Id == z.Id).ExecuteDeleteAsync();
        Beleg.Zahlungen.Remove(z);
        NachZahlungsaenderung();
    }

    [RelayCommand]
    private void SkontoVorschlagen()
    {
        // Discount is open amount times first discount percent over 100, rounded: 1000 open at 2 %
        // gives 20 discount and 980 payment; without a percentage the discount is 0 and the full
        // amount is proposed.
        ZahlungSkonto = BelegRechner.Runden(Offen * (Beleg.Skonto1Proz ?? 0) / 100);
        ZahlungBetrag = Offen - ZahlungSkonto;
    }

    private void NachZahlungsaenderung()
    {
        OnPropertyChanged(nameof(Zahlungen)); OnPropertyChanged(nameof(Offen));
        // After each change the amount field is prefilled with the open remainder; an overpaid
        // document, where Offen is negative, gets 0.
        ZahlungBetrag = Math.Max(0, Offen); ZahlungSkonto = 0;
    }

    #region Positionen kopieren, ausschneiden, einfügen

    /// <summary>Die ausgewählten Zeilen (ohne leere Zeilen) in der Reihenfolge der Tabelle.</summary>
    private List<PositionViewModel> InReihenfolge(IEnumerable<PositionViewModel> zeilen) =>
        zeilen.Where(z => Positionen.Contains(z) && !IstLeer(z)).Distinct().OrderBy(Positionen.IndexOf).ToList();

    /// <summary>Kopiert die Zeilen in die Zwischenablage (eigenes Format + Tabellentext zum Einfügen in Excel).</summary>
    public bool PositionenKopieren(IEnumerable<PositionViewModel> zeilen)
    {
        // Rows no longer in the table and empty rows are dropped, duplicates removed, and the rest
        // sorted by table order.
        var ausgewaehlt = InReihenfolge(zeilen);
        if (ausgewaehlt.Count == 0) return false;
        try
        {
            var daten = new DataObject();
            // One data object carries two formats: JSON of the models for pasting back here, and
            // plain table text for other programs.
            daten.SetData(PositionenFormat, JsonSerializer.Serialize(ausgewaehlt.Select(z => z.Model).ToList()));
            daten.SetText(Tabellentext(ausgewaehlt.Select(z => z.Model)), TextDataFormat.UnicodeText);
            System.Windows.Clipboard.SetDataObject(daten, copy: true);  // nach dem Beenden verfügbar bleiben
            return true;
        }
        catch (Exception ex)
        {
            Dialoge.Fehler($"Kopieren in die Zwischenablage fehlgeschlagen.\n\n{ex.Message}", "Fehler");
            return false;
        }
    }

    /// <summary>Ausschneiden = kopieren und danach aus dem Beleg entfernen.</summary>
    public void PositionenAusschneiden(IEnumerable<PositionViewModel> zeilen)
    {
        var ausgewaehlt = InReihenfolge(zeilen);
        // Rows are deleted only if copying succeeded, so a clipboard failure never loses them; a
        // locked document neither copies nor deletes.
        if (Gesperrt || !PositionenKopieren(ausgewaehlt)) return;
        PositionenLoeschen(ausgewaehlt);
    }

    /// <summary>Ob in der Zwischenablage kopierte Positionen liegen (dann ist „Einfügen“ sinnvoll).</summary>
    public static bool PositionenInZwischenablage()
    {
        // Clipboard access can throw, for example while another process holds it; that counts as
        // "nothing to paste".
        try { return System.Windows.Clipboard.ContainsData(PositionenFormat); }
        catch { return false; }
    }

    /// <summary>Fügt die kopierten Positionen aus der Zwischenablage ein.</summary>
    public void PositionenEinfuegen()
    {
        if (Gesperrt) return;
        List<BelegPosition>? positionen;
        try
        {
            // Data that is not a string yields null and is ignored below.
            positionen = System.Windows.Clipboard.GetData(PositionenFormat) is string json
                ? JsonSerializer.Deserialize<List<BelegPosition>>(json) : null;
        }
        catch (Exception ex)
        {
            Dialoge.Fehler($"Einfügen aus der Zwischenablage fehlgeschlagen.\n\n{ex.Message}", "Fehler");
            return;
        }
        if (positionen is null || positionen.Count == 0) return;
        // Id, BelegId and Erledigt are cleared so pasted rows carry no identity or state from
        // their source document.
        foreach (var p in positionen) { p.Id = 0; p.BelegId = 0; p.Erledigt = false; }
        Einfuegen(positionen);
    }

    #endregion Positionen kopieren, ausschneiden, einfügen

    /// <summary>Entfernt Zeilen aus dem Beleg und rechnet neu.</summary>
    public void PositionenLoeschen(IEnumerable<PositionViewModel> zeilen)
    {
        var weg = zeilen.Where(Positionen.Contains).Distinct().ToList();
        if (Gesperrt || weg.Count == 0) return;
        // Auswahl danach auf den Platz der obersten gelöschten Zeile
        var platz = weg.Min(Positionen.IndexOf);
        foreach (var z in weg) Positionen.Remove(z);
        GewaehltePosition = Positionen.Count == 0 ? null : Positionen[Math.Min(platz, Positionen.Count - 1)];
        PositionGeaendert();
    }

    /// <summary>Die Positionen als Tabellentext mit Überschriftenzeile – direkt per Strg+V in Excel zu übernehmen.</summary>
    private static string Tabellentext(IEnumerable<BelegPosition> positionen)
    {
        // Up to three decimals without trailing zeros, using the current culture's separator like
        // the local spreadsheet.
        string Zahl(decimal wert) => wert.ToString("0.###", CultureInfo.CurrentCulture);
        // Tabs and line breaks inside a cell would split the table row.
        string Zelle(string? text) => Einzeilig(text ?? "");
        // Eight columns with CRLF row ends; every row below writes exactly eight cells so columns
        // stay aligned with this header.
        var sb = new StringBuilder("Pos.\tArt.-Nr.\tMenge\tEinheit\tText\tEinzelpreis\tRabatt %\tGesamt\r\n");
        foreach (var p in positionen)
        {
            // Calculated rows fill all cells; other rows keep number, article number and text, or
            // a line for separators, and leave the numeric cells empty.
            if (p.IstBerechnet)
                sb.Append($"{Zelle(p.PosNrText)}\t{Zelle(p.ArtNr)}\t{Zahl(p.Menge)}\t{Zelle(p.EinheitText)}\t{Zelle(p.ArtText)}\t" +
                          $"{p.Einzelpreis.ToString("0.00", CultureInfo.CurrentCulture)}\t{(p.RabattProz == 0 ? "" : Zahl(p.RabattProz))}\t{p.Gesamtbetrag.ToString("0.00", CultureInfo.CurrentCulture)}\r\n");
            else
                sb.Append($"{Zelle(p.PosNrText)}\t{Zelle(p.ArtNr)}\t\t\t{(p.Zeilenart == PositionsArt.Trennlinie ? "────────" : Zelle(p.ArtText))}\t\t\t\r\n");
        }
        return sb.ToString();
    }
}
