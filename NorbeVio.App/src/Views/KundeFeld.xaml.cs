using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using NorbeVio.Domain;

namespace NorbeVio.App.Views;

public partial class KundeFeld : UserControl
{
    public static readonly DependencyProperty KundeProperty = DependencyProperty.Register(
        nameof(Kunde), typeof(Adresse), typeof(KundeFeld),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            (d, _) => ((KundeFeld)d).TextZeigen()));

    public static readonly DependencyProperty KundenProperty = DependencyProperty.Register(
        nameof(Kunden), typeof(IReadOnlyList<Adresse>), typeof(KundeFeld));

    private bool _setztSelbst;

    public Adresse? Kunde
    {
        get => (Adresse?)GetValue(KundeProperty);
        set => SetValue(KundeProperty, value);
    }

    public IReadOnlyList<Adresse>? Kunden
    {
        get => (IReadOnlyList<Adresse>?)GetValue(KundenProperty);
        set => SetValue(KundenProperty, value);
    }

    public KundeFeld()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Bringt den Cursor in die Eingabe und markiert ihren Inhalt, damit man gleich die Nr tippen kann.
    /// </summary>
    public void FokusSetzen()
    {
        Eingabe.Focus();
        Eingabe.SelectAll();
    }

    /// <summary>Schreibt die Nummer des gewählten Kunden in die Anzeige – oder leert sie.</summary>
    private void TextZeigen()
    {
        // The flag keeps EingabeGeaendert from taking this write for typing and opening the list.
        _setztSelbst = true;
        Eingabe.Text = Kunde?.AdrNr.ToString() ?? string.Empty;
        _setztSelbst = false;
    }

    private void EingabeFokus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Queued behind focus handling, which would otherwise undo the selection made by a mouse
        // click.
        Dispatcher.BeginInvoke(DispatcherPriority.Input, Eingabe.SelectAll);
    }

    /// <summary>
    /// Treffer aus der geladenen Kundenliste: jedes Wort des Suchtextes muss in Name, Kurzname
    /// oder Ort vorkommen oder PLZ bzw. Nummer einleiten. Höchstens 200 Treffer.
    /// </summary>
    private List<Adresse> Suchen(string text)
    {
        IReadOnlyList<Adresse> source = Kunden ?? Array.Empty<Adresse>();
        string[] teile = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A search text of only blanks lists the first 200 customers unfiltered.
        if (teile.Length == 0)
            return source.Take(200).ToList();

        return source
            .Where(a => teile.All(t =>
                // im Namen, im Nachnamen, im Kurznamen, im Ort
                a.Name1.Contains(t, StringComparison.CurrentCultureIgnoreCase)
                || (a.Name2?.Contains(t, StringComparison.CurrentCultureIgnoreCase) ?? false)
                || a.Kurzname.Contains(t, StringComparison.CurrentCultureIgnoreCase)
                || (a.Ort?.Contains(t, StringComparison.CurrentCultureIgnoreCase) ?? false)
                || (a.Plz?.StartsWith(t) ?? false)
                || a.AdrNr.ToString().StartsWith(t)))
            // genaue Nr zuerst, dann Namen, die mit dem Suchtext beginnen
            .OrderBy(a => a.AdrNr.ToString() != teile[0])
            .ThenBy(a => !a.Name1.StartsWith(teile[0], StringComparison.CurrentCultureIgnoreCase))
            .Take(200)
            .ToList();
    }

    private void Zeigen(string text)
    {
        var treffer = Suchen(text);
        Treffer.ItemsSource = treffer;
        Treffer.SelectedIndex = treffer.Count > 0 ? 0 : -1;
        Liste.IsOpen = treffer.Count > 0;
    }

    private void EingabeGeaendert(object sender, TextChangedEventArgs e)
    {
        // Ignores text set by code and changes made while the input lacks focus, e.g. from a
        // binding.
        if (_setztSelbst || !Eingabe.IsKeyboardFocusWithin)
            return;
        if (string.IsNullOrWhiteSpace(Eingabe.Text))
        {
            Liste.IsOpen = false;
            return;
        }
        Zeigen(Eingabe.Text);
    }

    private void AufklappenGeklickt(object sender, RoutedEventArgs e)
    {
        if (Liste.IsOpen)
        {
            Liste.IsOpen = false;
            return;
        }
        Eingabe.Focus();
        // steht die Nummer des gewählten Kunden im Feld, kommt die ganze Liste
        // statt nur der Treffer zu genau dieser einen Nummer
        Zeigen(Eingabe.Text == Kunde?.AdrNr.ToString() ? "" : Eingabe.Text);
    }

    private void Waehlen(Adresse a)
    {
        Liste.IsOpen = false;
        Kunde = a;
        TextZeigen();
        Eingabe.SelectAll();
    }

    /// <summary>Weiter zum nächsten Feld des Formulars, sofern die Eingabe den Fokus noch hat.</summary>
    private void Weiter()
    {
        // Queued so that focus moves only after Waehlen and the key handling are finished.
        Dispatcher.BeginInvoke(DispatcherPriority.Input, () =>
        {
            if (Eingabe.IsKeyboardFocused)
                Eingabe.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        });
    }

    /// <summary>
    /// Schließt die Liste und stellt die Anzeige auf den gewählten Kunden zurück.
    /// </summary>
    private void Zuruecksetzen()
    {
        Liste.IsOpen = false;
        TextZeigen();
    }

    private void EingabeTaste(object sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            // Moves focus onto the selected item container so arrow keys keep working inside the
            // list.
            case Key.Down when Liste.IsOpen && Treffer.Items.Count > 0:
                Treffer.Focus();
                (Treffer.ItemContainerGenerator.ContainerFromIndex(Math.Max(0, Treffer.SelectedIndex))
                    as ListBoxItem)?.Focus();
                e.Handled = true;
                break;

            // F4 oder Alt+Pfeil runter: die ganze Liste aufklappen
            case Key.System when e.SystemKey == Key.Down:
            case Key.F4:
                Zeigen("");
                e.Handled = true;
                break;

            // Enter im leeren Feld: die ganze Liste aufklappen
            case Key.Enter when !Liste.IsOpen && string.IsNullOrWhiteSpace(Eingabe.Text):
                Zeigen("");
                e.Handled = true;
                break;

            case Key.Enter:
                // genau getippte Kundennummer direkt übernehmen
                if (int.TryParse(Eingabe.Text.Trim(), out int nr)
                    && Kunden?.FirstOrDefault(k => k.AdrNr == nr) is Adresse genau
                    && !ReferenceEquals(genau, Kunde))
                {
                    Waehlen(genau);
                    Weiter();
                }
                // sonst den markierten Treffer der offenen Liste
                else if (Liste.IsOpen
                    && Treffer.SelectedItem is Adresse gewaehlt)
                {
                    Waehlen(gewaehlt);
                    Weiter();
                }
                else if (Liste.IsOpen)
                    Zuruecksetzen();
                // Kunde schon gewählt: nur weiter zum nächsten Feld
                else if (Kunde is not null)
                    Weiter();
                // Enter is always handled, even when nothing happens, so it never reaches a
                // default button.
                e.Handled = true;
                break;

            case Key.Escape:
                Zuruecksetzen();
                e.Handled = true;
                break;
        }
    }

    private void TrefferTaste(object sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Enter when Treffer.SelectedItem is Adresse gewaehlt:
                Waehlen(gewaehlt);
                Eingabe.Focus();
                e.Handled = true;
                break;
            // Escape schließt die Liste und kehrt in die Eingabe zurück
            case Key.Escape:
                Zuruecksetzen();
                Eingabe.Focus();
                e.Handled = true;
                break;
        }
    }

    private void TrefferDoppelklick(object sender, MouseButtonEventArgs e)
    {
        if (Treffer.SelectedItem is Adresse gewaehlt)
        {
            Waehlen(gewaehlt);
            Eingabe.Focus();
        }
    }

    /// <summary>
    /// Geht der Fokus in die Trefferliste, bleibt sie offen; sonst wird die Liste geschlossen
    /// und die Anzeige auf den gewählten Kunden zurückgestellt.
    /// </summary>
    private void EingabeVerlassen(object sender, KeyboardFocusChangedEventArgs e)
    {
        // The list sits in a Popup with its own visual tree, so both the target check and
        // IsKeyboardFocusWithin are needed to keep it open while moving into it.
        if (e.NewFocus is DependencyObject neuesZiel
            && (Treffer.IsAncestorOf(neuesZiel) || ReferenceEquals(neuesZiel, Treffer)))
        {
            return;
        }
        if (Liste.IsKeyboardFocusWithin)
            return;
        Zuruecksetzen();
    }
}
