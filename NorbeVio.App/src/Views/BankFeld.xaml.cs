/*
 * Provides a bank-name input with a searchable bank list in a popup. Typing at least two
 * characters, pressing F4 or Alt+Down, or clicking the drop button loads the bank directory
 * asynchronously, filters it with BankVerzeichnis.Suchen and opens the list. Choosing an entry
 * with Enter or a double-click writes the name, and the BIC if the bank has one, into two-way
 * bound properties. Escape restores the value remembered when focus entered. The _setztSelbst flag
 * keeps the control's own writes from reopening the list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeVio.App.Services;
using NorbeVio.Domain;

namespace NorbeVio.App.Views;

// Bankname mit Bankensuche. Die Angabe bleibt frei; eine gewählte Bank setzt
// Namen und, wenn vorhanden, den BIC.
public partial class BankFeld : UserControl
{
    /// <summary>
    /// Both properties bind two-way by default, so a plain binding in the surrounding view receives
    /// the chosen bank's values without extra settings.
    /// </summary>
    public static readonly DependencyProperty BanknameProperty = DependencyProperty.Register(nameof(Bankname), typeof(string), typeof(BankFeld), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
    public static readonly DependencyProperty BicProperty = DependencyProperty.Register(nameof(Bic), typeof(string), typeof(BankFeld), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public string Bankname
    {
        get => (string)GetValue(BanknameProperty);
        set => SetValue(BanknameProperty, value);
    }

    public string Bic { get => (string)GetValue(BicProperty); set => SetValue(BicProperty, value); }

    /// <summary>
    /// True only while Waehlen or Abbrechen assign values; EingabeGeaendert ignores text changes
    /// while it is set.
    /// </summary>
    private bool _setztSelbst;
    /// <summary>
    /// Value that Escape restores; taken when focus enters from outside and again after each
    /// choice.
    /// </summary>
    private string _vorher;

    public BankFeld()
    {
        InitializeComponent();
    }

    // Beim Betreten des Feldes wird der alte Wert gemerkt und das Verzeichnis
    // schon einmal geladen.
    private void EingabeFokus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Without this, clicking from the list back into the input would store the half-typed
        // search text as the value Escape restores.
        if (e.OldFocus is DependencyObject alt && Treffer.IsAncestorOf(alt))
        {
            return; // von der Liste zurück zur Eingabe
        }
        _vorher = Bankname;
        // The task is discarded, so loading starts before the first search; any failure here is
        // not observed.
        _ = BankVerzeichnis.AlleAsync();
    }

    /// <summary>
    /// Loading failures are logged and show nothing. Several calls can overlap, and whichever
    /// finishes last sets the list.
    /// </summary>
    private async void Zeigen(string text)
    {
        IReadOnlyList<Bank> banken;
        try
        {
            banken = await BankVerzeichnis.AlleAsync();
        }
        catch (Exception ex)
        {
            Protokoll.Schreibe("Banken konnten nicht geladen werden: " + ex.Message);
            return;
        }
        // Wer das Feld inzwischen verlassen hat, bekommt keine Liste aufgeklappt.
        if (!Eingabe.IsKeyboardFocusWithin && !Treffer.IsKeyboardFocusWithin)
        {
            return;
        }
        // At most 200 hits. The first hit is preselected so Enter takes it at once; with no hits,
        // -1 clears the selection.
        List<Bank> treffer = BankVerzeichnis.Suchen(banken, text, 200);
        Treffer.ItemsSource = treffer;
        Treffer.SelectedIndex = treffer.Count > 0 ? 0 : -1;
        if (treffer.Count > 0)
        {
            Treffer.ScrollIntoView(treffer[0]);
        }
        Liste.IsOpen = treffer.Count > 0;
    }

    private void EingabeGeaendert(object sender, TextChangedEventArgs e)
    {
        // Was das Feld sich selbst einträgt, zeigt keine Liste.
        if (_setztSelbst || !Eingabe.IsKeyboardFocusWithin)
        {
            return;
        }
        // Text such as " a " trims to one character, so the list closes instead of searching.
        if (Eingabe.Text.Trim().Length < 2)
        {
            Liste.IsOpen = false;
            return;
        }
        Zeigen(Eingabe.Text);
    }

    // ▼: die Liste auch ohne Tippen zeigen.
    private void AufklappenGeklickt(object sender, RoutedEventArgs e)
    {
        // The button toggles the list: a second click closes it.
        if (Liste.IsOpen)
        {
            Liste.IsOpen = false;
            return;
        }
        // Focus first so that the focus check in Zeigen passes after loading.
        Eingabe.Focus();
        Zeigen(Eingabe.Text);
    }

    // Ein vorhandener BIC wird nicht geleert, wenn die gewählte Bank keinen hat.
    private void Waehlen(Bank b)
    {
        Liste.IsOpen = false;
        _setztSelbst = true;
        Bankname = b.Name;
        if (!string.IsNullOrEmpty(b.Bic))
        {
            Bic = b.Bic;
        }
        _setztSelbst = false;
        Eingabe.CaretIndex = Eingabe.Text.Length;
        // The choice becomes the new restore point, so a later Escape keeps it.
        _vorher = Bankname;
        IbanFeld.NachbarnAktualisieren(this);
    }

    private void Abbrechen()
    {
        Liste.IsOpen = false;
        _setztSelbst = true;
        // Restores the remembered text and selects it all, so the next keystroke replaces it.
        Bankname = _vorher;
        _setztSelbst = false;
        Eingabe.SelectAll();
    }

    // Pfeil abwärts springt in die offene Liste; Alt+Pfeil abwärts oder F4 öffnet
    // sie, Enter übernimmt den Treffer, Escape bricht ab.
    private void EingabeTaste(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Down && Liste.IsOpen && Treffer.Items.Count > 0)
        {
            Treffer.Focus();
            // A SelectedIndex of -1 becomes 0. If no container exists yet, only the list itself
            // gets focus.
            if (Treffer.ItemContainerGenerator.ContainerFromIndex(Math.Max(0, Treffer.SelectedIndex)) is ListBoxItem eintrag)
            {
                eintrag.Focus();
            }
            e.Handled = true;
        }
        else if ((e.Key == Key.Down && Keyboard.Modifiers == ModifierKeys.Alt) || e.Key == Key.F4)
        {
            Zeigen(Eingabe.Text);
            e.Handled = true;
        }
        else if (e.Key == Key.Enter && Liste.IsOpen && Treffer.SelectedItem is Bank b)
        {
            Waehlen(b);
            e.Handled = true;
        }
        else if (e.Key == Key.Escape && Liste.IsOpen)
        {
            Abbrechen();
            e.Handled = true;
        }
    }

    private void TrefferTaste(object sender, KeyEventArgs e)
    {
        // Focus goes back to the input so typing continues there after choosing or cancelling.
        if (e.Key == Key.Enter && Treffer.SelectedItem is Bank b)
        {
            Waehlen(b);
            Eingabe.Focus();
            e.Handled = true;
        }
        else if (e.Key == Key.Escape)
        {
            Abbrechen();
            Eingabe.Focus();
            e.Handled = true;
        }
    }

    private void TrefferDoppelklick(object sender, MouseButtonEventArgs e)
    {
        // Uses the item the first click of the double-click selected.
        if (Treffer.SelectedItem is Bank b)
        {
            Waehlen(b);
            Eingabe.Focus();
        }
    }
}
