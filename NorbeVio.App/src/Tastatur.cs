using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NorbeVio.App.Views;

namespace NorbeVio.App;

/// <summary>
/// Enter springt ins naechste Feld - einmal fuer das ganze Fenster eingeschaltet.
///
/// Pfeiltasten wandern zeichenweise durch Eingabefelder. Steht die Einfuegemarke am Rand
/// in Pfeilrichtung, springt der Fokus ins benachbarte Feld derselben Maske.
/// </summary>
public static class Tastatur
{
    /// <summary>
    /// Inherits, so setting it once on a container exempts every field inside it.
    /// </summary>
    public static readonly DependencyProperty EigeneTastenProperty =
        DependencyProperty.RegisterAttached("EigeneTasten", typeof(bool), typeof(Tastatur),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));
    public static bool GetEigeneTasten(DependencyObject d) => (bool)d.GetValue(EigeneTastenProperty);
    public static void SetEigeneTasten(DependencyObject d, bool wert) => d.SetValue(EigeneTastenProperty, wert);

    public static void Einschalten(Window fenster)
    {
        fenster.PreviewKeyDown += Pfeil;
        // Auch schon behandelte Tasten: das Textfeld im DatePicker verbraucht Enter selbst.
        fenster.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(Enter), handledEventsToo: true);
    }

    /// <summary>Sucht vom Element nach oben nach Steuerelementen, die ihre Tasten selbst
    /// behandeln. Nicht-visuelle Elemente werden ueber den logischen Baum verlassen.</summary>
    private static bool Ausgenommen(DependencyObject? quelle)
    {
        DependencyObject? d = quelle;
        while (d is not null)
        {
            // These controls use Enter and arrow keys themselves; jumping away would break their
            // own navigation.
            if (d is DataGrid or ListBox or TreeView or Menu or System.Windows.Controls.Primitives.Popup
                  or ArtikelFeld or KundeFeld or BankFeld or FormularDesignerView
                || GetEigeneTasten(d))
                return true;

            bool visuell = d is Visual or System.Windows.Media.Media3D.Visual3D;
            // VisualTreeHelper throws for non-visual elements such as text runs, so those climb
            // through the logical tree.
            d = visuell ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
        }
        return false;
    }

    private static bool IstEingabe(DependencyObject? d)
        => d is TextBox or ComboBox or CheckBox or RadioButton;

    private static void Enter(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter && e.Key != Key.Return) return;
        var mod = Keyboard.Modifiers;
        // Shift is allowed because it reverses the direction; Ctrl or Alt combinations are left to
        // the control.
        if (mod != ModifierKeys.None && mod != ModifierKeys.Shift) return;
        var d = e.OriginalSource as DependencyObject;
        if (d is TextBox { AcceptsReturn: true }) return;  // mehrzeiliges Feld: Zeilenwechsel
        if (!IstEingabe(d) && d is not DatePicker) return;
        // Already-handled Enter is only taken from the date picker's text box; handled Enter from
        // other controls stays with them.
        if (e.Handled && d is not System.Windows.Controls.Primitives.DatePickerTextBox) return;
        if (Ausgenommen(d)) return;

        var richtung = Keyboard.Modifiers == ModifierKeys.Shift
            ? FocusNavigationDirection.Previous
            : FocusNavigationDirection.Next;
        if (d is UIElement element && element.MoveFocus(new TraversalRequest(richtung)))
            e.Handled = true;
    }

    private static void Pfeil(object sender, KeyEventArgs e)
    {
        if (e.Key is not (Key.Left or Key.Up or Key.Right or Key.Down) || Keyboard.Modifiers != ModifierKeys.None) return;
        if (Keyboard.FocusedElement is not FrameworkElement feld || !IstEingabe(feld) || Ausgenommen(feld)) return;
        // Until the caret reaches the edge the arrow key moves within the field as usual.
        if (!AmRand(feld, e.Key)) return;

        var richtung = e.Key switch
        {
            Key.Left => FocusNavigationDirection.Left,
            Key.Right => FocusNavigationDirection.Right,
            Key.Up => FocusNavigationDirection.Up,
            _ => FocusNavigationDirection.Down,
        };
        // Stays put if the neighbour is not an input field, is exempt, or lies in another view, so
        // arrows never leave the current form.
        if (feld.PredictFocus(richtung) is not FrameworkElement ziel || !IstEingabe(ziel) || Ausgenommen(ziel)
            || Maske(ziel) != Maske(feld))
            return;

        e.Handled = true;
        ziel.Focus();
        // Selecting all means a following arrow press counts as at the edge and can move on at
        // once.
        if (ziel is TextBox tb) tb.SelectAll();
    }

    /// <summary>Ob die Pfeiltaste das Feld verlassen darf: bei offener Auswahlliste nie,
    /// im Textfeld nur am Anfang bzw. Ende oder wenn alles markiert ist.</summary>
    private static bool AmRand(FrameworkElement feld, Key taste)
    {
        // The editable ComboBox's inner text box must not leave while the list is open, or arrow
        // keys could not move through the list.
        if (feld is TextBox && feld.TemplatedParent is ComboBox { IsDropDownOpen: true }) return false;

        if (feld is ComboBox cb) return !cb.IsDropDownOpen;
        if (feld is not TextBox tb) return true;

        // An empty text box never counts as fully selected; there the caret checks decide, and
        // both succeed.
        bool alles = tb.Text.Length > 0 && tb.SelectionLength == tb.Text.Length;
        return taste switch
        {
            Key.Left => alles || (tb.CaretIndex == 0 && tb.SelectionLength == 0),
            Key.Right => alles || (tb.CaretIndex == tb.Text.Length && tb.SelectionLength == 0),
            Key.Up => !tb.AcceptsReturn || tb.GetLineIndexFromCharacterIndex(tb.CaretIndex) <= 0,
            _ => !tb.AcceptsReturn || tb.GetLineIndexFromCharacterIndex(tb.CaretIndex) >= tb.LineCount - 1,
        };
    }

    /// <summary>Die aeusserste Maske (UserControl, dessen Typname auf "View" endet) um das Element.</summary>
    private static UserControl? Maske(DependencyObject d)
    {
        // Keeps overwriting while climbing, so the outermost matching view wins and nested views
        // count as one form.
        UserControl? maske = null;
        for (DependencyObject? x = d; x is not null; x = VisualTreeHelper.GetParent(x))
        {
            if (x is UserControl uc && uc.GetType().Name.EndsWith("View", StringComparison.Ordinal))
                maske = uc;
        }
        return maske;
    }
}
