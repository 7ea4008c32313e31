using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using NorbeVio.App.ViewModels;

namespace NorbeVio.App.Views;

/// <summary>
/// Artikelliste; die EK-Spalte folgt ArtikelViewModel.EkAnzeigen.
/// </summary>
public partial class ArtikelView : UserControl
{
    public ArtikelView()
    {
        InitializeComponent();
        // The handler moves from the old view model to the new one, so a replaced DataContext no
        // longer updates this view's column.
        DataContextChanged += delegate(object _, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is ArtikelViewModel alt)
                alt.PropertyChanged -= VmGeaendert;
            if (e.NewValue is ArtikelViewModel neu)
            {
                neu.PropertyChanged += VmGeaendert;
                // Applied right away, since EkAnzeigen may already be set before any
                // PropertyChanged arrives.
                EkSpalteSetzen(neu);
            }
        };
    }

    private void VmGeaendert(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ArtikelViewModel.EkAnzeigen) && sender is ArtikelViewModel vm)
            EkSpalteSetzen(vm);
    }

    private void EkSpalteSetzen(ArtikelViewModel vm) =>
        EkSpalte.Visibility = vm.EkAnzeigen ? Visibility.Visible : Visibility.Collapsed;

    private void ExcelMenue(object sender, RoutedEventArgs e) => Menueknopf.Aufklappen(sender);

    /// <summary>Entf in der Suche leert das Suchfeld.</summary>
    private void SucheTaste(object sender, System.Windows.Input.KeyEventArgs e) =>
        Suchfeld.LeerenBeiEntf(sender, e);

    private void EkGeaendert(object sender, TextChangedEventArgs e)
    {
        // The binding writes the EK to the article on leaving the box; this handler updates the price
        // rows while typing. A new selection also fires it with the formatted value.
        if (DataContext is not ArtikelViewModel vm)
            return;
        var gelesen = decimal.TryParse(((TextBox)sender).Text, System.Globalization.NumberStyles.Number,
            System.Globalization.CultureInfo.CurrentCulture, out var ek);
        // Text that cannot be parsed in the current culture, including an empty box, is passed on
        // as null rather than zero.
        vm.EkGeaendert(gelesen ? ek : (decimal?)null);
    }
}
