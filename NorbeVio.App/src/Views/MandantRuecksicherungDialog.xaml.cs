/*
 * Asks where a backup should be restored as a new client and returns that choice as Ergebnis. The
 * constructor collects the client numbers and database names already in use. It proposes a free
 * number, takes the original name and suggests a database name derived from both. Number and name
 * edits keep regenerating that suggestion until the user types a database name by hand. Ok checks
 * every field and leaves the dialog open with a hint on the first failure.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeVio.Data;

namespace NorbeVio.App.Views;

/// <summary>Ziel für das Zurückspielen einer Sicherung: Nummer, Name und (optional) Datenbank des neuen Mandanten.</summary>
public partial class MandantRuecksicherungDialog : Window
{
    private readonly IReadOnlySet<int> _belegteNummern;
    private readonly IReadOnlySet<string> _belegteDatenbanken;
    /// <summary>
    /// Set once the user edits the database name, after which suggestions no longer overwrite it.
    /// </summary>
    private bool _datenbankVonHand;
    private bool _automatisch;   // unterscheidet eigene Änderungen von Eingaben des Benutzers

    /// <summary>Die vorgenommene Zuordnung; null, wenn abgebrochen wurde.</summary>
    public MandantEintrag? Ergebnis { get; private set; }

    public MandantRuecksicherungDialog(SicherungsInfo info, IReadOnlyCollection<MandantEintrag> vorhanden)
    {
        InitializeComponent();
        _belegteNummern = vorhanden.Select(m => m.Nr).ToHashSet();
        // Database names are compared case-insensitively, so "Firma_1" counts as taken when
        // "firma_1" exists.
        _belegteDatenbanken = vorhanden.Select(m => m.Datenbank).ToHashSet(StringComparer.OrdinalIgnoreCase);

        Inhalt.Text = $"Sicherung von „{info.MandantName}“ (Mandant {info.MandantNr}, Datenbank {info.Datenbank}) " +
                      $"vom {info.Erstellt:dd.MM.yyyy HH:mm}" + (info.Computer != null ? $" auf {info.Computer}" : "") +
                      $", Programmversion {info.Programmversion} · {info.Tabellen.Count} Tabellen, {info.Zeilen:N0} Datensätze.";

        // Die ursprüngliche Nummer ist auf diesem Server meist belegt – dann die nächste freie vorschlagen.
        var nr = _belegteNummern.Contains(info.MandantNr)
            ? (_belegteNummern.Count == 0 ? 1 : _belegteNummern.Max() + 1)
            : info.MandantNr;
        // With numbers {1, 2, 5} in use and a backup of client 2, the proposal above is 6; an
        // unused original number is kept as is.
        NrFeld.Text = nr.ToString();
        NameFeld.Text = info.MandantName;
        DatenbankVorschlagen();

        Loaded += (_, _) => { NameFeld.Focus(); NameFeld.SelectAll(); };
    }

    private void DatenbankVorschlagen()
    {
        if (_datenbankVonHand || Datenbank == null) return;   // von Hand geändert oder noch im Aufbau
        _automatisch = true;
        // A number that does not parse is passed as 0 to the suggestion.
        Datenbank.Text = MandantenDb.DatenbankVorschlag(int.TryParse(NrFeld.Text, out var n) ? n : 0, NameFeld.Text);
        _automatisch = false;
    }

    private void NrGeaendert(object sender, TextChangedEventArgs e) => DatenbankVorschlagen();
    private void NameGeaendert(object sender, TextChangedEventArgs e) => DatenbankVorschlagen();
    /// <summary>
    /// Only changes made outside DatenbankVorschlagen count as manual, because that method raises
    /// _automatisch around its own assignment.
    /// </summary>
    private void DatenbankGeaendert(object sender, TextChangedEventArgs e) { if (!_automatisch) _datenbankVonHand = true; }

    private void Ok(object sender, RoutedEventArgs e)
    {
        var db = Datenbank.Text.Trim();
        // The checks run in a fixed order and stop at the first failure, so only one hint is shown
        // at a time.
        if (!int.TryParse(NrFeld.Text.Trim(), out var nr) || nr < 1) { Hinweis.Text = "Bitte eine Mandantennummer ab 1 eingeben."; return; }
        if (_belegteNummern.Contains(nr)) { Hinweis.Text = $"Die Nummer {nr} ist bereits vergeben."; return; }
        if (string.IsNullOrWhiteSpace(NameFeld.Text)) { Hinweis.Text = "Bitte einen Namen eingeben."; return; }
        // Only letters, digits, "-" and "_" pass, so "Mandant 7" is rejected because of the space,
        // and an empty name fails as well.
        if (db.Length == 0 || db.Any(c => !char.IsLetterOrDigit(c) && c != '-' && c != '_'))
        { Hinweis.Text = "Der Datenbankname darf nur Buchstaben, Ziffern, „-“ und „_“ enthalten."; return; }
        if (_belegteDatenbanken.Contains(db)) { Hinweis.Text = $"Die Datenbank „{db}“ gehört bereits zu einem Mandanten."; return; }

        // An empty server field becomes null rather than an empty string.
        Ergebnis = new MandantEintrag { Nr = nr, Name = NameFeld.Text.Trim(), Datenbank = db,
            Server = string.IsNullOrWhiteSpace(Server.Text) ? null : Server.Text.Trim() };
        DialogResult = true;
    }
}
