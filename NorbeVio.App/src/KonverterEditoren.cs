/*
 * Provides WPF value converters for bindings. One turns any value into Visible or Collapsed by
 * whether it is empty, and the other shows enum values through their display texts.
 */
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using NorbeVio.Domain;
using NorbeVio.App.ViewModels;

namespace NorbeVio.App;

/// <summary>Sichtbar, solange der Wert nicht leer oder Null ist. Der Parameter "!"
/// dreht das herum.</summary>
public class SichtbarKonverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only null, false, an empty string, int 0 and decimal 0 count as empty; any other type
        // counts as present, so 0m gives Collapsed while 0.0 as a double gives Visible.
        bool sichtbar = value switch
        {
            null => false,
            bool b => b,
            string s => s.Length > 0,
            int i => i != 0,
            decimal d => d != 0m,
            _ => true,
        };
        // With the parameter "!" the result is inverted, so null then gives Visible.
        if (parameter is "!") sichtbar = !sichtbar;
        return sichtbar ? Visibility.Visible : Visibility.Collapsed;
    }
    /// <summary>
    /// One-way only: any binding that writes back throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}

/// <summary>
/// Zeigt Aufzaehlungswerte mit ihrem Anzeigetext; alles andere als Text.
/// </summary>
public class AufzaehlungKonverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value switch
        {
            Domain.Belegart b => Texte.Belegart(b),
            Domain.Steuerfall s => Texte.Steuerfall(s),
            Domain.Zahlungsart z => Texte.Zahlungsart(z),
            _ => value?.ToString() ?? "",
        };

    /// <summary>
    /// Binding.DoNothing leaves the source unchanged when the binding writes back.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => Binding.DoNothing;
}
