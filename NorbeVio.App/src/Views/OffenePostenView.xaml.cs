/*
 * Opens the double-clicked open item through the view model's command and drops the Excel menu
 * down below its button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeVio.App.ViewModels;

namespace NorbeVio.App.Views;

/// <summary>Doppelklick öffnet die Rechnung.</summary>
public partial class OffenePostenView : UserControl
{
    public OffenePostenView() => InitializeComponent();

    private void Oeffnen(object sender, MouseButtonEventArgs e)
    {
        // Nothing happens when no row is selected or the data context is not the expected view
        // model.
        if (DataContext is OffenePostenViewModel vm && Liste.SelectedItem is OffenerPosten posten)
            vm.OeffnenCommand.Execute(posten);
    }

    private void ExcelMenue(object sender, RoutedEventArgs e) => Menueknopf.Aufklappen(sender);
}
