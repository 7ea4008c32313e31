using System.Linq;
using System.Windows;
using NorbeVio.App.ViewModels;
using NorbeVio.Domain;

namespace NorbeVio.App.Views;

/// <summary>
/// Dialog zum Speichern eines Beleg-Musters (Vorlage). Name, Belegart und
/// Verwenden-Kennzeichen werden eingegeben, der Aufrufer behandelt das Ergebnis.
/// </summary>
public partial class VorlageSpeichernDialog : Window
{
    /// <summary>Gibt den eingegebenen Namen zurück.</summary>
    public string Name { get; private set; } = "";
    /// <summary>Gibt die vom Benutzer gewählte Belegart zurück.</summary>
    public Belegart Belegart { get; private set; }
    /// <summary>Gibt zurück, ob die Vorlage zum Standard erklärt wurde.</summary>
    public bool Verwenden { get; private set; }

    /// <summary>
    /// Erzeugt den Dialog mit dem vorgeschlagenen Namen und der Belegart. Mit titel
    /// werden Fenstertitel und Überschrift ersetzt; mit verwendenAnbieten = false wird
    /// der Verwenden-Schalter ausgeblendet.
    /// </summary>
    public VorlageSpeichernDialog(string name, Belegart art, string? titel = null,
        bool verwendenAnbieten = true)
    {
        InitializeComponent();
        if (titel != null)
        {
            Title = titel;
            Ueberschrift.Text = titel;
        }
        NameFeld.Text = name;
        var arten = Codes.AlleBelegarten.Keys
            .Select(a => new Auswahl<Belegart>(a, Texte.Belegart(a))).ToList();
        ArtListe.ItemsSource = arten;
        // If the given type is not in the list, nothing is selected and OK will ask the user to
        // choose one.
        ArtListe.SelectedItem = arten.FirstOrDefault(a => a.Wert == art);
        if (!verwendenAnbieten)
        {
            VerwendenFeld.Visibility = Visibility.Collapsed;
        }
        // Focus and selection wait for Loaded, because before that the text box cannot take focus.
        Loaded += (_, _) =>
        {
            NameFeld.Focus();
            NameFeld.SelectAll();
        };
    }

    /// <summary>
    /// Bestätigt den Dialog: prüft Name und Belegart und beendet den Dialog mit Ja,
    /// andernfalls wird ein Hinweis angezeigt.
    /// </summary>
    private void Ok(object sender, RoutedEventArgs e)
    {
        // Leading and trailing spaces are removed before checking, so a name of only whitespace
        // counts as empty and is rejected.
        var name = NameFeld.Text.Trim();
        if (name.Length == 0)
        {
            Hinweis.Text = "Bitte einen Namen eingeben.";
            NameFeld.Focus();
            return;
        }
        // The text box already caps input at 60 characters; this check also covers text set from
        // code.
        if (name.Length > 60)
        {
            Hinweis.Text = "Der Name darf höchstens 60 Zeichen lang sein.";
            NameFeld.Focus();
            return;
        }
        if (ArtListe.SelectedItem is not Auswahl<Belegart> artwahl)
        {
            Hinweis.Text = "Bitte eine Belegart wählen.";
            return;
        }
        Name = name;
        Belegart = artwahl.Wert;
        Verwenden = VerwendenFeld.IsChecked == true;
        // Setting DialogResult closes the dialog; the properties are only filled on this path, so
        // after cancel they keep their defaults.
        DialogResult = true;
    }
}
