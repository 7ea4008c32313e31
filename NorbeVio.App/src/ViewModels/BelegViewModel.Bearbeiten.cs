using System.Windows;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.App.Services;
using NorbeVio.Data;
using NorbeVio.Domain;
using NorbeVio.Druck;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Neue Belege ohne Vorgänger anlegen, bestehende Belege öffnen und umwandeln (Original + Vorlagen).
/// </summary>
public partial class BelegViewModel : SeiteViewModel
{
    /// <summary>Fälligkeit inkl. Skonto-Hinweis für die Kopfmaske.</summary>
    public string FaelligText
    {
        get
        {
            var basis = $"{Beleg.FaelligAm:dd.MM.yyyy}";
            // The skonto hint appears only when a skonto date exists and the first skonto rate is
            // above zero. A date with a rate of 0 or null shows the due date alone.
            return $"{basis}{(Beleg.SkontoDatum is { } skDat && Beleg.Skonto1Proz is > 0 ? $" (Skonto bis {skDat:dd.MM.yyyy})" : "")}";
        }
    }

    /// <summary>Öffnet den gespeicherten Beleg mit dieser Id; LadenAsync lädt ihn.</summary>
    public BelegViewModel(MainViewModel main, int id)
    {
        _main = main;
        _id = id;
        Zahlungsarten = Texte.Liste<Zahlungsart>(Texte.Zahlungsart);
    }

    /// <summary>
    /// Creates a view model for a document that has not been saved yet. Chaining to the id-0
    /// constructor leaves the loaded-document path unused, and Geaendert is set to true so that
    /// leaving the page asks before the new document is thrown away.
    /// </summary>
    public BelegViewModel(MainViewModel main, Beleg neu, Beleg? vorgaenger = null, IReadOnlyList<Beleg>? weitereVorgaenger = null)
        : this(main, id: 0)
    {
        beleg = neu;
        _vorgaenger = vorgaenger;
        // The direct predecessor is removed from the extra predecessors so that it is not counted
        // twice in the "und n weiteren" text. A null list becomes empty, so Count is always safe
        // to read.
        _weitereVorgaenger = weitereVorgaenger?.Where(w => w.Id != vorgaenger?.Id).ToList() ?? [];
        Geaendert = true;
    }

    /// <summary>Belegkette aus der Tabelle BELEGBEZUG: erst die Vorgänger (vom Ursprung abwärts), dann die Folgebelege.</summary>
    public IReadOnlyList<BezugZeile> BezugZeilen =>
        Beleg.Bezug.Vorbelege.OrderByDescending(e => e.Ebene).ThenBy(e => e.Belegdatum)
            .ThenBy(e => e.BelegNr).Select(e => new BezugZeile(e.Id, "Vorbeleg", Texte.Belegart(e.Belegart), e.BelegNr, e.Belegdatum))
        .Concat(Beleg.Bezug.Folgebelege.OrderBy(e => e.Ebene).ThenBy(e => e.Belegdatum)
            .ThenBy(e => e.BelegNr).Select(e => new BezugZeile(e.Id, "Folgebeleg", Texte.Belegart(e.Belegart), e.BelegNr, e.Belegdatum))).ToList();

    /// <summary>Ob der Beleg überhaupt eine Belegkette hat (sonst wird der Reiter ausgeblendet).</summary>
    public bool HatBezug => Beleg.Bezug.Vorbelege.Count + Beleg.Bezug.Folgebelege.Count > 0;

    /// <summary>Öffnet den Beleg einer Zeile. Nicht gesicherte Eingaben werden nach Rückfrage verworfen.</summary>
    [RelayCommand]
    private async Task BezugOeffnenAsync(BezugZeile? zeile)
    {
        if (zeile is null)
            return;
        // A locked document cannot hold unsaved edits worth asking about, so the confirmation is
        // skipped while Gesperrt is true. The same rule applies when discarding and when leaving
        // the page.
        if (Geaendert && !Gesperrt && !Dialoge.VerwerfenFrage("Der Beleg ist nicht gespeichert. Trotzdem den anderen Beleg öffnen?"))
            return;
        await _main.OeffneAsync(new BelegViewModel(_main, zeile.Id));
    }

    public bool IstNeu => Beleg.Id == 0;

    public event Action? Geladen;

    /// <summary>Wurde der Beleg aus einer vorhandenen Belegnummer geladen (nicht „neu“)?</summary>
    public bool IstGeladen { get; private set; }

    /// <summary>Ist der Beleg eine Rechnung bzw. Korrektur?</summary>
    public bool IstRechnung => Codes.IstRechnung(Beleg.Belegart);

    /// <summary>Ist der Beleg ein Einkaufsbeleg? Das Kundenfeld heißt dann „Lieferant“.</summary>
    public bool IstEinkauf => Beleg.Belegart == Belegart.GutschriftEinkauf;

    /// <summary>Gibt es aus diesem Belegtyp überhaupt Weitergaben (neuer Beleg ist gespeichert)?</summary>
    public bool KannUmwandeln => Weitergaben.Count > 0;

    /// <summary>Ob der Ausdruck gesperrt ist – alle Änderungen inkl. Neuanlage sind dann ausgeschlossen.</summary>
    public bool Gesperrt => IstGedruckteRechnung && !Entsperrt;

    /// <summary>Daten dürfen bearbeitet (neuer Preis übernommen, Position ergänzt) werden – sonst sind alle Eingaben gesperrt.</summary>
    public bool Bearbeitbar => !Gesperrt;

    /// <summary>Ist dies bereits gedruckt oder gemailt worden? Dann ist eine Bearbeitung nur nach Nachfrage möglich.</summary>
    private bool IstGedruckteRechnung => !IstNeu && IstRechnung && Beleg.Gedruckt;

    /// <summary>Hinweistext im gesperrten/entsperrten Zustand; null im normalen, schreibbaren Zustand.</summary>
    public string? SperrHinweis => IstGedruckteRechnung
        ? Entsperrt
            ? $"Achtung: Diese {Texte.Belegart(Beleg.Belegart)} wurde bereits gedruckt bzw. versendet – die Bearbeitung ist trotzdem zugelassen. Geänderte Belege bitte erneut an den Kunden senden."
            : $"Diese {Texte.Belegart(Beleg.Belegart)} wurde bereits gedruckt bzw. versendet und kann nicht mehr geändert werden. Für Korrekturen „Kopieren“ verwenden oder eine Gutschrift erstellen."
        : null;

    /// <summary>Sperre nach Bestätigung für diesen Beleg aufheben – nur im gesperrten Zustand verfügbar.</summary>
    [RelayCommand(CanExecute = nameof(Gesperrt))]
    private void Entsperren()
    {
        var belegart = Texte.Belegart(Beleg.Belegart);
        if (!Dialoge.Frage(
            $"Diese {belegart} wurde bereits gedruckt bzw. versendet.\n\n"
            + "Nachträgliche Änderungen an versendeten Rechnungen sind steuerlich (GoBD) nur in Ausnahmefällen zulässig "
            + "– üblich ist eine Gutschrift oder Stornorechnung.\n\nTrotzdem bearbeiten?", "Bearbeitung zulassen"))
            return;
        // The unlock lasts only as long as this view model. The log entry is written only after
        // the user confirms, so a cancelled dialog leaves no trace and the document stays locked.
        Entsperrt = true;
        Protokoll.Schreibe($"Bearbeitung trotz Druck/Versand zugelassen: {belegart} {Beleg.BelegNr}");
    }

    /// <summary>Die Umwandlungen, die dieser Beleg anbietet – leer, wenn es für diesen Typ keine gibt.</summary>
    public IReadOnlyList<Weitergabe> Weitergaben
    {
        get
        {
            // The list is empty until the first save because a conversion needs the stored Id of
            // this document. KannUmwandeln follows from this.
            if (IstNeu)
                return [];   // erst nach dem ersten Speichern gibt es einen umwandlungsfähigen Beleg
            return Beleg.Belegart switch
            {
                Belegart.Angebot =>  [new("→ Auftrag", Belegart.Auftrag), new("→ Lieferschein", Belegart.Lieferschein), new("→ Rechnung", Belegart.Rechnung)],
                Belegart.Auftrag =>  [new("→ Lieferschein", Belegart.Lieferschein), new("→ Abschlag", Belegart.Abschlagsrechnung), new("→ Rechnung", Belegart.Rechnung)],
                Belegart.Lieferschein => [new("→ Abschlag", Belegart.Abschlagsrechnung), new("→ Rechnung", Belegart.Rechnung)],
                Belegart.Rechnung => [new("→ Rechnungskorrektur", Belegart.Gutschrift)],
                _ => [],
            };
        }
    }

    /// <summary>Vorgänger-Beleg als Anzeigetext (Belegnummer vom …), leer solange es keinen Vorgänger gibt.</summary>
    public string? Vorgaenger
    {
        get
        {
            if (_vorgaenger is not { } v)
                return null;
            // übrige Belege der Umwandlung, bei Mehrfach-Umwandlung die direkten Vorbelege
            var weitere = Math.Max(_weitereVorgaenger.Count, Beleg.Bezug.Vorbelege.Count(e => e.Ebene == 1) - 1);
            return $"{Texte.Belegart(v.Belegart)} {v.BelegNr} vom {v.Belegdatum:d}"
                   + (weitere > 0 ? $" und {weitere} weiteren" : "");
        }
    }

    /// <summary>Weist jeder Position den Code ihrer Gewichtseinheit zu.</summary>
    private void GewichtseinheitenZuordnen()
    {
        foreach (var p in Beleg.Positionen)
            p.GewichteinheitNr = p.GewEinheitText is { } t && _einheitNr.TryGetValue(t.Trim(), out var nr) ? nr : null;
    }

    /// <summary>Kommt beim Buchdatum im Aufmaß das Datum der vorherigen Zeile heraus? Für den Übernehmen-Dialog.</summary>
    public bool BuchdatumFuerAlle { get; private set; }

    /// <summary>Kommt beim Gewicht im Aufmaß die Gewichtseinheit der vorherigen Zeile heraus? Für den Übernehmen-Dialog.</summary>
    public bool GewichtFuerAlle { get; private set; }

    /// <summary>EK statt VK in der Artikelsuche.</summary>
    public bool EkInArtikelsuche { get; private set; }

    /// <summary>Noch offener Betrag des Belegs (Brutto minus Zahlungen).</summary>
    public decimal Offen => Beleg.Offen;

    /// <summary>Die Zahlungen dieses Belegs – nur angezeigt, wenn es welche gibt.</summary>
    public IReadOnlyList<BelegZahlung> Zahlungen => Beleg.Zahlungen.OrderBy(z => z.Datum).ToList();

    private void AktualisiereTitel()
    {
        // New documents have no number or date yet, so the title shows only the type. Name1 is
        // appended only when it contains text.
        var art = Texte.Belegtitel(Beleg);
        var titel = IstNeu ? "Neue(s) " + art : $"{art} {Beleg.BelegNr} vom {Beleg.Belegdatum:dd.MM.yyyy}";
        Titel = string.IsNullOrWhiteSpace(Beleg.Name1) ? titel : titel + " – " + Beleg.Name1;
    }

    /// <summary>Vorschlag aus der gewählten Zahlungskondition vom Kunden – Entscheidung, keine Pflicht.</summary>
    public void KonditionUebernehmen()
    {
        var k = Zahlungskonditionen.FirstOrDefault(z => z.Nr == Beleg.ZahlungskonditionNr);
        if (k is null)
            return;
        // The condition's terms overwrite the document's terms, after which the totals and the
        // due-date text are refreshed through KopfGeaendert.
        Beleg.NettoTage = k.NettoTage;
        Beleg.Skonto1Proz = k.Skonto1Proz;
        Beleg.Skonto1Tage = k.Skonto1Tage;
        Beleg.Skonto2Proz = k.Skonto2Proz;
        Beleg.Skonto2Tage = k.Skonto2Tage;
        KopfGeaendert();
    }

    /// <summary>Änderungen verwerfen – bei neuem Beleg die Seite verlassen, sonst vom Stand der Datenbank neu laden.</summary>
    [RelayCommand]
    private async Task VerwerfenAsync()
    {
        if (Geaendert && !Gesperrt && !Dialoge.VerwerfenFrage("Die Änderungen am Beleg verwerfen?"))
            return;
        // The flag is cleared before navigating or reloading so that the page-leave check does not
        // ask a second time.
        Geaendert = false;

        if (IstNeu)
        {
            if (_main.ZurueckCommand.CanExecute(null))
                await _main.ZurueckAsync();
        }
        else
        {
            // The id is taken before Beleg is replaced, because the new empty Beleg has Id 0 and
            // LadenAsync loads by _id.
            _id = Beleg.Id;
            Beleg = new Beleg();
            await LadenAsync();
        }
    }

    public override bool DarfVerlassen() => !Geaendert || Gesperrt || Dialoge.VerwerfenFrage("Die Änderungen sind nicht gespeichert. Trotzdem schließen?");

    /// <summary>Kopfdaten geändert: Neuberechnung, Titel, Fälligkeit.</summary>
    public void KopfGeaendert()
    {
        // While a load is running, the setters that fire here must not mark the document as
        // changed or trigger a recalculation.
        if (_ladeVorgang)
            return;
        Geaendert = true;
        // Pauschalversteuerung: alle berechneten Zeilen liegen auf 24 %
        if (Beleg.Steuerberechnung == Steuerfall.Pauschal24)
            foreach (var p in Positionen.Where(p => p.Model.IstBerechnet && p.Model.Steuersatz != _satzPauschal24))
                p.Steuersatz = _satzPauschal24;
        Neuberechnen();
        AktualisiereTitel();
        OnPropertyChanged(nameof(FaelligText));
    }

    private void PositionGeaendert()
    {
        Geaendert = true;
        Neuberechnen();
        // Erst wenn die Grid-Zelle die Eingabe übernommen hat, ist die letzte Zeile belegt – sonst fehlt die Leerzeile
        Application.Current?.Dispatcher.BeginInvoke(LeerzeileSicherstellen);
    }

    /// <summary>Summen, Positionsnummern und Abzüge neu berechnen.</summary>
    private void Neuberechnen()
    {
        // Empty rows, including the trailing input row, are never written to the model. Position
        // numbers, however, count every visible row, so the blank row also gets a number.
        Beleg.Positionen = Positionen.Where(p => !IstLeer(p)).Select(p => p.Model).ToList();
        for (var i = 0; i < Positionen.Count; i++)
            Positionen[i].PosNr = i + 1;
        Summen = BelegRechner.Summen(Beleg.Positionen, Beleg.BelegRabattProzent, Beleg.Steuerberechnung);
        BelegRechner.AbzuegeSummieren(Beleg);
        OnPropertyChanged(nameof(Restbetrag));
        OnPropertyChanged(nameof(Zahlungen));
        OnPropertyChanged(nameof(Offen));
        OnPropertyChanged(nameof(AnzahlPositionen));
    }

    /// <summary>Anzahl Positionen für die Positions-Leiste.</summary>
    public int AnzahlPositionen => Beleg.Positionen.Count;

    /// <summary>Eine Position ist „leer“, wenn noch keine Eingabe erfolgt ist – dann nimmt sie auch keine Artikelsuche auf.</summary>
    public static bool IstLeer(PositionViewModel p) =>
        p.Model.Zeilenart == PositionsArt.Artikel && string.IsNullOrWhiteSpace(p.Model.ArtNr)
        && string.IsNullOrWhiteSpace(p.Model.ArtText) && p.Model.Einzelpreis == 0
        && string.IsNullOrWhiteSpace(p.Model.Langtext) && string.IsNullOrWhiteSpace(p.Model.PosNrText);

    private BelegPosition NeueFreiePosition() => new()
    {
        Zeilenart = PositionsArt.Artikel,
        Menge = 1,
        EinheitText = "Stck",
        Steuersatz = BelegService.Steuersatz(Beleg.Steuerberechnung, 19m, _satzPauschal24),
    };

    /// <summary>Am Ende der Positionsliste immer genau eine leere Zeile für die direkte Eingabe.</summary>
    public void LeerzeileSicherstellen()
    {
        if (Gesperrt)
            return;
        // A new row is added only when the last row has content. This keeps exactly one blank row
        // at the end, and an empty list gets its first row.
        if (Positionen.Count > 0 && IstLeer(Positionen[^1]))
            return;
        Positionen.Add(new PositionViewModel(NeueFreiePosition(), PositionGeaendert) { PosNr = Positionen.Count + 1 });
    }

    /// <summary>Die im Kundenstamm gepflegten Zweit-/Lieferadressen zur Auswahl.</summary>
    private void AktualisiereLieferadressen()
    {
        // The previous flag value is saved and restored instead of being set to false. This way a
        // call made during an outer load keeps that load's suppression, and the finally block
        // restores it even if an exception is thrown.
        var ladeVorgang = _ladeVorgang;
        _ladeVorgang = true;
        try
        {
            var liste = new List<Auswahl<int>> { new(0, "– an die Rechnungsanschrift –") };
            liste.AddRange((Kunde?.Lieferadressen ?? []).OrderBy(l => l.AltNr)
                .Select(l => new Auswahl<int>(l.Id, $"{l.AltNr}: {l.Anzeige}")));
            Lieferadressen = liste;
            // Id 0 stands for the invoice address entry at the top of the list, which is used when
            // the document has no delivery address.
            LieferadresseWahl = Beleg.LieferadresseId ?? 0;
        }
        finally
        {
            _ladeVorgang = ladeVorgang;
        }
        OnPropertyChanged(nameof(LieferanschriftText));
    }

    /// <summary>Artikelsuche im Position-Feld: jeder Suchtext ist Wortteil ODER Number, Treffer mit passendem Nummernanfang zuerst, max. 100; mehrere Teile = UND.</summary>
    public IReadOnlyList<NorbeVio.Domain.Artikel> ArtikelSuchen(string text)
    {
        var teile = (text ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (teile.Length == 0)
            return _artikel.Take(100).ToList();     // nichts eingegeben: die ersten 100 Artikel
        // Every search word must match the article number, Text1 or the short name. Only the first
        // word decides the order: articles whose number starts with it come first, because false
        // sorts before true. The result is capped at 100.
        return _artikel
            .Where(a => teile.All(t => a.ArtNr.Contains(t, StringComparison.CurrentCultureIgnoreCase)
                                       || a.Text1.Contains(t, StringComparison.CurrentCultureIgnoreCase)
                                       || (a.Kurzname?.Contains(t, StringComparison.CurrentCultureIgnoreCase) ?? false)))
            .OrderBy(a => !a.ArtNr.StartsWith(teile[0], StringComparison.CurrentCultureIgnoreCase))   // genaue Artikelnummer zuerst
            .Take(100).ToList();
    }

    ///<summary>Prüft die Artikelnummer einer Position beim Verlassen der Nummern-Zelle – null: gültig, sonst der Fehlertext.</summary>
    public string? ArtikelNummerPruefen(string? nummer)
    {
        var nr = nummer?.Trim() ?? "";
        if (nr.Length == 0)
            return "Bitte „T“ für eine Textzeile oder eine Artikelnummer eingeben.";
        // "T" in any case always passes as a text line. Any other value must match an article
        // number exactly, ignoring case.
        if (string.Equals(nr, "T", StringComparison.OrdinalIgnoreCase) || ArtikelZurNummer(nr) is not null)
            return null;                                       // gültige Nummer bzw. Textzeile
        return $"Den Artikel „{nr}“ gibt es nicht. Bitte „T“ oder eine gültige Artikelnummer eingeben.";
    }

    /// <summary>Prüfung für die Artikelnummer-Zelle eines Positionstableaus.</summary>
    public Func<string, string?> ArtikelPruefung => ArtikelNummerPruefen;

    /// <summary>Wandelt eine normale Position per „T“ in eine Textzeile um, Text und Positionsnummer bleiben erhalten.</summary>
    public PositionViewModel? ZurTextzeile(PositionViewModel zeile)
    {
        if (Gesperrt)
            return null;
        if (zeile.IstText)
            return zeile;
        var index = Positionen.IndexOf(zeile);
        if (index < 0)
            return null;
        var textzeile = new PositionViewModel(new BelegPosition
        {
            Zeilenart = PositionsArt.Text,
            ArtNr = "T",
            ArtText = zeile.Text,
            PosNrText = zeile.PosNrText,
        }, PositionGeaendert);
        Positionen[index] = textzeile;
        GewaehltePosition = textzeile;
        PositionGeaendert();
        return textzeile;
    }

    public Func<string, IReadOnlyList<NorbeVio.Domain.Artikel>> ArtikelSucheFunktion => ArtikelSuchen;
    public Func<string, NorbeVio.Domain.Artikel?> ArtikelNummerFunktion => ArtikelZurNummer;

    /// <summary>Artikel mit exakt dieser Nummer – für die sofortige Übernahme beim Verlassen des Nummernfeldes.</summary>
    public NorbeVio.Domain.Artikel? ArtikelZurNummer(string nummer) =>
        string.IsNullOrWhiteSpace(nummer)
            ? null
            : _artikel.FirstOrDefault(a => string.Equals(a.ArtNr, nummer.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>Artikelnummer direkt in der Position erfasst – den Artikel bei Verlassen des Feldes übernehmen.</summary>
    public void ArtikelInPositionUebernehmen(PositionViewModel zeile, NorbeVio.Domain.Artikel artikel)
    {
        if (Gesperrt)
            return;
        var index = Positionen.IndexOf(zeile);
        if (index < 0)
            return;
        var neue = BelegService.PositionenAusArtikel(artikel, Beleg.Preisliste ?? 1, Beleg.Steuerberechnung,
            nr => _artikel.FirstOrDefault(a => string.Equals(a.ArtNr, nr, StringComparison.OrdinalIgnoreCase)), _satzPauschal24);
        // Eine Artikelnummer als Kopf plus ihre Inhaltspositionen (Positionen=): die beiden Kopfwerte bleiben erhalten
        var kopfMitInhalt = neue[0].IstBerechnet && neue.Skip(1).All(p => !p.IstBerechnet);
        if (kopfMitInhalt && zeile.IstBerechnet && (zeile.Menge != 0 || zeile.Gewicht is not null))
        {
            // A quantity of 0 is not carried over, so the article's default quantity stays.
            // Weight, weight unit, booking date and discount replace the new values, and the total
            // is recalculated from them.
            if (zeile.Menge != 0) neue[0].Menge = zeile.Menge;      // Menge oder Gewicht angetippt – Standard-1 löst Positionen= aus
            neue[0].Gewicht = zeile.Gewicht;
            neue[0].GewEinheitText = zeile.GewEinheit;
            neue[0].BuchDatum = zeile.BuchDatum;
            neue[0].RabattProz = zeile.RabattProzent;
            neue[0].Gesamtbetrag = BelegRechner.PositionsGesamt(neue[0].Berechnungsmenge, neue[0].Einzelpreis, neue[0].RabattProz);
        }
        // Bei einer Nummernkorrektur eine eingetragene Positionsnummer behalten (Artikel-PosNrText ist immer leer)
        if (zeile.PosNrText is { } nr)
            neue[0].PosNrText = nr;
        Positionen.RemoveAt(index);
        PositionViewModel? erste = null, letzte = null;
        foreach (var p in neue)
        {
            letzte = new PositionViewModel(p, PositionGeaendert);
            erste ??= letzte;
            Positionen.Insert(index++, letzte);
        }
        // For a head with content, the selection stays on the head so that input can continue
        // there. Otherwise it moves to the last inserted line.
        GewaehltePosition = kopfMitInhalt ? erste : letzte;
        PositionGeaendert();
    }

    /// <summary>Einfügeposition: hinter der gewählten nicht leeren Position, sonst hinter der letzten nicht leeren.</summary>
    private int Einfuegeposition() =>
        GewaehltePosition is { } gew
            ? (IstLeer(gew) ? Positionen.IndexOf(gew) : Positionen.IndexOf(gew) + 1)
            : LetzteNichtLeere() + 1;

    private int LetzteNichtLeere()
    {
        for (var i = Positionen.Count - 1; i >= 0; i--)
            if (!IstLeer(Positionen[i]))
                return i;
        return -1;
    }

    private void Einfuegen(IEnumerable<BelegPosition> neue)
    {
        if (Gesperrt)
            return;
        var index = Einfuegeposition();
        PositionViewModel? letzte = null;
        foreach (var p in neue)
        {
            letzte = new PositionViewModel(p, PositionGeaendert);
            Positionen.Insert(index++, letzte);
        }
        GewaehltePosition = letzte;
        PositionGeaendert();
    }

    /// <summary>Artikel in die Position übernehmen – per Doppelklick/Enter übergibt das Suchfeld den gewählten Treffer.</summary>
    [RelayCommand]
    private void ArtikelEinfuegen(NorbeVio.Domain.Artikel? artikel)
    {
        artikel ??= GewaehlterTreffer;
        if (artikel is null)
            return;
        Einfuegen(BelegService.PositionenAusArtikel(artikel, Beleg.Preisliste ?? 1, Beleg.Steuerberechnung,
            nr => _artikel.FirstOrDefault(a => string.Equals(a.ArtNr, nr, StringComparison.OrdinalIgnoreCase)), _satzPauschal24));
        ArtikelSuche = "";
    }

    /// <summary>Freie Position: wenn die aktuelle Zeile noch leer ist, bleibt sie bestehen.</summary>
    [RelayCommand]
    private void FreiePosition()
    {
        // No second blank row is stacked on a row that is already empty.
        if (GewaehltePosition is { } akt && IstLeer(akt))
            return;
        Einfuegen([NeueFreiePosition()]);
    }

    [RelayCommand]
    private void Textzeile() => Einfuegen([new BelegPosition { Zeilenart = PositionsArt.Text, ArtText = "" }]);

    /// <summary>Trennlinie einfügen und direkt hinter die Linie springen – so ist die nächste Position ein „neuer“ Block.</summary>
    [RelayCommand]
    private void Trennlinie()
    {
        Einfuegen([new BelegPosition { Zeilenart = PositionsArt.Trennlinie }]);
        // If the document is locked, Einfuegen did nothing, so the selection must not move either.
        if (Gesperrt || GewaehltePosition is not { } akt)
            return;
        var index = Positionen.IndexOf(akt);
        // When the separator is the last row, a blank row is appended so that index + 1 exists and
        // the next input starts a new block.
        if (index == Positionen.Count - 1)
            Positionen.Add(new PositionViewModel(NeueFreiePosition(), PositionGeaendert));
        GewaehltePosition = Positionen[index + 1];
    }

    /// <summary>Gibt es eine gewählte Position, in die eingefügt werden kann?</summary>
    private bool HatPosition() => GewaehltePosition != null;
}
