/*
 * Drives the form designer surface: a press on the canvas is classified by the Tag of the nearest
 * tagged element into resizing via a handle, moving selected elements, dragging a section bar, or
 * rubber-band selection. The chosen mode lives in fields until release. The press records start
 * points and captures the mouse, moves turn offsets from that start into view-model calls, and the
 * release ends the gesture and resets the mode. Keyboard shortcuts, Ctrl+wheel zoom, PDF
 * background selection and dragging fields from a list onto the canvas also delegate to the view
 * model.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using NorbeVio.App.Services;
using NorbeVio.App.ViewModels;
using NorbeVio.Druck.Vorlagen;

namespace NorbeVio.App.Views;

public partial class FormularDesignerView : UserControl
{
    /// <summary>
    /// Current mouse gesture; with Keiner, moves are ignored until the next press on the surface.
    /// </summary>
    private enum Modus { Keiner, Ziehen, Groesse, Bereich, Rechteck }

    private Modus _modus = Modus.Keiner;
    /// <summary>
    /// Press position relative to Flaeche; each move measures dx and dy from here rather than from
    /// the previous move event, so every call carries the full offset since the press.
    /// </summary>
    private Point _start;
    private Point _startSichtbar;
    /// <summary>
    /// Part of the handle's tag after the six-character "Griff:" prefix, handed to GroesseZiehen on
    /// each move.
    /// </summary>
    private string _griff = "";
    private DesignerBereich? _bereich;
    /// <summary>
    /// Becomes true once the pointer has moved 3 units on either axis after a press; a rubber-band
    /// release selects only if it is set.
    /// </summary>
    private bool _bewegt;
    /// <summary>
    /// Window-relative press position in the field list, compared against the system drag distances
    /// before drag-and-drop starts.
    /// </summary>
    private Point _feldStart;

    public FormularDesignerView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Null when the DataContext is not a designer view model; handlers that need it then do
    /// nothing.
    /// </summary>
    private FormularDesignerViewModel? Vm => DataContext as FormularDesignerViewModel;

    private void HintergrundWaehlen(object sender, RoutedEventArgs e)
    {
        if (Vm is { } vm)
        {
            // The current first-page path picks the dialog's start folder; cancelling leaves the
            // path unchanged.
            var datei = PdfWaehlen("Hintergrund für die erste Seite (PDF)",
                vm.HintergrundPfad);
            if (datei != null) vm.HintergrundPfad = datei;
        }
    }

    private void HintergrundFolgeWaehlen(object sender, RoutedEventArgs e)
    {
        if (Vm is { } vm)
        {
            // Without a follow-page background yet, the dialog opens in the folder of the
            // first-page background.
            var datei = PdfWaehlen("Hintergrund für die Folgeseiten (PDF)",
                vm.HintergrundFolgePfad ?? vm.HintergrundPfad);
            if (datei != null) vm.HintergrundFolgePfad = datei;
        }
    }

    private string? PdfWaehlen(string titel, string? bisher)
    {
        var dialog = new OpenFileDialog
        {
            Title = titel,
            Filter = "PDF-Dateien (*.pdf)|*.pdf"
        };
        // The folder of the previous path is used only if it exists; a blank path leaves the
        // dialog's default folder.
        var ordner = string.IsNullOrWhiteSpace(bisher)
            ? null : Path.GetDirectoryName(bisher);
        if (ordner != null && Directory.Exists(ordner))
            dialog.InitialDirectory = ordner;

        // Owned by the hosting window; any result other than OK, including cancel, yields null.
        if (dialog.ShowDialog(Window.GetWindow(this)) != true) return null;
        return dialog.FileName;
    }

    // Das gemeldete Element zum Ziel, das eines hat; so zählt ein Klick auf den
    // Textinhalt als Klick auf das Feld und nicht auf den zufälligen Grund.
    private static FrameworkElement? Ziel(object? quelle)
    {
        // Visuals are walked up the visual tree and other objects up the logical tree, since
        // content elements such as text runs have no visual parent; the first FrameworkElement
        // with a string Tag wins.
        for (var p = quelle as DependencyObject; p != null;
             p = p is System.Windows.Media.Visual or System.Windows.Media.Media3D.Visual3D
                 ? System.Windows.Media.VisualTreeHelper.GetParent(p)
                 : LogicalTreeHelper.GetParent(p))
            if (p is FrameworkElement f && f.Tag is string) return f;
        return null;
    }

    private void FlaecheMausDown(object sender, MouseButtonEventArgs e)
    {
        if (Vm is not { } vm) return;
        // Taking focus pulls keyboard input away from a previously focused input box and onto the
        // surface.
        Flaeche.Focus();
        // Ein angefangener Textinhalt wird an seiner Stelle übernommen, sonst flössen
        // die Buchstaben des nächsten Feldes in das falsche.
        Dialoge.EingabeUebernehmen();
        _start = e.GetPosition(Flaeche);
        // Im ScrollViewer, weil der Rahmen beim Zoom seine Größe ändert
        _startSichtbar = e.GetPosition(Rolle);
        _bewegt = false;
        // Ctrl or Shift adds to or toggles the selection instead of replacing it.
        var zusatz = (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0;

        var ziel = Ziel(e.OriginalSource);
        var tag = ziel?.Tag as string;
        switch (tag)
        {
            // If a handle's DataContext is not an element, no later case matches its tag either,
            // so the press falls through to rubber-band selection.
            case not null when tag.StartsWith("Griff:") && ziel!.DataContext is DesignerElement:
                _modus = Modus.Groesse;
                _griff = tag.Substring(6);
                vm.ZiehenBeginn();
                break;
            case "Element" when ziel!.DataContext is DesignerElement el:
                // Doppelklick auf einen Textinhalt führt den Eingabekasten zum Feld
                if (e.ClickCount == 2 && el.IstText)
                {
                    InhaltBearbeiten();
                    return;
                }
                // Mit Strg oder Umschalt wird ergänzt oder ausgenommen; sonst bleibt die alte
                // Auswahl, damit sich mehrere Felder mit einem Zug verschieben lassen.
                if (zusatz) vm.Auswaehlen(el, true);
                else if (!el.Ausgewaehlt) vm.Auswaehlen(el, false);
                else vm.Bezug(el);
                // A modifier click may have deselected the element; then no drag starts, the mouse
                // is not captured and the event stays unhandled.
                if (!el.Ausgewaehlt)
                {
                    _modus = Modus.Keiner;
                    return;
                }
                _modus = Modus.Ziehen;
                vm.ZiehenBeginn();
                break;
            // The section is kept for the move handler, which passes its vertical offset measured
            // in the scroll viewer.
            case "Leiste" when ziel!.DataContext is DesignerBereich b:
                _modus = Modus.Bereich;
                _bereich = b;
                vm.BereichBeginn(b);
                break;
            default:
                // Auf freier Fläche wird mit dem Gummiband ausgewählt
                _modus = Modus.Rechteck;
                if (!zusatz) vm.AuswahlLeeren();
                // The rubber band starts as a zero-sized rectangle at the press point and stays
                // hidden until the move threshold is passed.
                Canvas.SetLeft(Gummiband, _start.X);
                Canvas.SetTop(Gummiband, _start.Y);
                Gummiband.Width = Gummiband.Height = 0;
                break;
        }
        // Capture keeps move and release events coming to the surface even when the pointer leaves
        // it, so FlaecheMausUp sees the release.
        Flaeche.CaptureMouse();
        e.Handled = true;
    }

    private void FlaecheMausBewegt(object sender, MouseEventArgs e)
    {
        if (Vm is not { } vm || _modus == Modus.Keiner ||
            e.LeftButton != MouseButtonState.Pressed) return;
        var punkt = e.GetPosition(Flaeche);
        var dx = punkt.X - _start.X;
        var dy = punkt.Y - _start.Y;
        // Erst ab einer kleinen Schwelle gilt es als Ziehen; so zählt ein Klick zum Wählen
        if (!_bewegt && Math.Abs(dx) < 3 && Math.Abs(dy) < 3) return;
        _bewegt = true;

        // Holding Alt switches the grid off for this move only; the finally block restores the
        // previous setting even if the view-model call throws.
        var feineinstellung = (Keyboard.Modifiers & ModifierKeys.Alt) != 0;
        var raster = vm.Raster;
        if (feineinstellung) vm.Raster = false;
        try
        {
            switch (_modus)
            {
                case Modus.Ziehen:
                    // For example, pressing at (100,50) and moving to (112,47) passes dx=12 and
                    // dy=-3.
                    vm.Ziehen(dx, dy);
                    break;
                case Modus.Groesse:
                    vm.GroesseZiehen(_griff, dx, dy);
                    break;
                case Modus.Bereich:
                    if (_bereich == null) break;
                    vm.BereichZiehen(_bereich, e.GetPosition(Rolle).Y - _startSichtbar.Y);
                    break;
                case Modus.Rechteck:
                    Gummiband.Visibility = Visibility.Visible;
                    // Min and Abs keep width and height positive when dragging up or left; start
                    // (50,50) with pointer (20,80) gives left 20, top 50 and a 30 by 30 rectangle.
                    Canvas.SetLeft(Gummiband, Math.Min(punkt.X, _start.X));
                    Canvas.SetTop(Gummiband, Math.Min(punkt.Y, _start.Y));
                    Gummiband.Width = Math.Abs(dx);
                    Gummiband.Height = Math.Abs(dy);
                    break;
            }
        }
        finally
        {
            if (feineinstellung) vm.Raster = raster;
        }
    }

    private void FlaecheMausUp(object sender, MouseButtonEventArgs e)
    {
        if (Vm is not { } vm) return;
        Flaeche.ReleaseMouseCapture();
        switch (_modus)
        {
            // Moves and resizes are closed with ZiehenEnde; a section drag gets no closing call in
            // this switch.
            case Modus.Ziehen:
            case Modus.Groesse:
                vm.ZiehenEnde();
                break;
            case Modus.Rechteck:
                // A plain click on empty surface selects nothing; the press already cleared the
                // selection unless Ctrl or Shift was held.
                if (_bewegt)
                {
                    var ende = e.GetPosition(Flaeche);
                    // Rect built from two points accepts them in any order, so the release point
                    // may lie left of or above the start.
                    vm.AuswahlRechteck(new Rect(_start, ende),
                        (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0);
                }
                break;
        }
        // Reset happens for every mode so the next press starts from a clean state.
        Gummiband.Visibility = Visibility.Collapsed;
        _modus = Modus.Keiner;
        _bereich = null;
    }

    private void InhaltBearbeiten()
    {
        // Deferred to Input priority so the text box for the selected element can become visible
        // first; if it is still hidden, nothing gets focus.
        Dispatcher.BeginInvoke(new Action(() =>
        {
            if (FindName("InhaltFeld") is TextBox tb && tb.IsVisible)
            {
                tb.Focus();
                tb.SelectAll();
            }
        }), System.Windows.Threading.DispatcherPriority.Input);
    }

    private void Taste(object sender, KeyEventArgs e)
    {
        if (Vm is not { } vm) return;
        var strg = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
        var umsch = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
        // Save and preview are checked before the input-box test below, so they also work while
        // typing.
        if (strg && e.Key == Key.S) { vm.SpeichernCommand.Execute(null); e.Handled = true; return; }
        if (e.Key == Key.F5) { vm.VorschauCommand.Execute(null); e.Handled = true; return; }

        // In Eingabefeldern gehören die Tasten der Schrift, nicht dem Designer
        if (Keyboard.FocusedElement is TextBox or ComboBox or ComboBoxItem) return;

        switch (e.Key)
        {
            // Each arrow passes a unit direction and three mutually exclusive flags: Shift alone,
            // Ctrl alone, and Ctrl with Shift; a plain arrow sets all three false.
            case Key.Left: vm.Pfeil(-1, 0, umsch && !strg, strg && !umsch, strg && umsch); break;
            case Key.Right: vm.Pfeil(1, 0, umsch && !strg, strg && !umsch, strg && umsch); break;
            case Key.Up: vm.Pfeil(0, -1, umsch && !strg, strg && !umsch, strg && umsch); break;
            case Key.Down: vm.Pfeil(0, 1, umsch && !strg, strg && !umsch, strg && umsch); break;
            case Key.Delete: vm.LoeschenCommand.Execute(null); break;
            case Key.Z when strg: vm.RueckgaengigCommand.Execute(null); break;
            case Key.Y when strg: vm.WiederholenCommand.Execute(null); break;
            case Key.C when strg: vm.KopierenCommand.Execute(null); break;
            case Key.V when strg: vm.EinfuegenCommand.Execute(null); break;
            case Key.D when strg: vm.DuplizierenCommand.Execute(null); break;
            case Key.A when strg: vm.AllesAuswaehlenCommand.Execute(null); break;
            case Key.Escape: vm.AuswahlLeeren(); break;
            // Other keys leave e.Handled false so they reach further handlers.
            default: return;
        }
        e.Handled = true;
    }

    private void Mausrad(object sender, MouseWheelEventArgs e)
    {
        // Only Ctrl with the wheel zooms; a plain wheel keeps scrolling. A positive delta is one
        // step larger, any other one step smaller.
        if (Vm is not { } vm || (Keyboard.Modifiers & ModifierKeys.Control) == 0) return;
        if (e.Delta > 0) vm.GroesserCommand.Execute(null);
        else vm.KleinerCommand.Execute(null);
        e.Handled = true;
    }

    private void NurWennLeeren(object sender, RoutedEventArgs e)
    {
        // Clears the condition of the chosen element; with none chosen, nothing happens.
        if (Vm?.Gewaehlt is { } el) el.NurWenn = null;
    }

    private void FeldMausDown(object sender, MouseButtonEventArgs e)
    {
        // Window-relative position, matching the measurement in FeldMausBewegt.
        _feldStart = e.GetPosition(null);
    }

    private void FeldMausBewegt(object sender, MouseEventArgs e)
    {
        if (e.LeftButton != MouseButtonState.Pressed ||
            sender is not ListBox liste) return;
        var p = e.GetPosition(null);
        // Dragging begins only after the pointer passes the system minimum drag distance on at
        // least one axis.
        if (Math.Abs(p.X - _feldStart.X) < SystemParameters.MinimumHorizontalDragDistance &&
            Math.Abs(p.Y - _feldStart.Y) < SystemParameters.MinimumVerticalDragDistance) return;

        // The row is found from the element actually hit, so a press anywhere in a row's template
        // drags that row's field.
        var zeile = ItemsControl.ContainerFromElement(liste, e.OriginalSource as DependencyObject)
            as ListBoxItem;
        if (zeile?.DataContext is not VorlageFeld feld) return;

        // Keyed by the VorlageFeld type so FlaecheDragOver and FlaecheDrop can recognise it;
        // DoDragDrop blocks until the drop finishes.
        var daten = new DataObject(typeof(VorlageFeld), feld);
        DragDrop.DoDragDrop(zeile, daten, DragDropEffects.Copy);
    }

    private void FeldDoppelklick(object sender, MouseButtonEventArgs e)
    {
        if (sender is ListBox { SelectedItem: VorlageFeld feld })
            Vm?.FeldVerwenden(feld);
    }

    private void FlaecheDragOver(object sender, DragEventArgs e)
    {
        // Only field payloads are accepted; any other data shows the no-drop cursor.
        e.Effects = e.Data.GetDataPresent(typeof(VorlageFeld))
            ? DragDropEffects.Copy : DragDropEffects.None;
        e.Handled = true;
    }

    private void FlaecheDrop(object sender, DragEventArgs e)
    {
        if (Vm is not { } vm) return;
        if (e.Data.GetData(typeof(VorlageFeld)) is not VorlageFeld feld) return;
        var punkt = e.GetPosition(Flaeche);
        // The drop position in surface coordinates is handed over as the insertion point.
        vm.FeldEinfuegen(feld, punkt.X, punkt.Y);
        Flaeche.Focus();
    }
}
