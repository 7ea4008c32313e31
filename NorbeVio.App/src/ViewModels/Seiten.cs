using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.App.Services;

namespace NorbeVio.App.ViewModels;

/// <summary>Grundlage aller Seiten des Programms.</summary>
public abstract partial class SeiteViewModel : ObservableObject
{
    [ObservableProperty] private string _titel = "";
    [ObservableProperty] private bool _laedt;

    /// <summary>Lädt die Daten der Seite. Standard: nichts tun.</summary>
    public virtual Task LadenAsync() => Task.CompletedTask;

    /// <summary>Kann die Seite verlassen werden (z. B. ungesicherte Änderungen)? Standard: ja.</summary>
    public virtual bool DarfVerlassen() => true;

    [RelayCommand]
    private async Task AktualisierenAsync()
    {
        // A page with unsaved changes can veto a refresh, because reloading would discard the
        // edits.
        if (!DarfVerlassen()) return;
        try
        {
            // Laedt is set inside try so the finally block always resets it, even when LadenAsync
            // throws.
            Laedt = true;
            await LadenAsync();
        }
        catch (Exception ex)
        {
            Dialoge.Fehler("Die Daten konnten nicht geladen werden.\n\n" + Dialoge.Meldung(ex), "Fehler");
        }
        finally
        {
            Laedt = false;
        }
    }
}

/// <summary>Eintrag in der linken Navigation.</summary>
public record NavEintrag(string Titel, string Symbol, Func<SeiteViewModel> Erzeugen, string? Gruppe = null);

/// <summary>Kopie einer vorhandenen Datenbank wurde nicht aktualisiert.</summary>
public class DatenbankNichtAktualisiertException : Exception
{
    /// <summary>
    /// The fixed message means callers need no text of their own when throwing this exception.
    /// </summary>
    public DatenbankNichtAktualisiertException() : base("Die Datenbank wurde nicht aktualisiert.") { }
}
