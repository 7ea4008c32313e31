/*
 * Shows one e-invoice validation result: a headline, a coloured status line each for the XML and
 * the PDF check, and either the message list or a no-messages note. The result is kept so the
 * report buttons can open the report file or its folder later, and the rules package can be
 * installed from here, refreshing the package line.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeVio.App.Services;
using NorbeVio.Druck;

namespace NorbeVio.App.Views;

/// <summary>Zeigt das Ergebnis der KoSIT-Prüfung einer E-Rechnung – eine Spur ausführlicher als eine Meldung.</summary>
public partial class ERechnungPruefungDialog : Window
{
    private readonly ValidatorErgebnis _ergebnis;

    public ERechnungPruefungDialog(string beleg, bool xrechnung, ValidatorErgebnis ergebnis, string? paketInfo)
    {
        InitializeComponent();
        _ergebnis = ergebnis;

        // Die installierten Prüfregeln nennen.
        PaketZeile.Text = paketInfo is { } p ? "Prüfregeln: " + p.Replace("\r", "").Replace("\n", " · ") : "";

        Ueberschrift.Text = beleg + " – " + (ergebnis.Gueltig ? "E-Rechnung ist gültig" : "E-Rechnung hat Fehler");

        // The xrechnung flag only changes the label text, not the status taken from XmlGueltig.
        Zeile(XmlZeile, ergebnis.XmlGueltig, xrechnung
            ? "XRechnung (XML) nach EN 16931 und XRechnung 3.0 – KoSIT-Validator"
            : "E-Rechnung (XML) nach EN 16931 – KoSIT-Validator");
        Zeile(PdfZeile, ergebnis.PdfGueltig, "ZUGFeRD-PDF (PDF/A-3 mit eingebetteter XML) – Mustang-Validator");

        Liste.ItemsSource = ergebnis.Meldungen;
        // Kein Fehler: nicht eine leere Tabelle, sondern gleich das Ergebnis.
        Liste.Visibility = ergebnis.Meldungen.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        KeineMeldungen.Visibility = ergebnis.Meldungen.Count > 0 ? Visibility.Collapsed : Visibility.Visible;

        BerichtKnopf.IsEnabled = ergebnis.Bericht != null;
    }

    /// <summary>
    /// Maps the three states to symbol, suffix and brush; null means the check did not run.
    /// FindResource throws if a brush key is missing.
    /// </summary>
    private void Zeile(TextBlock zeile, bool? ok, string text)
    {
        (zeile.Text, zeile.Foreground) = ok switch
        {
            true => ("✔  " + text + ": gültig", (Brush)FindResource("TextGruen")),
            false => ("✖  " + text + ": FEHLER", (Brush)FindResource("TextRot")),
            null => ("–  " + text + ": nicht geprüft", (Brush)FindResource("TextGedaempft")),
        };
    }

    private void BerichtOeffnen(object sender, RoutedEventArgs e)
    {
        // Den Prüfbericht mit dem zugeordneten Programm öffnen.
        if (_ergebnis.Bericht is { } bericht && System.IO.File.Exists(bericht))
        {
            // UseShellExecute is needed so the report opens in its associated program instead of
            // being started as an executable.
            Process.Start(new ProcessStartInfo(bericht) { UseShellExecute = true });
        }
    }

    /// <summary>Installiert ein Zusatzpaket mit Prüfregeln und zeigt dessen Stand an.</summary>
    private void PaketAktualisieren(object sender, RoutedEventArgs e)
    {
        // A null result leaves the package line and the dialog unchanged.
        if (ERechnungZusatzpaket.Installieren() is not { } paket)
        {
            return;
        }

        PaketZeile.Text = "Prüfregeln: " + (ERechnungValidator.PaketInfo(paket) ?? "")
            .Replace("\r", "").Replace("\n", " · ");
        Dialoge.Info("Das Zusatzpaket wurde installiert. Die nächste Prüfung verwendet die neuen Regeln.",
            "E-Rechnung prüfen");
    }

    private void OrdnerAnzeigen(object sender, RoutedEventArgs e)
    {
        if (_ergebnis.Bericht is { } bericht)
        {
            // Explorer opens the folder with the report file selected.
            Process.Start("explorer.exe", "/select,\"" + bericht + "\"");
        }
    }
}
