/*
 * Generic list editor for a WPF view. Zeilen holds the rows; Neu appends a row built by the
 * factory and selects it. Loeschen removes the selected row and is enabled only while a row is
 * selected. Changing Suche puts a filter on the collection's default view.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace NorbeVio.App.ViewModels;

/// <summary>Eine Tabelle mit Anlegen, Löschen und Suchen</summary>
public partial class Tabelle<T> : ObservableObject where T : class
{
    /// <summary>Legt eine neue Zeile an und liefert sie</summary>
    private Func<IReadOnlyList<T>, T> _neu;

    /// <summary>
    /// The factory receives the current rows, so it can base the new row on the existing ones.
    /// </summary>
    public Tabelle(string titel, Func<IReadOnlyList<T>, T> neu)
    {
        _neu = neu;
        Titel = titel;
        Zeilen = new ObservableCollection<T>();
        _suche = "";
    }

    public string Titel { get; }
    public ObservableCollection<T> Zeilen { get; }

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(LoeschenCommand))]
    private T? _auswahl;

    [ObservableProperty]
    private string _suche;

    /// <summary>Prüft, ob eine Zeile zum Suchtext passt</summary>
    public Func<T, string, bool>? Filter { get; init; }

    public void Fuellen(IEnumerable<T> zeilen)
    {
        // Replaces the contents but keeps the same collection instance, so existing bindings stay
        // attached.
        Zeilen.Clear();
        foreach (var z in zeilen) Zeilen.Add(z);
    }

    [RelayCommand]
    private void Neu()
    {
        Suche = "";                 // die neue Zeile muss sichtbar sein
        var z = _neu(Zeilen);
        Zeilen.Add(z);
        Auswahl = z;
    }

    private bool HatAuswahl() => Auswahl != null;

    [RelayCommand(CanExecute = nameof(HatAuswahl))]
    private void Loeschen()
    {
        if (Auswahl is { } z)
            Zeilen.Remove(z);
    }

    partial void OnSucheChanged(string value)
    {
        // Without a Filter, the search text has no effect.
        if (Filter == null) return;
        // The filter goes on the default view that bindings to Zeilen share. Blank text removes
        // the filter.
        System.Windows.Data.CollectionViewSource.GetDefaultView(Zeilen).Filter = string.IsNullOrWhiteSpace(value)
            ? null : o => Filter((T)o, value);
    }
}
