/*
 * Builds the CII XML through ERechnung.Xml and checks single rules by reading elements in the ram
 * namespace. These cover tax categories and exemption codes per tax case, net prices from gross
 * entry, advance invoice deductions, credit note references, structured cash discount and unit
 * codes. The last test checks the exact messages of ERechnung.Pruefen for self-billing and reverse
 * charge. Most tests start from DruckDaten.Rechnung and change a field before building the data.
 */
using System.Globalization;
using System.Xml.Linq;
using NorbeVio.Domain;
using NorbeVio.Druck;

namespace NorbeVio.Tests.Druck;

/// <summary>Die Regeln der E-Rechnung: Steuerfälle, Bruttopreise, Bezüge, Zahlung, Einheiten.</summary>
public class ERechnungRegelnTests
{
    private static readonly XNamespace Ram = "urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100";

    /// <summary>
    /// The second argument is false, so the XML is built without the XRechnung profile.
    /// </summary>
    private static XDocument Xml(ERechnungDaten d) => XDocument.Load(new MemoryStream(ERechnung.Xml(d, false)));

    /// <summary>
    /// Returns the values of all elements with this name in the ram namespace, anywhere in the
    /// document, in document order.
    /// </summary>
    private static List<string> Alle(XDocument x, string name) => x.Descendants(Ram + name).Select(e => e.Value).ToList();

    /// <summary>
    /// Reads the first matching element as an invariant-culture decimal, since the XML uses a
    /// decimal point.
    /// </summary>
    private static decimal Betrag(XDocument x, string name)
        => decimal.Parse(x.Descendants(Ram + name).First().Value, CultureInfo.InvariantCulture);

    /// <summary>
    /// Each row pairs a tax case and the customer's country kind with the expected category code
    /// and exemption reason; an inland tax-free case has no reason code.
    /// </summary>
    [Theory]
    [InlineData(Steuerfall.ReverseCharge, LandArt.EU, "AE", "VATEX-EU-AE")]
    [InlineData(Steuerfall.Steuerfrei, LandArt.EU, "K", "VATEX-EU-IC")]
    [InlineData(Steuerfall.Steuerfrei, LandArt.Ausland, "G", "VATEX-EU-G")]
    [InlineData(Steuerfall.Steuerfrei, LandArt.Inland, "E", null)]
    public void Steuerfall_bestimmt_Kategorie_Befreiungsgrund_und_Steuer_null(Steuerfall fall, LandArt land, string kategorie, string? grund)
    {
        var beleg = DruckDaten.Rechnung();
        beleg.Steuerberechnung = fall;
        // Berechne runs again so the new tax case changes the sums before the XML is built.
        BelegRechner.Berechne(beleg);
        var kunde = DruckDaten.Kunde();
        kunde.LandArt = land;

        var xml = Xml(DruckDaten.ERechnung(beleg, DruckDaten.Firma(), kunde));

        // Every tax entry uses the same category, and there is only one header tax entry because
        // all rates fall into a single zero-tax group.
        Assert.All(Alle(xml, "CategoryCode"), k => Assert.Equal(kategorie, k));
        Assert.Equal(grund is null ? [] : [grund], Alle(xml, "ExemptionReasonCode"));
        Assert.Single(xml.Descendants(Ram + "ApplicableHeaderTradeSettlement").Elements(Ram + "ApplicableTradeTax"));
        Assert.Equal(0m, Betrag(xml, "TaxTotalAmount"));
        Assert.Equal(Betrag(xml, "TaxBasisTotalAmount"), Betrag(xml, "GrandTotalAmount"));
        // Innergemeinschaftliche Lieferung: die Anschrift des Kunden wird Lieferanschrift.
        Assert.Equal(kategorie == "K", xml.Descendants(Ram + "ShipToTradeParty").Any());
    }

    [Fact]
    public void Bruttopreise_werden_netto_gerechnet_und_die_Zeilen_ergeben_die_Steuerbasis()
    {
        // Steuerfall.Brutto means Einzelpreis is entered including tax.
        var beleg = new Beleg { Belegart = Belegart.Rechnung, BelegNr = 7, Steuerberechnung = Steuerfall.Brutto, Name1 = "Kunde AG" };
        beleg.Positionen = [.. Enumerable.Range(1, 3).Select(i => new BelegPosition
            { PosNr = i, ArtText = "Teil " + i, Menge = 1, Einzelpreis = 10m, Steuersatz = 19 })];
        BelegRechner.Berechne(beleg);

        var xml = Xml(DruckDaten.ERechnung(beleg, DruckDaten.Firma(), DruckDaten.Kunde()));

        // 30,00 brutto sind 25,21 netto; je Zeile 8,40 – die Differenz geht an eine Zeile.
        var zeilen = Alle(xml, "LineTotalAmount").Take(3).Select(z => decimal.Parse(z, CultureInfo.InvariantCulture)).ToList();
        // Worked numbers: 10 / 1.19 = 8.4034, rounded to 8.40 per line, gives 25.20. One line
        // takes the extra cent to reach 30 / 1.19 = 25.21, and the tax is 30.00 − 25.21 = 4.79.
        Assert.Equal(25.21m, zeilen.Sum());
        Assert.Equal(25.21m, Betrag(xml, "TaxBasisTotalAmount"));
        Assert.Equal(4.79m, Betrag(xml, "TaxTotalAmount"));
        Assert.Equal(30.00m, Betrag(xml, "GrandTotalAmount"));
        // The net unit price keeps four decimals, while line amounts have two.
        Assert.Equal("8.4034", xml.Descendants(Ram + "NetPriceProductTradePrice").First().Element(Ram + "ChargeAmount")!.Value);
    }

    [Fact]
    public void Schlussrechnung_zieht_die_Abschlaege_ab_und_nennt_den_letzten()
    {
        var beleg = DruckDaten.Rechnung();
        beleg.IstSchlussrechnung = true;
        // Abschlag 2 with document 12 stands first in the list; the test expects exactly this one
        // as the referenced invoice, while the note also names Abschlag 1.
        beleg.Abzuege =
        [
            new() { AbschlagNr = 2, BelegNr = 12, Belegdatum = new DateTime(2026, 2, 1), Netto = 50m, MwSt = 9.50m, Brutto = 59.50m },
            new() { AbschlagNr = 1, BelegNr = 11, Belegdatum = new DateTime(2026, 1, 1), Netto = 50m, MwSt = 9.50m, Brutto = 59.50m },
        ];
        BelegRechner.Berechne(beleg);

        var xml = Xml(DruckDaten.ERechnung(beleg, DruckDaten.Firma(), DruckDaten.Kunde()));

        // Prepaid is the sum of both gross deductions, 59.50 + 59.50 = 119, and the amount due is
        // 196.12 − 119 = 77.12.
        Assert.Equal(119m, Betrag(xml, "TotalPrepaidAmount"));
        Assert.Equal(196.12m - 119m, Betrag(xml, "DuePayableAmount"));
        var bezug = xml.Descendants(Ram + "InvoiceReferencedDocument").Single();
        Assert.Equal("12", bezug.Element(Ram + "IssuerAssignedID")!.Value);
        // The note lists each advance with its number, document number and net, tax and gross
        // amounts, written with decimal commas.
        Assert.Contains(Alle(xml, "Content"), n => n.Contains("1. Abschlagsrechnung Nr. 11") && n.Contains("netto 50,00 + MwSt. 9,50 = 59,50"));
    }

    [Fact]
    public void Gutschrift_verweist_auf_die_Rechnung_und_hat_keine_Zahlungsbedingungen()
    {
        var rechnung = DruckDaten.Rechnung();
        var gutschrift = DruckDaten.Rechnung();
        gutschrift.Belegart = Belegart.Gutschrift;
        gutschrift.BelegNr = 5001;
        // The with expression copies the data record and sets Vorgaenger, the invoice the credit
        // note refers to.
        var d = DruckDaten.ERechnung(gutschrift, DruckDaten.Firma(), DruckDaten.Kunde()) with { Vorgaenger = rechnung };

        var xml = Xml(d);

        // 381 is the credit note type code, read from the first TypeCode in the document.
        Assert.Equal("381", Alle(xml, "TypeCode").First());
        Assert.Equal("1001", xml.Descendants(Ram + "InvoiceReferencedDocument").Single().Element(Ram + "IssuerAssignedID")!.Value);
        Assert.Empty(xml.Descendants(Ram + "SpecifiedTradePaymentTerms"));
        // The payment reference is the Belegart code followed by the document number 5001.
        Assert.Equal("GU 5001", Alle(xml, "PaymentReference").Single());
    }

    [Fact]
    public void Skonto_steht_strukturiert_in_den_Zahlungsbedingungen_mit_Basisbetrag_ohne_Versand()
    {
        // Skonto is set without calling Berechne again. The base 190.00 is the gross 196.12 minus
        // the 6.12 shipping, and the 2 % over 10 days goes into the structured #SKONTO# line.
        var beleg = DruckDaten.Rechnung();
        beleg.Skonto1Proz = 2;
        beleg.Skonto1Tage = 10;
        beleg.Versandbetrag = 6.12m;

        var xml = Xml(DruckDaten.ERechnung(beleg, DruckDaten.Firma(), DruckDaten.Kunde()));

        var bedingung = xml.Descendants(Ram + "SpecifiedTradePaymentTerms").Single();
        Assert.Equal("Zahlbar bis 16.03.2026 ohne Abzug.\n#SKONTO#TAGE=10#PROZENT=2.00#BASISBETRAG=190.00#\n",
            bedingung.Element(Ram + "Description")!.Value);
        // The last descendant of the payment terms is the due date in yyyyMMdd form, the same day
        // the text names.
        Assert.Equal("20260316", bedingung.Descendants().Last().Value);
    }

    [Fact]
    public void Mengeneinheit_kommt_aus_dem_Code_der_Einheit_sonst_aus_dem_Text()
    {
        // Only the three item lines carry quantities; the text line at index 2 has none.
        var beleg = DruckDaten.Rechnung();
        beleg.Positionen[0].MengeneinheitNr = 1;    // Code C62 gilt als unbestimmt: Text „Stk“
        beleg.Positionen[1].MengeneinheitNr = 2;    // Code MTR
        beleg.Positionen[3].Gewicht = 1.5m;         // Gewicht mit Gewichtseinheit geht vor
        beleg.Positionen[3].GewEinheitText = "kg";
        var d = DruckDaten.ERechnung(beleg, DruckDaten.Firma(), DruckDaten.Kunde())
            with { Einheiten = new Dictionary<int, string> { [1] = "C62", [2] = "MTR" } };

        var xml = Xml(d);

        // H87 comes from the text Stk because C62 counts as unspecified. MTR is taken from the
        // code, and KGM comes from the weight unit kg, which wins over the line's own unit.
        Assert.Equal(["H87", "MTR", "KGM"],
            xml.Descendants(Ram + "BilledQuantity").Select(m => m.Attribute("unitCode")!.Value));
    }

    [Fact]
    public void Pruefen_im_Gutschriftverfahren_und_bei_Paragraph_13b()
    {
        var beleg = DruckDaten.Rechnung();
        // GutschriftEinkauf is self-billing: the supplier takes the seller role, so its tax ID and
        // bank account are checked instead of the company's.
        beleg.Belegart = Belegart.GutschriftEinkauf;
        var lieferant = DruckDaten.Kunde();
        lieferant.UstIdNr = null;
        var firma = DruckDaten.Firma();
        firma.UstIdNr = null;       // im Gutschriftverfahren nicht geprüft

        // The messages come in a fixed order, and the company's missing tax ID raises nothing
        // here.
        Assert.Equal(["Adresse: Steuernummer oder USt-IdNr. des Lieferanten fehlt (Pflicht im Gutschriftverfahren).",
                      "Adresse: keine Bankverbindung (IBAN) des Lieferanten – die Gutschrift enthält kein Zahlungskonto."],
            ERechnung.Pruefen(DruckDaten.ERechnung(beleg, firma, lieferant)));

        var rc = DruckDaten.Rechnung();
        rc.Steuerberechnung = Steuerfall.ReverseCharge;
        var kunde = DruckDaten.Kunde();
        kunde.UstIdNr = null;
        var mitSteuerNr = DruckDaten.Firma();
        mitSteuerNr.UstIdNr = null;
        mitSteuerNr.SteuerNr = "12/345/67890";
        // Under reverse charge a tax number does not replace the company's VAT ID, so both missing
        // IDs are reported, the customer's first.
        Assert.Equal(["§ 13b: Für die E-Rechnung wird die USt-IdNr. des Kunden benötigt (Adresse).",
                      "§ 13b: Für die E-Rechnung wird die USt-IdNr. der Firma benötigt."],
            ERechnung.Pruefen(DruckDaten.ERechnung(rc, mitSteuerNr, kunde)));
    }
}
