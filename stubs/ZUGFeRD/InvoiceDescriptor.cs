// Stand-in for the NuGet package ZUGFeRD-csharp (namespace s2industries.ZUGFeRD), which is not
// served here. Only the types and members ERechnung.cs calls; written from those calls and the
// UN/CEFACT Cross Industry Invoice (CII D16B) as profiled by EN 16931, ZUGFeRD 2.3 and XRechnung.
namespace s2industries.ZUGFeRD;

/// <summary>A party (seller, buyer, ship-to).</summary>
public class Party
{
    public string? ID { get; set; }
    public string? Name { get; set; }
    public string? Postcode { get; set; }
    public string? City { get; set; }
    public string? Street { get; set; }
    public CountryCodes? Country { get; set; }
}

/// <summary>Legal organization of a party (BT-30, BT-28).</summary>
public class LegalOrganization(string? schemeID, string? id, string? tradingBusinessName)
{
    public string? SchemeID { get; } = schemeID;
    public string? ID { get; } = id;
    public string? TradingBusinessName { get; } = tradingBusinessName;
}

/// <summary>Contact of a party (BG-6 / BG-9).</summary>
public record Contact(string? Name, string? OrgUnit, string? EmailAddress, string? PhoneNo, string? FaxNo);

public record TaxRegistration(string No, TaxRegistrationSchemeID SchemeID);

public record ElectronicAddress(string Address, ElectronicAddressSchemeIdentifiers SchemeID);

public record ReferencedDocument(string ID, DateTime? IssueDate, InvoiceType? Type = null);

public record TradeLineItem(
    string LineID, string Name, decimal NetUnitPrice, QuantityCodes UnitCode, string? Description,
    string? Comment, decimal GrossUnitPrice, decimal BilledQuantity, decimal LineTotalAmount,
    TaxTypes TaxType, TaxCategoryCodes CategoryCode, decimal TaxPercent,
    string? BuyerAssignedID, string? GlobalID, string? SellerAssignedID);

public record TradeAllowance(decimal BasisAmount, CurrencyCodes Currency, decimal ActualAmount, decimal? Percent,
    string? Reason, TaxTypes TaxType, TaxCategoryCodes CategoryCode, decimal TaxPercent);

public record TradeTax(decimal BasisAmount, decimal Percent, decimal TaxAmount, TaxTypes TaxType,
    TaxCategoryCodes CategoryCode, decimal? AllowanceChargeBasisAmount,
    TaxExemptionReasonCodes? ExemptionReasonCode, string? ExemptionReason);

public record FinancialAccount(string IBAN, string? BIC, string? ID, string? BankleitZahl, string? BankName, string? Name);

public record PaymentTerms(string Description, DateTime? DueDate);

/// <summary>The invoice: everything set on it is written by <see cref="Save"/> as CII XML.</summary>
public class InvoiceDescriptor
{
    public string InvoiceNo { get; set; } = "";
    public DateTime InvoiceDate { get; set; }
    public CurrencyCodes Currency { get; set; }
    public InvoiceType Type { get; set; } = InvoiceType.Invoice;
    public string? Name { get; set; }
    public string? BusinessProcess { get; set; }
    /// <summary>Buyer reference (BT-10), e.g. the Leitweg-ID.</summary>
    public string? ReferenceOrderNo { get; set; }
    public string? PaymentReference { get; set; }
    public Party? ShipTo { get; set; }
    public DateTime? BillingPeriodStart { get; set; }
    public DateTime? BillingPeriodEnd { get; set; }
    public DateTime? ActualDeliveryDate { get; set; }

    public Party? Seller { get; private set; }
    public LegalOrganization? SellerLegalOrganization { get; private set; }
    public Contact? SellerContact { get; private set; }
    public ElectronicAddress? SellerElectronicAddress { get; private set; }
    public List<TaxRegistration> SellerTaxRegistration { get; } = [];
    public Party? Buyer { get; private set; }
    public LegalOrganization? BuyerLegalOrganization { get; private set; }
    public ElectronicAddress? BuyerElectronicAddress { get; private set; }
    public List<TaxRegistration> BuyerTaxRegistration { get; } = [];
    public ReferencedDocument? OrderReferencedDocument { get; private set; }
    public ReferencedDocument? DespatchAdviceReferencedDocument { get; private set; }
    public List<ReferencedDocument> InvoiceReferencedDocuments { get; } = [];
    public List<string> Notes { get; } = [];
    public List<TradeLineItem> TradeLineItems { get; } = [];
    public List<TradeAllowance> TradeAllowances { get; } = [];
    public List<TradeTax> Taxes { get; } = [];
    public PaymentMeansTypeCodes? PaymentMeansTypeCode { get; private set; }
    public string? PaymentMeansInformation { get; private set; }
    public List<FinancialAccount> CreditorBankAccounts { get; } = [];
    public List<PaymentTerms> TradePaymentTerms { get; } = [];

    public decimal LineTotalAmount { get; private set; }
    public decimal ChargeTotalAmount { get; private set; }
    public decimal AllowanceTotalAmount { get; private set; }
    public decimal TaxBasisAmount { get; private set; }
    public decimal TaxTotalAmount { get; private set; }
    public decimal GrandTotalAmount { get; private set; }
    public decimal TotalPrepaidAmount { get; private set; }
    public decimal DuePayableAmount { get; private set; }
    public decimal? RoundingAmount { get; private set; }

    public static InvoiceDescriptor CreateInvoice(string invoiceNo, DateTime invoiceDate, CurrencyCodes currency)
        => new() { InvoiceNo = invoiceNo, InvoiceDate = invoiceDate, Currency = currency };

    public void SetSeller(string? name, string? postcode, string? city, string? street, CountryCodes country,
                          string? id = null, LegalOrganization? legalOrganization = null)
    {
        Seller = new Party { ID = id, Name = name, Postcode = postcode, City = city, Street = street, Country = country };
        SellerLegalOrganization = legalOrganization;
    }

    public void SetBuyer(string? name, string? postcode, string? city, string? street, CountryCodes country,
                         string? id = null, LegalOrganization? legalOrganization = null)
    {
        Buyer = new Party { ID = id, Name = name, Postcode = postcode, City = city, Street = street, Country = country };
        BuyerLegalOrganization = legalOrganization;
    }

    public void AddSellerTaxRegistration(string no, TaxRegistrationSchemeID schemeID)
        => SellerTaxRegistration.Add(new TaxRegistration(no, schemeID));

    public void AddBuyerTaxRegistration(string no, TaxRegistrationSchemeID schemeID)
        => BuyerTaxRegistration.Add(new TaxRegistration(no, schemeID));

    public void SetSellerContact(string? name, string? orgunit, string? emailAddress, string? phoneno, string? faxno)
        => SellerContact = new Contact(name, orgunit, emailAddress, phoneno, faxno);

    public void SetSellerElectronicAddress(string address, ElectronicAddressSchemeIdentifiers schemeID)
        => SellerElectronicAddress = new ElectronicAddress(address, schemeID);

    public void SetBuyerElectronicAddress(string address, ElectronicAddressSchemeIdentifiers schemeID)
        => BuyerElectronicAddress = new ElectronicAddress(address, schemeID);

    public void SetBuyerOrderReferenceDocument(string orderNo, DateTime? orderDate)
        => OrderReferencedDocument = new ReferencedDocument(orderNo, orderDate);

    public void SetDespatchAdviceReferencedDocument(string id, DateTime? date)
        => DespatchAdviceReferencedDocument = new ReferencedDocument(id, date);

    public void AddInvoiceReferencedDocument(string id, DateTime? issueDate, InvoiceType type)
        => InvoiceReferencedDocuments.Add(new ReferencedDocument(id, issueDate, type));

    public void AddNote(string note) => Notes.Add(note);

    public void AddTradeLineItem(string lineID, string name, decimal netUnitPrice, QuantityCodes unitCode,
        string? description, string? comment, decimal grossUnitPrice, decimal billedQuantity, decimal lineTotalAmount,
        TaxTypes taxType, TaxCategoryCodes categoryCode, decimal taxPercent,
        string? buyerAssignedID, string? globalID, string? sellerAssignedID)
        => TradeLineItems.Add(new TradeLineItem(lineID, name, netUnitPrice, unitCode, description, comment,
            grossUnitPrice, billedQuantity, lineTotalAmount, taxType, categoryCode, taxPercent,
            buyerAssignedID, globalID, sellerAssignedID));

    public void AddTradeAllowance(decimal basisAmount, CurrencyCodes currency, decimal actualAmount, decimal? percent,
        string? reason, TaxTypes taxType, TaxCategoryCodes categoryCode, decimal taxPercent)
        => TradeAllowances.Add(new TradeAllowance(basisAmount, currency, actualAmount, percent, reason,
            taxType, categoryCode, taxPercent));

    public void AddApplicableTradeTax(decimal basisAmount, decimal percent, decimal taxAmount, TaxTypes typeCode,
        TaxCategoryCodes categoryCode, decimal? allowanceChargeBasisAmount,
        TaxExemptionReasonCodes? exemptionReasonCode, string? exemptionReason)
        => Taxes.Add(new TradeTax(basisAmount, percent, taxAmount, typeCode, categoryCode,
            allowanceChargeBasisAmount, exemptionReasonCode, exemptionReason));

    public void SetTotals(decimal lineTotalAmount, decimal chargeTotalAmount, decimal allowanceTotalAmount,
        decimal taxBasisAmount, decimal taxTotalAmount, decimal grandTotalAmount, decimal totalPrepaidAmount,
        decimal duePayableAmount, decimal? roundingAmount)
    {
        LineTotalAmount = lineTotalAmount; ChargeTotalAmount = chargeTotalAmount;
        AllowanceTotalAmount = allowanceTotalAmount; TaxBasisAmount = taxBasisAmount;
        TaxTotalAmount = taxTotalAmount; GrandTotalAmount = grandTotalAmount;
        TotalPrepaidAmount = totalPrepaidAmount; DuePayableAmount = duePayableAmount;
        RoundingAmount = roundingAmount;
    }

    public void SetPaymentMeans(PaymentMeansTypeCodes typeCode, string? information)
    {
        PaymentMeansTypeCode = typeCode;
        PaymentMeansInformation = information;
    }

    public void AddCreditorFinancialAccount(string iban, string? bic, string? id, string? bankleitzahl,
                                            string? bankName, string? name)
        => CreditorBankAccounts.Add(new FinancialAccount(iban, bic, id, bankleitzahl, bankName, name));

    public void AddTradePaymentTerms(string description, DateTime? dueDate)
        => TradePaymentTerms.Add(new PaymentTerms(description, dueDate));

    /// <summary>Writes the invoice as UN/CEFACT CII XML (UTF-8) to the stream.</summary>
    public void Save(Stream stream, ZUGFeRDVersion version, Profile profile)
        => new CiiSchreiber(this, profile).Schreiben(stream);
}
