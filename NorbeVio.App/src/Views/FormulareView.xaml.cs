/*
 * Passes the data grid's current multi-selection to the view model, and on double-click runs its
 * preview command when the command allows it.
 */
using System.Windows.Controls;
using System.Windows.Input;
using NorbeVio.App.ViewModels;

namespace NorbeVio.App.Views;

public partial class FormulareView : UserControl
{
    public FormulareView()
    {
        InitializeComponent();
    }

    private void FormulareMarkiert(object sender, SelectionChangedEventArgs e)
    {
        // Each change copies the selection into a new list, keeping only FormularInfo items.
        if (DataContext is FormulareViewModel vm && sender is DataGrid tabelle)
            vm.Markiert = tabelle.SelectedItems.OfType<FormularInfo>().ToList();
    }

    private void FormularDoppelklick(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is FormulareViewModel vm &&
            vm.FormularVorschauCommand.CanExecute(null))
            vm.FormularVorschauCommand.Execute(null);
    }
}
