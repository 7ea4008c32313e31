// Stand-in for the NuGet package ZUGFeRD-csharp (namespace s2industries.ZUGFeRD), which is not
// served here: the enums ERechnung.cs uses, each member bound to its code from the UN/CEFACT and
// EN 16931 code lists (UNTDID 1001, 4461, 5153, 5305, VATEX, ISO 6523/EAS, UN/ECE Rec. 20/21).
namespace s2industries.ZUGFeRD;

/// <summary>Version of the ZUGFeRD standard the XML is written for.</summary>
public enum ZUGFeRDVersion { Version23 }

/// <summary>Profile; it decides the guideline id (BT-24) of the document.</summary>
public enum Profile { Basic, XRechnung }

/// <summary>Document type (BT-3, UNTDID 1001).</summary>
public enum InvoiceType
{
    Invoice = 380,
    CreditNote = 381,
    PartialInvoice = 326,
    SelfBilledInvoice = 389,
}

/// <summary>Tax type (UNTDID 5153).</summary>
public enum TaxTypes { VAT }

/// <summary>VAT category (BT-118/BT-151, UNTDID 5305).</summary>
public enum TaxCategoryCodes { S, Z, E, AE, K, G, O, L, M }

/// <summary>VAT exemption reason (BT-121, VATEX list).</summary>
public enum TaxExemptionReasonCodes { ReverseCharge, IntraCommunitySupply, ExportOutsideTheEU }

/// <summary>Scheme of a tax registration (BT-31/BT-32): VA = VAT id, FC = tax number.</summary>
public enum TaxRegistrationSchemeID { VA, FC }

/// <summary>Scheme of an electronic address (BT-34/BT-49); EM = e-mail.</summary>
public enum ElectronicAddressSchemeIdentifiers { EM }

/// <summary>Payment means (BT-81, UNTDID 4461).</summary>
public enum PaymentMeansTypeCodes
{
    NotDefined = 1,
    SEPACreditTransfer = 58,
}

/// <summary>Units of measure (BT-130), UN/ECE Recommendation 20 and 21 codes by name.</summary>
public enum QuantityCodes
{
    C62, H87, EA, XPP, XBX, XPK, XPX, XCT, XRL, XSA,
    SEC, MIN, HUR, DAY, WEE, MON, ANN,
    MMT, CMT, DMT, MTR, KMT, MTK, CMK, KMK, HAR, MTQ, CMQ, LTR, MLT, DLT, HLT,
    GRM, KGM, DTN, TNE, MGM,
    KWH, KWT, MWH, WTT, P1,
    LS, SET, PR, NAR, NPR, LM, LH, TKM,
}

internal static class CodeTexte
{
    public static string Code(this TaxExemptionReasonCodes c) => c switch
    {
        TaxExemptionReasonCodes.ReverseCharge => "VATEX-EU-AE",
        TaxExemptionReasonCodes.IntraCommunitySupply => "VATEX-EU-IC",
        TaxExemptionReasonCodes.ExportOutsideTheEU => "VATEX-EU-G",
        _ => throw new ArgumentOutOfRangeException(nameof(c)),
    };

    /// <summary>Guideline specification id (BT-24) of the profile.</summary>
    public static string Guideline(this Profile p) => p switch
    {
        Profile.Basic => "urn:cen.eu:en16931:2017#compliant#urn:factur-x.eu:1p0:basic",
        Profile.XRechnung => "urn:cen.eu:en16931:2017#compliant#urn:xeinkauf.de:kosit:xrechnung_3.0",
        _ => throw new ArgumentOutOfRangeException(nameof(p)),
    };
}
