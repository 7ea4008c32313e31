/*
 * Code-behind for the company master data view, working on the FirmenstammViewModel in
 * DataContext; without one every handler returns early. Browse buttons open a PDF or folder picker
 * that starts near the current path, write the choice into vm.Firma and refresh the text boxes
 * sharing the button's grid. Other handlers save or delete the SMTP password and edit the text of
 * the selected payment term, whose preview is rebuilt after every text change, selection or cell
 * edit.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using NorbeVio.App.Services;
using NorbeVio.App.ViewModels;
using NorbeVio.Domain;
using Microsoft.Win32;

namespace NorbeVio.App.Views;

public partial class FirmenstammView : UserControl
{
    public FirmenstammView() => InitializeComponent();

    /// <summary>
    /// null whenever DataContext is missing or of another type.
    /// </summary>
    private FirmenstammViewModel? Vm => DataContext as FirmenstammViewModel;

    private void BriefpapierWaehlen(object sender, RoutedEventArgs e)
    {
        if (Vm is not { } vm || PdfWaehlen("Briefpapier (PDF) auswählen", vm.Firma.BriefpapierPfad) is not { } datei)
        {
            return;
        }

        vm.Firma.BriefpapierPfad = datei;
        Neuanzeigen(sender);
    }

    private void BriefpapierFolgeWaehlen(object sender, RoutedEventArgs e)
    {
        // For follow-up pages the picker starts at the main letterhead's folder if no follow-up
        // file is set yet.
        if (Vm is not { } vm || PdfWaehlen("Briefpapier für die Folgeseiten (PDF) auswählen", vm.Firma.BriefpapierFolgePfad ?? vm.Firma.BriefpapierPfad) is not { } datei)
        {
            return;
        }

        vm.Firma.BriefpapierFolgePfad = datei;
        Neuanzeigen(sender);
    }

    private void AgbWaehlen(object sender, RoutedEventArgs e)
    {
        if (Vm is not { } vm || PdfWaehlen("AGB (PDF) auswählen", vm.Firma.AgbPfad) is not { } datei)
        {
            return;
        }

        vm.Firma.AgbPfad = datei;
        Neuanzeigen(sender);
    }

    /// <summary>Eine Datei wählen; startet im Ordner der bisher gewählten.</summary>
    private string? PdfWaehlen(string titel, string? bisher)
    {
        var dialog = new OpenFileDialog { Title = titel, Filter = "PDF-Dateien (*.pdf)|*.pdf" };
        if (Verzeichnis(bisher) is { } ort)
        {
            dialog.InitialDirectory = ort;
        }

        // Cancel yields null, so the callers keep the old path.
        return dialog.ShowDialog(Window.GetWindow(this)) == true ? dialog.FileName : null;
    }

    private void PdfOrdnerWaehlen(object sender, RoutedEventArgs e)
    {
        if (Vm is not { } vm || Ordner("Ordner für die PDF-Ablage", vm.Firma.PdfPfad) is not { } ort)
        {
            return;
        }

        vm.Firma.PdfPfad = ort;
        Neuanzeigen(sender);
    }

    private void ZugferdOrdnerWaehlen(object sender, RoutedEventArgs e)
    {
        if (Vm is not { } vm || Ordner("Ordner für E-Rechnungen", vm.Firma.ZugferdPfad) is not { } ort)
        {
            return;
        }

        vm.Firma.ZugferdPfad = ort;
        Neuanzeigen(sender);
    }

    private void BildOrdnerWaehlen(object sender, RoutedEventArgs e)
    {
        if (Vm is not { } vm || Ordner("Ordner der Artikelbilder", vm.Firma.BildPfad) is not { } ort)
        {
            return;
        }

        vm.Firma.BildPfad = ort;
        Neuanzeigen(sender);
    }

    private void AnhangOrdnerWaehlen(object sender, RoutedEventArgs e)
    {
        if (Vm is not { } vm || Ordner("Ablageordner für Datei-Anhänge der Belege", vm.Firma.AnhangPfad) is not { } ort)
        {
            return;
        }

        vm.Firma.AnhangPfad = ort;
        Neuanzeigen(sender);
    }

    private string? Ordner(string titel, string? bisher)
    {
        var dialog = new OpenFolderDialog { Title = titel };
        if (Verzeichnis(bisher) is { } ort)
        {
            dialog.InitialDirectory = ort;
        }

        return dialog.ShowDialog(Window.GetWindow(this)) == true ? dialog.FolderName : null;
    }

    /// <summary>Einen bisher gewählten Pfad (Datei oder Ordner) auf einen Startordner zurückführen.</summary>
    private static string? Verzeichnis(string? pfad)
    {
        if (string.IsNullOrWhiteSpace(pfad))
        {
            return null;
        }

        if (Directory.Exists(pfad))
        {
            return pfad;
        }

        var ort = Path.GetDirectoryName(pfad);
        return ort is not null && Directory.Exists(ort) ? ort : null;
    }

    /// <summary>
    /// Speichert das eingegebene SMTP-Kennwort.
    /// </summary>
    private void KennwortSpeichern(object sender, RoutedEventArgs e)
    {
        if (Vm is not { } vm)
        {
            return;
        }

        Dialoge.EingabeUebernehmen();
        // Server and user must be filled in before a password can be stored for them.
        if (string.IsNullOrWhiteSpace(vm.Firma.SmtpServer) || string.IsNullOrWhiteSpace(vm.Firma.SmtpBenutzer))
        {
            Dialoge.Info("Bitte zuerst SMTP-Server und Benutzer eintragen.", "NorbeVio");
            return;
        }

        var kennwort = SmtpKennwort.Password;
        // Only an empty box is refused; a password of spaces is stored as typed.
        if (kennwort.Length == 0)
        {
            SmtpKennwort.Focus();
            return;
        }

        MailVersand.KennwortSpeichern(vm.Firma, kennwort);
        // The password box is cleared after storing, and the view model is told so it can update
        // its state.
        SmtpKennwort.Clear();
        vm.KennwortGeaendert();
    }

    /// <summary>Löscht das gespeicherte Kennwort.</summary>
    private void KennwortLoeschen(object sender, RoutedEventArgs e)
    {
        if (Vm is not { } vm)
        {
            return;
        }

        MailVersand.KennwortLoeschen(vm.Firma);
        SmtpKennwort.Clear();
        vm.KennwortGeaendert();
    }

    /// <summary>Die gewählte Zahlungskondition der Tabelle – die Schnellbausteine beziehen sich auf sie.</summary>
    private Zahlungskondition? GewaehlteKondition => Vm?.Zahlungskonditionen.Auswahl;

    private void PlatzhalterEinfuegen(object sender, RoutedEventArgs e)
    {
        // Placeholder buttons must carry a Platzhalter as DataContext, and nothing happens without
        // a selected payment term.
        if (GewaehlteKondition is null || sender is not Button { DataContext: Platzhalter platzhalter })
        {
            return;
        }

        var stelle = ZahlungsTextFeld.CaretIndex;
        ZahlungsTextFeld.Text = ZahlungsTextFeld.Text.Insert(stelle, platzhalter.Text);
        ZahlungsTextFeld.Focus();
        // Puts the caret behind the inserted text, e.g. caret 5 plus an 8-character placeholder
        // gives 13.
        ZahlungsTextFeld.CaretIndex = stelle + platzhalter.Text.Length;
    }

    /// <summary>Den Standardtext aus den Werten der Kondition aufbauen – ein vorhandener Text wird nur auf Rückfrage ersetzt.</summary>
    private void StandardtextErzeugen(object sender, RoutedEventArgs e)
    {
        if (GewaehlteKondition is not { } kondition)
        {
            return;
        }

        // Empty text and text in the old format are replaced without asking; only other existing
        // text needs confirmation.
        var vorhanden = !string.IsNullOrWhiteSpace(kondition.Text) && !ZahlungsText.IstAltformat(kondition.Text);
        if (vorhanden && !Dialoge.Frage("Den vorhandenen Text durch den Standardtext ersetzen?", "Bitte bestätigen"))
        {
            return;
        }

        ZahlungsTextFeld.Text = ZahlungsText.Standardtext(kondition);
    }

    private void ZahlungsTextGeaendert(object sender, TextChangedEventArgs e) => VorschauAktualisieren();

    private void KonditionGewaehlt(object sender, SelectionChangedEventArgs e) => VorschauAktualisieren();

    private void KonditionBearbeitet(object sender, DataGridCellEditEndingEventArgs e)
    {
        // Erst nach dem Festschreiben der Zelle den gewählten Eintrag ablesen.
        Dispatcher.BeginInvoke(DispatcherPriority.Background, VorschauAktualisieren);
    }

    private void VorschauAktualisieren()
    {
        if (GewaehlteKondition is not { } kondition)
        {
            ZahlungsVorschau.Text = "";
            return;
        }

        // A sample document dated today with 1190 gross, so the preview shows the term's days and
        // discount filled in with example amounts.
        var beleg = new Beleg
        {
            Belegdatum = System.DateTime.Today,
            SummeBrutto = 1190m, // ein Beispielbetrag – der echte steht ja noch nicht fest
            NettoTage = kondition.NettoTage,
            Skonto1Proz = kondition.Skonto1Proz,
            Skonto1Tage = kondition.Skonto1Tage
        };

        ZahlungsVorschau.Text = ZahlungsText.Fuellen(kondition.Text, beleg);
    }

    /// <summary>Nach der Wahl eines Pfades die Eingabefelder neben dem Knopf gleich neu anzeigen.</summary>
    private static void Neuanzeigen(object knopf)
    {
        // Works only when the button sits directly in a Grid; elsewhere the fields update only
        // through their bindings.
        if (knopf is not FrameworkElement { Parent: Grid gitter })
        {
            return;
        }

        foreach (var feld in gitter.Children.OfType<TextBox>())
        {
            // Pulls the new value from the bound source into each text box in the grid.
            feld.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
        }
    }
}
