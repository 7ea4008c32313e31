/*
 * Collects the settings for one document print: the constructor fills the printer list, copy count
 * and letterhead checkbox from a remembered setting, and optionally shows a form list with
 * "Standard" first. OK checks the printer and a copy count of 1 to 99, then sets Formular and
 * Ergebnis and closes with DialogResult true, so both are valid only after OK.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeVio.App.Services;

namespace NorbeVio.App.Views;

/// <summary>
/// Drucker, Exemplare und Briefpapier für einen Belegdruck.
/// </summary>
public partial class DruckDialog : Window
{
    private const string Standard = "Standard";

    private readonly string _standardText;
    private readonly bool _briefpapierVorgabe;

    /// <summary>Die gewählte Einstellung – nach OK.</summary>
    public DruckEinstellung Ergebnis { get; private set; } = null!;

    /// <summary>Welches der abgelegten Formulare gedruckt werden soll (null = alle, der Standard).</summary>
    public string? Formular { get; private set; }

    public DruckDialog(string titel, DruckEinstellung? gemerkt, bool hatBriefpapier,
        string? formulare = null, IReadOnlyList<string>? auswahl = null)
    {
        InitializeComponent();

        Ueberschrift.Text = titel;

        var drucker = Drucker.Alle();
        DruckerListe.ItemsSource = drucker;
        // A remembered printer is used only if it is still in the installed list; otherwise the
        // system default is tried.
        DruckerListe.SelectedItem = gemerkt is not null && drucker.Contains(gemerkt.Drucker)
            ? gemerkt.Drucker
            : Drucker.Standard();
        // If neither matched an entry, the first printer is taken; with an empty list nothing is
        // selected and Ok refuses.
        if (DruckerListe.SelectedIndex < 0 && drucker.Count > 0)
        {
            DruckerListe.SelectedIndex = 0;
        }

        Exemplare.Text = (gemerkt?.Exemplare ?? 1).ToString();

        // Fallback for the checkbox when the chosen printer has no own remembered value; true if
        // nothing was remembered.
        _briefpapierVorgabe = gemerkt?.MitBriefpapier ?? true;
        MitBriefpapier.IsEnabled = hatBriefpapier;
        if (!hatBriefpapier)
        {
            MitBriefpapier.Content = "Briefpapier mitdrucken (kein Briefpapier hinterlegt)";
        }

        BriefpapierVorbelegen();
        // The checkbox is preset again on every printer change, so a per-printer choice follows
        // the selection.
        DruckerListe.SelectionChanged += (_, _) => BriefpapierVorbelegen();

        if (formulare is not null)
        {
            // Only set when forms are given; otherwise it stays null.
            _standardText = "Standard druckt: " + formulare;
            FormularText.Visibility = Visibility.Visible;
            FormularBez.Visibility = FormularListe.Visibility = Visibility.Visible;
            // "Standard" is always index 0, followed by the optional choices.
            FormularListe.ItemsSource = new[] { Standard }.Concat(auswahl ?? []).ToList();
            FormularListe.SelectedIndex = 0;
        }

        Loaded += (_, _) => DruckerListe.Focus();
    }

    /// <summary>Ist der Drucker als einer mit Briefpapier gemerkt, ist das Häkchen gesetzt.</summary>
    private void BriefpapierVorbelegen()
    {
        // A disabled box is always unchecked; otherwise the printer's own value wins, e.g. null
        // for that printer falls back to the value from 45.
        MitBriefpapier.IsChecked = MitBriefpapier.IsEnabled
            ? (DruckerListe.SelectedItem is string gewaehlt ? Drucker.BriefpapierFuer(gewaehlt) : null) ?? _briefpapierVorgabe
            : false;
    }

    private void FormularGewechselt(object sender, SelectionChangedEventArgs e)
    {
        FormularText.Text = FormularListe.SelectedItem is string f && f != Standard
            ? "Nur „" + f + "“ wird gedruckt (nur für diesen Druck; abgelegtes PDF bleibt unverändert)."
            : _standardText;
    }

    private void Ok(object sender, RoutedEventArgs e)
    {
        if (DruckerListe.SelectedItem is not string drucker)
        {
            Hinweis.Text = "Bitte einen Drucker wählen.";
            return;
        }

        // Surrounding spaces are trimmed, so " 3 " is accepted, while "0" or "100" are rejected.
        if (!int.TryParse(Exemplare.Text.Trim(), out var exemplare) || exemplare is < 1 or > 99)
        {
            Hinweis.Text = "Bitte 1 bis 99 Exemplare eingeben.";
            Exemplare.Focus();
            return;
        }

        // null stands for "Standard", i.e. all stored forms.
        Formular = FormularListe.SelectedItem is string f && f != Standard ? f : null;
        Ergebnis = new DruckEinstellung(drucker, exemplare, MitBriefpapier.IsChecked == true);
        DialogResult = true;
    }
}
