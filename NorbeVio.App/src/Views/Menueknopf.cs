using System.Windows.Controls;

namespace NorbeVio.App.Views;

/// <summary>Klappt das am Knopf hängende Kontextmenü unter dem Knopf auf.</summary>
public static class Menueknopf
{
    /// <summary>Zeigt das am Sender hängende Kontextmenü unter dem Knopf an.</summary>
    public static void Aufklappen(object? sender)
    {
        // Any sender other than a Button with a ContextMenu is ignored.
        if (sender is not Button { ContextMenu: { } menue } knopf) return;
        // The menu lives outside the visual tree, so it does not inherit the button's DataContext;
        // passing it on lets the menu bindings reach the view model.
        menue.DataContext = knopf.DataContext;
        menue.PlacementTarget = knopf;
        menue.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
        menue.IsOpen = true;
    }
}
