using System.Windows.Controls;

namespace NorbeVio.App.Views;

/// <summary>Protokoll immer ans Ende scrollen, damit die neuesten Meldungen sichtbar sind.</summary>
public partial class MandantenView : UserControl
{
    public MandantenView() => InitializeComponent();

    /// <summary>
    /// Scrolls to the end on every text change so the newest log lines stay in view.
    /// </summary>
    private void ProtokollGeaendert(object sender, TextChangedEventArgs e) => ((TextBox)sender).ScrollToEnd();
}
