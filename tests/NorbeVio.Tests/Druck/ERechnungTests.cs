/*
 * Checks the generated e-invoice end to end: the CII XML embedded in the ZUGFeRD PDF, and parties,
 * lines, tax groups and totals matching BelegRechner.Summen. It also covers the XRechnung profile
 * chosen by a routing ID, the party swap under self-billing and the messages of ERechnung.Pruefen.
 * Values are looked up by local name, so the checks do not depend on namespace prefixes.
 */
using System.Xml.Linq;
using NorbeVio.Domain;
using NorbeVio.Druck;
using UglyToad.PdfPig;

namespace NorbeVio.Tests.Druck;

public class ERechnungTests
{
    private static readonly XNamespace Ram = "urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100";
    private static readonly XNamespace Rsm = "urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100";

    private static XDocument Lesen(byte[] xml) => XDocument.Load(new MemoryStream(xml));

    /// <summary>
    /// Starts at the root and, for each path part, narrows to descendants with that local name,
    /// ignoring namespaces. First throws when the path finds nothing, which fails the test.
    /// </summary>
    private static string Wert(XDocument x, params string[] pfad)
    {
        IEnumerable<XElement> e = [x.Root!];
        foreach (var teil in pfad) e = e.Descendants().Where(x => x.Name.LocalName == teil);
        return e.First().Value;
    }

    [Fact]
    public void ZUGFeRD_PDF_traegt_die_CII_XML_als_Anlage()
    {
        var ordner = DruckDaten.Ordner();
        var beleg = DruckDaten.Rechnung();
        var firma = DruckDaten.Firma();
        var datei = Path.Combine(ordner, "zugferd.pdf");

        // With e-invoice data for a Rechnung, Speichern embeds the XML as the single attachment.
        BelegPdf.Speichern(new BelegDruckDaten(beleg, firma, "", false), datei,
            DruckDaten.ERechnung(beleg, firma, DruckDaten.Kunde()));

        using var pdf = PdfDocument.Open(datei);
        Assert.True(pdf.Advanced.TryGetEmbeddedFiles(out var anlagen));
        var anlage = Assert.Single(anlagen);
        // The attachment is named factur-x.xml, and its root is CrossIndustryInvoice in the rsm
        // namespace.
        Assert.Equal("factur-x.xml", anlage.Name);
        var xml = Lesen(anlage.Bytes.ToArray());
        Assert.Equal(Rsm + "CrossIndustryInvoice", xml.Root!.Name);
        Assert.Equal("1001", Wert(xml, "ExchangedDocument", "ID"));
        Assert.Contains("Rechnung", pdf.GetPage(1).Text);
        // Die PDF/A-Metadaten kommen per inkrementellem Update hinzu.
        Assert.Contains("<pdfaid:part>3</pdfaid:part>", File.ReadAllText(datei));
    }

    [Fact]
    public void Xml_enthaelt_Parteien_Positionen_Steuern_und_Summen_des_Belegrechners()
    {
        var beleg = DruckDaten.Rechnung();
        var d = DruckDaten.ERechnung(beleg, DruckDaten.Firma(), DruckDaten.Kunde());
        // The expected values come from BelegRechner.Summen over the same positions, so the XML
        // must reproduce the calculator's figures exactly.
        var summen = BelegRechner.Summen(beleg.Positionen, beleg.BelegRabattProzent, beleg.Steuerberechnung);

        Assert.False(ERechnung.IstXRechnung(d));
        var xml = Lesen(ERechnung.Xml(d, ERechnung.IstXRechnung(d)));

        // Without a routing ID the basic profile is used.
        Assert.EndsWith(":basic", Wert(xml, "GuidelineSpecifiedDocumentContextParameter", "ID"));
        Assert.Equal("380", Wert(xml, "ExchangedDocument", "TypeCode"));
        Assert.Equal("Muster Haustechnik GmbH", Wert(xml, "SellerTradeParty", "Name"));
        // Spaces in the company's tax ID are removed in the XML.
        Assert.Equal("DE123456789", Wert(xml, "SellerTradeParty", "SpecifiedTaxRegistration", "ID"));
        Assert.Equal("Kunde AG", Wert(xml, "BuyerTradeParty", "Name"));
        // The buyer ID is the customer's address number.
        Assert.Equal("4711", Wert(xml, "BuyerTradeParty", "ID"));

        var zeilen = xml.Descendants(Ram + "IncludedSupplyChainTradeLineItem").ToList();
        Assert.Equal(3, zeilen.Count);   // die Textzeile ist keine Position
        // The line totals are 10 × 2.50, then 3 × 45 less 10 %, then 1 × 30, all before the
        // document discount.
        Assert.Equal(["25.00", "121.50", "30.00"],
            zeilen.Select(z => z.Descendants(Ram + "LineTotalAmount").Single().Value));
        // The unit text Std maps to HUR, since the unit dictionary is empty.
        Assert.Equal("HUR", zeilen[1].Descendants(Ram + "BilledQuantity").Single().Attribute("unitCode")!.Value);
        // Zeilenrabatt: Bruttopreis 45, Nettopreis 40,50.
        Assert.Equal("45.00", zeilen[1].Descendants(Ram + "GrossPriceProductTradePrice").Single().Element(Ram + "ChargeAmount")!.Value);
        Assert.Equal("40.50", zeilen[1].Descendants(Ram + "NetPriceProductTradePrice").Single().Element(Ram + "ChargeAmount")!.Value);

        var abrechnung = xml.Descendants(Ram + "ApplicableHeaderTradeSettlement").Single();
        var steuern = abrechnung.Elements(Ram + "ApplicableTradeTax").ToList();
        // Each header tax entry must match the Summen group at the same position in rate, net
        // basis and tax.
        Assert.Equal(summen.Steuern.Select(s => (s.Steuersatz, s.Netto, s.Steuer)),
            steuern.Select(s => (decimal.Parse(s.Element(Ram + "RateApplicablePercent")!.Value, System.Globalization.CultureInfo.InvariantCulture),
                                 Betrag(s, "BasisAmount"), Betrag(s, "CalculatedAmount"))));
        var summe = abrechnung.Element(Ram + "SpecifiedTradeSettlementHeaderMonetarySummation")!;
        Assert.Equal(summen.PositionenNetto, Betrag(summe, "LineTotalAmount"));
        Assert.Equal(summen.Rabatt, Betrag(summe, "AllowanceTotalAmount"));
        Assert.Equal(summen.Netto, Betrag(summe, "TaxBasisTotalAmount"));
        Assert.Equal(summen.Steuer, Betrag(summe, "TaxTotalAmount"));
        Assert.Equal(summen.Brutto, Betrag(summe, "GrandTotalAmount"));
        // Nothing was prepaid, so the amount due equals the gross total.
        Assert.Equal(summen.Brutto, Betrag(summe, "DuePayableAmount"));
        // Der Belegrabatt je Steuersatz als Nachlass auf Belegebene.
        Assert.Equal(summen.Rabatt, abrechnung.Elements(Ram + "SpecifiedTradeAllowanceCharge").Sum(a => Betrag(a, "ActualAmount")));
        // The company bank's IBAN appears with spaces removed.
        Assert.Equal("DE02120300000000202051", Wert(xml, "PayeePartyCreditorFinancialAccount", "IBANID"));
    }

    private static decimal Betrag(XElement e, string name)
        => decimal.Parse(e.Element(Ram + name)!.Value, System.Globalization.CultureInfo.InvariantCulture);

    [Fact]
    public void Leitweg_ID_des_Kunden_ergibt_das_XRechnung_Profil_mit_Kaeuferreferenz()
    {
        var kunde = DruckDaten.Kunde();
        // Spaces around the routing ID are trimmed in BuyerReference.
        kunde.LeitwegId = " 991-12345-67 ";
        var d = DruckDaten.ERechnung(DruckDaten.Rechnung(), DruckDaten.Firma(), kunde);

        Assert.True(ERechnung.IstXRechnung(d));
        var xml = Lesen(ERechnung.Xml(d, true));
        Assert.Contains("xrechnung", Wert(xml, "GuidelineSpecifiedDocumentContextParameter", "ID"));
        Assert.Equal("991-12345-67", Wert(xml, "BuyerReference"));
        // The XRechnung profile also writes the company phone as the seller contact.
        Assert.Equal("0123 4567", Wert(xml, "SellerTradeParty", "DefinedTradeContact", "CompleteNumber"));
    }

    [Fact]
    public void Gutschriftverfahren_tauscht_Verkaeufer_und_Kaeufer_und_nie_XRechnung()
    {
        var beleg = DruckDaten.Rechnung();
        beleg.Belegart = Belegart.GutschriftEinkauf;
        var lieferant = DruckDaten.Kunde();
        // A routing ID on the supplier does not switch to XRechnung under self-billing.
        lieferant.LeitwegId = "991-1";
        lieferant.IBAN = "DE89 3704 0044 0532 0130 00";
        var d = DruckDaten.ERechnung(beleg, DruckDaten.Firma(), lieferant);

        Assert.False(ERechnung.IstXRechnung(d));
        var xml = Lesen(ERechnung.Xml(d, false));
        Assert.Equal("389", Wert(xml, "ExchangedDocument", "TypeCode"));
        Assert.Equal("Kunde AG", Wert(xml, "SellerTradeParty", "Name"));
        Assert.Equal("DE999999999", Wert(xml, "SellerTradeParty", "SpecifiedTaxRegistration", "ID"));
        Assert.Equal("Muster Haustechnik GmbH", Wert(xml, "BuyerTradeParty", "Name"));
        // Gezahlt wird auf das Konto des Lieferanten, mit dem Pflichthinweis.
        Assert.Equal("DE89370400440532013000", Wert(xml, "PayeePartyCreditorFinancialAccount", "IBANID"));
        // The self-billing note must equal the public constant GutschriftverfahrenHinweis
        // verbatim.
        Assert.Contains(xml.Descendants(Ram + "IncludedNote"), n => n.Value == ERechnung.GutschriftverfahrenHinweis);
    }

    [Fact]
    public void Pruefen_meldet_fehlende_Firmendaten()
    {
        var firma = DruckDaten.Firma();
        firma.UstIdNr = null;
        firma.Email = null;
        var d = DruckDaten.ERechnung(DruckDaten.Rechnung(), firma, DruckDaten.Kunde());

        // The missing tax ID and the missing e-mail each yield one message, the tax ID first.
        var hinweise = ERechnung.Pruefen(d);

        Assert.Equal(["Firmenstamm: USt-IdNr. oder Steuernummer fehlt.",
                      "Firmenstamm: E-Mail der Firma fehlt (Pflicht bei XRechnung, für ZUGFeRD empfohlen)."], hinweise);
        // The unchanged test data produce no message.
        Assert.Empty(ERechnung.Pruefen(DruckDaten.ERechnung(DruckDaten.Rechnung(), DruckDaten.Firma(), DruckDaten.Kunde())));
    }
}
