/*
 * Creates, converts, numbers, stores and links sales documents (Beleg) through one EF Core
 * context. Static helpers build documents from a customer, copy a document into another type
 * (Umwandeln, which Sammelrechnung and AbschlagPauschal build on) and turn articles into position
 * lines. SpeichernAsync uses the shared context: it clears the change tracker, draws a number with
 * NaechsteNummerAsync inside a transaction, rewrites the child rows, links predecessors and posts
 * stock through Lagerbuchung, then reloads the link graph with BezugAsync. The loading and
 * down-payment queries walk the link table BelegVerknuepfungen.
 */
using NorbeVio.Domain;
using Microsoft.EntityFrameworkCore;

namespace NorbeVio.Data;

public class BelegService
{
	/// <summary>
	/// Shared by all instance methods. SpeichernAsync clears this context's change tracker at its
	/// start and end, so entities loaded through it beforehand are no longer tracked after a save.
	/// </summary>
	private FakturaDbContext _db;

	public BelegService(FakturaDbContext db)
	{
		_db = db;
		// Starts empty so callers can read it before any save.
		LagerHinweise = Array.Empty<string>();
	}

	/// <summary>
	/// An explicitly passed kondition replaces the customer's default condition, but only as the
	/// fallback source: the customer's own payment fields still win in KundeUebernehmen. Without a
	/// customer only the type, today's date and the down-payment flag are set.
	/// </summary>
	public static Beleg Neu(Belegart art, Adresse? kunde, Zahlungskondition? kondition = null)
	{
		var b = new Beleg
		{
			Belegart = art,
			Belegdatum = DateTime.Today,
			IstAbschlagsbeleg = art == Belegart.Abschlagsrechnung
		};
		if (kunde != null)
		{
			KundeUebernehmen(b, kunde, kondition ?? kunde.Zahlungskondition);
		}

		return b;
	}

	/// <summary>
	/// Each payment field is resolved separately: the customer's value first, otherwise the
	/// condition's value. For example, a customer with NettoTage null and a condition with 30 gives
	/// 30, while a customer with 14 gives 14 whatever the condition says.
	/// </summary>
	public static void KundeUebernehmen(Beleg b, Adresse kunde, Zahlungskondition? kondition)
	{
		b.AnschriftVon(kunde);
		b.Steuerberechnung = kunde.Steuerberechnung;
		// A customer without a price list gets price list 1.
		b.Preisliste = kunde.Preisliste ?? 1;
		b.Rabatt1Proz = kunde.Rabatt1Proz;
		b.Rabatt2Proz = kunde.Rabatt2Proz;
		b.Rabatt3Proz = kunde.Rabatt3Proz;
		b.MaklerNr = kunde.MaklerNr;
		b.ProvisionProz = kunde.ProvisionProz;
		b.VersandartNr = kunde.VersandartNr;
		b.Lieferbedingung = kunde.Lieferbedingung;
		b.AgbVersand = kunde.AgbVersand;
		b.WaehrungNr = kunde.WaehrungNr;
		b.Zahlart = kunde.Zahlart;
		// With kondition null, these fields take the customer's value or stay null.
		b.ZahlungskonditionNr = kunde.ZahlungskonditionNr ?? kondition?.Nr;
		b.NettoTage = kunde.NettoTage ?? kondition?.NettoTage;
		b.Skonto1Proz = kunde.Skonto1Proz ?? kondition?.Skonto1Proz;
		b.Skonto1Tage = kunde.Skonto1Tage ?? kondition?.Skonto1Tage;
		b.Skonto2Proz = kunde.Skonto2Proz ?? kondition?.Skonto2Proz;
		b.Skonto2Tage = kunde.Skonto2Tage ?? kondition?.Skonto2Tage;

		// Takes the customer's delivery address whose Id equals StdLieferAdrNr. If none matches,
		// null is passed on.
		b.LieferanschriftVon(kunde.Lieferadressen.FirstOrDefault(l => l.Id == kunde.StdLieferAdrNr));
	}

	/// <summary>
	/// Builds a new, unsaved document of type ziel dated today from quelle's header fields. Id,
	/// BelegNr, payments, tax rows and deductions are not copied.
	/// </summary>
	public static Beleg Umwandeln(Beleg quelle, Belegart ziel)
	{
		var neu = new Beleg
		{
			Belegart = ziel,
			Belegdatum = DateTime.Today,
			IstAbschlagsbeleg = ziel == Belegart.Abschlagsrechnung,
			AdrNr = quelle.AdrNr,
			AdressgruppeNr = quelle.AdressgruppeNr,
			Kurzname = quelle.Kurzname,
			Anrede = quelle.Anrede,
			Name1 = quelle.Name1,
			Name2 = quelle.Name2,
			Branche = quelle.Branche,
			Branche1 = quelle.Branche1,
			Strasse = quelle.Strasse,
			Plz = quelle.Plz,
			Ort = quelle.Ort,
			LandIso = quelle.LandIso,
			AnsprechpartnerNr = quelle.AnsprechpartnerNr,
			LieferadresseId = quelle.LieferadresseId,
			LiefName1 = quelle.LiefName1,
			LiefName2 = quelle.LiefName2,
			LiefZusatz = quelle.LiefZusatz,
			LiefStrasse = quelle.LiefStrasse,
			LiefPlz = quelle.LiefPlz,
			LiefOrt = quelle.LiefOrt,
			LiefLandIso = quelle.LiefLandIso,
			RechnungAdrNr = quelle.RechnungAdrNr,
			BestellNrKunde = quelle.BestellNrKunde,
			Bestelldatum = quelle.Bestelldatum,
			Kundenreferenz = quelle.Kundenreferenz,
			ProjektNr = quelle.ProjektNr,
			KundenAuftragsNr = quelle.KundenAuftragsNr,
			Leistungsdatum = quelle.Leistungsdatum,
			LeistungBis = quelle.LeistungBis,
			Steuerberechnung = quelle.Steuerberechnung,
			Preisliste = quelle.Preisliste,
			Rabatt1Proz = quelle.Rabatt1Proz,
			Rabatt2Proz = quelle.Rabatt2Proz,
			Rabatt3Proz = quelle.Rabatt3Proz,
			WaehrungNr = quelle.WaehrungNr,
			Waehrungsfaktor = quelle.Waehrungsfaktor,
			ZahlungskonditionNr = quelle.ZahlungskonditionNr,
			Zahlart = quelle.Zahlart,
			NettoTage = quelle.NettoTage,
			Skonto1Proz = quelle.Skonto1Proz,
			Skonto1Tage = quelle.Skonto1Tage,
			Skonto2Proz = quelle.Skonto2Proz,
			Skonto2Tage = quelle.Skonto2Tage,
			VersandartNr = quelle.VersandartNr,
			Lieferbedingung = quelle.Lieferbedingung,
			AgbVersand = quelle.AgbVersand,
			MaklerNr = quelle.MaklerNr,
			ProvisionProz = quelle.ProvisionProz,
			Kopftext = quelle.Kopftext,
			Fusstext = quelle.Fusstext
		};
		// Positions are copied in PosNr order into new objects, so the source's positions stay
		// untouched. BelegRechner.Berechne then runs on the new document.
		neu.Positionen = quelle.Positionen.OrderBy(p => p.PosNr).Select(KopiePosition).ToList();
		BelegRechner.Berechne(neu);
		return neu;
	}

	/// <summary>
	/// Copies content, price and format fields but not Id or BelegId, so the copy is written as a
	/// new row.
	/// </summary>
	private static BelegPosition KopiePosition(BelegPosition p) => new()
	{
		PosNr = p.PosNr,
		PosNrText = p.PosNrText,
		Zeilenart = p.Zeilenart,
		ArtNr = p.ArtNr,
		Artikelgruppe = p.Artikelgruppe,
		ArtText = p.ArtText,
		TextIntern = p.TextIntern,
		Langtext = p.Langtext,
		Menge = p.Menge,
		MengeneinheitNr = p.MengeneinheitNr,
		EinheitText = p.EinheitText,
		Gewicht = p.Gewicht,
		GewichteinheitNr = p.GewichteinheitNr,
		GewEinheitText = p.GewEinheitText,
		BuchDatum = p.BuchDatum,
		Preisliste = p.Preisliste,
		Einzelpreis = p.Einzelpreis,
		RabattProz = p.RabattProz,
		Gesamtbetrag = p.Gesamtbetrag,
		EinzelEk = p.EinzelEk,
		Steuersatz = p.Steuersatz,
		ErloesKonto = p.ErloesKonto,
		Provision = p.Provision,
		Rabattfaehig = p.Rabattfaehig,
		Bonusfaehig = p.Bonusfaehig,
		Skontofaehig = p.Skontofaehig,
		EanCode = p.EanCode,
		KostenstelleNr = p.KostenstelleNr,
		SchriftFett = p.SchriftFett,
		SchriftKursiv = p.SchriftKursiv,
		SchriftUnterstrichen = p.SchriftUnterstrichen,
		Schriftart = p.Schriftart,
		Schriftfarbe = p.Schriftfarbe
	};

	/// <summary>
	/// Turns one article into position lines. The first matching case wins: separator number, text
	/// block, simple article, set. Set components come from Komponente or, failing that, from the
	/// finde lookup by article number. satzPauschal24 is the rate used for Steuerfall.Pauschal24.
	/// </summary>
	public static List<BelegPosition> PositionenAusArtikel(Artikel a, int preisliste, Steuerfall steuerfall,
		Func<string, Artikel?>? finde = null, decimal satzPauschal24 = 5.5m)
	{
		// Trennlinie ist kein Artikel
		if (Artikel.IstTrennliniennummer(a.ArtNr))
		{
			// The separator carries only its number and no price.
			return [new BelegPosition { Zeilenart = PositionsArt.Trennlinie, ArtNr = a.ArtNr }];
		}

		// Textbaustein wird als Text eingefuegt
		if (a.IstTextbaustein || Artikel.IstTextnummer(a.ArtNr))
		{
			// A non-blank Zusatztext takes precedence over Text1. Every text line becomes a text
			// position carrying the article number, and blank text gives an empty list.
			return Textzeilen(string.IsNullOrWhiteSpace(a.Zusatztext) ? a.Text1 : a.Zusatztext, a.ArtNr);
		}

		// Einfacher Artikel: eine Zeile mit den Artikeldaten, darunter die
		// Zusatztexte des Artikels
		if (!a.IstSet)
		{
			// A simple article always starts with quantity 1.
			var eigene = Berechnet(a, 1m, preisliste, steuerfall, satzPauschal24);
			var zusatz = Zusatzzeilen(a);
			return [eigene, .. zusatz];
		}

		// Components are sorted by set PosNr. A component with a null or empty ArtNr gets no
		// article. If neither Komponente nor finde gives one, the component is later shown only by
		// its Bezeichnung.
		var komponenten = a.SetPositionen.OrderBy(s => s.PosNr)
			.Select(s => (Set: s, Artikel: s.ArtNr is { Length: > 0 } n ? s.Komponente ?? finde?.Invoke(n) : null))
			.ToList();

		// Gesamtpreis: nur der Gesamtartikel wird berechnet; die Komponenten
		// folgen als eingerueckte Textzeilen
		if (a.SetBerechnung == SetBerechnung.Gesamtpreis)
		{
			// Only the set itself is priced. Each component line shows its set quantity with
			// trailing zeros dropped by the 0.### format, for example Menge 2 gives "   2 × "
			// followed by Text1.
			return
			[
				Berechnet(a, 1m, preisliste, steuerfall, satzPauschal24),
				.. Zusatzzeilen(a),
				.. komponenten.Select(b => new BelegPosition
				{
					Zeilenart = PositionsArt.Text,
					ArtNr = b.Artikel?.ArtNr,
					ArtText = b.Artikel == null ? b.Set.Bezeichnung : $"   {b.Set.Menge:0.###} × {b.Artikel.Text1}"
				})
			];
		}

		// Sonst werden die Komponenten einzeln berechnet
		var positionen = new List<BelegPosition>
		{
			new()
			{
				// The set heading is an unpriced text line; the components below it carry the
				// prices.
				Zeilenart = PositionsArt.Text, ArtNr = a.ArtNr, ArtText = a.Text1
			}
		};
		foreach (var (set, artikel) in komponenten)
		{
			if (artikel == null)
			{
				// An unresolved component gets one text line with its Bezeichnung and no extra
				// text lines.
				positionen.Add(new BelegPosition { Zeilenart = PositionsArt.Text, ArtText = set.Bezeichnung });
				continue;
			}

			// Each component is priced at its set quantity.
			positionen.Add(Berechnet(artikel, set.Menge, preisliste, steuerfall, satzPauschal24));
			positionen.AddRange(Zusatzzeilen(artikel));
		}

		return positionen;
	}

	/// Zusatztexte eines Artikels als Textzeilen: zuerst Text 2, danach der
	/// Zusatztext (nur bei gesetztem Zusatzdruck).
	private static List<BelegPosition> Zusatzzeilen(Artikel a) =>
	[
		.. Textzeilen(a.Text2),
		.. a.Zusatzdruck ? Textzeilen(a.Zusatztext) : []
	];

	/// <summary>
	/// Normalises CRLF to LF, splits into lines, trims each line's right end and drops trailing
	/// empty lines only. For example "A\r\n\r\nB\r\n\r\n" gives the lines "A", "" and "B", so three
	/// text positions.
	/// </summary>
	private static List<BelegPosition> Textzeilen(string? text, string? artNr = null)
	{
		if (string.IsNullOrWhiteSpace(text))
		{
			return [];
		}

		var zeilen = text.Replace("\r\n", "\n").Split('\n').Select(z => z.TrimEnd()).ToList();
		while (zeilen.Count > 0 && zeilen[^1].Length == 0)
		{
			zeilen.RemoveAt(zeilen.Count - 1);
		}

		return zeilen.Select(z => new BelegPosition
			{ Zeilenart = PositionsArt.Text, ArtNr = artNr, ArtText = z })
			.ToList();
	}

	/// MwSt-Satz je Steuerfall: Pauschalierung mit dem Durchschnittssatz,
	/// Steuerfaelle mit Steuersatz mit dem Artikelsatz, alle anderen mit 0.
	public static decimal Steuersatz(Steuerfall steuerfall, decimal artikelSatz, decimal satzPauschal24) =>
		steuerfall == Steuerfall.Pauschal24 ? satzPauschal24 :
		Codes.MitSteuersatz(steuerfall) ? artikelSatz : 0m;

	/// <summary>
	/// Builds a priced article line. The unit price comes from a.PreisFuer(preisliste) and the tax
	/// rate from Steuersatz, and a missing purchase price becomes 0. RabattProz is not set here.
	/// </summary>
	private static BelegPosition Berechnet(Artikel a, decimal menge, int preisliste, Steuerfall steuerfall,
		decimal satzPauschal24)
	{
		var zeile = new BelegPosition
		{
			Zeilenart = PositionsArt.Artikel,
			ArtNr = a.ArtNr,
			Artikelgruppe = a.WarengruppeNr,
			ArtText = a.Text1,
			Menge = menge,
			MengeneinheitNr = a.MengeneinheitNr,
			EinheitText = a.Einheit,
			Preisliste = (byte)preisliste,
			Einzelpreis = a.PreisFuer(preisliste),
			Steuersatz = Steuersatz(steuerfall, a.Steuersatz, satzPauschal24),
			EinzelEk = a.EkPreis ?? 0m,
			Provision = a.Provision,
			Rabattfaehig = a.Rabattfaehig,
			Bonusfaehig = a.Bonusfaehig,
			Skontofaehig = a.Skontofaehig
		};
		// A null EAN, or one longer than 14 characters, is stored as null.
		zeile.EanCode = a.EanCode is { Length: <= 14 } ean ? ean : null;
		// Must run after the initializer because it reads the line's own Berechnungsmenge,
		// Einzelpreis and RabattProz.
		zeile.Gesamtbetrag = BelegRechner.PositionsGesamt(zeile.Berechnungsmenge, zeile.Einzelpreis,
			zeile.RabattProz);
		return zeile;
	}

	/// Die Abschlagsrechnung teilt sich den Nummernkreis mit der Rechnung
	public static Belegart Nummernkreis(Belegart art) =>
		art == Belegart.Abschlagsrechnung ? Belegart.Rechnung : art;

	// ---------- Persistenz ----------

	/// Naechste Belegnummer aus der Nummernkreis-Tabelle per
	/// UPDATE ... SET NaechsteNr = NaechsteNr + 1 OUTPUT deleted.NaechsteNr.
	/// Fehlt der Kreis, wird er aus der hoechsten Belegnummer aller Belegarten
	/// des Kreises angelegt; bereits vergebene Nummern werden uebersprungen.
	public async Task<int> NaechsteNummerAsync(Belegart art, CancellationToken ct = default)
	{
		// Abschlagsrechnung maps to the Rechnung circle. arten therefore holds every type of the
		// circle, and the in-use check covers all of them.
		var kreis = Nummernkreis(art);
		var arten = Enum.GetValues<Belegart>().Where(a => Nummernkreis(a) == kreis).ToList();

		for (;;)
		{
			// Increments the counter and returns its value from before the update in one
			// statement. The interpolated value becomes an SQL parameter. If no row matches, the
			// list is empty.
			var gelesene = await _db.Database
				.SqlQuery<int>($"""
				               UPDATE Nummernkreis SET NaechsteNr = NaechsteNr + 1
				               OUTPUT deleted.NaechsteNr AS Value
				               WHERE Belegart = {Codes.Code(kreis)}
				               """)
				.ToListAsync(ct);
			var nummer = gelesene.FirstOrDefault();
			// An empty result gives 0 here. The circle is then created from the highest stored
			// number, for example 1041 gives NaechsteNr 1042. The loop then repeats the UPDATE,
			// which returns 1042 and stores 1043.
			if (nummer == 0)
			{
				// Neuer Nummernkreis: aus dem Belegbestand ermitteln (nach der
				// am Belegkopf gefuehrten Nummer, nicht nach der PK-Id)
				var hoechste = await _db.Belege.Where(b => arten.Contains(b.Belegart))
					                   .MaxAsync(b => (int?)b.BelegNr, ct) ??
				               0;
				_db.Nummernkreise.Add(new Nummernkreis { Belegart = kreis, NaechsteNr = hoechste + 1 });
				await _db.SaveChangesAsync(ct);
				// Goes back to the UPDATE, so the number is still drawn by the atomic step.
				continue;
			}

			// If the number is already used by any type of the circle, the counter has still
			// advanced, so the next pass tries the following number. The loop ends only with an
			// unused number.
			var belegNrVergeben = await _db.Belege.AnyAsync(b => arten.Contains(b.Belegart) && b.BelegNr == nummer,
				ct);
			if (!belegNrVergeben)
			{
				return nummer;
			}
			// Nummer bereits vergeben: die naechste versuchen
		}
	}

	/// <summary>
	/// Stock notes from the last successful save. Each save first resets this to empty and sets it
	/// only after the commit, so a failed save leaves it empty.
	/// </summary>
	public IReadOnlyList<string> LagerHinweise { get; private set; }

	/// <summary>
	/// A null predecessor becomes an empty collection, so no link is written.
	/// </summary>
	public Task SpeichernAsync(Beleg beleg, int? vorgaengerId = null, CancellationToken ct = default) =>
		SpeichernAsync(beleg, vorgaengerId is { } id ? [id] : [], ct);

	public async Task SpeichernAsync(Beleg beleg, IReadOnlyCollection<int> vorgaenger, CancellationToken ct = default)
	{
		// Runs on the complete document before the navigations below are detached.
		BelegRechner.Berechne(beleg);
		// Zahlungen, Adresse und Waehrung werden nicht mitgespeichert: vorher
		// abhaengen und danach wieder anhaengen.
		var zahlungen = beleg.Zahlungen;
		var adresse = beleg.Adresse;
		var waehrung = beleg.Waehrung;
		// Captured once outside the retryable block, so a repeated attempt still takes the
		// new-document path, which resets the Id.
		var istNeu = beleg.Id == 0;
		// Also used to restore the number if saving fails.
		var vorgegebeneNummer = beleg.BelegNr;
		beleg.Zahlungen = [];
		beleg.Adresse = null;
		beleg.Waehrung = null;
		List<string> bisher = [];
		List<string> hinweise = [];
		LagerHinweise = [];
		try
		{
			// The execution strategy may run this body more than once. The body therefore starts
			// by clearing the tracker and resets every child Id on each run.
			await _db.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
			{
				TrackerLeeren();
				// Alle Schritte der Speicherung liegen in einer Transaktion.
				await using var tx = await _db.Database.BeginTransactionAsync(ct);
				foreach (var p in beleg.Positionen)
				{
					// Positions are always inserted as new rows, for new and existing documents
					// alike.
					p.Id = 0;
				}

				// Abzuege werden neu angelegt; nur eine Schlussrechnung behaelt sie.
				foreach (var z in beleg.Abzuege)
				{
					z.Id = 0;
				}

				// Only a Schlussrechnung keeps its deductions; every other type loses them.
				if (!beleg.IstSchlussrechnung)
				{
					beleg.Abzuege.Clear();
				}

				if (istNeu)
				{
					// Kopie eines bestehenden Belegs: Identitaet raeumen, sonst
					// aktualisiert die Speicherung den Originalbeleg
					beleg.Id = 0;
					foreach (var z in beleg.Positionen)
					{
						z.BelegId = 0;
					}

					foreach (var s in beleg.Steuern)
					{
						s.BelegId = 0;
					}

					foreach (var z in beleg.Abzuege)
					{
						z.BelegId = 0;
					}

					// Eine vorgegebene Nummer bleibt erhalten.
					if (vorgegebeneNummer == 0)
					{
						// Drawn inside the transaction, so a rollback also undoes the counter
						// increment.
						beleg.BelegNr = await NaechsteNummerAsync(beleg.Belegart, ct);
					}

					// Add also marks the untracked child rows reachable from the document as
					// Added.
					_db.Belege.Add(beleg);
				}
				else
				{
					// Distinct article numbers of the stored positions, read before they are
					// deleted. They are passed to Lagerbuchung as the previous state.
					bisher = await _db.BelegPositionen
						.Where(p => p.BelegId == beleg.Id && p.ArtNr != null).Select(p => p.ArtNr!).Distinct()
						.ToListAsync(ct);
					// Alte Kindzeilen entfernen und danach neu anlegen
					await _db.BelegPositionen.Where(p => p.BelegId == beleg.Id).ExecuteDeleteAsync(ct);
					// ExecuteDeleteAsync runs immediately in the database, bypassing the tracker.
					// The old child rows are gone before the new ones are inserted.
					await _db.BelegSteuern.Where(s => s.BelegId == beleg.Id).ExecuteDeleteAsync(ct);
					await _db.BelegAbschlagAbzuege.Where(a => a.BelegId == beleg.Id).ExecuteDeleteAsync(ct);
					foreach (var z in beleg.Positionen)
					{
						z.BelegId = beleg.Id;
					}

					foreach (var s in beleg.Steuern)
					{
						s.BelegId = beleg.Id;
					}

					foreach (var a in beleg.Abzuege)
					{
						a.BelegId = beleg.Id;
					}

					// Kindzeilen als neu eintragen
					_db.Belege.Update(beleg);
					// Update marks the header as Modified. Each child is then forced to Added
					// because its old row was deleted above.
					foreach (var z in beleg.Positionen)
					{
						_db.Entry(z).State = EntityState.Added;
					}

					foreach (var s in beleg.Steuern)
					{
						_db.Entry(s).State = EntityState.Added;
					}

					foreach (var a in beleg.Abzuege)
					{
						_db.Entry(a).State = EntityState.Added;
					}
				}

				// Writes the header and all children together. For a new document this also
				// assigns beleg.Id, which the links below need.
				await _db.SaveChangesAsync(ct);

				// Verknuepfung eines neuen Belegs mit seinen Vorgaengern
				if (istNeu && vorgaenger.Count > 0)
				{
					// Only new documents are linked, and repeated predecessor ids produce one link
					// each.
					foreach (var von in vorgaenger.Distinct())
					{
						_db.BelegVerknuepfungen.Add(new BelegVerknuepfung
						{
							VonBelegId = von, NachBelegId = beleg.Id
						});
					}

					await _db.SaveChangesAsync(ct);
				}

				// Lager (Artikel.Bestand) fortschreiben
				hinweise = await new Lagerbuchung(_db).BelegBuchenAsync(beleg, bisher, ct);

				// The commit comes last, so the links and the stock posting roll back together
				// with the document if any step throws.
				await tx.CommitAsync(ct);
			});
			// Published only after the commit succeeded.
			LagerHinweise = hinweise;
			_db.ChangeTracker.Clear();
			// Reads the link graph afresh after the tracker is cleared.
			beleg.Bezug = await BezugAsync(beleg.Id, ct);
		}
		catch
		{
			// Fehlschlag: ein neuer Beleg bleibt ungespeichert und behaelt seine
			// urspruengliche Nummer.
			if (istNeu)
			{
				// A failed new document returns to Id 0 and its given number, 0 if none was given,
				// so the next save again treats it as new. An existing document keeps its values,
				// and the exception is rethrown.
				beleg.Id = 0;
				beleg.BelegNr = vorgegebeneNummer;
			}

			throw;
		}
		finally
		{
			// Restored whether the save succeeds or fails. The tracker is cleared so nothing from
			// this save stays tracked.
			beleg.Zahlungen = zahlungen;
			beleg.Adresse = adresse;
			beleg.Waehrung = waehrung;
			_db.ChangeTracker.Clear();
		}

		void TrackerLeeren() => _db.ChangeTracker.Clear();
	}

	/// <summary>
	/// AsSplitQuery loads each included collection in its own query. Positions arrive sorted by
	/// PosNr. Returns null if no document has this id; otherwise Bezug is filled.
	/// </summary>
	public async Task<Beleg?> LadenAsync(int id, CancellationToken ct = default)
	{
		var b = await _db.Belege
			.AsSplitQuery()
			.Include(b => b.Positionen.OrderBy(p => p.PosNr))
			.Include(b => b.Zahlungen)
			.Include(b => b.Steuern)
			.Include(b => b.Abzuege)
			.Include(b => b.Adresse)
			.Include(b => b.Waehrung)
			.FirstOrDefaultAsync(b => b.Id == id, ct);
		if (b != null)
		{
			b.Bezug = await BezugAsync(b.Id, ct);
		}

		return b;
	}

	// ---------- Vorgaenger/Nachfolger ----------

	public async Task<BelegBezug> BezugAsync(int belegId, CancellationToken ct = default)
	{
		// Id 0 means an unsaved document, which has no links.
		if (belegId == 0)
		{
			return BelegBezug.Leer;
		}

		// Shared by both directions and seeded with the document itself. Repeats and cycles are
		// skipped, and a document reachable both ways appears only among the predecessors, because
		// that direction is read first.
		HashSet<int> gesehen = [belegId];
		var vor = await EbeneAsync(true);
		var nach = await EbeneAsync(false);
		return vor.Count == 0 && nach.Count == 0 ? BelegBezug.Leer : new BelegBezug(vor, nach);

		async Task<List<BelegBezugEintrag>> EbeneAsync(bool vorher)
		{
			var alle = new List<BelegBezugEintrag>();
			List<int> ids = [belegId];
			// Walks at most six levels, and e becomes the entry's Ebene. For example, going
			// backwards from a Rechnung along Angebot→Auftrag→Lieferschein→Rechnung gives
			// Lieferschein level 1, Auftrag 2 and Angebot 3.
			for (var e = 1; e <= 6 && ids.Count > 0; e++)
			{
				var verknuepft = vorher
					? _db.BelegVerknuepfungen.Where(v => ids.Contains(v.NachBelegId)).Select(v => v.VonBelegId)
					: _db.BelegVerknuepfungen.Where(v => ids.Contains(v.VonBelegId)).Select(v => v.NachBelegId);
				// verknuepft stays an unexecuted query and becomes a subquery here, so each level
				// costs one round trip.
				var belege = await _db.Belege.AsNoTracking().Where(b => verknuepft.Contains(b.Id))
					.Select(b => new { b.Id, b.Belegart, b.BelegNr, b.Belegdatum })
					.ToListAsync(ct);
				// HashSet.Add returns false for ids already seen, so only new documents are kept
				// and form the next level.
				var frisch = belege.Where(b => gesehen.Add(b.Id))
					.Select(b => new BelegBezugEintrag(b.Id, b.Belegart, b.BelegNr, b.Belegdatum, vorher, e))
					.ToList();
				alle.AddRange(frisch);
				ids = frisch.Select(n => n.Id).ToList();
			}

			return alle.OrderBy(x => x.Ebene).ThenBy(x => x.Belegdatum).ThenBy(x => x.BelegNr).ToList();
		}
	}

	// ---------- Vorgaenge ----------

	/// Sammelrechnung aus mehreren Lieferscheinen: Kopfdaten vom aeltesten
	/// Lieferschein, je Lieferschein eine fette Textzeile und darunter seine
	/// Positionen.
	public static Beleg Sammelrechnung(IReadOnlyList<Beleg> lieferscheine)
	{
		// Needs at least one delivery note. The header comes from the oldest note by date, then
		// number.
		var liste = lieferscheine.OrderBy(l => l.Belegdatum).ThenBy(l => l.BelegNr).ToList();
		var neu = Umwandeln(liste[0], Belegart.Rechnung);
		// Drops the positions copied by Umwandeln and renumbers across all notes. For example,
		// notes with 2 and 3 positions give headings 1 and 4, positions 2–3 and 5–7.
		neu.Positionen = [];
		var pos = 1;
		foreach (var l in liste)
		{
			neu.Positionen.Add(new BelegPosition
			{
				PosNr = pos++,
				Zeilenart = PositionsArt.Text,
				ArtText = $"Lieferschein Nr. {l.BelegNr} vom {l.Belegdatum:dd.MM.yyyy}",
				SchriftFett = true
			});
			foreach (var p in l.Positionen.OrderBy(p => p.PosNr))
			{
				var c = KopiePosition(p);
				c.PosNr = pos++;
				neu.Positionen.Add(c);
			}
		}

		// Leistungszeitraum über alle Lieferscheine; ohne Spanne kein Enddatum
		var von = liste.Min(l => (l.Leistungsdatum ?? l.Belegdatum).Date);
		var bis = liste.Max(l => (l.LeistungBis ?? l.Leistungsdatum ?? l.Belegdatum).Date);
		neu.Leistungsdatum = von;
		// Notes dated day 3 and day 10 without service dates give a span from 3 to 10. A single
		// note without LeistungBis gives bis equal to von, so no end date is set.
		neu.LeistungBis = bis > von ? bis : null;
		BelegRechner.Berechne(neu);
		return neu;
	}

	/// Abschlagsrechnung zu einem Angebot oder Auftrag, prozentual oder mit
	/// festem Nettobetrag. Je Steuersatz der Quelle entsteht eine
	/// Abschlagsposition mit dem entsprechenden Anteil ihres Nettos.
	public static Beleg AbschlagPauschal(Beleg quelle, decimal? prozent, decimal? betragNetto, int abschlagNr)
	{
		// When both are given, the percentage takes precedence over the fixed amount.
		var abschlag = Umwandeln(quelle, Belegart.Abschlagsrechnung);
		abschlag.AbschlagNr = abschlagNr;
		// Die Beträge kommen aus dem rabattierten Netto der Quelle; ein Belegrabatt darauf zöge ihn zweimal ab.
		abschlag.Rabatt1Proz = null;
		// Math.Round rounds half to even, so 12.5 % is stored as 12.
		abschlag.AbschlagProz = prozent == null ? null : (int)Math.Round(prozent.Value);
		// Recalculates the source itself so that SummeNetto and Steuern are current.
		BelegRechner.Berechne(quelle);
		var netto = quelle.SummeNetto;
		// For example, 30 % gives 0.3, and 2,000 on a net of 8,000 gives 0.25. A net of 0, or no
		// value at all, gives 0.
		var anteil = prozent != null ? prozent.Value / 100m : netto == 0m ? 0m : betragNetto.GetValueOrDefault() / netto;
		var text = $"gem. {(quelle.Belegart == Belegart.Angebot ? "Angebot" : "Auftrag")} Nr. {quelle.BelegNr} " +
		           $"vom {quelle.Belegdatum:dd.MM.yyyy}";
		var bezeichnung = prozent != null
			? $"{abschlagNr}. Abschlag {prozent.Value:0.##} % {text}"
			: $"{abschlagNr}. Abschlag {text}";
		// One entry per tax row of the source. Without tax rows there is one entry using the first
		// priced position's rate, or 19 if there is none, on the full net.
		var jeSatz = quelle.Steuern.Count > 0
			? quelle.Steuern.Select(s => (s.Steuersatz, s.Netto)).ToList()
			: [(quelle.Positionen.FirstOrDefault(p => p.IstBerechnet)?.Steuersatz ?? 19m, netto)];
		abschlag.Positionen = jeSatz.Select((s, i) =>
		{
			// For example, nets of 10,000 at 19 % and 2,000 at 7 % with share 0.25 give lines of
			// 2,500 and 500.
			var betrag = BelegRechner.Runden(s.Netto * anteil);
			return new BelegPosition
			{
				PosNr = i + 1,
				Zeilenart = PositionsArt.Artikel,
				ArtNr = "ABSCHLAG",
				ArtText = jeSatz.Count > 1 ? $"{bezeichnung} ({s.Steuersatz:0.##} % MwSt.)" : bezeichnung,
				Langtext = $"Auftragssumme netto {s.Netto:#,##0.00} EUR",
				Menge = 1m,
				EinheitText = "psch.",
				Einzelpreis = betrag,
				Gesamtbetrag = betrag,
				Steuersatz = s.Steuersatz
			};
		}).ToList();
		// Returned unsaved and without a number.
		return abschlag;
	}

	/// Alle nicht stornierten Abschlagsrechnungen zu einem Beleg, nach
	/// Belegdatum und Belegnummer.
	public Task<List<Beleg>> AbschlaegeZuAsync(int quelleId, CancellationToken ct = default) =>
		_db.BelegVerknuepfungen.Where(v => v.VonBelegId == quelleId).Join(_db.Belege, v => v.NachBelegId, b => b.Id,
				(v, b) => b)
			.Where(b => b.Belegart == Belegart.Abschlagsrechnung && b.StornoBelegId == null)
			.AsNoTracking()
			.OrderBy(b => b.Belegdatum).ThenBy(b => b.BelegNr).ToListAsync(ct);

	/// Abschlagsrechnungen zur Auswahl fuer eine Schlussrechnung: die der Adresse
	/// und die des Vorgaengers, jeweils mit der Nummer einer anderen, nicht
	/// stornierten Schlussrechnung, die sie bereits abzieht.
	public async Task<List<AbschlagAuswahl>> AbschlaegeFuerSchlussrechnungAsync(int? adrNr, int? vorgaengerId,
		int schlussrechnungId, CancellationToken ct = default)
	{
		// Ids of the non-cancelled down payments linked to the predecessor; empty without a
		// predecessor.
		HashSet<int> zumVorgaenger = vorgaengerId == null
			? []
			: (await AbschlaegeZuAsync(vorgaengerId.Value, ct)).Select(a => a.Id).ToHashSet();
		// With adrNr null, only the predecessor's down payments are found.
		var abschlaege = await _db.Belege.AsNoTracking()
			.Where(b => b.Belegart == Belegart.Abschlagsrechnung && b.StornoBelegId == null &&
			            (adrNr != null && b.AdrNr == adrNr || zumVorgaenger.Contains(b.Id)))
			.OrderBy(b => b.Belegdatum).ThenBy(b => b.BelegNr)
			.ToListAsync(ct);
		var ids = abschlaege.Select(a => a.Id).ToList();
		// The current Schlussrechnung is excluded so it is not reported as already deducting its
		// own down payments.
		var inSchluss = await _db.BelegAbschlagAbzuege.AsNoTracking()
			.Where(z => ids.Contains(z.AbschlagBelegId) && z.BelegId != schlussrechnungId)
			.Join(_db.Belege, z => z.BelegId, b => b.Id, (z, b) => new { z.AbschlagBelegId, b.BelegNr, b.StornoBelegId })
			.Where(x => x.StornoBelegId == null)
			// Ein Abschlag kann in mehreren Schlussrechnungen stehen.
			.ToListAsync(ct);
		// Only one number per down payment is kept: the first row returned for it.
		var inSchlussMap = inSchluss.GroupBy(x => x.AbschlagBelegId).ToDictionary(g => g.Key, g => g.First().BelegNr);
		return abschlaege.Select(a => new AbschlagAuswahl(a, zumVorgaenger.Contains(a.Id),
			inSchlussMap.TryGetValue(a.Id, out var nr) ? nr : null)).ToList();
	}

	/// Kontext einer Abschlagsrechnung: der zugehoerige Auftrag und die
	/// frueheren Abschlaege dazu als Abzuege.
	public async Task<AbschlagKontext?> AbschlagKontextAsync(Beleg abschlag, CancellationToken ct = default)
	{
		// Other document types have no down-payment context.
		if (abschlag.Belegart != Belegart.Abschlagsrechnung)
		{
			return null;
		}

		// Fruehere Abschlaege: nach Abschlagsnummer, sonst nach Belegdatum und
		// bei gleichem Datum nach Belegnummer.
		var auftrag = abschlag.Id > 0 ? await VorgaengerAsync(abschlag.Id, ct) : null;
		// An unsaved down payment, or one without a linked predecessor, gets no order and no
		// deductions.
		if (auftrag == null)
		{
			return new AbschlagKontext(null, []);
		}

		// Compares AbschlagNr when both have one; otherwise by date, then BelegNr on the same day.
		// For example, number 2 counts as earlier than number 3.
		var zeitlichFrueher = (Beleg a) =>
			abschlag.AbschlagNr is { } nr && a.AbschlagNr is { } anr
				? anr < nr
				: a.Belegdatum < abschlag.Belegdatum ||
				  a.Belegdatum == abschlag.Belegdatum && a.BelegNr < abschlag.BelegNr;
		// The down payment itself is never among its own deductions.
		var bisher = (await AbschlaegeZuAsync(auftrag.Id, ct)).Where(a => a.Id != abschlag.Id && zeitlichFrueher(a))
			.ToList();
		return new AbschlagKontext(auftrag, Abzuege(bisher));
	}

	/// <summary>
	/// Highest existing number plus 1; none gives 1, and down payments without a number count as 0.
	/// Cancelled ones are not considered.
	/// </summary>
	public async Task<int> NaechsteAbschlagNrAsync(int quelleId, CancellationToken ct = default) =>
		(await AbschlaegeZuAsync(quelleId, ct)).Select(a => a.AbschlagNr ?? 0).DefaultIfEmpty(0).Max() + 1;

	/// <summary>
	/// Takes the down payments' totals at this moment. BelegId is left for SpeichernAsync to set.
	/// </summary>
	public static List<BelegAbschlagAbzug> Abzuege(IEnumerable<Beleg> abschlaege) => abschlaege.Select(a =>
		new BelegAbschlagAbzug
		{
			AbschlagBelegId = a.Id,
			AbschlagNr = a.AbschlagNr,
			BelegNr = a.BelegNr,
			Belegdatum = a.Belegdatum,
			Netto = a.SummeNetto,
			MwSt = a.SummeMwSt,
			Brutto = a.SummeBrutto
		}).ToList();

	/// Vorgänger eines Belegs (Verknuepfung vorgaenger → nachfolger);
	/// etwa der Auftrag zu einer Abschlagsrechnung.
	public Task<Beleg?> VorgaengerAsync(int belegId, CancellationToken ct = default) =>
		_db.BelegVerknuepfungen.Where(v => v.NachBelegId == belegId).Join(_db.Belege, v => v.VonBelegId, b => b.Id,
				(v, b) => b)
			.AsNoTracking()
			.FirstOrDefaultAsync(ct);
}
