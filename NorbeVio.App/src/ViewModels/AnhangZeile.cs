using CommunityToolkit.Mvvm.ComponentModel;
using NorbeVio.Domain;

namespace NorbeVio.App.ViewModels;

/// <summary>
/// Ein Anhang im Belegdialog — die Datei muss an ihrem gespeicherten Ort noch liegen.
/// </summary>
public sealed class AnhangZeile : ObservableObject
{
    readonly Action<AnhangZeile> _bemerkungGeaendert;

    public AnhangZeile(BelegAnhang daten, Action<AnhangZeile> bemerkungGeaendert)
    {
        _bemerkungGeaendert = bemerkungGeaendert;
        Daten = daten;
        // Checked once at construction; a file deleted or restored later is not reflected.
        Vorhanden = File.Exists(daten.Pfad);
    }

    public BelegAnhang Daten { get; }

    /// <summary>Dateiname allein, ohne den Pfad.</summary>
    public string Datei => Path.GetFileName(Daten.Pfad);

    /// <summary>Beide Sichten zeigen den Pfad, also wird er getrennt geliefert.</summary>
    public string Ordner => Path.GetDirectoryName(Daten.Pfad)!;

    public DateTime Hinzugefuegt => Daten.Hinzugefuegt;

    /// <summary>Ohne Datei nützt der Eintrag nicht viel — geprüft beim Anlegen der Zeile.</summary>
    public bool Vorhanden { get; }

    /// <summary>
    /// Kommentar zum Anhang. Steckt im Beleg-Record, der beim Speichern ohnehin mitgeht — der neue
    /// Anhang auch, also reicht die Änderung hier. Beim Abbrechen verworfen wie der Rest des Dialogs.
    /// </summary>
    public string? Bemerkung
    {
        get => Daten.Bemerkung;
        set
        {
            // Blank input is stored as null and text is trimmed, so whitespace-only edits count as
            // no change.
            var neu = string.IsNullOrWhiteSpace(value) ? null : value.Trim();
            // Capped at 200 characters after trimming.
            if (neu is { Length: > 200 }) neu = neu[..200];
            // Equal values return early so the callback and change notification fire only on a
            // real change.
            if (neu == Daten.Bemerkung)
                return;

            Daten.Bemerkung = neu;
            OnPropertyChanged();
            // The callback runs after the record is updated, so the owner sees the new note.
            _bemerkungGeaendert(this);
        }
    }
}
