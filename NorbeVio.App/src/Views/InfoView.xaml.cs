/*
 * User control whose code only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace NorbeVio.App.Views;

public partial class InfoView : UserControl
{
    public InfoView() => InitializeComponent();
}
