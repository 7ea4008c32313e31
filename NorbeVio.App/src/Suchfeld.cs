using System.Windows.Controls;
using System.Windows.Input;

namespace NorbeVio.App;

/// <summary>
/// Entf loescht in einem Suchfeld den ganzen Filtertext, solange einer da ist.
/// </summary>
public static class Suchfeld
{
    public static void LeerenBeiEntf(object sender, KeyEventArgs e)
    {
        // With an empty field Delete passes through unchanged; otherwise it clears everything
        // regardless of caret position.
        if (e.Key != Key.Delete || sender is not TextBox tb || tb.Text.Length == 0) return;
        tb.Clear();
        e.Handled = true;
    }
}
