/*
 * User control whose constructor only loads its XAML-defined layout, nothing more.
 */
using System.Windows.Controls;

namespace NorbeVio.App.Views;

public partial class LizenzView : UserControl
{
    public LizenzView() => InitializeComponent();
}
