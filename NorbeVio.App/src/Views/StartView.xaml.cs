/*
 * Passes a double-clicked document row to the view model's open command; the click is ignored when
 * nothing is selected.
 */
using System.Windows.Controls;
using NorbeVio.App.ViewModels;

namespace NorbeVio.App.Views;

/// <summary>Startseite: Doppelklick öffnet den Beleg in seinem Register.</summary>
public partial class StartView : UserControl
{
    public StartView() => InitializeComponent();

    private void Oeffnen(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (DataContext is StartViewModel vm && Liste.SelectedItem is BelegZeile zeile)
            vm.OeffneBelegCommand.Execute(zeile);
    }
}
