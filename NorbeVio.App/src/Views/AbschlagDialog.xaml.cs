/*
 * Asks for a down payment either as a percentage or as a net amount and shows the order total and
 * any earlier payments in German number format. On OK it checks the input of the selected option,
 * sets at most one of the two result properties, and closes with a positive result; invalid input
 * leaves the dialog open with a hint.
 */
using System.Windows;
using NorbeVio.Data;

namespace NorbeVio.App.Views;

/// <summary>Dialog zur Angabe eines Abschlags (Prozent- oder Betragsvorgabe).</summary>
public partial class AbschlagDialog : Window
{
	/// <summary>
	/// Upper limit for the amount option; a value of zero or less turns the check off.
	/// </summary>
	private readonly decimal _auftragNetto;

	/// <summary>Prozentsatz, falls per Prozent gewählt.</summary>
	public decimal? ErgebnisProzent { get; private set; }

	/// <summary>Netto-Betrag, falls per Betrag gewählt.</summary>
	public decimal? ErgebnisBetrag { get; private set; }

	/// <summary>Ob der Abschlag nach Positionen errechnet wird.</summary>
	public bool ErgebnisNachPositionen => NachPositionen.IsChecked == true;

	/// <summary>Öffnet den Dialog mit Auftragssumme und bisherigen Abschlägen.</summary>
	public AbschlagDialog(int abschlagNr, string auftrag, decimal auftragNetto, decimal bisherNetto)
	{
		InitializeComponent();
		_auftragNetto = auftragNetto;
		Ueberschrift.Text = $"{abschlagNr}. Abschlagsrechnung zu {auftrag}";
		var cultureInfo = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
		Summe.Text = "Auftragssumme netto " + auftragNetto.ToString("#,##0.00", cultureInfo) + " EUR" +
			(bisherNetto != 0 ? " · bisherige Abschläge netto " + bisherNetto.ToString("#,##0.00", cultureInfo) + " EUR" : "");
	}

	/// <summary>
	/// Focusing an input field selects its option, so OK checks the field that was typed into.
	/// </summary>
	private void ProzentFokus(object sender, RoutedEventArgs e) => NachProzent.IsChecked = true;

	private void BetragFokus(object sender, RoutedEventArgs e) => NachBetrag.IsChecked = true;

	private void Ok(object sender, RoutedEventArgs e)
	{
		var cultureInfo = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
		if (NachProzent.IsChecked == true)
		{
			// Accepts German input such as "12,5"; the valid range is above 0 up to and including
			// 100.
			if (!decimal.TryParse(Prozent.Text, System.Globalization.NumberStyles.Number, cultureInfo, out var prozent)
				|| prozent <= 0 || prozent > 100)
			{
				Hinweis.Text = "Bitte einen Prozentsatz zwischen 0 und 100 eingeben.";
				Prozent.Focus();
				return;
			}

			ErgebnisProzent = prozent;
		}
		else if (NachBetrag.IsChecked == true)
		{
			if (!decimal.TryParse(Betrag.Text, System.Globalization.NumberStyles.Number, cultureInfo, out var betrag)
				|| betrag <= 0)
			{
				Hinweis.Text = "Bitte einen Betrag größer 0 eingeben.";
				Betrag.Focus();
				return;
			}

			// With an order total of 0, any positive amount passes.
			if (betrag > _auftragNetto && _auftragNetto > 0)
			{
				Hinweis.Text = "Der Betrag ist höher als die Auftragssumme.";
				Betrag.Focus();
				return;
			}

			ErgebnisBetrag = betrag;
		}

		// If neither option is selected, the dialog still closes positively with both results
		// null.
		DialogResult = true;
	}
}
