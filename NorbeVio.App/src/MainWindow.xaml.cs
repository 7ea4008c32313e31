using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using NorbeVio.App.ViewModels;


namespace NorbeVio.App;

public partial class MainWindow : Window
{
    public MainWindow(MainViewModel vm)
    {
        InitializeComponent();
        DataContext = vm;

        // Header data loads after the window is shown, so startup does not wait on it; if loading
        // does not set Bereit, no page is selected.
        Loaded += async (_, _) =>
        {
            await vm.LadeKopfdatenAsync();
            if (vm.Bereit) vm.GewaehlterEintrag = vm.Navigation[0];
        };

        // Ohne diesen Hinweis ginge eine halb ausgefuellte Rechnung unbemerkt verloren.
        Closing += (_, e) => e.Cancel = vm.AktuelleSeite is { } s && !s.DarfVerlassen();

        // Ein Mandantenwechsel ersetzt die Seite: wie bei der Navigation fragt sie zuerst, bei Nein bleibt
        // der alte Mandant gewaehlt. Der zurueckgesetzte ist wieder Sitzung.Mandant und fragt nicht erneut.
        MandantWahl.SelectionChanged += (_, _) =>
        {
            if (MandantWahl.SelectedItem is null || Equals(MandantWahl.SelectedItem, vm.Sitzung.Mandant)) return;
            var bindung = MandantWahl.GetBindingExpression(ComboBox.SelectedItemProperty);
            if (vm.AktuelleSeite is { } s && !s.DarfVerlassen()) Dispatcher.BeginInvoke(() => bindung.UpdateTarget());
            else bindung.UpdateSource();
        };

        // Die Titelleiste traegt ihre Knoepfe selbst; das Symbol der Maximieren-Taste
        // folgt dem Fensterzustand.
        StateChanged += (_, _) => MaxKnopf.Content = WindowState == System.Windows.WindowState.Maximized ? "🗗" : "🗖";

        Tastatur.Einschalten(this);

        // Strg+Rad zoomt; ohne diesen Vorspann faengt das DataGrid die Radbewegung
        // ab und scrollt statt zu zoomen.
        PreviewMouseWheel += (_, e) =>
        {
            // Exactly Ctrl; Ctrl+Shift or other combinations scroll normally.
            if (Keyboard.Modifiers != ModifierKeys.Control) return;
            var cmd = e.Delta > 0 ? vm.GroesserCommand : vm.KleinerCommand;
            if (cmd.CanExecute(null)) cmd.Execute(null);
            // Handled even when the command cannot run, so at the zoom limit the wheel still does
            // not scroll.
            e.Handled = true;
        };
    }

    private void Schliessen(object sender, System.Windows.RoutedEventArgs e) => Close();
    private void Minimieren(object sender, System.Windows.RoutedEventArgs e) => WindowState = System.Windows.WindowState.Minimized;
    private void Maximieren(object sender, System.Windows.RoutedEventArgs e) => WindowState = WindowState == System.Windows.WindowState.Maximized ? System.Windows.WindowState.Normal : System.Windows.WindowState.Maximized;
}
