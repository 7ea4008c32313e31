using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using NorbeVio.Domain;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Wrapper um Domain.BelegPosition für die Belegmaske. Die Zeile sieht je nach Zeilenart
/// anders aus — bei einem Text nur die Bezeichnung, bei einer Trennlinie eine Linie.
/// </summary>
public class PositionViewModel : ObservableObject
{
    private readonly Action _geaendert;

    /// <summary>
    /// The callback runs after every accepted change made through Setze, so the owning document
    /// learns about each edit.
    /// </summary>
    public PositionViewModel(BelegPosition model, Action geaendert)
    {
        _geaendert = geaendert;
        Model = model;
        // Every wrapped row starts flagged for checking, including rows loaded with an existing
        // article number.
        Pruefen = true;
    }

    public BelegPosition Model { get; }

    public PositionsArt Art => Model.Zeilenart;

    /// <summary>
    /// Ob die Zeile einen Gesamtbetrag berechnet bekommt.
    /// </summary>
    public bool IstBerechnet => Model.IstBerechnet;

    public bool IstText => Model.Zeilenart == PositionsArt.Text;

    /// <summary>
    /// Eine Trennlinie zwischen den Positionen
    /// </summary>
    public bool IstTrennlinie => Model.Zeilenart == PositionsArt.Trennlinie;

    public int PosNr
    {
        get => Model.PosNr;
        // This goes through SetProperty directly rather than Setze, so renumbering neither
        // recalculates the total nor fires the change callback.
        set => SetProperty(Model.PosNr, value, Model, (m, v) => m.PosNr = v);
    }

    /// <summary>
    /// Die angezeigte Positionsnummer als Text; leer wird zu null.
    /// </summary>
    public string PosNrText
    {
        get => Model.PosNrText;
        set => Setze(Model.PosNrText, string.IsNullOrWhiteSpace(value) ? null : value.Trim(), (m, v) => m.PosNrText = v);
    }

    public string ArtikelNummer
    {
        get => Model.ArtNr;
        set
        {
            // Nur eine Änderung der Nummer setzt das Prüf-Flag.
            if (value != Model.ArtNr)
                Pruefen = true;
            // Pruefen is set before storing, and only for a different number; re-entering the same
            // number leaves the flag as it was.
            Setze(Model.ArtNr, value, (m, v) => m.ArtNr = v);
            // ZeigeWerte depends on ArtNr but is not a stored property, so it has to be announced
            // by hand.
            OnPropertyChanged(nameof(ZeigeWerte));
        }
    }

    /// <summary>
    /// Ob die Maske für diese Zeile Mengen, Preise und Buchungsdatum zeigt.
    /// </summary>
    public bool ZeigeWerte => IstBerechnet && !string.IsNullOrWhiteSpace(Model.ArtNr) && !Artikel.IstTextnummer(Model.ArtNr);

    public bool Pruefen { get; set; }

    /// <summary>
    /// Die Bezeichnung der Zeile — bei einer Trennlinie eine durchgezogene Linie,
    /// die sich nicht bearbeiten lässt.
    /// </summary>
    public string Text
    {
        // A separator always shows this fixed line, and the setter drops any edit so the model
        // text stays untouched.
        get => IstTrennlinie ? "────────────────────────────────" : Model.ArtText;
        set { if (!IstTrennlinie) Setze(Model.ArtText, value, (m, v) => m.ArtText = v); }
    }

    /// <summary>
    /// Der Langtext der Zeile; leer wird zu null.
    /// </summary>
    public string? Langtext
    {
        get => Model.Langtext;
        set => Setze(Model.Langtext, string.IsNullOrWhiteSpace(value) ? null : value, (m, v) => m.Langtext = v);
    }

    public decimal Menge
    {
        get => Model.Menge;
        set => Setze(Model.Menge, value, (m, v) => m.Menge = v, neuBerechnen: true);
    }

    public string Einheit
    {
        get => Model.EinheitText;
        set => Setze(Model.EinheitText, value, (m, v) => m.EinheitText = v);
    }

    /// <summary>VK-Einzelpreis der Zeile.</summary>
    public decimal Einzelpreis
    {
        get => Model.Einzelpreis;
        set => Setze(Model.Einzelpreis, value, (m, v) => m.Einzelpreis = v, neuBerechnen: true);
    }

    /// <summary>
    /// Der prozentuale Zeilenrabatt, der in den Gesamtbetrag der Zeile eingeht.
    /// </summary>
    public decimal RabattProzent
    {
        get => Model.RabattProz;
        set => Setze(Model.RabattProz, value, (m, v) => m.RabattProz = v, neuBerechnen: true);
    }

    public decimal Steuersatz
    {
        get => Model.Steuersatz;
        set => Setze(Model.Steuersatz, value, (m, v) => m.Steuersatz = v, neuBerechnen: true);
    }

    /// <summary>EK-Einzelpreis</summary>
    public decimal EinkaufsPreis
    {
        get => Model.EinzelEk;
        set => Setze(Model.EinzelEk, value, (m, v) => m.EinzelEk = v, neuBerechnen: true);
    }

    /// <summary>Der Gesamtbetrag der Zeile — wird beim Ändern der Werte neu berechnet</summary>
    public decimal Gesamtpreis => Model.Gesamtbetrag;

    /// <summary>
    /// Das Gewicht der Zeile; 0 wird zu leer.
    /// </summary>
    public decimal? Gewicht
    {
        get => Model.Gewicht;
        set => Setze(Model.Gewicht, value == 0 ? null : value, (m, v) => m.Gewicht = v, neuBerechnen: true);
    }

    /// <summary>
    /// Der Text hinter dem Gewicht, zum Beispiel „kg"; leer wird zu null.
    /// </summary>
    public string? GewEinheit
    {
        get => Model.GewEinheitText;
        set => Setze(Model.GewEinheitText, string.IsNullOrWhiteSpace(value) ? null : value.Trim(), (m, v) => m.GewEinheitText = v);
    }

    /// <summary>
    /// Das Buchungsdatum der Zeile — ohne Zeit; leer, solange die Zeile kein eigenes Datum führt.
    /// </summary>
    public DateTime? BuchDatum
    {
        get => Model.BuchDatum;
        // Only the date part is stored; a value at 14:30 is saved as midnight of that day.
        set => Setze(Model.BuchDatum, value.HasValue ? value.Value.Date : null, (m, v) => m.BuchDatum = v);
    }

    // Hervorhebung — gilt für diese eine Zeile
    public bool Fett { get => Model.SchriftFett; set => Setze(Model.SchriftFett, value, (m, v) => m.SchriftFett = v); }
    public bool Kursiv { get => Model.SchriftKursiv; set => Setze(Model.SchriftKursiv, value, (m, v) => m.SchriftKursiv = v); }
    public bool Unterstrichen { get => Model.SchriftUnterstrichen; set => Setze(Model.SchriftUnterstrichen, value, (m, v) => m.SchriftUnterstrichen = v); }
    public string? Schriftart
    {
        get => Model.Schriftart;
        // HatSchriftart is raised even when the value was unchanged, which is harmless because it
        // only re-reads the model.
        set { Setze(Model.Schriftart, string.IsNullOrWhiteSpace(value) ? null : value.Trim(), (m, v) => m.Schriftart = v); OnPropertyChanged(nameof(HatSchriftart)); }
    }
    public string? Schriftfarbe
    {
        get => Model.Schriftfarbe;
        set { Setze(Model.Schriftfarbe, string.IsNullOrWhiteSpace(value) ? null : value.Trim(), (m, v) => m.Schriftfarbe = v); OnPropertyChanged(nameof(HatFarbe)); }
    }

    public bool HatSchriftart => !string.IsNullOrWhiteSpace(Model.Schriftart);
    public bool HatFarbe => !string.IsNullOrWhiteSpace(Model.Schriftfarbe);

    /// <summary>Alle Hervorhebungen der Zeile auf einmal löschen</summary>
    public void HervorhebungEntfernen()
    {
        // Each assignment goes through its own setter, so removing all highlighting can fire the
        // change callback up to five times.
        Fett = false; Kursiv = false; Unterstrichen = false;
        Schriftart = null; Schriftfarbe = null;
    }

    private void Setze<T>(T alt, T neu, Action<BelegPosition, T> setzen, bool neuBerechnen = false,
        [CallerMemberName] string? name = null)
    {
        // SetProperty returns false for an equal value, so an unchanged edit neither recalculates
        // nor reports a change.
        if (!SetProperty(alt, neu, Model, setzen, name))
            return;

        // Rows that are not calculated keep their stored total untouched, even when quantity or
        // price changes.
        if (neuBerechnen && IstBerechnet)
        {
            // The total uses Berechnungsmenge rather than the displayed Menge.
            Model.Gesamtbetrag = BelegRechner.PositionsGesamt(Model.Berechnungsmenge, Model.Einzelpreis, Model.RabattProz);
            OnPropertyChanged(nameof(Gesamtpreis));
        }
        _geaendert();
    }
}
