/*
 * Passes the receipt list's user actions on to the BelegListeViewModel in the DataContext.
 * Double-click and Enter run OeffnenCommand with the selected row, and the collective-invoice
 * action hands over all selected rows. If the DataContext is another type or no row is selected,
 * these actions do nothing.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeVio.App.ViewModels;

namespace NorbeVio.App.Views;

// Belegliste: Doppelklick oder Enter öffnet den gewählten Beleg, mehrere gewählte
// Zeilen werden zu einer Sammelrechnung.
public partial class BelegListeView : UserControl
{
    public BelegListeView()
    {
        InitializeComponent();
    }

    private void Oeffnen(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is BelegListeViewModel vm && Liste.SelectedItem is BelegZeile z)
        {
            vm.OeffnenCommand.Execute(z);
        }
    }

    private void ExcelMenue(object sender, RoutedEventArgs e)
    {
        Menueknopf.Aufklappen(sender);
    }

    private void Sammelrechnung(object sender, RoutedEventArgs e)
    {
        if (DataContext is BelegListeViewModel vm)
        {
            // OfType drops selected items that are not BelegZeile, and ToList hands over a fixed
            // copy of the selection. The returned task is not awaited.
            vm.SammelrechnungAsync(Liste.SelectedItems.OfType<BelegZeile>().ToList());
        }
    }

    private void SucheTaste(object sender, KeyEventArgs e)
    {
        Suchfeld.LeerenBeiEntf(sender, e);
    }

    private void Taste(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter && DataContext is BelegListeViewModel vm && Liste.SelectedItem is BelegZeile z)
        {
            vm.OeffnenCommand.Execute(z);
            // Marked handled so the Enter that opened the receipt goes no further.
            e.Handled = true;
        }
    }
}
