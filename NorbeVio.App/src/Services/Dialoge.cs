namespace NorbeVio.App.Services;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// Hilfsmittel der Anzeige: Rückfragen, Meldungen und das Übernehmen der laufenden Eingabe.
/// </summary>
public static class Dialoge
{
    /// <summary>
    /// Guards against a second discard prompt while one is still open, e.g. from a re-entrant event
    /// during the modal box.
    /// </summary>
    private static bool _verwerfenOffen;

    /// <summary>
    /// Etwas Eingegebenes sofort in den Datensatz geben, auch ohne das Ändern der Auswahl oder das
    /// Verlassen des Feldes – sonst wird es beim Neu­einlesen der Liste weggeworfen.
    /// </summary>
    public static void EingabeUebernehmen()
    {
        // Only TextBoxes are handled; other focused controls keep their pending value.
        if (Keyboard.FocusedElement is TextBox feld)
        {
            feld.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }
    }

    public static bool Frage(string text, string titel = "Bitte bestätigen") =>
        MessageBox.Show(Application.Current.MainWindow, text, titel, MessageBoxButton.YesNo, MessageBoxImage.Question)
            == MessageBoxResult.Yes;

    /// <summary>Rückfrage, ob die hier geänderten Daten verworfen werden dürfen; nur eine zugleich.</summary>
    public static bool VerwerfenFrage(string text)
    {
        if (_verwerfenOffen)
        {
            // A nested request is answered with No, so data is kept rather than discarded unasked.
            return false;
        }
        _verwerfenOffen = true;
        try
        {
            // Default button is No, so pressing Enter keeps the changes.
            return MessageBox.Show(Application.Current.MainWindow, text, "Ungespeicherte Änderungen",
                MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No)
                == MessageBoxResult.Yes;
        }
        finally
        {
            _verwerfenOffen = false;
        }
    }

    public static void Info(string text, string titel = "NorbeVio")
    {
        MessageBox.Show(Application.Current.MainWindow, text, titel, MessageBoxButton.OK, MessageBoxImage.Information);
    }

    public static void Fehler(string text, string titel = "Fehler")
    {
        MessageBox.Show(Application.Current.MainWindow, text, titel, MessageBoxButton.OK, MessageBoxImage.Error);
    }

    public static string Meldung(Exception ex)
    {
        var teile = new List<string>();
        // Walks the InnerException chain; identical messages repeated by wrappers appear only
        // once.
        for (var e = ex; e is not null; e = e.InnerException)
        {
            if (!teile.Contains(e.Message))
            {
                teile.Add(e.Message);
            }
        }
        return string.Join(Environment.NewLine + Environment.NewLine, teile);
    }
}
