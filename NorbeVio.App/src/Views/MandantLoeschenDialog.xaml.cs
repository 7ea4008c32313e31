/*
 * Confirms removal of a client either from the list only or together with its database. The delete
 * button stays disabled until the typed confirmation matches the client name. Callers read
 * DatenbankLoeschen and SicherungAnlegen after the dialog returns true.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorbeVio.App.Views;

/// <summary>Doppelte Bestätigung zum Entfernen eines Mandanten: bewusste Wahl plus Name zur Bestätigung.</summary>
public partial class MandantLoeschenDialog : Window
{
    private readonly string _name;

    public bool DatenbankLoeschen => MitDatenbank.IsChecked == true;
    public bool SicherungAnlegen => Sichern.IsChecked == true;

    public MandantLoeschenDialog(string name, string datenbank, string inhalt)
    {
        InitializeComponent();
        _name = name;
        Ueberschrift.Text = $"Mandant „{name}“ löschen";
        Inhalt.Text = $"Datenbank „{datenbank}“ · {inhalt}";
        BestaetigungText.Text = $"Zur Bestätigung bitte den Namen des Mandanten eingeben: {name}";
        Loaded += (_, _) => Bestaetigung.Focus();
    }

    private void ArtGeaendert(object sender, RoutedEventArgs e)
    {
        if (Sichern == null) return;   // noch im Aufbau (InitializeComponent löst das RadioButton-Ereignis aus)
        // A backup only makes sense when the database itself is deleted, so the option is disabled
        // otherwise.
        Sichern.IsEnabled = DatenbankLoeschen;
        LoeschenKnopf.Content = DatenbankLoeschen ? "Endgültig löschen" : "Aus Liste entfernen";
        Pruefen();
    }

    private void BestaetigungGeaendert(object sender, TextChangedEventArgs e) => Pruefen();

    private void Pruefen()
    {
        // Pruefen can run from ArtGeaendert while the window is still being built, before the
        // button exists.
        if (LoeschenKnopf == null) return;
        // Leading and trailing spaces and letter case are ignored, so " müller gmbh " unlocks the
        // button for the name "Müller GmbH".
        LoeschenKnopf.IsEnabled = string.Equals(Bestaetigung.Text.Trim(), _name, StringComparison.CurrentCultureIgnoreCase);
        Hinweis.Text = DatenbankLoeschen && !SicherungAnlegen ? "Ohne Sicherung lassen sich die Daten nicht wiederherstellen." : "";
    }

    private void Ok(object sender, RoutedEventArgs e) => DialogResult = true;
}
