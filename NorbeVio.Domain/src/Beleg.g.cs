#nullable enable

namespace NorbeVio.Domain;

using System;
using System.Collections.Generic;
using System.Linq;

public class Beleg : IProtokolliert
{
	public int                   Id                  { get; set; }
	public Belegart              Belegart            { get; set; }
	public int                   BelegNr             { get; set; }
	public bool                  Erledigt            { get; set; }
	public DateTime?             Leistungsdatum      { get; set; }
	public DateTime?             LeistungBis         { get; set; }
	public DateTime?             Bestelldatum        { get; set; }
	public DateTime?             Auftragsdatum       { get; set; }
	public DateTime?             Liefertermin        { get; set; }

	public int?                  AdrNr               { get; set; }
	public Adresse?              Adresse             { get; set; }
	public int?                  AdressgruppeNr      { get; set; }
	public string?               Kurzname            { get; set; }
	public string?               Anrede              { get; set; }
	public string?               Name1               { get; set; }
	public string?               Name2               { get; set; }
	public string?               Branche             { get; set; }
	public string?               Branche1            { get; set; }
	public string?               Strasse             { get; set; }
	public string?               Plz                 { get; set; }
	public string?               Ort                 { get; set; }
	public string?               LandIso             { get; set; } = "DE";
	public int?                  AnsprechpartnerNr   { get; set; }

	public int?                  LieferadresseId     { get; set; }
	public string?               LiefName1           { get; set; }
	public string?               LiefName2           { get; set; }
	public string?               LiefZusatz          { get; set; }
	public string?               LiefStrasse         { get; set; }
	public string?               LiefPlz             { get; set; }
	public string?               LiefOrt             { get; set; }
	public string?               LiefLandIso         { get; set; }

	public int?                  RechnungAdrNr       { get; set; }

	public string?               BestellNrKunde      { get; set; }
	public string?               Kundenreferenz      { get; set; }
	public string?               ProjektNr           { get; set; }
	public string?               KundenAuftragsNr    { get; set; }
	public decimal?              Rabatt1Proz         { get; set; }
	public decimal?              Rabatt2Proz         { get; set; }
	public decimal?              Rabatt3Proz         { get; set; }

	public int?                  ZahlungskonditionNr { get; set; }
	public Zahlungsart?          Zahlart             { get; set; }
	public int?                  NettoTage           { get; set; }
	public decimal?              Skonto1Proz         { get; set; }
	public int?                  Skonto1Tage         { get; set; }
	public decimal?              Skonto2Proz         { get; set; }
	public int?                  Skonto2Tage         { get; set; }

	public int?                  WaehrungNr          { get; set; }
	public Waehrung?             Waehrung            { get; set; }
	public decimal?              Waehrungsfaktor     { get; set; }

	public int?                  VersandartNr        { get; set; }
	public string?               Lieferbedingung     { get; set; }
	public AgbVersand            AgbVersand          { get; set; }

	public bool FrachtBerechnen { get; set; }

	public int?                  MaklerNr            { get; set; }
	public decimal?              ProvisionProz       { get; set; }
	public decimal?              ProvisionSumme      { get; set; }

	public int?                  AbschlagProz        { get; set; }
	public bool                  IstAbschlagsbeleg   { get; set; }
	public int?                  AbschlagNr          { get; set; }
	public bool                  IstSchlussrechnung  { get; set; }
	public bool                  IstRechnungskorrektur { get; set; }

	public decimal               AbschlaegeBrutto    { get; set; }

	public decimal               SummeNettoPos       { get; set; }
	public decimal               SummeNetto          { get; set; }
	public decimal               SummeMwSt           { get; set; }
	public decimal               SummeBrutto         { get; set; }
	public decimal               Rohertrag           { get; set; }
	public decimal?              SkontofaehigBetrag  { get; set; }
	public decimal?              Skontobetrag        { get; set; }
	public decimal?              Versandbetrag       { get; set; }
	public bool                  Gedruckt            { get; set; }

	public string?               FibuErloeskonto     { get; set; }
	public bool                  FibuGebucht         { get; set; }
	public DateTime?             FibuBuchDatum       { get; set; }
	public DateTime?             FibuValutaDatum     { get; set; }

	public int?                  StornoBelegId       { get; set; }

	public string?               IlnLieferant        { get; set; }
	public string?               IlnKaeufer          { get; set; }
	public string?               IlnRechnungsempf    { get; set; }
	public string?               IlnWarenempf        { get; set; }
	public string?               IlnLieferanschrift  { get; set; }
	public string?               VLiefNr             { get; set; }
	public string?               AHausId             { get; set; }
	public string?               ZentralReg          { get; set; }

	public string?               Kopftext            { get; set; }
	public string?               Fusstext            { get; set; }
	public string?               Notiz               { get; set; }

	public DateTime?             ErledigtAm          { get; set; }
	public string?               AltBelegart         { get; set; }
	public string?               AltIBelNr           { get; set; }
	public int?                  ErstelltVon         { get; set; }
	public DateTime?             ErstelltAm          { get; set; }
	public int?                  GeaendertVon        { get; set; }
	public DateTime?             GeaendertAm         { get; set; }

	public void AnschriftVon(Adresse a)
	{
		AdrNr          = a.AdrNr;
		AdressgruppeNr = a.AdressgruppeNr;
		Kurzname       = a.Kurzname;
		Anrede         = a.Anrede;
		Name1          = a.Name1;
		Name2          = a.Name2;
		Branche        = a.Branche;
		Branche1       = a.Branche1;
		Strasse        = a.Strasse;
		Plz            = a.Plz;
		Ort            = a.Ort;
		LandIso        = a.LandIso;
	}

	public void LieferanschriftVon(Lieferadresse? l)
	{
		LieferadresseId = l?.Id;
		LiefName1       = l?.Name1;
		LiefName2       = l?.Name2;
		LiefZusatz      = l?.Branche;
		LiefStrasse     = l?.Strasse;
		LiefPlz         = l?.Plz;
		LiefOrt         = l?.Ort;
		LiefLandIso     = l?.LandIso;
	}

	public bool       HatLieferanschrift => !string.IsNullOrWhiteSpace(LiefName1);
	public DateTime?  SkontoDatum        => Skonto1Tage is > 0 ? Belegdatum.AddDays(Skonto1Tage.Value) : null;
	public DateTime   FaelligAm          => Belegdatum.AddDays(NettoTage ?? 0);
	public Belegstatus Status            { get; set; } = Belegstatus.Offen;

	public DateTime              Belegdatum { get; set; } = DateTime.Today;
	public BelegBezug            Bezug      { get; set; } = BelegBezug.Leer;
	public byte?                 Preisliste { get; set; } = 1;
	public Steuerfall            Steuerberechnung { get; set; } = Steuerfall.Normal;

	public byte[] RowVer { get; set; } = [];

	public decimal Bezahlt   => Zahlungen.Sum(z => z.Betrag + z.Skonto);
	public decimal Zahlbetrag => SummeBrutto - AbschlaegeBrutto;
	public decimal Offen     => Zahlbetrag - Bezahlt;

	public decimal BelegRabattProzent => Rabatt1Proz ?? 0m;

	public List<BelegPosition>       Positionen { get; set; } = [];
	public List<BelegZahlung>        Zahlungen  { get; set; } = [];
	public List<BelegSteuer>         Steuern    { get; set; } = [];
	public List<BelegAbschlagAbzug>  Abzuege    { get; set; } = [];
}

public class BelegPosition
{
	public int                   Id                 { get; set; }
	public int                   BelegId            { get; set; }
	public int                   PosNr              { get; set; }
	public string?               PosNrText          { get; set; }

	public PositionsArt          Zeilenart          { get; set; } = PositionsArt.Artikel;
	public bool                  IstBerechnet       => Zeilenart == PositionsArt.Artikel;

	public bool                  Erledigt           { get; set; }
	public byte                  Erfassungsart      { get; set; } = 1;

	public string?               ArtNr              { get; set; }
	public string?               Artikelgruppe      { get; set; }
	public string?               ArtText            { get; set; }
	public string?               TextIntern         { get; set; }
	public string?               Langtext           { get; set; }
	public decimal               Menge              { get; set; }
	public decimal?              UrMenge            { get; set; }
	public int?                  MengeneinheitNr    { get; set; }
	public string?               EinheitText        { get; set; }
	public decimal?              Gewicht            { get; set; }
	public int?                  GewichteinheitNr   { get; set; }
	public string?               GewEinheitText     { get; set; }
	public decimal Berechnungsmenge => BelegRechner.Berechnungsmenge(Menge, Gewicht);
	public string? Berechnungseinheit => (Gewicht is not null and not 0m) && !string.IsNullOrWhiteSpace(GewEinheitText)
		? GewEinheitText
		: EinheitText;

	public byte?                 Preisliste         { get; set; }
	public decimal               Einzelpreis        { get; set; }
	public decimal?              Einzelpreis2       { get; set; }
	public decimal               RabattProz         { get; set; }
	public decimal?              RabattBetrag       { get; set; }
	public bool                  Aktiv              { get; set; } = true;

	public decimal?              BelegRabatt1       { get; set; }
	public decimal?              BelegRabatt2       { get; set; }
	public decimal?              BelegRabatt3       { get; set; }

	public decimal               Gesamtbetrag       { get; set; }
	public decimal?              UrGesamtbetrag     { get; set; }

	public decimal               EinzelEk           { get; set; }
	public decimal?              RohertragBetrag    { get; set; }
	public decimal?              RohertragProz      { get; set; }

	public decimal               Steuersatz         { get; set; }

	public string?               ErloesKonto        { get; set; }
	public string?               Zeilendruck        { get; set; }

	public bool                  Provision          { get; set; } = true;
	public bool                  Rabattfaehig       { get; set; } = true;
	public bool                  Bonusfaehig        { get; set; } = true;
	public bool                  Skontofaehig       { get; set; } = true;
	public bool                  KeineVerbuchung    { get; set; }

	public DateTime?             Liefertermin       { get; set; }
	public DateTime?             BuchDatum          { get; set; }

	public string?               EanCode            { get; set; }
	public int?                  KostenstelleNr     { get; set; }

	public string?               Notiz              { get; set; }
	public DateTime?             Zeitstempel        { get; set; }

	public bool                  SchriftFett        { get; set; }
	public bool                  SchriftKursiv      { get; set; }
	public bool                  SchriftUnterstrichen { get; set; }
	public string?               Schriftart         { get; set; }
	public string?               Schriftfarbe       { get; set; }

	public bool                  IstHervorgehoben   => SchriftFett || SchriftKursiv || SchriftUnterstrichen
		|| !string.IsNullOrWhiteSpace(Schriftart)
		|| !string.IsNullOrWhiteSpace(Schriftfarbe);
}

/// <summary>
/// Kontext einer Abschlagsrechnung.
/// </summary>
public sealed record AbschlagKontext(Beleg? Auftrag, IReadOnlyList<BelegAbschlagAbzug> Bisherige)
{
	public const string Hinweis =
		"Dies ist eine Abschlagsrechnung (\u00a7 632a BGB bzw. \u00a7 16 VOB/B). "
		+ "Die endg\u00fcltige Abrechnung erfolgt mit der Schlussrechnung.";

	public decimal BisherNetto => Bisherige.Sum(a => a.Netto);

	public decimal LeistungNetto(Beleg abschlag) => BisherNetto + abschlag.SummeNetto;

	public decimal? LeistungProzent(Beleg abschlag) =>
		Auftrag is { SummeNetto: > 0 } a
			? Math.Round(LeistungNetto(abschlag) * 100m / a.SummeNetto, 1)
			: null;
}

public class BelegZahlung
{
	public int       Id         { get; set; }
	public int       BelegId    { get; set; }
	public DateTime? Datum      { get; set; } = DateTime.Today;
	public decimal   Betrag     { get; set; }
	public int?      GutschriftNr { get; set; }
	public decimal   Skonto     { get; set; }
	public Zahlungsart? Zahlart { get; set; } = Zahlungsart.Ueberweisung;
	public string?   Bemerkung  { get; set; }
}

public class BelegAnhang
{
	public int       Id          { get; set; }
	public int       BelegId     { get; set; }
	public string    Pfad        { get; set; } = "";
	public string?   Bemerkung   { get; set; }
	public int?      BenutzerNr  { get; set; }
	public DateTime  Hinzugefuegt { get; set; } = DateTime.Now;
}

public class BelegAbschlagAbzug
{
	public int       Id               { get; set; }
	public int       BelegId          { get; set; }
	public int       AbschlagBelegId  { get; set; }
	public int?      AbschlagNr       { get; set; }
	public int       BelegNr          { get; set; }
	public DateTime  Belegdatum       { get; set; }
	public decimal   Netto            { get; set; }
	public decimal   MwSt             { get; set; }
	public decimal   Brutto           { get; set; }

	public string Bezeichnung =>
		$"{(AbschlagNr is { } n ? $"{n}. " : "")}Abschlagsrechnung Nr. {BelegNr} vom {Belegdatum:dd.MM.yyyy}";
}

public class BelegSteuer
{
	public int     BelegId   { get; set; }
	public decimal Steuersatz { get; set; }
	public decimal Netto     { get; set; }
	public decimal MwSt      { get; set; }
}
