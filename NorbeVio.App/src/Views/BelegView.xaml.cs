using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using NorbeVio.App.ViewModels;

namespace NorbeVio.App.Views;

/// <summary>Ein Beleg mit Anschrift, Konditionen, Positionen, Zahlungen, Abschlägen und Anhängen.</summary>
public partial class BelegView : UserControl
{
    public BelegView()
    {
        InitializeComponent();
        // Die Spalten für EK, Gewicht und Buchdatum folgen den Einstellungen, die der Beleg beim Laden liest.
        DataContextChanged += (_, e) =>
        {
            if (e.OldValue is BelegViewModel alt) alt.Geladen -= SpaltenSetzen;
            if (e.NewValue is BelegViewModel neu)
            {
                neu.Geladen += SpaltenSetzen;
                if (neu.IstGeladen) SpaltenSetzen();
            }
        };
    }

    private BelegViewModel? Vm => DataContext as BelegViewModel;

    private void SpaltenSetzen()
    {
        if (Vm is not { } vm) return;
        EkSpalte.Visibility = vm.EkInArtikelsuche ? Visibility.Visible : Visibility.Collapsed;
        GewichtSpalte.Visibility = GewEinheitSpalte.Visibility = vm.GewichtFuerAlle ? Visibility.Visible : Visibility.Collapsed;
        BuchdatumSpalte.Visibility = vm.BuchdatumFuerAlle ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>Eine Eingabe im Kopf ist in den Beleg geschrieben: neu rechnen, bei der Zahlungskondition deren Werte übernehmen.</summary>
    private void KopfAktualisiert(object? sender, DataTransferEventArgs e)
    {
        if (Vm is not { } vm) return;
        if (e.TargetObject is FrameworkElement { Tag: "Kondition" })
        {
            vm.KonditionUebernehmen();
            // Die übernommenen Tage und Skonti stehen im Beleg, nicht in den Feldern: neu anzeigen.
            foreach (var feld in Felder(Konditionen))
                feld.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
            return;
        }
        vm.KopfGeaendert();
    }

    private static IEnumerable<TextBox> Felder(DependencyObject o)
    {
        for (var i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(o); i++)
        {
            var kind = System.Windows.Media.VisualTreeHelper.GetChild(o, i);
            if (kind is TextBox tb) yield return tb;
            foreach (var t in Felder(kind)) yield return t;
        }
    }

    private void UmwandelnMenue(object sender, RoutedEventArgs e) => Menueknopf.Aufklappen(sender);

    /// <summary>Im Nummernfeld einer Position gewählter Artikel wird in die Position übernommen.</summary>
    private void ArtikelGewaehlt(object? sender, ArtikelGewaehltEventArgs e)
    {
        if (Vm is { } vm && sender is FrameworkElement { DataContext: PositionViewModel zeile })
            vm.ArtikelInPositionUebernehmen(zeile, e.Artikel);
    }

    /// <summary>„T“ im Nummernfeld macht aus der Position eine Textzeile.</summary>
    private void ArtikelTextzeile(object sender, RoutedEventArgs e)
    {
        if (Vm is { } vm && sender is FrameworkElement { DataContext: PositionViewModel zeile })
            vm.ZurTextzeile(zeile);
    }

    /// <summary>Strg+C, Strg+X und Strg+V kopieren, schneiden aus und fügen Positionen ein – solange keine Zelle bearbeitet wird.</summary>
    private void PositionenTaste(object sender, KeyEventArgs e)
    {
        if (Vm is not { } vm || Keyboard.Modifiers != ModifierKeys.Control || e.OriginalSource is TextBox) return;
        var gewaehlt = PositionenListe.SelectedItems.OfType<PositionViewModel>().ToList();
        switch (e.Key)
        {
            case Key.C: vm.PositionenKopieren(gewaehlt); break;
            case Key.X: vm.PositionenAusschneiden(gewaehlt); break;
            case Key.V when BelegViewModel.PositionenInZwischenablage(): vm.PositionenEinfuegen(); break;
            default: return;
        }
        e.Handled = true;
    }

    /// <summary>Auf die Anhangliste gezogene Dateien werden angehängt.</summary>
    private async void AnhangAbgelegt(object sender, DragEventArgs e)
    {
        if (Vm is { } vm && e.Data.GetData(DataFormats.FileDrop) is string[] dateien)
            await vm.AnhaengeHinzufuegenAsync(dateien);
    }
}
