/*
 * Implements an article-number input: a text box (Eingabe) with a popup (Liste) holding a hit list
 * (Treffer), wired to caller-supplied lookup delegates. Typing copies the text into Nummer, clears
 * Fehler and, while the box has focus, refills the popup through Suche. Confirming keys all go
 * through NachRechts, which decides between the Textzeile event, the Weiter event, picking an
 * article (Gewaehlt) and setting an error message. The text captured when focus arrives
 * (_textBeimFokus) is what "unchanged" means for Weiter, Unveraendert and the error on leaving.
 * _setztSelbst keeps Nummer and the box text from echoing each other.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeVio.Domain;

namespace NorbeVio.App.Views;

/// <summary>
/// Artikelnummer-Eingabe mit Live-Suche.
///
/// Enter, Tab und Pfeil rechts (am Ende) bestätigen die Eingabe, „T“ schaltet in die
/// Textzeile, Umschalt+Tab und Pfeil links (am Anfang) gehen zurück; F4 oder Alt+Pfeil ab
/// öffnen die Trefferliste, Pfeil ab wechselt in die geöffnete Liste.
/// </summary>
public partial class ArtikelFeld : UserControl
{
    /// <summary>
    /// Its change callback pushes outside writes into the text box; typing writes back the other
    /// way through EingabeGeaendert, and the shared guard stops the two from looping.
    /// </summary>
    public static readonly DependencyProperty NummerProperty = DependencyProperty.Register(
        nameof(Nummer),
        typeof(string),
        typeof(ArtikelFeld),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            (d, _) => ((ArtikelFeld)d).NummerGesetzt()));

    /// <summary>
    /// While this is null, Zeigen closes the popup and never opens it, so no hit list appears.
    /// </summary>
    public static readonly DependencyProperty SucheProperty = DependencyProperty.Register(
        nameof(Suche), typeof(Func<string, IReadOnlyList<Artikel>>), typeof(ArtikelFeld));

    /// <summary>
    /// Exact lookup; in NachRechts its result takes precedence over whatever hit is highlighted in
    /// the list.
    /// </summary>
    public static readonly DependencyProperty FindeNummerProperty = DependencyProperty.Register(
        nameof(FindeNummer), typeof(Func<string, Artikel?>), typeof(ArtikelFeld));

    /// <summary>
    /// Defaults to true; the callback only runs on a real change, so the constructor applies the
    /// default itself.
    /// </summary>
    public static readonly DependencyProperty EkAnzeigenProperty = DependencyProperty.Register(
        nameof(EkAnzeigen), typeof(bool), typeof(ArtikelFeld), new PropertyMetadata(true,
            (d, _) => ((ArtikelFeld)d).EkSpalteSetzen()));

    /// <summary>
    /// When this is null, NachRechts falls back to its fixed message and EingabeVerlassen sets
    /// Fehler to null.
    /// </summary>
    public static readonly DependencyProperty PruefeProperty = DependencyProperty.Register(
        nameof(Pruefe), typeof(Func<string, string?>), typeof(ArtikelFeld));

    /// <summary>
    /// Cleared on every text change and on confirming an empty entry.
    /// </summary>
    public static readonly DependencyProperty FehlerProperty = DependencyProperty.Register(
        nameof(Fehler), typeof(string), typeof(ArtikelFeld), new PropertyMetadata(null));

    /// <summary>Die Artikelnummer (standardmäßig zweiseitig gebunden)</summary>
    public string? Nummer
    {
        get => (string?)GetValue(NummerProperty);
        set => SetValue(NummerProperty, value);
    }

    /// <summary>Liefert die Treffer zur Eingabe</summary>
    public Func<string, IReadOnlyList<Artikel>>? Suche
    {
        get => (Func<string, IReadOnlyList<Artikel>>?)GetValue(SucheProperty);
        set => SetValue(SucheProperty, value);
    }

    /// <summary>Liefert den Artikel zu einer vollständigen Artikelnummer</summary>
    public Func<string, Artikel?>? FindeNummer
    {
        get => (Func<string, Artikel?>?)GetValue(FindeNummerProperty);
        set => SetValue(FindeNummerProperty, value);
    }

    /// <summary>EK-Spalte der Trefferliste anzeigen</summary>
    public bool EkAnzeigen
    {
        get => (bool)GetValue(EkAnzeigenProperty);
        set => SetValue(EkAnzeigenProperty, value);
    }

    /// <summary>Prüft die Eingabe und liefert die Fehlermeldung, null wenn OK</summary>
    public Func<string, string?>? Pruefe
    {
        get => (Func<string, string?>?)GetValue(PruefeProperty);
        set => SetValue(PruefeProperty, value);
    }

    /// <summary>Fehlermeldung unter dem Feld</summary>
    public string? Fehler
    {
        get => (string?)GetValue(FehlerProperty);
        set => SetValue(FehlerProperty, value);
    }

    /// <summary>
    /// The Textzeile, Zurueck and Weiter events bubble, so any enclosing element can handle them
    /// without subscribing to this control directly.
    /// </summary>
    public static readonly RoutedEvent TextzeileEvent = EventManager.RegisterRoutedEvent(
        nameof(Textzeile), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ArtikelFeld));

    public static readonly RoutedEvent ZurueckEvent = EventManager.RegisterRoutedEvent(
        nameof(Zurueck), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ArtikelFeld));

    public static readonly RoutedEvent WeiterEvent = EventManager.RegisterRoutedEvent(
        nameof(Weiter), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ArtikelFeld));

    /// <summary>„T“ bestätigt — Wechsel in die Textzeile</summary>
    public event RoutedEventHandler? Textzeile
    {
        add => AddHandler(TextzeileEvent, value);
        remove => RemoveHandler(TextzeileEvent, value);
    }

    /// <summary>Umschalt+Tab oder Pfeil links am Anfang der Eingabe</summary>
    public event RoutedEventHandler? Zurueck
    {
        add => AddHandler(ZurueckEvent, value);
        remove => RemoveHandler(ZurueckEvent, value);
    }

    /// <summary>Bestätigung bei unveränderter Eingabe</summary>
    public event RoutedEventHandler? Weiter
    {
        add => AddHandler(WeiterEvent, value);
        remove => RemoveHandler(WeiterEvent, value);
    }

    /// <summary>Fokus in die Eingabe, Inhalt markiert</summary>
    public void FokusSetzen()
    {
        Eingabe.Focus();
        Eingabe.SelectAll();
    }

    /// <summary>Öffnet die Trefferliste zur Eingabe</summary>
    public void ListeOeffnen()
    {
        // Focus comes first so the popup opens with the whole text selected; alleWennLeer makes an
        // empty box still query Suche.
        FokusSetzen();
        Zeigen(Eingabe.Text, alleWennLeer: true);
    }

    /// <summary>
    /// Raised only from Waehlen, after the popup has closed; the args carry the chosen article.
    /// </summary>
    public event EventHandler<ArtikelGewaehltEventArgs>? Gewaehlt
    {
        add => AddHandler(GewaehltEvent, value);
        remove => RemoveHandler(GewaehltEvent, value);
    }

    public static readonly RoutedEvent GewaehltEvent = EventManager.RegisterRoutedEvent(
        nameof(Gewaehlt),
        RoutingStrategy.Bubble,
        typeof(EventHandler<ArtikelGewaehltEventArgs>),
        typeof(ArtikelFeld));

    /// <summary>
    /// Snapshot of the untrimmed text at focus time; NachRechts and EingabeVerlassen compare it
    /// with the untrimmed current text, so adding a trailing space counts as a change.
    /// </summary>
    private string _textBeimFokus = "";

    public ArtikelFeld()
    {
        InitializeComponent();
        EkSpalteSetzen();
    }

    private void EkSpalteSetzen()
    {
        Treffer.Tag = EkAnzeigen;
        EkKopf.Visibility = EkAnzeigen ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>Überträgt Nummer in die Eingabe.</summary>
    private void NummerGesetzt()
    {
        // When the change came from EingabeGeaendert, returning here keeps the box text and caret
        // from being reset mid-typing.
        if (_setztSelbst) return;
        _setztSelbst = true;
        Eingabe.Text = Nummer ?? "";
        _setztSelbst = false;
    }

    private bool _setztSelbst;

    private void EingabeFokus(object sender, KeyboardFocusChangedEventArgs e)
    {
        _textBeimFokus = Eingabe.Text;
        // Queued at input priority so the select-all runs after the focus change has finished
        // rather than inside it.
        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, Eingabe.SelectAll);
    }

    private void EingabeGeaendert(object sender, TextChangedEventArgs e)
    {
        if (_setztSelbst) return;
        _setztSelbst = true;
        // Writing Nummer fires NummerGesetzt, which sees the guard and returns.
        Nummer = Eingabe.Text;
        _setztSelbst = false;
        // Eintrag geändert: Fehlermeldung ausblenden.
        Fehler = null;
        // Die Liste nur, während in der Eingabe getippt wird.
        if (Eingabe.IsKeyboardFocusWithin) Zeigen(Eingabe.Text);
    }

    private void AufklappenGeklickt(object sender, RoutedEventArgs e)
    {
        // The drop-down button toggles: a second click just closes the popup.
        if (Liste.IsOpen)
        {
            Liste.IsOpen = false;
            return;
        }
        // Focus goes back to the box so the arrow and Enter handling in EingabeTaste applies to
        // the opened list.
        Zeigen(Eingabe.Text, alleWennLeer: true);
        Eingabe.Focus();
    }

    /// <summary>Liste zu und Eingabe seit dem Fokuserhalt unverändert.</summary>
    public bool Unveraendert => !Liste.IsOpen && Eingabe.Text == _textBeimFokus;

    /// <summary>
    /// The first hit is preselected and the popup opens only with at least one hit; e.g. Suche
    /// returning 0 items closes it. Whitespace-only text closes it unless alleWennLeer is set, in
    /// which case that text is passed to Suche untrimmed.
    /// </summary>
    private void Zeigen(string text, bool alleWennLeer = false)
    {
        if (Suche == null || (string.IsNullOrWhiteSpace(text) && !alleWennLeer))
        {
            Liste.IsOpen = false;
            return;
        }
        var treffer = Suche(text);
        Treffer.ItemsSource = treffer;
        Treffer.SelectedIndex = treffer.Count > 0 ? 0 : -1;
        Liste.IsOpen = treffer.Count > 0;
    }

    private void Waehlen(Artikel a)
    {
        Liste.IsOpen = false;
        RaiseEvent(new ArtikelGewaehltEventArgs(GewaehltEvent, this, a));
    }

    /// <summary>
    /// False for empty text, so in an empty box Left and Right rely on the caret checks, which both
    /// pass at position 0.
    /// </summary>
    private bool AllesMarkiert => Eingabe.Text.Length > 0 && Eingabe.SelectionLength == Eingabe.Text.Length;

    private void EingabeTaste(object sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            // Moves focus into the list and onto the highlighted row (row 0 if none); if that
            // row's container is not generated yet, only the list itself gets focus.
            case Key.Down when Liste.IsOpen && Treffer.Items.Count > 0:
                Treffer.Focus();
                (Treffer.ItemContainerGenerator.ContainerFromIndex(Math.Max(0, Treffer.SelectedIndex)) as ListBoxItem)?.Focus();
                e.Handled = true;
                break;
            // With Alt held, WPF reports the arrow as Key.System and puts the real key in
            // SystemKey.
            case Key.System when e.SystemKey == Key.Down && Keyboard.Modifiers == ModifierKeys.Alt:
            case Key.F4:
                Zeigen(Eingabe.Text, alleWennLeer: true);
                e.Handled = true;
                break;
            case Key.Tab when Keyboard.Modifiers == ModifierKeys.None:
            // Right only confirms at the end of the text or with everything selected; otherwise it
            // moves the caret normally. Only Enter passes true, so Tab and Right ignore the
            // highlighted hit.
            case Key.Right when Keyboard.Modifiers == ModifierKeys.None && (AllesMarkiert || Eingabe.CaretIndex == Eingabe.Text.Length && Eingabe.SelectionLength == 0):
            case Key.Enter:
                NachRechts(e.Key == Key.Enter);
                e.Handled = true;
                break;
            case Key.Tab when Keyboard.Modifiers == ModifierKeys.Shift:
            // Left mirrors Right: it leaves the field only at position 0 or with everything
            // selected.
            case Key.Left when Keyboard.Modifiers == ModifierKeys.None && (AllesMarkiert || Eingabe.CaretIndex == 0 && Eingabe.SelectionLength == 0):
                Liste.IsOpen = false;
                RaiseEvent(new RoutedEventArgs(ZurueckEvent, this));
                e.Handled = true;
                break;
            // Without an open popup Escape stays unhandled and keeps bubbling.
            case Key.Escape when Liste.IsOpen:
                Liste.IsOpen = false;
                e.Handled = true;
                break;
        }
    }

    /// <summary>
    /// The checks run in order: empty, "T", unchanged, then lookup. E.g. " t " trims to "T" and
    /// raises Textzeile; unchanged "4711" with the popup closed raises Weiter without consulting
    /// FindeNummer or Pruefe.
    /// </summary>
    private void NachRechts(bool mitTrefferliste)
    {
        var text = Eingabe.Text.Trim();

        if (text.Length == 0)
        {
            // On an empty entry Enter can still take the highlighted hit; Tab, Right or Enter
            // without a hit open the full list instead.
            if (mitTrefferliste && Liste.IsOpen && Treffer.SelectedItem is Artikel gewaehlt)
                Waehlen(gewaehlt);
            else
                Zeigen("", alleWennLeer: true);
            Fehler = null;
            return;
        }

        // „T“ oder „t“ schaltet in die Textzeile.
        if (string.Equals(text, "T", StringComparison.OrdinalIgnoreCase))
        {
            Liste.IsOpen = false;
            RaiseEvent(new RoutedEventArgs(TextzeileEvent, this));
            return;
        }

        // Unveränderte Eingabe bei geschlossener Liste: weiter zum nächsten Feld.
        if (!Liste.IsOpen && Eingabe.Text == _textBeimFokus && text.Length > 0)
        {
            RaiseEvent(new RoutedEventArgs(WeiterEvent, this));
            return;
        }

        var direkt = FindeNummer?.Invoke(text);
        // Example: typed "47" with FindeNummer returning null and the popup open; Enter takes the
        // highlighted hit, while Tab falls through to the error branch.
        var artikel = direkt ?? (mitTrefferliste && Liste.IsOpen ? Treffer.SelectedItem as Artikel : null);
        Liste.IsOpen = false;

        if (artikel is { } gefunden)
            Waehlen(gefunden);
        else
        {
            // Pruefe returning null (or being unset) still yields the fixed message here, so a
            // failed confirmation always shows some error.
            Fehler = Pruefe?.Invoke(text)
                ?? "Bitte „T“ für eine Textzeile oder eine gültige Artikelnummer eingeben.";
            // Selecting everything lets the next keystroke replace the rejected entry.
            Eingabe.SelectAll();
        }
    }

    private void EingabeVerlassen(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Focus moving into the popup list is not treated as leaving the field.
        if (Liste.IsKeyboardFocusWithin) return;
        var text = Eingabe.Text.Trim();
        // Meldung nur bei geändertem, nicht leerem Eintrag.
        Fehler = text.Length == 0 || Eingabe.Text == _textBeimFokus ? null : Pruefe?.Invoke(text);
    }

    /// <summary>Enter wählt die markierte Zeile, Escape kehrt in die Eingabe zurück.</summary>
    private void TrefferTaste(object sender, KeyEventArgs e)
    {
        // Enter without a selected article falls through unhandled.
        if (e.Key == Key.Enter && Treffer.SelectedItem is Artikel gewaehlt)
        {
            Waehlen(gewaehlt);
            e.Handled = true;
        }
        else if (e.Key == Key.Escape)
        {
            Liste.IsOpen = false;
            // Escape returns focus to the box so typing can continue.
            Eingabe.Focus();
            e.Handled = true;
        }
    }

    private void TrefferDoppelklick(object sender, MouseButtonEventArgs e)
    {
        // Uses the current selection, so a double-click picks the row the first click selected.
        if (Treffer.SelectedItem is Artikel gewaehlt)
            Waehlen(gewaehlt);
    }
}

/// <summary>
/// Carries the chosen article with the Gewaehlt routed event.
/// </summary>
public class ArtikelGewaehltEventArgs(RoutedEvent ereignis, object quelle, Artikel artikel)
    : RoutedEventArgs(ereignis, quelle)
{
    public Artikel Artikel { get; } = artikel;
}
