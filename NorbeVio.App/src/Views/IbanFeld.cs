using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeVio.App.Services;
using NorbeVio.Domain;

namespace NorbeVio.App.Views;

/// <summary>
/// Macht aus einem Textfeld das IBAN-Feld: prüft die IBAN, erkennt den Bankcode darin und
/// füllt BIC und Bankname beim Verlassen des Feldes.
///
/// Genutzt als angehängte Eigenschaft
/// `views:IbanFeld.Aktiv="True"`.
/// </summary>
public static class IbanFeld
{
    public static readonly DependencyProperty AktivProperty = DependencyProperty.RegisterAttached(
        "Aktiv", typeof(bool), typeof(IbanFeld), new PropertyMetadata(false, AktivGeaendert));

    public static bool GetAktiv(DependencyObject d) => (bool)d.GetValue(AktivProperty);

    public static void SetAktiv(DependencyObject d, bool wert) => d.SetValue(AktivProperty, wert);

    // IBAN beim Betreten des Feldes. Weicht sie beim Verlassen davon ab, werden
    // Bankname und BIC überschrieben, sonst nur leere Felder ergänzt.
    private static readonly DependencyProperty AlterWertProperty =
        DependencyProperty.RegisterAttached("AlterWert", typeof(string), typeof(IbanFeld));

    private static void AktivGeaendert(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only a TextBox is handled; on any other element the property has no effect.
        if (d is not TextBox tb)
            return;

        // Handlers come off first so that setting Aktiv to true twice never attaches them twice,
        // and setting it to false detaches them.
        tb.GotFocus -= Betreten;
        tb.LostFocus -= Verlassen;
        if (e.NewValue is true)
        {
            tb.GotFocus += Betreten;
            tb.LostFocus += Verlassen;
        }
    }

    // Den Wert beim Betreten festhalten: beim Verlassen entscheidet er, ob Bankname und
    // BIC überschrieben werden.
    private static void Betreten(object sender, RoutedEventArgs e)
    {
        var tb = (TextBox)sender;
        // Stored in the same normalised form as in Verlassen, so merely reformatting the text does
        // not count as a changed IBAN.
        tb.SetValue(AlterWertProperty, Iban.Normalisieren(tb.Text));
        tb.ClearValue(Control.BackgroundProperty);
    }

    private static async void Verlassen(object sender, RoutedEventArgs e)
    {
        var tb = (TextBox)sender;
        // aufbereiten und prüfen
        string iban = Iban.Normalisieren(tb.Text);
        // Only rewritten when normalising changed something, so an already clean entry does not
        // fire a fresh text update.
        if (iban != tb.Text)
        {
            tb.Text = iban;
            // Binding sofort ziehen, sonst greifen die Automatik-Schritte ins Leere
            tb.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }
        tb.ClearValue(Control.BackgroundProperty);
        tb.ClearValue(FrameworkElement.ToolTipProperty);
        // An empty field is not an error: background and tooltip stay cleared.
        if (iban.Length == 0)
            return;
        if (!Iban.IstGueltig(iban))
        {
            tb.Background = FehlerHintergrund;
            tb.ToolTip = "IBAN ist ungültig (Länge oder Prüfziffer falsch).";
            return;
        }

        // Bankname und BIC aus dem Bankenverzeichnis, wenn die IBAN einen Bankcode enthält.
        // Eine IBAN ohne erkennbaren Bankcode bleibt ohne Meldung.
        (string Land, string Code)? bank = Iban.Bankcode(iban);
        if (bank is null)
            return;
        // Ziel der Automatik ist der Datensatz hinter dem Feld
        object? ziel = tb.DataContext;
        // Without a data context there is no record to fill, so the directory is not queried.
        if (ziel is null)
            return;
        Bank? b;
        try
        {
            b = await BankVerzeichnis.ZurIbanAsync(iban);
        }
        catch (Exception ex)
        {
            // Kein Meldungsfenster beim Verlassen eines Feldes, nur ins Protokoll
            Protokoll.Schreibe("Banken konnten nicht geladen werden: " + ex.Message);
            return;
        }
        if (b is null)
        {
            // Hinweis mit Land und Bankcode, damit man weiß, was fehlt
            tb.ToolTip = $"Bankcode {bank.Value.Code} ({bank.Value.Land}) ist im Bankenverzeichnis nicht enthalten " +
                         "– im Firmenstamm unter „Banken“ ergänzen.";
            return;
        }

        // Leere Felder werden ergänzt; wurde die IBAN geändert, werden sie überschrieben.
        bool ueberschreiben = (string?)tb.GetValue(AlterWertProperty) != iban;
        Setzen(ziel, "Bankname", b.Name, ueberschreiben);
        Setzen(ziel, "BIC", b.Bic, ueberschreiben);
        // Hinweis am Feld, was gefüllt wurde
        tb.ToolTip = $"{b.Name} · BIC {b.Bic}";
        // The record was changed through reflection, so the neighbouring bound fields have to be
        // refreshed by hand.
        NachbarnAktualisieren(tb);
    }

    /// <summary>
    /// Zieht die Anzeige der Nachbarfelder im selben Panel nach, die am selben Datensatz hängen.
    /// </summary>
    public static void NachbarnAktualisieren(FrameworkElement feld)
    {
        // Only siblings in the same Panel are reached; fields nested deeper or elsewhere are not
        // refreshed.
        if (feld.Parent is not Panel spalte)
            return;
        foreach (var n in spalte.Children.OfType<FrameworkElement>().Where(n => n != feld && n.DataContext == feld.DataContext))
        {
            if (n is TextBox tb)
                tb.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
            else if (n is BankFeld bf)
            {
                bf.GetBindingExpression(BankFeld.BanknameProperty)?.UpdateTarget();
                bf.GetBindingExpression(BankFeld.BicProperty)?.UpdateTarget();
            }
        }
    }

    private static readonly Brush FehlerHintergrund = new SolidColorBrush(Color.FromRgb(248, 200, 200));

    /// <summary>
    /// Setzt eine beschreibbare String-Eigenschaft des Datensatzes; ohne Überschreiben nur,
    /// wenn sie noch leer ist.
    /// </summary>
    private static void Setzen(object ziel, string eigenschaft, string wert, bool ueberschreiben)
    {
        PropertyInfo? info = ziel.GetType().GetProperty(eigenschaft);
        // A missing, read-only or non-string property and an empty value are skipped without an
        // error.
        if (info is null || !info.CanWrite || info.PropertyType != typeof(string) || string.IsNullOrEmpty(wert))
            return;
        if (!ueberschreiben && !string.IsNullOrWhiteSpace(info.GetValue(ziel) as string))
            return;
        info.SetValue(ziel, wert);
    }
}
