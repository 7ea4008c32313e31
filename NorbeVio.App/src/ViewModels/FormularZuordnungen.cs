using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Zuordnung eines Formularnamens (z. B. „RG", „MA") zur Anzahl Ausdrucke.
/// </summary>
public partial class ZuordnungZeile : ObservableObject
{
    /// <summary>
    /// The generator makes a public Formular property that raises PropertyChanged, so grid edits
    /// update the binding.
    /// </summary>
    [ObservableProperty] private string _formular = "";
    [ObservableProperty] private int _exemplare = 1;
}

/// <summary>
/// Vorgabe-Exemplare (Original, Kopie) je Adressnummer.
/// </summary>
public partial class KundenExemplare : ObservableObject
{
    public int AdrNr { get; init; }
    public string Name { get; init; } = "";
    /// <summary>
    /// Original and Kopie both start at 1, so a new address entry prints one original and one copy
    /// until changed.
    /// </summary>
    [ObservableProperty] private int _original = 1;
    [ObservableProperty] private int _kopie = 1;
}

/// <summary>
/// Ein Formularziel mit optionaler Adressnummer und Anzeigetext.
/// </summary>
public record ZuordnungZiel(int? AdrNr, string Text)
{
    /// <summary>
    /// Returns only Text, so a WPF ComboBox or list shows the display text instead of the record's
    /// generated member dump; AdrNr stays hidden.
    /// </summary>
    public override string ToString() => Text;
}

/// <summary>Zeile der Importliste.</summary>
public record FormularInfo(
    int Id,
    string Name,
    string Bezeichnung,
    string Herkunft,
    DateTime ImportiertAm,
    int Groesse,
    string Verwendet);
