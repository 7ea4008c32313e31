/*
 * User control; the constructor just loads the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace NorbeVio.App.Views;

public partial class LagerView : UserControl
{
    public LagerView() => InitializeComponent();
}
