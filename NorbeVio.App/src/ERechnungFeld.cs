using System.Windows;

namespace NorbeVio.App;

/// <summary>
/// Markiert ein Feld als wichtig fuer die E-Rechnung.
/// </summary>
public static class ERechnungFeld
{
    /// <summary>
    /// Carries only a flag with default false; no code reads it, so any marking effect
    /// depends on styles or templates that query it.
    /// </summary>
    public static readonly DependencyProperty WichtigProperty =
        DependencyProperty.RegisterAttached("Wichtig", typeof(bool), typeof(ERechnungFeld),
            new PropertyMetadata(false));

    public static bool GetWichtig(DependencyObject d) => (bool)d.GetValue(WichtigProperty);
    public static void SetWichtig(DependencyObject d, bool wert) => d.SetValue(WichtigProperty, wert);
}
