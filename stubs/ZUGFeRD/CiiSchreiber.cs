// Stand-in for the NuGet package ZUGFeRD-csharp (namespace s2industries.ZUGFeRD), which is not
// served here: writes an InvoiceDescriptor as UN/CEFACT Cross Industry Invoice (CII D16B), the
// elements in the order of the CII schema, as ZUGFeRD 2.3 / Factur-X and XRechnung use it.
using System.Globalization;
using System.Text;
using System.Xml;

namespace s2industries.ZUGFeRD;

/// <summary>
/// Unlike ZUGFeRD-csharp, which picks a writer by the ZUGFeRDVersion passed to Save, this stub
/// always writes CII D16B; Save ignores the version and passes on only the profile.
/// </summary>
internal sealed class CiiSchreiber(InvoiceDescriptor d, Profile profile)
{
    private const string Rsm = "urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100";
    private const string Ram = "urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100";
    private const string Udt = "urn:un:unece:uncefact:data:standard:UnqualifiedDataType:100";
    private const string Qdt = "urn:un:unece:uncefact:data:standard:QualifiedDataType:100";

    private XmlWriter w = null!;

    public void Schreiben(Stream stream)
    {
        var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true, CloseOutput = false };
        using (w = XmlWriter.Create(stream, settings))
        {
            w.WriteStartDocument();
            w.WriteStartElement("rsm", "CrossIndustryInvoice", Rsm);
            w.WriteAttributeString("xmlns", "qdt", null, Qdt);
            w.WriteAttributeString("xmlns", "ram", null, Ram);
            w.WriteAttributeString("xmlns", "udt", null, Udt);

            w.WriteStartElement("rsm", "ExchangedDocumentContext", Rsm);
            if (!string.IsNullOrWhiteSpace(d.BusinessProcess))
            {
                Start("BusinessProcessSpecifiedDocumentContextParameter");
                Element("ID", d.BusinessProcess);
                End();
            }
            Start("GuidelineSpecifiedDocumentContextParameter");
            Element("ID", profile.Guideline());
            End();
            w.WriteEndElement();

            w.WriteStartElement("rsm", "ExchangedDocument", Rsm);
            Element("ID", d.InvoiceNo);
            Element("Name", d.Name);
            Element("TypeCode", ((int)d.Type).ToString(CultureInfo.InvariantCulture));
            Datum("IssueDateTime", d.InvoiceDate);
            foreach (var note in d.Notes)
            {
                Start("IncludedNote");
                Element("Content", note);
                End();
            }
            w.WriteEndElement();

            w.WriteStartElement("rsm", "SupplyChainTradeTransaction", Rsm);
            foreach (var line in d.TradeLineItems)
                Zeile(line);
            Vereinbarung();
            Lieferung();
            Abrechnung();
            w.WriteEndElement();

            w.WriteEndElement();
            w.WriteEndDocument();
        }
    }

    private void Zeile(TradeLineItem l)
    {
        Start("IncludedSupplyChainTradeLineItem");
        Start("AssociatedDocumentLineDocument");
        Element("LineID", l.LineID);
        if (!string.IsNullOrWhiteSpace(l.Comment))
        {
            Start("IncludedNote");
            Element("Content", l.Comment);
            End();
        }
        End();

        Start("SpecifiedTradeProduct");
        Element("GlobalID", l.GlobalID);
        Element("SellerAssignedID", l.SellerAssignedID);
        Element("BuyerAssignedID", l.BuyerAssignedID);
        Element("Name", l.Name);
        Element("Description", l.Description);
        End();

        Start("SpecifiedLineTradeAgreement");
        Start("GrossPriceProductTradePrice");
        Element("ChargeAmount", Preis(l.GrossUnitPrice));
        if (l.GrossUnitPrice != l.NetUnitPrice)
        {
            // Der Abschlag vom Bruttopreis (BT-147) ist die Differenz zum Nettopreis.
            Start("AppliedTradeAllowanceCharge");
            Indikator("ChargeIndicator", false);
            Element("ActualAmount", Preis(l.GrossUnitPrice - l.NetUnitPrice));
            End();
        }
        End();
        Start("NetPriceProductTradePrice");
        Element("ChargeAmount", Preis(l.NetUnitPrice));
        End();
        End();

        Start("SpecifiedLineTradeDelivery");
        Start("BilledQuantity");
        w.WriteAttributeString("unitCode", l.UnitCode.ToString());
        w.WriteString(Menge(l.BilledQuantity));
        End();
        End();

        Start("SpecifiedLineTradeSettlement");
        Start("ApplicableTradeTax");
        Element("TypeCode", l.TaxType.ToString());
        Element("CategoryCode", l.CategoryCode.ToString());
        Element("RateApplicablePercent", Betrag(l.TaxPercent));
        End();
        Start("SpecifiedTradeSettlementLineMonetarySummation");
        Element("LineTotalAmount", Betrag(l.LineTotalAmount));
        End();
        End();
        End();
    }

    private void Vereinbarung()
    {
        Start("ApplicableHeaderTradeAgreement");
        Element("BuyerReference", d.ReferenceOrderNo);
        Partei("SellerTradeParty", d.Seller, d.SellerLegalOrganization, d.SellerContact,
               d.SellerElectronicAddress, d.SellerTaxRegistration);
        Partei("BuyerTradeParty", d.Buyer, d.BuyerLegalOrganization, null,
               d.BuyerElectronicAddress, d.BuyerTaxRegistration);
        if (d.OrderReferencedDocument is { } o)
            Dokument("BuyerOrderReferencedDocument", o);
        End();
    }

    private void Lieferung()
    {
        Start("ApplicableHeaderTradeDelivery");
        if (d.ShipTo is { } s)
            Partei("ShipToTradeParty", s, null, null, null, []);
        if (d.ActualDeliveryDate is { } ad)
        {
            Start("ActualDeliverySupplyChainEvent");
            Datum("OccurrenceDateTime", ad);
            End();
        }
        if (d.DespatchAdviceReferencedDocument is { } da)
            Dokument("DespatchAdviceReferencedDocument", da);
        End();
    }

    private void Abrechnung()
    {
        var währung = d.Currency.ToString();
        Start("ApplicableHeaderTradeSettlement");
        Element("PaymentReference", d.PaymentReference);
        Element("InvoiceCurrencyCode", währung);

        if (d.PaymentMeansTypeCode is { } pm)
        {
            // Je Konto ein Zahlungsmittel; ohne Konto eines ohne Kontoangaben.
            var konten = d.CreditorBankAccounts.Count > 0 ? d.CreditorBankAccounts.Cast<FinancialAccount?>() : [null];
            foreach (var k in konten)
            {
                Start("SpecifiedTradeSettlementPaymentMeans");
                Element("TypeCode", ((int)pm).ToString(CultureInfo.InvariantCulture));
                Element("Information", d.PaymentMeansInformation);
                if (k is not null)
                {
                    Start("PayeePartyCreditorFinancialAccount");
                    Element("IBANID", k.IBAN);
                    Element("AccountName", k.Name);
                    Element("ProprietaryID", k.ID);
                    End();
                    if (!string.IsNullOrWhiteSpace(k.BIC) || !string.IsNullOrWhiteSpace(k.BankleitZahl))
                    {
                        Start("PayeeSpecifiedCreditorFinancialInstitution");
                        Element("BICID", k.BIC);
                        End();
                    }
                }
                End();
            }
        }

        foreach (var t in d.Taxes)
        {
            Start("ApplicableTradeTax");
            Element("CalculatedAmount", Betrag(t.TaxAmount));
            Element("TypeCode", t.TaxType.ToString());
            Element("ExemptionReason", t.ExemptionReason);
            Element("BasisAmount", Betrag(t.BasisAmount));
            if (t.AllowanceChargeBasisAmount is { } acb)
                Element("AllowanceChargeBasisAmount", Betrag(acb));
            Element("CategoryCode", t.CategoryCode.ToString());
            if (t.ExemptionReasonCode is { } erc)
                Element("ExemptionReasonCode", erc.Code());
            Element("RateApplicablePercent", Betrag(t.Percent));
            End();
        }

        if (d.BillingPeriodStart is not null || d.BillingPeriodEnd is not null)
        {
            Start("BillingSpecifiedPeriod");
            if (d.BillingPeriodStart is { } von) Datum("StartDateTime", von);
            if (d.BillingPeriodEnd is { } bis) Datum("EndDateTime", bis);
            End();
        }

        foreach (var a in d.TradeAllowances)
        {
            Start("SpecifiedTradeAllowanceCharge");
            Indikator("ChargeIndicator", false);
            if (a.Percent is { } p)
                Element("CalculationPercent", Betrag(p));
            Element("BasisAmount", Betrag(a.BasisAmount));
            Element("ActualAmount", Betrag(a.ActualAmount));
            Element("Reason", a.Reason);
            Start("CategoryTradeTax");
            Element("TypeCode", a.TaxType.ToString());
            Element("CategoryCode", a.CategoryCode.ToString());
            Element("RateApplicablePercent", Betrag(a.TaxPercent));
            End();
            End();
        }

        foreach (var pt in d.TradePaymentTerms)
        {
            Start("SpecifiedTradePaymentTerms");
            Element("Description", pt.Description);
            if (pt.DueDate is { } due)
                Datum("DueDateDateTime", due);
            End();
        }

        Start("SpecifiedTradeSettlementHeaderMonetarySummation");
        Element("LineTotalAmount", Betrag(d.LineTotalAmount));
        Element("ChargeTotalAmount", Betrag(d.ChargeTotalAmount));
        Element("AllowanceTotalAmount", Betrag(d.AllowanceTotalAmount));
        Element("TaxBasisTotalAmount", Betrag(d.TaxBasisAmount));
        Start("TaxTotalAmount");
        w.WriteAttributeString("currencyID", währung);
        w.WriteString(Betrag(d.TaxTotalAmount));
        End();
        if (d.RoundingAmount is { } r)
            Element("RoundingAmount", Betrag(r));
        Element("GrandTotalAmount", Betrag(d.GrandTotalAmount));
        Element("TotalPrepaidAmount", Betrag(d.TotalPrepaidAmount));
        Element("DuePayableAmount", Betrag(d.DuePayableAmount));
        End();

        foreach (var ir in d.InvoiceReferencedDocuments)
            Dokument("InvoiceReferencedDocument", ir);
        End();
    }

    private void Partei(string element, Party? p, LegalOrganization? lo, Contact? c, ElectronicAddress? ea,
                        List<TaxRegistration> steuern)
    {
        if (p is null)
            return;
        Start(element);
        Element("ID", p.ID);
        Element("Name", p.Name);
        if (lo is not null && (!string.IsNullOrWhiteSpace(lo.ID) || !string.IsNullOrWhiteSpace(lo.TradingBusinessName)))
        {
            Start("SpecifiedLegalOrganization");
            if (!string.IsNullOrWhiteSpace(lo.ID))
            {
                Start("ID");
                if (!string.IsNullOrWhiteSpace(lo.SchemeID))
                    w.WriteAttributeString("schemeID", lo.SchemeID);
                w.WriteString(lo.ID);
                End();
            }
            Element("TradingBusinessName", lo.TradingBusinessName);
            End();
        }
        if (c is not null)
        {
            Start("DefinedTradeContact");
            Element("PersonName", c.Name);
            Element("DepartmentName", c.OrgUnit);
            Kommunikation("TelephoneUniversalCommunication", "CompleteNumber", c.PhoneNo);
            Kommunikation("FaxUniversalCommunication", "CompleteNumber", c.FaxNo);
            Kommunikation("EmailURIUniversalCommunication", "URIID", c.EmailAddress);
            End();
        }
        Start("PostalTradeAddress");
        Element("PostcodeCode", p.Postcode);
        Element("LineOne", p.Street);
        Element("CityName", p.City);
        if (p.Country is { } land)
            Element("CountryID", land.ToString());
        End();
        if (ea is not null)
        {
            Start("URIUniversalCommunication");
            Start("URIID");
            w.WriteAttributeString("schemeID", ea.SchemeID.ToString());
            w.WriteString(ea.Address);
            End();
            End();
        }
        foreach (var s in steuern)
        {
            Start("SpecifiedTaxRegistration");
            Start("ID");
            w.WriteAttributeString("schemeID", s.SchemeID.ToString());
            w.WriteString(s.No);
            End();
            End();
        }
        End();
    }

    private void Kommunikation(string element, string kind, string? wert)
    {
        if (string.IsNullOrWhiteSpace(wert))
            return;
        Start(element);
        Element(kind, wert);
        End();
    }

    private void Dokument(string element, ReferencedDocument doc)
    {
        Start(element);
        Element("IssuerAssignedID", doc.ID);
        if (doc.IssueDate is { } dt)
        {
            Start("FormattedIssueDateTime");
            w.WriteStartElement("qdt", "DateTimeString", Qdt);
            w.WriteAttributeString("format", "102");
            w.WriteString(dt.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
            w.WriteEndElement();
            End();
        }
        End();
    }

    private void Datum(string element, DateTime datum)
    {
        Start(element);
        w.WriteStartElement("udt", "DateTimeString", Udt);
        w.WriteAttributeString("format", "102");
        w.WriteString(datum.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
        w.WriteEndElement();
        End();
    }

    private void Indikator(string element, bool wert)
    {
        Start(element);
        w.WriteStartElement("udt", "Indicator", Udt);
        w.WriteString(wert ? "true" : "false");
        w.WriteEndElement();
        End();
    }

    private void Start(string name) => w.WriteStartElement("ram", name, Ram);
    private void End() => w.WriteEndElement();

    /// <summary>Ein Element mit Text; ohne Wert wird es ausgelassen.</summary>
    private void Element(string name, string? wert)
    {
        if (string.IsNullOrEmpty(wert))
            return;
        w.WriteElementString("ram", name, Ram, wert);
    }

    private static string Betrag(decimal v) => v.ToString("0.00", CultureInfo.InvariantCulture);
    private static string Preis(decimal v) => v.ToString("0.00##", CultureInfo.InvariantCulture);
    private static string Menge(decimal v) => v.ToString("0.0###", CultureInfo.InvariantCulture);
}
