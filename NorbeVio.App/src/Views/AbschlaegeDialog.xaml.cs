using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using NorbeVio.Data;
using NorbeVio.Domain;

namespace NorbeVio.App.Views;

/// <summary>Zeilensicht auf einen Abschlag im Auswahl-Dialog.</summary>
public partial class AbschlagZeile : ObservableObject
{
	/// <summary>Ob der Abschlag gewählt ist.</summary>
	[ObservableProperty] private bool _gewaehlt;

	/// <summary>Zeile zu einem Abschlag der Auswahl; ein schon in einer anderen Schlussrechnung
	/// abgezogener Abschlag ist nicht wählbar.</summary>
	public AbschlagZeile(AbschlagAuswahl auswahl, bool gewaehlt)
	{
		Abschlag = auswahl.Abschlag;
		Waehlbar = auswahl.AbgezogenIn is null;
		_gewaehlt = gewaehlt && Waehlbar;
		Hinweis = auswahl.AbgezogenIn is { } nr ? $"bereits abgezogen in Schlussrechnung Nr. {nr}"
			: auswahl.ZumVorgaenger ? "zum Vorgängerbeleg" : "";
	}

	/// <summary>Der zugrunde liegende Abschlagsbeleg.</summary>
	public Beleg Abschlag { get; }

	/// <summary>Anklickbare Zeile.</summary>
	public bool Waehlbar { get; }

	/// <summary>Bezeichnung mit Abschlagsnummer, Belegnummer und Datum.</summary>
	public string Bezeichnung =>
		$"{(Abschlag.AbschlagNr is { } nr ? $"{nr}. " : "")}Abschlagsrechnung Nr. {Abschlag.BelegNr} vom {Abschlag.Belegdatum:dd.MM.yyyy}";

	/// <summary>Kundenreferenz.</summary>
	public string Betreff => Abschlag.Kundenreferenz;

	/// <summary>Nettosumme.</summary>
	public decimal Netto => Abschlag.SummeNetto;

	/// <summary>Bruttobetrag.</summary>
	public decimal Brutto => Abschlag.SummeBrutto;

	/// <summary>Erläuternder Hinweis daneben.</summary>
	public string Hinweis { get; }
}

/// <summary>Dialog zur Wahl der einzubeziehenden Abschlagsrechnungen.</summary>
public partial class AbschlaegeDialog : Window
{
	/// <summary>
	/// Row models are built once per dialog; the sum and the result both read from this list.
	/// </summary>
	private readonly System.Collections.Generic.List<AbschlagZeile> _zeilen;

	/// <summary>Die ausgewählten Abschläge in Belegfolge; leer bei Abbruch.</summary>
	public System.Collections.Generic.IReadOnlyList<Beleg> Ergebnis { get; private set; } =
		System.Array.Empty<Beleg>();

	/// <summary>Öffnet den Dialog mit den zur Auswahl stehenden Abschlägen und der bevorzugten Vorwahl.</summary>
	public AbschlaegeDialog(
		string titel,
		System.Collections.Generic.IReadOnlyList<AbschlagAuswahl> auswahl,
		System.Collections.Generic.IReadOnlySet<int> vorher)
	{
		InitializeComponent();
		Ueberschrift.Text = titel;
		// A non-empty previous selection decides every checkbox; only when it is empty does each
		// row's own ZumVorgaenger flag provide the default.
		_zeilen = auswahl
			.Select(a => new AbschlagZeile(a, vorher.Count > 0 ? vorher.Contains(a.Abschlag.Id) : a.ZumVorgaenger))
			.ToList();
		Liste.ItemsSource = _zeilen;
		SummeAnzeigen();
	}

	/// <summary>
	/// The checkbox binding updates on PropertyChanged, so by the time Click runs, Gewaehlt already
	/// holds the new state and the sum includes it.
	/// </summary>
	private void Geaendert(object sender, RoutedEventArgs e) => SummeAnzeigen();

	private void SummeAnzeigen()
	{
		var gewaehlt = _zeilen.Where(z => z.Gewaehlt).ToList();
		Summe.Text = $"{gewaehlt.Count} gewählt · zusammen {gewaehlt.Sum(z => z.Brutto):N2} brutto";
	}

	private void Ok(object sender, RoutedEventArgs e)
	{
		// The result is sorted by date, then number, whatever the grid order. It is set only here,
		// so cancelling leaves it empty.
		Ergebnis = _zeilen
			.Where(z => z.Gewaehlt)
			.Select(z => z.Abschlag)
			.OrderBy(a => a.Belegdatum).ThenBy(a => a.BelegNr)
			.ToList();
		DialogResult = true;
	}
}
