using System.Globalization;
using System.Windows;

namespace NorbeVio.App.Views;

/// <summary>
/// Dialog für eine Lagerkorrektur von Hand: Zugang oder Abgang, Menge und Buchungstext.
/// Die Menge wird ohne Vorzeichen eingegeben, die Richtung bestimmt das Vorzeichen.
/// </summary>
public partial class LagerKorrekturDialog
{
    /// <summary>Menge mit Vorzeichen: Zugang positiv, Abgang negativ.</summary>
    public decimal Menge { get; private set; }
    public string Text { get; private set; } = "";

    public LagerKorrekturDialog(string artikel)
    {
        InitializeComponent();
        Ueberschrift.Text = artikel;

        TextFeld.ItemsSource = new[] { "Wareneingang", "Bruch / Schwund", "Eigenverbrauch", "Korrektur" };
        TextFeld.Text = "Wareneingang";

        // Passt der vorbelegte Standardtext nicht mehr zur gewählten Richtung, wird der
        // Standardtext der neuen Richtung eingesetzt. Von Hand Eingegebenes bleibt unberührt.
        ZugangFeld.Checked += (_, _) =>
        {
            if (TextFeld.Text == "Bruch / Schwund")
                TextFeld.Text = "Wareneingang";
        };
        AbgangFeld.Checked += (_, _) =>
        {
            if (TextFeld.Text == "Wareneingang")
                TextFeld.Text = "Bruch / Schwund";
        };

        Loaded += (_, _) => MengeFeld.Focus();
    }

    private void Ok(object sender, RoutedEventArgs e)
    {
        // Parsed in the current culture, so in German "1,5" gives 1.5; zero, negative and
        // unreadable input are rejected.
        if (!decimal.TryParse(MengeFeld.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal menge)
            || menge <= 0)
        {
            Hinweis.Text = "Bitte eine Menge größer 0 eingeben.";
            MengeFeld.Focus();
            return;
        }
        // The direction sets the sign: an Abgang of 3 is stored as -3.
        Menge = AbgangFeld.IsChecked == true ? -menge : menge;
        Text = TextFeld.Text.Trim();
        DialogResult = true;
    }
}
