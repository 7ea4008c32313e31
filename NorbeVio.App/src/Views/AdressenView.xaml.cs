using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using NorbeVio.App.ViewModels;
using NorbeVio.Domain;

namespace NorbeVio.App.Views;

/// <summary>Ansicht der Stammdaten Kunden, Ansprechpartner und Lieferadressen.</summary>
public partial class AdressenView : UserControl
{
	private void ExcelMenue(object sender, RoutedEventArgs e) => Menueknopf.Aufklappen(sender);

	/// <summary>Initialisiert die Ansicht.</summary>
	public AdressenView()
	{
		InitializeComponent();
	}

	/// <summary>Die Ansichtsmodell-Instanz im DataContext.</summary>
	private AdressenViewModel? Vm => DataContext as AdressenViewModel;

	private void BelegOeffnen(object sender, MouseButtonEventArgs e)
	{
		if (Vm is { } vm && Belege.SelectedItem is BelegZeile zeile)
		{
			vm.OeffneBelegCommand.Execute(zeile);
		}
	}

	/// <summary>Behandelt die Entf-Taste im Suchfeld.</summary>
	private void SucheTaste(object sender, KeyEventArgs e) => Suchfeld.LeerenBeiEntf(sender, e);

	/// <summary>
	/// True only for a selection that adds an item while the drop-down is open or the box has
	/// keyboard focus. Selections set through binding while loading a record do not trigger the
	/// follow-up changes.
	/// </summary>
	private static bool VomAnwender(object sender, SelectionChangedEventArgs e)
		=> e.AddedItems.Count > 0 && sender is ComboBox box
			&& (box.IsDropDownOpen || box.IsKeyboardFocusWithin);

	/// <summary>Übernimmt die Konditionen, wenn der Anwender eine Zahlungsklausel wählt.</summary>
	private void KonditionGewaehlt(object sender, SelectionChangedEventArgs e)
	{
		if (!VomAnwender(sender, e))
			return;
		Vm?.KonditionUebernehmen();
		AnzeigeAktualisieren();
	}

	/// <summary>Passt die Landart an, wenn der Anwender ein Land wählt.</summary>
	private void LandGewaehlt(object sender, SelectionChangedEventArgs e)
	{
		if (!VomAnwender(sender, e))
			return;
		Vm?.LandartAnpassen();
		AnzeigeAktualisieren();
	}

	/// <summary>Alle Texteingabefelder und Auswahlen im Baum auffrischen.</summary>
	private void AnzeigeAktualisieren()
	{
		// Pulls the current source values into every bound TextBox and selector, so values changed
		// by the view model become visible. Only elements present in the visual tree are reached.
		void Durchlaufe(System.Windows.DependencyObject o)
		{
			if (o is TextBox tb)
			{
				tb.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
			}
			else if (o is Selector sel
				&& sel.GetBindingExpression(Selector.SelectedValueProperty) is { } bi)
			{
				bi.UpdateTarget();
			}

			for (var i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(o); i++)
			{
				Durchlaufe(System.Windows.Media.VisualTreeHelper.GetChild(o, i));
			}
		}
		Durchlaufe(this);
	}

	private void AnsprechpartnerNeuGeklickt(object sender, RoutedEventArgs e)
	{
		// Focus is deferred at Input priority so it runs after the click and its command have been
		// processed.
		Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
			new System.Func<bool>(() => AnsprechpartnerName.Focus()));
	}

	/// <summary>Nach Verlassen eines Ansprechpartnerfelds die Tabelle auffrischen.</summary>
	private void AnsprechpartnerFeldVerlassen(object sender, RoutedEventArgs e)
	{
		AnsprechpartnerTabelle.Items.Refresh();
	}

	/// <summary>Liste der Lieferadressen auffrischen und die Auswahl behalten.</summary>
	private void ListeAuffrischen()
	{
		// Items.Refresh can lose the selection. Restoring it keeps GewaehlteLieferadresse and the
		// edit form on the same entry.
		var gewaehlt = LieferListe.SelectedItem;
		LieferListe.Items.Refresh();
		LieferListe.SelectedItem = gewaehlt;
	}

	/// <summary>Nach Verlassen einer Eingabe in der Lieferadressen-Maske die Liste auffrischen.
	/// Nur für Texteingaben.</summary>
	private void LieferadresseGeaendert(object sender, RoutedEventArgs e)
	{
		// LostFocus bubbles up from every child of the form. Only text boxes refresh here; the
		// combo box and checkbox have their own handlers.
		if (e.OriginalSource is TextBox)
		{
			ListeAuffrischen();
		}
	}

	/// <summary>Liste auffrischen, wenn der Anwender das Land einer Lieferadresse wechselt.</summary>
	private void LieferLandGewechselt(object sender, SelectionChangedEventArgs e)
	{
		if (VomAnwender(sender, e))
		{
			ListeAuffrischen();
		}
	}

	private void LieferStandardGeklickt(object sender, RoutedEventArgs e)
	{
		// Only when the click set the flag are all other addresses cleared, leaving at most one
		// default. Unchecking it leaves no default.
		if (Vm is { } vm && vm.GewaehlteLieferadresse is { IstStandard: true } neu)
		{
			foreach (var alt in vm.Lieferadressen.Where(x => !ReferenceEquals(x, neu)))
			{
				alt.IstStandard = false;
			}
		}

		ListeAuffrischen();
	}
}
